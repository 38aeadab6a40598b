/*
 * The members of CheckPronunciationDlg that the original-word menu (OriginalWordMenu) calls, and
 * the two enums it passes. Every action works on the selected rows, except where it says the
 * active row.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using SourceGrid;
using Text2GoServerLib.TextTransform;

namespace QuadaRen
{
    public enum PronConversionMode { PhoneticEditing, ConvertNormal, ConvertExact }

    public enum PronWordAction { Recheck, DeleteFromText, RemoveFromPronList }

    public partial class CheckPronunciationDlg
    {
        /// <summary>
        /// PhoneticEditing while a grid cell is being edited, ConvertExact while the listed words
        /// are being spoken one by one, ConvertNormal otherwise.
        /// </summary>
        internal PronConversionMode ConversionMode()
        {
            Position active = _grid.Selection.ActivePosition;
            if (!active.IsEmpty() && new CellContext(_grid, active).IsEditing())
                return PronConversionMode.PhoneticEditing;
            return IntegrationState == WordListIntegrator.IntegrationState.Running
                ? PronConversionMode.ConvertExact : PronConversionMode.ConvertNormal;
        }

        internal PronCheckEntry EntryAt(int gridRowIndex)
        {
            return GetEntryFromIndex(gridRowIndex);
        }

        /// <summary>
        /// One line per selected entry: its word, state, verdict and correction, tab-separated.
        /// </summary>
        internal void CopyToClipboard()
        {
            StringBuilder text = new StringBuilder();
            foreach (PronCheckEntry entry in GetSelectedEntries())
                if (entry != null)
                    text.Append(entry.OriginalWord).Append('\t').Append(entry.State).Append('\t').Append(entry.NewState)
                        .Append('\t').Append(entry.Correction != null ? entry.Correction.NewWord : "").Append("\r\n");
            if (text.Length > 0)
                Clipboard.SetText(text.ToString());
        }

        /// <summary>
        /// Switches each selected entry between the dictionary's own pronunciation (Correct) and
        /// its correction (Incorrect); an entry without a correction can only take the first.
        /// </summary>
        internal void EditSwitchPron()
        {
            List<PronCheckEntry> entries = GetSelectedEntries();
            foreach (PronCheckEntry entry in entries)
                entry.NewState = entry.NewState == PronNewState.Correct && entry.Correction != null
                    ? PronNewState.Incorrect : PronNewState.Correct;
            _fm.NotifyItemsChanged(entries);
        }

        /// <summary>
        /// Speaks the active row's word with the voice chosen in the dialog.
        /// </summary>
        internal void CheckWord()
        {
            PronCheckEntry entry = _grid.Selection.ActivePosition.IsEmpty() ? null : GetEntryFromIndex(_grid.Selection.ActivePosition.Row);
            if (entry != null)
                PronunciationCheckerWithCancel.SpeakEntry(_localServer, (string)_cmbVoiceSelect.SelectedItem, entry);
        }

        internal void CheckAllWords()
        {
            CheckWholeDoc();
        }

        /// <summary>
        /// Recheck drops the user's verdict and correction changes, so the entry stands as the
        /// check found it. DeleteFromText takes the entries out of this check's list only;
        /// RemoveFromPronList also takes their stored corrections and good-word marks out of the
        /// pronunciation server.
        /// </summary>
        internal void EditWord(PronWordAction action)
        {
            List<PronCheckEntry> entries = GetSelectedEntries();
            switch (action)
            {
                case PronWordAction.Recheck:
                    foreach (PronCheckEntry entry in entries)
                    {
                        entry.Correction = entry.OriginalCorrection != null ? new PronEntry(entry.OriginalCorrection) : null;
                        entry.NewState = entry.State == PronCheckState.CorrectedPron ? PronNewState.Incorrect
                            : entry.State == PronCheckState.CorrectPron ? PronNewState.Correct : PronNewState.Unchecked;
                    }
                    _fm.NotifyItemsChanged(entries);
                    break;
                case PronWordAction.RemoveFromPronList:
                    SaveNow(WordListIntegrator.GridSaveCmd.PurgeSelection);
                    _lm.RemoveRange(entries);
                    break;
                case PronWordAction.DeleteFromText:
                    _lm.RemoveRange(entries);
                    break;
            }
        }

        /// <summary>
        /// Gives the active row's entry the verdict state and opens the editor on its correction.
        /// </summary>
        internal void EditEntry(PronNewState state)
        {
            Position active = _grid.Selection.ActivePosition;
            PronCheckEntry entry = active.IsEmpty() ? null : GetEntryFromIndex(active.Row);
            if (entry == null)
                return;
            entry.NewState = state;
            _fm.NotifyItemChanged(entry);
            new CellContext(_grid, new Position(active.Row, _grid.FixedColumns + 1)).StartEdit();
        }

        internal void EditMarkEntry(PronNewState state)
        {
            ChangeAllSelectedTo(state);
        }
    }
}
