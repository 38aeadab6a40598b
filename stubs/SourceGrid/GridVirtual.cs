// Stand-in for SourceGrid (the virtual grid control, written from its callers in 002_QuadaRen): a
// Windows Forms control that paints the cells GetCell hands out, with fixed header rows and columns,
// scroll bars, selection, in-place editing, column resizing and the cells' controllers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Models;

namespace SourceGrid
{
    /// <summary>
    /// Scrolling moves two offsets, the first shown data row and a pixel shift of the scrolling
    /// columns, and painting, hit testing and editor placement all turn rows and columns into
    /// pixels from them. One open edit at a time is tracked, and it ends with its value kept before
    /// any scroll, mouse press or loss of focus. Rows and columns report their counts and column
    /// widths back through RefreshLayout.
    /// </summary>
    public enum GridSelectionMode { Cell, Row }

    /// <summary>
    /// Only Default exists here, whereas SourceGrid's AutoSizeMode is a set of flags with further
    /// values such as EnableAutoSize and EnableStretch.
    /// </summary>
    public enum AutoSizeMode { Default }

    /// <summary>What starts the editor of a cell.</summary>
    [Flags]
    public enum EditableMode { F2Key = 1, SingleClick = 2, AnyKey = 4, Focus = 8 }

    public class SourceGridException : Exception
    {
        public SourceGridException(string message) : base(message) { }
    }

    /// <summary>
    /// A grid that stores no cells: it asks GetCell for each position it paints, edits or clicks.
    /// The first FixedRows rows and FixedColumns columns stay in place while the rest scroll; every
    /// row has the same height.
    /// </summary>
    public abstract class GridVirtual : UserControl
    {
        RowsBase m_rows;
        ColumnsBase m_columns;
        int m_fixedRows, m_fixedColumns;
        int m_firstRow;     // first scrolling row shown under the fixed rows
        int m_hOffset;      // pixels the scrolling columns are moved to the left
        readonly VScrollBar m_vScroll = new VScrollBar { Dock = DockStyle.Right, Visible = false };
        readonly HScrollBar m_hScroll = new HScrollBar { Dock = DockStyle.Bottom, Visible = false, SmallChange = 20 };
        CellContext m_editing;
        CellContext m_hover;
        int m_resizeColumn = -1, m_resizeStartX, m_resizeStartWidth;

        protected GridVirtual()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            Selection = new Selection(this);
            Controller = new CellControllers();
            m_vScroll.ValueChanged += delegate { EndEdit(true); m_firstRow = m_vScroll.Value; Invalidate(); };
            m_hScroll.ValueChanged += delegate { EndEdit(true); m_hOffset = m_hScroll.Value; Invalidate(); };
            Controls.Add(m_vScroll);
            Controls.Add(m_hScroll);
        }

        public int FixedRows
        {
            get { return m_fixedRows; }
            set { m_fixedRows = value; RefreshLayout(); }
        }

        public int FixedColumns
        {
            get { return m_fixedColumns; }
            set { m_fixedColumns = value; RefreshLayout(); }
        }

        public RowsBase Rows
        {
            get { return m_rows ?? (m_rows = CreateRowsObject()); }
        }

        public ColumnsBase Columns
        {
            get { return m_columns ?? (m_columns = CreateColumnsObject()); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Selection Selection { get; private set; }

        /// <summary>Passes each cell event on to the controllers of the cell it concerns.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ControllerBase Controller { get; private set; }

        public GridSelectionMode SelectionMode { get; set; }

        /// <summary>Shown by a ToolTipText controller over a cell whose model gives no text.</summary>
        public string ToolTipText { get; set; }

        protected abstract RowsBase CreateRowsObject();

        protected abstract ColumnsBase CreateColumnsObject();

        public abstract ICellVirtual GetCell(int row, int column);

        public ICellVirtual GetCell(Position position)
        {
            return GetCell(position.Row, position.Column);
        }

        /// <summary>Repaints the rows of the range across the whole width.</summary>
        public void InvalidateRange(Range range)
        {
            int top = RowTop(range.Top);
            Invalidate(Rectangle.FromLTRB(0, top, ClientSize.Width, top + (range.Bottom - range.Top + 1) * RowHeight));
        }

        internal void RefreshLayout()
        {
            UpdateScrollBars();
            Invalidate();
        }

        /// <summary>
        /// Every row has this one height, taken from the font, whereas SourceGrid's rows each keep
        /// a height of their own that can be read and set per row.
        /// </summary>
        int RowHeight
        {
            get { return Font.Height + 6; }
        }

        Rectangle DataArea
        {
            get
            {
                return new Rectangle(0, 0, ClientSize.Width - (m_vScroll.Visible ? m_vScroll.Width : 0),
                    ClientSize.Height - (m_hScroll.Visible ? m_hScroll.Height : 0));
            }
        }

        int FixedHeight
        {
            get { return Math.Min(FixedRows, Rows.Count) * RowHeight; }
        }

        int FixedWidth
        {
            get { return ColumnLeft(Math.Min(FixedColumns, Columns.Count)); }
        }

        int VisibleRows
        {
            get { return Math.Max(1, (DataArea.Height - FixedHeight) / RowHeight); }
        }

        int RowTop(int row)
        {
            return (row < FixedRows ? row : row - m_firstRow) * RowHeight;
        }

        int ColumnLeft(int column)
        {
            int x = 0;
            for (int c = 0; c < column; c++)
                x += Columns.GetWidth(c);
            return column < FixedColumns ? x : x - m_hOffset;
        }

        internal Rectangle CellBounds(Position position)
        {
            return new Rectangle(ColumnLeft(position.Column), RowTop(position.Row), Columns.GetWidth(position.Column), RowHeight);
        }

        IEnumerable<int> VisibleRowIndexes()
        {
            int count = Rows.Count, bottom = DataArea.Bottom;
            for (int r = 0; r < Math.Min(FixedRows, count); r++)
                yield return r;
            for (int r = FixedRows + m_firstRow; r < count && RowTop(r) < bottom; r++)
                yield return r;
        }

        IEnumerable<int> VisibleColumnIndexes()
        {
            int count = Columns.Count, right = DataArea.Right, fixedWidth = FixedWidth;
            for (int c = 0; c < count; c++)
            {
                int left = ColumnLeft(c);
                if (left < right && left + Columns.GetWidth(c) > (c < FixedColumns ? 0 : fixedWidth))
                    yield return c;
            }
        }

        Position HitTest(Point point)
        {
            if (!DataArea.Contains(point))
                return Position.Empty;
            int row = point.Y < FixedHeight ? point.Y / RowHeight : point.Y / RowHeight + m_firstRow;
            int fixedWidth = FixedWidth;
            foreach (int c in VisibleColumnIndexes())
            {
                if ((c < FixedColumns) == (point.X < fixedWidth) && point.X >= ColumnLeft(c) && point.X < ColumnLeft(c) + Columns.GetWidth(c))
                    return row < Rows.Count ? new Position(row, c) : Position.Empty;
            }
            return Position.Empty;
        }

        /// <summary>The column whose right edge in a fixed row is under the point, if its header lets it be resized.</summary>
        int ResizableColumnAt(Point point)
        {
            if (point.Y >= FixedHeight)
                return -1;
            foreach (int c in VisibleColumnIndexes())
            {
                if (Math.Abs(point.X - ColumnLeft(c) - Columns.GetWidth(c)) <= 3)
                {
                    Cells.Virtual.ColumnHeader header = GetCell(point.Y / RowHeight, c) as Cells.Virtual.ColumnHeader;
                    return header != null && header.ResizeEnabled ? c : -1;
                }
            }
            return -1;
        }

        void UpdateScrollBars()
        {
            int dataRows = Math.Max(0, Rows.Count - FixedRows), dataWidth = ColumnLeft(Columns.Count) + m_hOffset - FixedWidth;
            bool vertical = false, horizontal = false;
            // One bar takes room from the other direction, so the second pass sees the first's choice.
            for (int pass = 0; pass < 2; pass++)
            {
                vertical = dataRows * RowHeight > ClientSize.Height - (horizontal ? m_hScroll.Height : 0) - FixedHeight;
                horizontal = dataWidth > ClientSize.Width - (vertical ? m_vScroll.Width : 0) - FixedWidth;
            }
            m_vScroll.Visible = vertical;
            m_hScroll.Visible = horizontal;
            SetScrollBar(m_vScroll, vertical, dataRows, VisibleRows);
            SetScrollBar(m_hScroll, horizontal, dataWidth, DataArea.Width - FixedWidth);
        }

        static void SetScrollBar(ScrollBar bar, bool visible, int total, int page)
        {
            // The value only shrinks first, so it always lies inside the old and the new range.
            bar.Value = visible ? Math.Max(0, Math.Min(bar.Value, total - page)) : 0;
            bar.Maximum = Math.Max(0, total - 1);
            bar.LargeChange = Math.Max(1, page);
        }

        /// <summary>Scrolls the row of the position into view.</summary>
        internal void ShowCell(Position position)
        {
            if (!m_vScroll.Visible || position.Row < FixedRows)
                return;
            int dataRow = position.Row - FixedRows;
            if (dataRow < m_firstRow)
                m_vScroll.Value = dataRow;
            else if (dataRow >= m_firstRow + VisibleRows)
                m_vScroll.Value = Math.Min(m_vScroll.Maximum, dataRow - VisibleRows + 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle area = DataArea;
            int fixedWidth = FixedWidth, fixedHeight = FixedHeight;
            Color selectionColor = ContainsFocus ? Selection.FocusBackColor : Selection.BackColor;
            foreach (int r in VisibleRowIndexes())
                foreach (int c in VisibleColumnIndexes())
                {
                    Position position = new Position(r, c);
                    Rectangle bounds = CellBounds(position);
                    e.Graphics.SetClip(Rectangle.Intersect(bounds, Rectangle.FromLTRB(c < FixedColumns ? 0 : fixedWidth,
                        r < FixedRows ? 0 : fixedHeight, area.Right, area.Bottom)));
                    ICellVirtual cell = GetCell(r, c);
                    if (cell == null)
                        continue;
                    (cell.View ?? Cells.Views.Cell.Default).Draw(new CellContext(this, position, cell), e.Graphics, bounds);
                    if (r >= FixedRows && c >= FixedColumns && Selection.IsSelectedCell(position))
                        using (Brush brush = new SolidBrush(selectionColor))
                            e.Graphics.FillRectangle(brush, bounds);
                }
            // The active cell, or in row mode its whole row, gets the selection border.
            Position active = Selection.ActivePosition;
            if (!active.IsEmpty() && active.Row >= FixedRows && active.Row < Rows.Count && active.Column < Columns.Count && Selection.Border.Width > 0)
            {
                Rectangle bounds = CellBounds(active);
                if (SelectionMode == GridSelectionMode.Row)
                    bounds = Rectangle.FromLTRB(ColumnLeft(FixedColumns), bounds.Top, ColumnLeft(Columns.Count), bounds.Bottom);
                e.Graphics.SetClip(Rectangle.FromLTRB(fixedWidth, fixedHeight, area.Right, area.Bottom));
                using (Pen pen = new Pen(Selection.Border.Color, Selection.Border.Width))
                {
                    pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                    e.Graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                }
            }
            e.Graphics.ResetClip();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RefreshLayout();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            RefreshLayout();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        /// <summary>Focus going elsewhere ends the edit (Mono raises Leave on a focused combo box itself).</summary>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            EndEdit(true);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (m_vScroll.Visible)
                m_vScroll.Value = Math.Max(0, Math.Min(m_vScroll.Maximum - m_vScroll.LargeChange + 1, m_vScroll.Value - e.Delta / 40));
        }

        /// <summary>
        /// A left click makes the cell active and selects it alone; with Ctrl it toggles the cell,
        /// with Shift it selects from the active cell to this one.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            EndEdit(true);
            Focus();
            if (e.Button != MouseButtons.Left)
                return;
            m_resizeColumn = ResizableColumnAt(e.Location);
            if (m_resizeColumn >= 0)
            {
                m_resizeStartX = e.X;
                m_resizeStartWidth = Columns.GetWidth(m_resizeColumn);
                return;
            }
            Position position = HitTest(e.Location);
            if (position.IsEmpty() || position.Row < FixedRows || position.Column < FixedColumns)
                return;
            Position active = Selection.ActivePosition;
            if ((ModifierKeys & Keys.Control) != 0)
            {
                Selection.ActivePosition = position;
                Selection.SelectRange(new Range(position.Row, position.Column, position.Row, position.Column), !Selection.IsSelectedCell(position));
            }
            else if ((ModifierKeys & Keys.Shift) != 0 && !active.IsEmpty())
            {
                Selection.ResetSelection(true);
                Selection.SelectRange(new Range(active.Row, active.Column, position.Row, position.Column), true);
            }
            else
            {
                Selection.Focus(position, true);
                StartEdit(position, EditableMode.SingleClick, null);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_resizeColumn >= 0)
            {
                Columns.SetWidth(m_resizeColumn, Math.Max(8, m_resizeStartWidth + e.X - m_resizeStartX));
                return;
            }
            Cursor = ResizableColumnAt(e.Location) >= 0 ? Cursors.VSplit : Cursors.Default;
            Position position = HitTest(e.Location);
            if (m_hover != null && m_hover.Position.Equals(position))
                return;
            OnMouseLeave(EventArgs.Empty);
            if (!position.IsEmpty())
            {
                m_hover = new CellContext(this, position);
                if (m_hover.Cell != null)
                    Controller.OnMouseEnter(m_hover);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (m_hover != null && m_hover.Cell != null)
                Controller.OnMouseLeave(m_hover);
            m_hover = null;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (m_resizeColumn >= 0)
            {
                m_resizeColumn = -1;
                return;
            }
            Position position = HitTest(e.Location);
            if (!position.IsEmpty())
            {
                CellContext context = new CellContext(this, position);
                if (context.Cell != null)
                    Controller.OnMouseUp(context, e);
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right:
                case Keys.PageUp: case Keys.PageDown: case Keys.Home: case Keys.End:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>F2 edits the active cell; the arrow and page keys move it.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            Position active = Selection.ActivePosition;
            if (e.KeyCode == Keys.F2)
            {
                StartEdit(active, EditableMode.F2Key, null);
                return;
            }
            int row = active.IsEmpty() ? FixedRows - 1 : active.Row, column = active.IsEmpty() ? FixedColumns : active.Column;
            switch (e.KeyCode)
            {
                case Keys.Up: row--; break;
                case Keys.Down: row++; break;
                case Keys.PageUp: row -= VisibleRows; break;
                case Keys.PageDown: row += VisibleRows; break;
                case Keys.Home: row = FixedRows; break;
                case Keys.End: row = Rows.Count - 1; break;
                case Keys.Left: column--; break;
                case Keys.Right: column++; break;
                default: return;
            }
            row = Math.Max(FixedRows, Math.Min(Rows.Count - 1, row));
            column = Math.Max(FixedColumns, Math.Min(Columns.Count - 1, column));
            if (row >= FixedRows && column >= FixedColumns)
                Selection.Focus(new Position(row, column), true);
            e.Handled = true;
        }

        /// <summary>A typed character opens an AnyKey editor on the active cell with that character.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!char.IsControl(e.KeyChar) && StartEdit(Selection.ActivePosition, EditableMode.AnyKey, e.KeyChar.ToString()))
                e.Handled = true;
        }

        internal bool IsEditing(Position position)
        {
            return m_editing != null && m_editing.Position.Equals(position);
        }

        internal bool StartEdit(Position position, EditableMode trigger, string text)
        {
            if (position.IsEmpty() || position.Row >= Rows.Count || position.Column >= Columns.Count)
                return false;
            return StartEdit(new CellContext(this, position), trigger, text);
        }

        /// <summary>
        /// Opens the cell's editor over the cell, which becomes the active one, when the trigger is one
        /// of its EditableMode (none given: always), unless a controller cancels OnEditStarting. An
        /// open edit ends first.
        /// </summary>
        internal bool StartEdit(CellContext context, EditableMode trigger, string text)
        {
            Cells.Editors.EditorBase editor = context.Cell == null ? null : context.Cell.Editor;
            if (editor == null || (trigger != 0 && (editor.EditableMode & trigger) == 0) || IsEditing(context.Position))
                return false;
            EndEdit(true);
            CancelEventArgs cancel = new CancelEventArgs();
            Controller.OnEditStarting(context, cancel);
            if (cancel.Cancel)
                return false;
            ShowCell(context.Position);
            Selection.ActivePosition = context.Position;
            m_editing = context;
            Control control = editor.BeginEdit(this, context);
            control.Bounds = Rectangle.Intersect(CellBounds(context.Position), DataArea);
            control.Visible = true;
            control.Focus();
            if (text != null)
            {
                control.Text = text;
                if (control is TextBoxBase)
                    ((TextBoxBase)control).SelectionStart = text.Length;
                else if (control is ComboBox)
                    ((ComboBox)control).SelectionStart = text.Length;
            }
            return true;
        }

        /// <summary>Closes the open editor; with keepValue its text goes to the cell's value model.</summary>
        internal void EndEdit(bool keepValue)
        {
            CellContext context = m_editing;
            if (context == null)
                return;
            m_editing = null;
            Cells.Editors.EditorBase editor = context.Cell.Editor;
            if (editor.Control.ContainsFocus)
                Focus();
            editor.Control.Visible = false;
            if (keepValue)
            {
                IValueModel model = context.Cell.Model.Find<IValueModel>();
                if (model != null)
                    model.SetValue(context, editor.GetValue());
            }
            Controller.OnEditEnded(context, EventArgs.Empty);
            Invalidate();
        }
    }

    /// <summary>
    /// The rows of a grid: the subclass says how many there are; all share the grid's row height.
    /// </summary>
    public abstract class RowsBase
    {
        protected RowsBase(GridVirtual grid)
        {
            Grid = grid;
        }

        public GridVirtual Grid { get; private set; }

        public abstract int Count { get; }

        public abstract AutoSizeMode GetAutoSizeMode(int row);

        /// <summary>
        /// Tells the grid that Count may have changed; a grid that lost the active cell's row drops
        /// its selection and active cell.
        /// </summary>
        public void RowsChanged()
        {
            if (Grid.Selection.ActivePosition.Row >= Count)
                Grid.Selection.ResetSelection(false);
            Grid.RefreshLayout();
        }
    }

    public abstract class RowsSimpleBase : RowsBase
    {
        protected RowsSimpleBase(GridVirtual grid) : base(grid) { }
    }

    /// <summary>The columns of a grid: the subclass says how many there are; each keeps its width.</summary>
    public abstract class ColumnsBase
    {
        const int DefaultWidth = 80;
        readonly Dictionary<int, int> m_widths = new Dictionary<int, int>();

        protected ColumnsBase(GridVirtual grid)
        {
            Grid = grid;
        }

        public GridVirtual Grid { get; private set; }

        public abstract int Count { get; }

        public abstract AutoSizeMode GetAutoSizeMode(int column);

        /// <summary>Tells the grid that Count may have changed.</summary>
        public void ColumnsChanged()
        {
            Grid.RefreshLayout();
        }

        public void SetWidth(int column, int width)
        {
            m_widths[column] = width;
            Grid.RefreshLayout();
        }

        internal int GetWidth(int column)
        {
            int width;
            return m_widths.TryGetValue(column, out width) ? width : DefaultWidth;
        }
    }

    public abstract class ColumnsSimpleBase : ColumnsBase
    {
        protected ColumnsSimpleBase(GridVirtual grid) : base(grid) { }
    }
}
