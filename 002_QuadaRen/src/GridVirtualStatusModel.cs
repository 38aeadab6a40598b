/*
 * Returns the status icon for a row, chosen from the state of the row's PronCheckEntry.
 */
using System.Drawing;
using SourceGrid.Cells.Models;
using Text2GoLib.Models;

namespace QuadaRen
{
    internal class GridVirtualStatusModel : IModel, IImage
    {
        #region IImage Members

        public Image GetImage(SourceGrid.CellContext cellContext)
        {
            PronunciationGrid grid = (PronunciationGrid)cellContext.Grid;
            IListModel fullArray = grid.TheArray;
            PronCheckEntry checkEntry = (PronCheckEntry)fullArray[cellContext.Position.Row - cellContext.Grid.FixedRows];

            // Any state not listed here, including Misspelt, gets the misspelt icon.
            switch (checkEntry.State)
            {
                case PronCheckState.New:
                    return Properties.Resources._new;
                case PronCheckState.CorrectedPron:
                    return Properties.Resources.corrected;
                case PronCheckState.CorrectlySpelt:
                    return Properties.Resources.blank;
                case PronCheckState.CorrectPron:
                    return Properties.Resources.correctPron;
                default:
                    return Properties.Resources.misspelt;
            }
        }

        #endregion
    }
}
