/*
 * Pairs a column's header cell with the data cell it hands out for every row.
 */
namespace QuadaRen
{
    internal class PronPropGridColumn
    {
        internal PronPropGridColumn(SourceGrid.Cells.ICellVirtual headerCell, SourceGrid.Cells.ICellVirtual cell)
        {
            m_HeaderCell = headerCell;
            m_Cell = cell;
        }

        internal SourceGrid.Cells.ICellVirtual HeaderCell
        {
            get { return m_HeaderCell; }
        }

        /// <summary>
        /// Subclasses override this to choose a cell for each row.
        /// </summary>
        internal virtual SourceGrid.Cells.ICellVirtual GetCell(PronunciationGrid grid, int p_iRow, int p_iCol)
        {
            return m_Cell;
        }

        private SourceGrid.Cells.ICellVirtual m_HeaderCell;
        private SourceGrid.Cells.ICellVirtual m_Cell;
    }
}
