// Stand-in for SourceGrid (positions, ranges, the selection and the cell context, written from its
// callers in 002_QuadaRen): which cells are selected, which one is active, and a cell as seen by
// models, views, editors and controllers.
using System;
using System.Collections.Generic;
using System.Drawing;
using SourceGrid.Cells;

namespace SourceGrid
{
    public struct Position
    {
        internal static readonly Position Empty = new Position(-1, -1);

        public Position(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; }

        public int Column { get; }

        public bool IsEmpty()
        {
            return Row < 0 || Column < 0;
        }
    }

    /// <summary>The cells from one corner to the other, both included.</summary>
    public struct Range
    {
        internal readonly int Top, Left, Bottom, Right;

        public Range(int startRow, int startColumn, int endRow, int endColumn)
        {
            Top = Math.Min(startRow, endRow);
            Bottom = Math.Max(startRow, endRow);
            Left = Math.Min(startColumn, endColumn);
            Right = Math.Max(startColumn, endColumn);
        }

        internal bool Contains(Position position)
        {
            return position.Row >= Top && position.Row <= Bottom && position.Column >= Left && position.Column <= Right;
        }

        /// <summary>Adds to pieces the parts of this range that lie outside other.</summary>
        internal void Subtract(Range other, List<Range> pieces)
        {
            if (other.Top > Bottom || other.Bottom < Top || other.Left > Right || other.Right < Left)
            {
                pieces.Add(this);
                return;
            }
            int top = Math.Max(Top, other.Top), bottom = Math.Min(Bottom, other.Bottom);
            if (Top < other.Top)
                pieces.Add(new Range(Top, Left, other.Top - 1, Right));
            if (other.Bottom < Bottom)
                pieces.Add(new Range(other.Bottom + 1, Left, Bottom, Right));
            if (Left < other.Left)
                pieces.Add(new Range(top, Left, bottom, other.Left - 1));
            if (other.Right < Right)
                pieces.Add(new Range(top, other.Right + 1, bottom, Right));
        }
    }

    /// <summary>A set of ranges.</summary>
    public class RangeRegion
    {
        internal readonly List<Range> Ranges;

        internal RangeRegion(IEnumerable<Range> ranges)
        {
            Ranges = new List<Range>(ranges);
        }

        /// <summary>Every row that a range of the region touches, once each, in ascending order.</summary>
        public int[] GetRowsIndex()
        {
            SortedSet<int> rows = new SortedSet<int>();
            foreach (Range range in Ranges)
                for (int row = range.Top; row <= range.Bottom; row++)
                    rows.Add(row);
            int[] result = new int[rows.Count];
            rows.CopyTo(result);
            return result;
        }
    }

    public class RangeRegionChangedEventArgs : EventArgs
    {
        internal RangeRegionChangedEventArgs(RangeRegion addedRange, RangeRegion removedRange)
        {
            AddedRange = addedRange;
            RemovedRange = removedRange;
        }

        public RangeRegion AddedRange { get; private set; }

        public RangeRegion RemovedRange { get; private set; }
    }

    /// <summary>
    /// The selected cells of a grid and its active cell. In row selection mode a range always
    /// spans whole rows. Every change is reported by SelectionChanged.
    /// </summary>
    public class Selection
    {
        readonly GridVirtual m_grid;
        readonly List<Range> m_ranges = new List<Range>();

        internal Selection(GridVirtual grid)
        {
            m_grid = grid;
            ActivePosition = Position.Empty;
            BackColor = Color.FromArgb(60, SystemColors.Highlight);
            FocusBackColor = Color.FromArgb(100, SystemColors.Highlight);
            DevAge.Drawing.RectangleBorder border = new DevAge.Drawing.RectangleBorder();
            border.SetWidth(2);
            border.SetColor(SystemColors.Highlight);
            Border = border;
        }

        public event EventHandler<RangeRegionChangedEventArgs> SelectionChanged;

        public Position ActivePosition { get; internal set; }

        /// <summary>Laid over the selected cells while the grid does not have the focus.</summary>
        public Color BackColor { get; set; }

        /// <summary>Laid over the selected cells while the grid has the focus.</summary>
        public Color FocusBackColor { get; set; }

        /// <summary>Drawn around the active cell (its row in row selection mode).</summary>
        public DevAge.Drawing.RectangleBorder Border { get; set; }

        public RangeRegion GetSelectionRegion()
        {
            return new RangeRegion(m_ranges);
        }

        public bool IsSelectedCell(Position position)
        {
            foreach (Range range in m_ranges)
                if (range.Contains(position))
                    return true;
            return false;
        }

        /// <summary>Deselects every cell; the active cell stays only with keepActivePosition.</summary>
        public void ResetSelection(bool keepActivePosition)
        {
            if (!keepActivePosition)
                ActivePosition = Position.Empty;
            RangeRegion removed = new RangeRegion(m_ranges);
            m_ranges.Clear();
            OnChanged(null, removed);
        }

        /// <summary>Selects the range, or with select false deselects it.</summary>
        public void SelectRange(Range range, bool select)
        {
            if (m_grid.SelectionMode == GridSelectionMode.Row)
                range = new Range(range.Top, 0, range.Bottom, int.MaxValue);
            if (select)
            {
                m_ranges.Add(range);
            }
            else
            {
                List<Range> kept = new List<Range>();
                foreach (Range selected in m_ranges)
                    selected.Subtract(range, kept);
                m_ranges.Clear();
                m_ranges.AddRange(kept);
            }
            RangeRegion changed = new RangeRegion(new[] { range });
            OnChanged(select ? changed : null, select ? null : changed);
        }

        /// <summary>
        /// Makes the cell active and scrolls to it; with resetSelection it becomes the only selected
        /// cell. A cell whose editor has EditableMode.Focus starts editing.
        /// </summary>
        public void Focus(Position position, bool resetSelection)
        {
            if (resetSelection)
                ResetSelection(true);
            ActivePosition = position;
            if (resetSelection)
                SelectRange(new Range(position.Row, position.Column, position.Row, position.Column), true);
            m_grid.ShowCell(position);
            m_grid.Invalidate();
            m_grid.StartEdit(position, EditableMode.Focus, null);
        }

        void OnChanged(RangeRegion added, RangeRegion removed)
        {
            m_grid.Invalidate();
            if (removed != null && removed.Ranges.Count == 0)
                return;
            EventHandler<RangeRegionChangedEventArgs> handler = SelectionChanged;
            if (handler != null)
                handler(m_grid, new RangeRegionChangedEventArgs(added, removed));
        }
    }

    /// <summary>A cell of a grid at a position, as models, views, editors and controllers see it.</summary>
    public class CellContext
    {
        public CellContext(GridVirtual grid, Position position)
            : this(grid, position, grid.GetCell(position))
        {
        }

        public CellContext(GridVirtual grid, Position position, ICellVirtual cell)
        {
            Grid = grid;
            Position = position;
            Cell = cell;
        }

        public GridVirtual Grid { get; private set; }

        public Position Position { get; private set; }

        public ICellVirtual Cell { get; private set; }

        public bool IsEditing()
        {
            return Grid.IsEditing(Position);
        }

        /// <summary>Opens the cell's editor, whatever its EditableMode.</summary>
        public void StartEdit()
        {
            Grid.StartEdit(this, 0, null);
        }

        /// <summary>Closes this cell's editor; with keepValue the edited value is stored.</summary>
        public void EndEdit(bool keepValue)
        {
            if (IsEditing())
                Grid.EndEdit(keepValue);
        }
    }
}
