/*
 * Displays a list of PronCheckEntry items as a virtual SourceGrid, building each cell on request
 * from the bound list instead of storing cells. The row count is the list count plus the fixed
 * rows, and the column count is the PropGridColumns count plus the fixed columns. GetCell maps
 * each position to a shared corner header, a shared row header, or a cell supplied by the matching
 * PronPropGridColumn. Setting TheArray subscribes to the list's insert, remove and change events
 * so the grid repaints and recounts, then Bind refreshes both axes. Every value model finds its
 * entry by subtracting FixedRows from the row index.
 */
namespace QuadaRen {
	using System ;
	using System.Collections.Generic ;
	using System.ComponentModel ;
	using System.Windows.Forms ;
	using SourceGrid ;
	using Text2GoLib.Models ;
	using Text2GoServerLib.TextTransform;

	[ToolboxItem(true)]
	public class PronunciationGrid : GridVirtual
	{
		public PronunciationGrid()
		{
		}

		protected override RowsBase CreateRowsObject()
		{
			return new ArrayRows(this);
		}

		protected override ColumnsBase CreateColumnsObject()
		{
			return new ArrayColumns(this);
		}

		/// <summary>
		/// The checks run in order: the top-left corner first, then column range, row headers,
		/// column headers, then row range. Example: with one fixed row and one fixed column,
		/// position (3,2) uses column object 1, and its models read list entry 2.
		/// </summary>
		public override SourceGrid.Cells.ICellVirtual GetCell(int p_iRow, int p_iCol)
		{
			if (p_iRow < FixedRows && p_iCol < FixedColumns)
				return m_optionsHeader;

			// The range check comes before indexing m_PropGridColumns, so a bad column raises
			// SourceGridException. With no list bound, Count equals FixedColumns, so every data
			// column fails here.
			if (p_iCol >= Columns.Count)
				throw new SourceGridException(Properties.Resources.InvalidColumnIndex);

			if (p_iCol < FixedColumns)
				return m_rowHeader;

			PronPropGridColumn propGridColumn = m_PropGridColumns[p_iCol - FixedColumns] ;

			if (p_iRow < FixedRows)
				return propGridColumn.HeaderCell ;

			if (p_iRow >= Rows.Count)
				throw new SourceGridException(Properties.Resources.InvalidRowIndex);

			SourceGrid.Cells.ICellVirtual cell = propGridColumn.GetCell(this, p_iRow, p_iCol) ;

			// A column returns null when the list holds null at this row, and the blank corner
			// header is drawn in its place.
			if (cell == null)
				return m_optionsHeader;
			return cell ;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new ArrayRows Rows
		{
			get{return(ArrayRows) base.Rows;}
		}

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public new ArrayColumns Columns
		{
			get{return(ArrayColumns) base.Columns;}
		}

        /// <summary>
        /// The handlers are removed from the old list before it is replaced, so that list can no
        /// longer repaint or recount this grid. Null is allowed and leaves only the fixed rows and
        /// columns.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal IListModel TheArray
		{
			set
			{
				if (m_Array != null)
				{
					m_Array.ItemsInserted -= new ItemsInsertedHandler(m_Array_ItemsInserted) ;
					m_Array.ItemsRemoved -= new ItemsRemovedHandler(m_Array_ItemsRemoved) ;
					m_Array.ItemsChanged -= new ItemsChangedHandler(m_Array_ItemsChanged) ;
				}

				m_Array = value;

				if (m_Array != null)
				{
					m_Array.ItemsInserted += new ItemsInsertedHandler(m_Array_ItemsInserted) ;
					m_Array.ItemsRemoved += new ItemsRemovedHandler(m_Array_ItemsRemoved) ;
					m_Array.ItemsChanged += new ItemsChangedHandler(m_Array_ItemsChanged) ;
				}

				Bind();
			}
			get
			{
                return m_Array;
			}
		}
		
		/// <summary>
		/// This is the template copied when CorrectedPronWordModel creates an entry's first
		/// correction.
		/// </summary>
		public PronEntry DefaultPronEntry
		{
			get { return m_DefaultPronEntry; }
			set { m_DefaultPronEntry = value; }
		}

		/// <summary>
		/// A change keeps the row count the same, so a repaint is enough. Inserts and removals also
		/// call RowsChanged so the new Count is read.
		/// </summary>
		private void m_Array_ItemsChanged(object sender, Text2GoLib.Models.ListChangeEventArgs e)
		{
			Invalidate() ;
		}

		private void m_Array_ItemsRemoved(object sender, ListRemoveEventArgs e)
		{
			Invalidate() ;
			Rows.RowsChanged();
		}

		private void m_Array_ItemsInserted(object sender, ListInsertEventArgs e)
		{
			Invalidate() ;
			Rows.RowsChanged();
		}
		
		/// <summary>
		/// Columns.Count reads this list's length, but the grid only rereads it when ColumnsChanged
		/// is called, as Bind does.
		/// </summary>
		internal List<PronPropGridColumn> PropGridColumns
		{
			get { return m_PropGridColumns; }
		}

		protected virtual void Bind()
		{
			Rows.RowsChanged();
			Columns.ColumnsChanged();
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SourceGrid.Cells.ICellVirtual RowHeader
		{
			get{return m_rowHeader;}
			set{m_rowHeader = value;}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SourceGrid.Cells.ICellVirtual Header
		{
			get{return m_optionsHeader;}
			set{m_optionsHeader = value;}
		}

		private IListModel m_Array ;

		private PronEntry m_DefaultPronEntry ;

		/// <summary>
		/// The list order is the display order of the data columns after the fixed ones.
		/// </summary>
		List<PronPropGridColumn> m_PropGridColumns = new List<PronPropGridColumn>();
		private SourceGrid.Cells.ICellVirtual m_rowHeader = new ArrayRowHeader() ;
		private SourceGrid.Cells.ICellVirtual m_optionsHeader = new ArrayHeader() ;
	}

	public class ArrayRowHeader : SourceGrid.Cells.Virtual.RowHeader
	{
		public ArrayRowHeader()
		{
			Model.AddModel(new ArrayRowHeaderModel());
			ResizeEnabled = false;
		}
	}

	public class ArrayHeader : SourceGrid.Cells.Virtual.Header
	{
		public ArrayHeader()
		{
			Model.AddModel(new SourceGrid.Cells.Models.NullValueModel());
		}
	}

	/// <summary>
	/// Shows the zero-based data index, so the first row after the fixed rows shows 0. The value is
	/// read-only.
	/// </summary>
	public class ArrayRowHeaderModel : SourceGrid.Cells.Models.IModel, SourceGrid.Cells.Models.IValueModel
	{
		public ArrayRowHeaderModel()
		{
		}

		public virtual object GetValue(SourceGrid.CellContext cellContext)
		{
			return cellContext.Position.Row - cellContext.Grid.FixedRows;
		}
		public virtual void SetValue(SourceGrid.CellContext cellContext, object p_Value)
		{
			throw new ApplicationException(Properties.Resources.ArrayPropertyGridColumnsAreReadOnly);
		}
	}

	public class ColumnHeaderModel : SourceGrid.Cells.Models.IModel, SourceGrid.Cells.Models.IValueModel
	{
		private string m_ColumnName;

		public ColumnHeaderModel(string columnName)
		{
			m_ColumnName = columnName;
		}

		public virtual object GetValue(SourceGrid.CellContext cellContext)
		{
			return m_ColumnName;
		}
		public virtual void SetValue(SourceGrid.CellContext cellContext, object p_Value)
		{
			throw new ApplicationException("The column header cannot be changed.");
		}
	}

	public class NamedColumnHeader : SourceGrid.Cells.Virtual.ColumnHeader
	{
		public NamedColumnHeader(string columnName)
		{
			Model.AddModel(new ColumnHeaderModel(columnName));
			AutomaticSortEnabled = false;
			ResizeEnabled = true ;
		}
	}

	/// <summary>
	/// Base for the per-entry models: it turns the cell's row into its PronCheckEntry and passes
	/// that to the typed overloads.
	/// </summary>
	public abstract class ArrayValueModel : SourceGrid.Cells.Models.IModel, SourceGrid.Cells.Models.IValueModel
	{
		public virtual object GetValue(SourceGrid.CellContext cellContext)
		{
			IListModel fullArray = ((PronunciationGrid) cellContext.Grid).TheArray;
			PronCheckEntry line = (PronCheckEntry) fullArray[cellContext.Position.Row - cellContext.Grid.FixedRows];
			return GetValue(cellContext, line);
		}

		internal abstract object GetValue(SourceGrid.CellContext cellContext, PronCheckEntry checkEntry);


		/// <summary>
		/// The grid's changing event runs first, then the subclass write. NotifyItemChanged fires
		/// only when the subclass reports a real change; through ItemsChanged it repaints this
		/// grid. The changed event comes last.
		/// </summary>
		public virtual void SetValue(SourceGrid.CellContext cellContext, object p_Value)
		{
			DevAge.ComponentModel.ValueEventArgs eValueBeforeChange = new DevAge.ComponentModel.ValueEventArgs(p_Value);
			if (cellContext.Grid != null)
				cellContext.Grid.Controller.OnValueChanging(cellContext, eValueBeforeChange);

			IListModel fullArray = ((PronunciationGrid) cellContext.Grid).TheArray;
			PronCheckEntry line = (PronCheckEntry) fullArray[cellContext.Position.Row - cellContext.Grid.FixedRows];
			bool modify = SetValue(cellContext, line, p_Value) ;
			if (modify)
				fullArray.NotifyItemChanged(line);

			if (cellContext.Grid != null)
				cellContext.Grid.Controller.OnValueChanged(cellContext, EventArgs.Empty);
		}

		internal abstract bool SetValue(SourceGrid.CellContext cellContext, PronCheckEntry checkEntry, object p_Value);
	}

	public class ArrayRows : SourceGrid.RowsSimpleBase
	{
		private SourceGrid.AutoSizeMode m_eAutoSizeMode = SourceGrid.AutoSizeMode.Default;

		public ArrayRows(PronunciationGrid grid):base(grid)
		{
		}
		
		public PronunciationGrid Grid
		{
			get{return (PronunciationGrid)base.Grid;}
		}
		
		/// <summary>
		/// Example: five entries and one fixed row give 6. Without a list only the fixed rows
		/// remain.
		/// </summary>
		public override int Count 
		{
			get 
			{
				if( Grid.TheArray == null )
					return Grid.FixedRows;
				else
					return Grid.TheArray.Count + Grid.FixedRows;
			}
		}

		public SourceGrid.AutoSizeMode AutoSizeMode
		{
			get{return m_eAutoSizeMode;}
			set{m_eAutoSizeMode = value;}
		}

		/// <summary>
		/// The same mode is returned for every row, whatever the index.
		/// </summary>
		public override SourceGrid.AutoSizeMode GetAutoSizeMode(int row)
		{
			return m_eAutoSizeMode;
		}
	}

	public class ArrayColumns : SourceGrid.ColumnsSimpleBase
	{
		private SourceGrid.AutoSizeMode m_eAutoSizeMode = SourceGrid.AutoSizeMode.Default;

        public ArrayColumns(PronunciationGrid grid):base(grid)
		{
		}
		
		public PronunciationGrid Grid
		{
			get{return (PronunciationGrid) base.Grid;}
		}
		
		/// <summary>
		/// The column count depends on a list being bound, as well as on the size of
		/// PropGridColumns.
		/// </summary>
		public override int Count 
		{
			get 
			{
                if( Grid.TheArray == null )
					return Grid.FixedColumns;
				else
					return Grid.PropGridColumns.Count + Grid.FixedColumns;
			}
		}

		public SourceGrid.AutoSizeMode AutoSizeMode
		{
			get{return m_eAutoSizeMode;}
			set{m_eAutoSizeMode = value;}
		}

		public override SourceGrid.AutoSizeMode GetAutoSizeMode(int row)
		{
			return m_eAutoSizeMode;
		}
	}
}
