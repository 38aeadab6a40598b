/*
 * Builds a row's tooltip from its entry: the word, its translated state and new state, its
 * occurrence count and length, and a hyphenation note.
 */
using System;
using System.Text;
using SourceGrid.Cells.Models;
using System.Windows.Forms;
using Text2GoLib.Models;

namespace QuadaRen
{
    internal class GridVirtualToolTipTextModel : IModel, IToolTipText
    {
        #region IToolTipText Members

        public string GetToolTipText(SourceGrid.CellContext cellContext)
        {
            PronunciationGrid grid = (PronunciationGrid) cellContext.Grid;
            IListModel fullArray = grid.TheArray;
            PronCheckEntry checkEntry = (PronCheckEntry)fullArray[cellContext.Position.Row - cellContext.Grid.FixedRows];
            // The note appears only for a compound word with at least one suggestion, and it uses
            // the first suggestion.
            string hyphenated = (checkEntry.IsCompoundWord && checkEntry.Suggestions.Count > 0) ? 
                string.Format(Properties.Resources.Hyphenated, checkEntry.Suggestions[0]) : string.Empty;
            // Each enum value is first formatted into a resource key, then looked up.
            // ResourceManager.GetString returns null for a key it lacks.
            string state = string.Format(Properties.Resources.State, checkEntry.State);
            string newState = string.Format(Properties.Resources.NewState, checkEntry.NewState);
            return string.Format(Properties.Resources.TextOccursTimes,
                checkEntry.OriginalWord,
                Properties.Resources.ResourceManager.GetString(state), // this enum must be translated
                Properties.Resources.ResourceManager.GetString(newState), // this enum must be translated
                checkEntry.Count,
                checkEntry.OriginalWord.Length, 
                hyphenated);
        }

        #endregion
    }
}
