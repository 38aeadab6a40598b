/*
 * Builds the word column, which picks one of four prebuilt cells for each row from the entry's
 * state, and the models that read and write the entry's words. Editing the corrected word creates,
 * updates or clears the entry's Correction and moves its NewState. When the state changes, a
 * value-changed notification goes to the cell to the left, where the status icon is expected.
 */
using System;
using System.ComponentModel;

using System.Windows.Forms ;
using SourceGrid.Cells.Models;
using SourceGrid.Cells.Virtual;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using Text2GoServerLib.TextTransform;

namespace QuadaRen
{
    /// <summary>
    /// The four cells are built once and shared by all rows; row data arrives through the models
    /// only when a cell is drawn or edited.
    /// </summary>
    internal class FullCheckPropGridColumn : PronPropGridColumn
    {
        private SourceGrid.Cells.ICellVirtual m_EditableCell;
        private SourceGrid.Cells.ICellVirtual m_NewWordCell;
        private SourceGrid.Cells.ICellVirtual m_NonEditableCell;
        private SourceGrid.Cells.ICellVirtual m_IncorrectPronCellRead;

        internal FullCheckPropGridColumn()
            : base(new NamedColumnHeader("Original Word"), null)
        {
            // One combo editor serves every row that has suggestions, and it reloads its list each
            // time an edit starts.
            SourceGrid.Cells.Editors.ComboBox suggestions = new SugggestionComboBox(typeof(string));
            suggestions.EditableMode = SourceGrid.EditableMode.F2Key | SourceGrid.EditableMode.SingleClick | SourceGrid.EditableMode.AnyKey | SourceGrid.EditableMode.Focus;

            m_EditableCell = new CellVirtual();
            m_EditableCell.Model.AddModel(new CorrectedPronWordModel());
            m_EditableCell.Editor = suggestions;
            m_EditableCell.View = SourceGrid.Cells.Views.Cell.Default;
            
            SourceGrid.Cells.Editors.TextBox txtEditor = new SourceGrid.Cells.Editors.TextBox(typeof(string));
            txtEditor.EditableMode = SourceGrid.EditableMode.F2Key | SourceGrid.EditableMode.SingleClick | SourceGrid.EditableMode.AnyKey | SourceGrid.EditableMode.Focus;
            m_NewWordCell = new CellVirtual();
            m_NewWordCell.Model.AddModel(new CorrectedPronWordModel());
            m_NewWordCell.Editor = txtEditor ;
            m_NewWordCell.AddController(new NewWordController()) ;

            // No editor is set, so the correction is shown but cannot be edited.
            m_NonEditableCell = new CellVirtual();
            m_NonEditableCell.Model.AddModel(new CorrectedPronWordModel());

            // This cell shows the entry's original word, not its correction.
            m_IncorrectPronCellRead = new CellVirtual();
            m_IncorrectPronCellRead.Model.AddModel(new OriginalWordModel());
        }
        
        /// <summary>
        /// Decision order: Misspelt goes to the suggestions combo, and CorrectPron shows the
        /// original word. For any other state, a non-editable OriginalCorrection wins over
        /// suggestions, and a free-text cell is the fallback. Example: state New, no
        /// OriginalCorrection and zero suggestions gives m_NewWordCell.
        /// </summary>
        internal override SourceGrid.Cells.ICellVirtual GetCell(PronunciationGrid grid, int p_iRow, int p_iCol)
        {
            PronCheckEntry checkEntry = (PronCheckEntry) grid.TheArray[p_iRow - grid.FixedRows];
            // A null entry returns null, and PronunciationGrid.GetCell turns that into the blank
            // header.
            if (checkEntry == null)
                return null;
            switch (checkEntry.State)
            {
                    case PronCheckState.Misspelt:
                        return m_EditableCell ;
                    case PronCheckState.CorrectPron:
                        return m_IncorrectPronCellRead;
                    default:
                        if (checkEntry.OriginalCorrection != null && ! checkEntry.OriginalCorrection.IsEditable)
                            return m_NonEditableCell;
                        if (checkEntry.Suggestions != null && checkEntry.Suggestions.Count > 0)
                            return m_EditableCell;
                        return m_NewWordCell;
            }
        }
    }

    internal class OriginalWordModel : ArrayValueModel
    {
        internal override object GetValue(SourceGrid.CellContext cellContext, PronCheckEntry checkEntry)
        {
            return checkEntry.OriginalWord;
        }

        internal override bool SetValue(SourceGrid.CellContext cellContext, PronCheckEntry checkEntry, object p_Value)
        {
            string sParsingInformation = (string) p_Value;

            bool bModifyed = false;
            // This returns true only when the text really differs, so NotifyItemChanged is not
            // raised for an edit with no effect.
            if (checkEntry.OriginalWord != sParsingInformation)
            {
                bModifyed = true;
                checkEntry.OriginalWord = sParsingInformation;
            }
            return bModifyed;
        }
    }

    internal class CorrectedPronWordModel : ArrayValueModel
    {
        internal override object GetValue(SourceGrid.CellContext cellContext, PronCheckEntry checkEntry)
        {
            // With no correction the cell shows an empty string rather than null.
            if ( checkEntry.Correction == null)
                return string.Empty;
            return checkEntry.Correction.NewWord;
        }

        internal override bool SetValue(SourceGrid.CellContext cellContext, PronCheckEntry checkEntry, object p_Value)
        {
            string sParsingInformation = (string)p_Value;
            // The old value is null when there is no correction. An empty input still counts as a
            // change, then clears the correction and sets Unchecked.
            string sOldParsingInformation = checkEntry.Correction != null ? checkEntry.Correction.NewWord : null;

            bool bModified = false;
            if (sOldParsingInformation != sParsingInformation)
            {
                bModified = true;
                PronNewState newState = checkEntry.NewState;
                if (string.IsNullOrEmpty(sParsingInformation))
                {
                    checkEntry.Correction = null;
                    newState = PronNewState.Unchecked;
                }
                else
                {
                    // The first correction copies DefaultPronEntry and then takes this entry's
                    // original word, which ties the correction to this row.
                    if (checkEntry.Correction == null)
                    {
                        PronunciationGrid theGrid = (PronunciationGrid)cellContext.Grid;
                        checkEntry.Correction = new PronEntry(theGrid.DefaultPronEntry);
                        checkEntry.Correction.OriginalWord = checkEntry.OriginalWord;
                    }
                    checkEntry.Correction.NewWord = sParsingInformation;
                    newState = PronNewState.Incorrect;
                }
                // Only an actual change of state is written and announced, so repeated edits leave
                // the status cell untouched.
                if (newState != checkEntry.NewState)
                {
                    checkEntry.NewState = newState;
                    if (cellContext.Grid != null)
                    {
                        // update status cell
                        SourceGrid.Position position = new SourceGrid.Position(cellContext.Position.Row, cellContext.Position.Column - 1);
                        // The status cell is assumed to sit in the column immediately left of this
                        // one. Its cell is fetched from the grid for that position.
                        cellContext.Grid.Controller.OnValueChanged(new SourceGrid.CellContext(cellContext.Grid, position, cellContext.Grid.GetCell(position)),
                            EventArgs.Empty);
                    }
                }
            }
            return bModified;
        }
    }
}
