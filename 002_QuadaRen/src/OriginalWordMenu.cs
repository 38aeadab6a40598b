/*
 * Supplies the right-click menu and the edit rules for the original-word column of a
 * PronunciationGrid. The constructor builds one ContextMenuStrip whose items each forward to a
 * method on the CheckPronunciationDlg. OnMouseUp retitles and enables items for the clicked row
 * before showing the menu. OnEditStarting lets only entries in the New state be edited.
 * OnEditEnded takes the edited entry out of the source list and adds it back only if its trimmed
 * word is non-empty and not already listed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using SourceGrid;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Views;
using Resources=QuadaRen.Properties.Resources;
using Text2GoLib.Models;

namespace QuadaRen
{
  public class OriginalWordMenu : ControllerBase
  {
    /// <summary>
    /// One menu instance is built once and reused on every right-click; only its items' text, image
    /// and Enabled flags change between openings.
    /// </summary>
    private readonly ContextMenuStrip m_wordMenu = new ContextMenuStrip();

    /// <summary>
    /// These items are kept in fields because OnMouseUp retitles or enables them per row; the other
    /// items are created inline and never change after construction.
    /// </summary>
    ToolStripItem copyMenuItem;
    ToolStripItem checkWord;
    ToolStripItem checkAllWords;
    ToolStripItem correctMenuItem;
    ToolStripItem incorrectMenuItem;
    ToolStripItem uncheckMenuItem;
    ToolStripItem switchPronMenu;

    CheckPronunciationDlg pronDlg;
    /// <summary>
    /// List that OnEditEnded removes the edited entry from and re-adds it to, while rows themselves
    /// are read through the grid's TheArray.
    /// </summary>
    IListModel sourceList;

    public OriginalWordMenu(CheckPronunciationDlg pronDlg,
      IListModel sourceList)
    {
      this.pronDlg = pronDlg;
      this.sourceList = sourceList;

      copyMenuItem = new ToolStripMenuItem(
        "Copy Annotated Content to Clipboard", Resources.i24,
        new EventHandler(copyToClipboardMenu), Keys.Control | Keys.K);
      m_wordMenu.Items.Add(copyMenuItem);
      m_wordMenu.Items.Add(new ToolStripSeparator());
      m_wordMenu.Items.Add(new ToolStripMenuItem("Edit Pronunciation",
        Resources.i27, new EventHandler(HandleEditPron), Keys.Control | Keys.A));
      
      switchPronMenu = new ToolStripMenuItem("Switch to dictionary pronunciation",
        null, new EventHandler(HandleSwitchPronMenu), Keys.Control | Keys.B);
      m_wordMenu.Items.Add(switchPronMenu);
      
      m_wordMenu.Items.Add(new ToolStripMenuItem("Edit Sentence", Resources.i29,
        new EventHandler(HandleEditSentence), Keys.Control | Keys.I));
      m_wordMenu.Items.Add(new ToolStripSeparator());
      correctMenuItem = new ToolStripMenuItem("Mark Pronunciation as Good",
        Resources.i32, new EventHandler(correctWordMenu), Keys.Control | Keys.T);
      incorrectMenuItem = new ToolStripMenuItem("Mark Pronunciation as Bad",
        Resources.i33, new EventHandler(incorrectWordMenu), Keys.Control | Keys.W);
      uncheckMenuItem = new ToolStripMenuItem("Mark Pronunciation as Untested",
        Resources.i34, new EventHandler(uncheckWordMenu), Keys.Control | Keys.R);
      m_wordMenu.Items.Add(correctMenuItem);
      m_wordMenu.Items.Add(incorrectMenuItem);
      m_wordMenu.Items.Add(uncheckMenuItem);
      m_wordMenu.Items.Add(new ToolStripSeparator());
      m_wordMenu.Items.Add(new ToolStripMenuItem("Permanently Remove This Word",
        Resources.i37, new EventHandler(RemoveFromList), Keys.Control | Keys.S));
      m_wordMenu.Items.Add(new ToolStripMenuItem("Delete This Word From Input Text Only",
        Resources.i38, new EventHandler(deleteWordMenu), Keys.Control | Keys.D));
      m_wordMenu.Items.Add(new ToolStripMenuItem("Recheck This Word",
        Resources.i39, new EventHandler(checkWordMenu), Keys.Control | Keys.F));
      checkWord = new ToolStripMenuItem("Check This Word using Text2Go",
        Resources.i40, new EventHandler(HandleCheckWordPron), Keys.Control | Keys.P);
      checkAllWords = new ToolStripMenuItem(SharedProperties.CheckAllWordsMenuText,
        Resources.i41, new EventHandler(HandleCheckAllWordsPron), Keys.Control | Keys.Q);
      m_wordMenu.Items.Add(checkWord);
      m_wordMenu.Items.Add(checkAllWords);
    }

    public override void OnMouseUp(SourceGrid.CellContext sender, MouseEventArgs e)
    {
      base.OnMouseUp(sender, e);

      if (e.Button == MouseButtons.Right)
      {
        // Outside phonetic editing the single-word check keeps its long label and is enabled only
        // in ConvertNormal mode; in phonetic editing it gets a short label and is always enabled.
        if (pronDlg.ConversionMode() != PronConversionMode.PhoneticEditing)
        {
          checkWord.Text = "Check This Word using Text2Go";
          checkWord.Enabled = pronDlg.ConversionMode() == PronConversionMode.ConvertNormal;
        }
        else
        {
          checkWord.Text = "Check Word";
          checkWord.Enabled = true;
        }
        // Checking all words is blocked only in ConvertExact mode.
        checkAllWords.Enabled = pronDlg.ConversionMode() != PronConversionMode.ConvertExact;
        // Moves focus to the clicked cell when it is not already selected, so a right-click on an
        // unselected row makes that row current before the menu opens.
        if (!sender.Grid.Selection.IsSelectedCell(sender.Position))
          sender.Grid.Selection.Focus(sender.Position, true);

        // When no entry is found for the row, the switch item's label and image and the four edit
        // items' Enabled flags keep whatever the previous opening set.
        PronCheckEntry entry = pronDlg.EntryAt(sender.Position.Row);
        if (entry != null)
        {
          // The localized state name is looked up by a key built from the enum name: an entry in
          // the CorrectPron state uses key state_CorrectPron, and its text fills the label as
          // Switch to <that text> pronunciation.
          string key = "state_" + entry.State;
          switchPronMenu.Text = String.Format("Switch to {0} pronunciation",
            Resources.ResourceManager.GetString(key));
          // States not listed in the switch leave the image null, so the item shows no icon.
          Image image = null;
          switch (entry.State)
          {
            case PronCheckState.CorrectedPron:
              image = Resources.error;
              break;
            case PronCheckState.CorrectlySpelt:
              image = Resources.check;
              break;
            case PronCheckState.CorrectPron:
              image = Resources.correct;
              break;
            case PronCheckState.Misspelt:
              image = Resources.incorrect;
              break;
            case PronCheckState.New:
              image = Resources.question;
              break;
          }
          switchPronMenu.Image = image;

          // Copy and the three marking items are disabled together when the entry has a correction
          // that is not editable; an entry with no correction keeps them enabled.
          bool enabled = entry.Correction == null || entry.Correction.IsEditable;
          copyMenuItem.Enabled = enabled;
          uncheckMenuItem.Enabled = enabled;
          correctMenuItem.Enabled = enabled;
          incorrectMenuItem.Enabled = enabled;
        }
        // The menu is shown at the mouse position, which MouseEventArgs gives relative to the grid
        // control.
        m_wordMenu.Show(sender.Grid, new Point(e.X, e.Y));
      }
    }

    private void copyToClipboardMenu(Object sender, EventArgs e)
    {
      pronDlg.CopyToClipboard();
    }

    private void HandleSwitchPronMenu(object sender, EventArgs e)
    {
      pronDlg.EditSwitchPron();
    }

    private void HandleCheckWordPron(object sender, EventArgs args)
    {
      pronDlg.CheckWord();
    }

    private void HandleCheckAllWordsPron(object sender, EventArgs args)
    {
      pronDlg.CheckAllWords();
    }

    /// <summary>
    /// Recheck, delete-from-text and remove-from-list all go through EditWord and differ only in
    /// the action passed.
    /// </summary>
    private void checkWordMenu(Object m_sender, EventArgs e)
    {
      pronDlg.EditWord(PronWordAction.Recheck);
    }

    private void HandleEditPron(Object sender, EventArgs e)
    {
      pronDlg.EditEntry(PronNewState.Unchecked);
    }

    /// <summary>
    /// Edits the sentence through the same EditEntry call as the pronunciation editor, passing the
    /// Incorrect state where that one passes Unchecked.
    /// </summary>
    private void HandleEditSentence(Object sender, EventArgs e)
    {
      pronDlg.EditEntry(PronNewState.Incorrect);
    }

    /// <summary>
    /// The three marking handlers share EditMarkEntry and differ only in the target state.
    /// </summary>
    private void correctWordMenu(Object sender, EventArgs e)
    {
      pronDlg.EditMarkEntry(PronNewState.Correct);
    }

    private void incorrectWordMenu(Object sender, EventArgs e)
    {
      pronDlg.EditMarkEntry(PronNewState.Incorrect);
    }

    private void uncheckWordMenu(Object sender, EventArgs e)
    {
      pronDlg.EditMarkEntry(PronNewState.Unchecked);
    }

    private void deleteWordMenu(Object sender, EventArgs e)
    {
      pronDlg.EditWord(PronWordAction.DeleteFromText);
    }

    private void RemoveFromList(Object sender, EventArgs e)
    {
      pronDlg.EditWord(PronWordAction.RemoveFromPronList);
    }

    public override void OnEditStarting(SourceGrid.CellContext sender, CancelEventArgs e)
    {
      // don't let the user modify the ORIGINAL WORD, that would just confuse
      // things
      sender.Cell.View.BackColor = Color.White;
      // Grid row minus fixed header rows gives the list index: with one fixed row, grid row 3 is
      // entry 2.
      IListModel pronList
        = ((PronunciationGrid)sender.Grid).TheArray;
      PronCheckEntry entry =
        (PronCheckEntry)pronList[sender.Position.Row - sender.Grid.FixedRows];
      // Only entries still in the New state may be edited; for any other state the edit is
      // cancelled and the base handler is skipped. The white background above is set on every
      // attempt, cancelled or not.
      if (entry.State != PronCheckState.New)
        e.Cancel = true;
      else
        base.OnEditStarting(sender, e);
    }

    public override void OnEditEnded(SourceGrid.CellContext sender, EventArgs e)
    {
      base.OnEditEnded(sender, e);
      IListModel pronList
        = ((PronunciationGrid)sender.Grid).TheArray;
      // when the display changes, e.g. when corrections are clicked, modifications
      // to the display rows must be mapped to changes in the pronList, but if
      // display rows are removed and others become "empty" then display rows can have
      // no corresponding row in pronList... do this:
      // 1. remove entry from pronList at view.Row
      // 2. validate the reading (trim whitespace) of entry that was at view.Row. If
      //    new value is empty, you're done
      // 3. if there's already the same original word in the pronList, stop, you're done
      // 4. if this is clear, add the entry back into the source list
      int idx = sender.Position.Row - sender.Grid.FixedRows;
      // The entry is read before it is removed, so it stays in hand after leaving sourceList and
      // can be re-added.
      PronCheckEntry entry = (PronCheckEntry)pronList[idx];
      sourceList.RemoveAt(idx);

      // don't allow empty rows
      if (!string.IsNullOrEmpty(entry.OriginalWord)) entry.OriginalWord = entry.OriginalWord.Trim();

      // Trimming turns a whitespace-only word into an empty string, so such an entry stays
      // removed, while a word with spaces around cat becomes cat and is re-added.
      if (!string.IsNullOrEmpty(entry.OriginalWord))
      {
        if (sourceList.IndexOf(entry) == -1) // this will also get rid of duplicates
          sourceList.Add(entry);
      }
      // the entry may have moved, so look it up again before moving the cursor around
      int idxInPronList = pronList.IndexOf(entry);
      // IndexOf gives -1 when the entry was not re-added, and then focus stays where it is;
      // otherwise focus goes to the entry's row in the first non-fixed column.
      if (idxInPronList >= 0)
        sender.Grid.Selection.Focus(new Position(sender.Grid.FixedRows + idxInPronList,
          sender.Grid.FixedColumns), true);
    }
  }
}
