/*
 * The check dialog's search box (Ctrl+K), shown beside its grid. Find Next selects the next listed
 * word, after the active row and wrapping round, that contains the search text in any letter case;
 * Select All selects every such word; Speak says the active row's word with the dialog's voice.
 * An edit open in the grid is ended first, without keeping it, so the selection can move.
 */
using System;
using System.Windows.Forms;
using SourceGrid;
using Text2GoLib.Models;

namespace QuadaRen
{
    public class PronCheckFilterDlg : Form
    {
        private readonly Text2GoLocalServer mServer;
        private readonly WordListIntegrator mWli;
        private readonly FilteredListModel<PronCheckEntry> mList;
        private readonly PronunciationGrid mGrid;
        private readonly string mVoice;
        private readonly TextBox txtFind = new TextBox();
        private readonly Label lblResult = new Label();

        /// <summary>
        /// The dialog keeps references to the check dialog's integrator, filtered list and grid and
        /// does not own them; list index i is shown on grid row FixedRows + i, which every handler
        /// below relies on.
        /// </summary>
        public PronCheckFilterDlg(Text2GoLocalServer server, WordListIntegrator wli,
                                  FilteredListModel<PronCheckEntry> list, PronunciationGrid grid, string voice)
        {
            mServer = server;
            mWli = wli;
            mList = list;
            mGrid = grid;
            mVoice = voice;

            Text = "Find Words";
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;

            Label lblFind = new Label();
            lblFind.Text = "Find:";
            lblFind.SetBounds(12, 15, 40, 18);
            txtFind.SetBounds(56, 12, 200, 20);
            Button btnNext = NewButton("Find Next", 12, onFindNextClick);
            Button btnAll = NewButton("Select All", 98, onSelectAllClick);
            Button btnSpeak = NewButton("Speak", 184, onSpeakClick);
            Button btnClose = NewButton("Close", 270, null);
            btnClose.DialogResult = DialogResult.Cancel;
            lblResult.SetBounds(12, 76, 330, 18);
            Controls.AddRange(new Control[] { lblFind, txtFind, btnNext, btnAll, btnSpeak, btnClose, lblResult });
            AcceptButton = btnNext;
            CancelButton = btnClose;
        }

        private Button NewButton(string text, int x, EventHandler onClick)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(x, 42, 80, 23);
            if (onClick != null)
                button.Click += onClick;
            return button;
        }

        /// <summary>
        /// An empty search box matches nothing, and an entry without a word is skipped; the
        /// comparison follows the current culture's case rules.
        /// </summary>
        private bool IsMatch(int index)
        {
            string word = mList[index].OriginalWord;
            return txtFind.Text.Length > 0 && word != null
                && word.IndexOf(txtFind.Text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private void onFindNextClick(object sender, EventArgs e)
        {
            mWli.CancelEditing();
            Position active = mGrid.Selection.ActivePosition;
            // start is the list index just after the active row. With FixedRows 1 and active row
            // 3, the active entry is index 2 and the search begins at 3.
            int start = active.IsEmpty() ? 0 : active.Row - mGrid.FixedRows + 1;
            for (int step = 0; step < mList.Count; step++)
            {
                // The modulo wraps the search round, so the active row is checked last: with 5
                // entries and start 3, the indexes visited are 3, 4, 0, 1, 2. When the active row
                // is the last entry, start equals Count and the search begins at 0. Math.Max turns
                // a negative start, from an active header row above the row before the first
                // entry, into 0. An empty list skips the loop and shows the not-found text.
                int index = (Math.Max(0, start) + step) % mList.Count;
                if (IsMatch(index))
                {
                    // Only the first data column of the found row is focused, using the same row
                    // mapping as above.
                    mGrid.Selection.Focus(new Position(mGrid.FixedRows + index, mGrid.FixedColumns), true);
                    lblResult.Text = mList[index].OriginalWord;
                    return;
                }
            }
            lblResult.Text = "No listed word contains that text.";
        }

        private void onSelectAllClick(object sender, EventArgs e)
        {
            mWli.CancelEditing();
            // The old selection is dropped first, so only matching rows remain selected
            // afterwards.
            mGrid.Selection.ResetSelection(false);
            int found = 0;
            for (int index = 0; index < mList.Count; index++)
                if (IsMatch(index))
                {
                    // Each match is a one-cell range in the first data column. It is repainted so
                    // the new selection shows at once.
                    Range row = new Range(mGrid.FixedRows + index, mGrid.FixedColumns, mGrid.FixedRows + index, mGrid.FixedColumns);
                    mGrid.Selection.SelectRange(row, true);
                    mGrid.InvalidateRange(row);
                    found++;
                }
            lblResult.Text = found + " words selected.";
        }

        private void onSpeakClick(object sender, EventArgs e)
        {
            Position active = mGrid.Selection.ActivePosition;
            // A header row gives a negative index and speaks nothing; the upper bound check covers
            // rows past the list.
            int index = active.IsEmpty() ? -1 : active.Row - mGrid.FixedRows;
            if (index >= 0 && index < mList.Count)
                PronunciationCheckerWithCancel.SpeakEntry(mServer, mVoice, mList[index]);
        }
    }
}
