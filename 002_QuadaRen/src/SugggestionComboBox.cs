/*
 * A combo-box editor whose list is replaced with the current row's suggestions whenever editing
 * starts.
 */
using System;
using System.Windows.Forms;
using SourceGrid;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells;
using SourceGrid.Cells.Models;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Views;
using Text2GoLib.Models;

namespace QuadaRen
{
    public class SugggestionComboBox : SourceGrid.Cells.Editors.ComboBox
    {
        public SugggestionComboBox(Type p_Type)
            : base(p_Type)
        { }

        protected override void OnStartingEdit(SourceGrid.CellContext cellContext, Control editorControl)
        {
            PronunciationGrid grid = (PronunciationGrid)cellContext.Grid;
            IListModel fullArray = grid.TheArray;
            PronCheckEntry checkEntry = (PronCheckEntry)fullArray[cellContext.Position.Row - cellContext.Grid.FixedRows];
            // The list is set before the base call, so the base class sets up the control with
            // this row's suggestions.
            this.StandardValues = checkEntry.Suggestions;

            base.OnStartingEdit(cellContext, editorControl);
        }
    }
}
