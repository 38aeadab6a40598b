/*
 * Presents every word gathered from the chosen documents, or from the whole session, in a virtual
 * SourceGrid grid bound to a filtered view over a sorted list model. The user marks each entry
 * Correct, Incorrect or Unchecked and edits the properties of its correction. Entries arrive in
 * two batches from the pronunciation server's state-change event, which is posted onto the UI
 * thread. Selection changes build a shared field-difference mask that decides what the correction
 * controls show, and those controls write back to every selected correction. Saving sorts the
 * modified entries into add, remove and update buckets, re-inserts them under their new states and
 * pushes the result to the pronunciation server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SourceGrid;
using Text2GoLib;
using Text2GoLib.Models;
using Text2GoServerLib;
using Text2GoServerLib.TextTransform;
using SR = QuadaRen.Properties.Resources;


namespace QuadaRen
{
    /// <summary>
    /// Provides a UI for checking and correcting a document's pronunciation data 
    /// </summary>
    public partial class CheckPronunciationDlg : Form
    {
    #region Private Members

        #region Data Model

            /// <summary>
            /// Holds every entry whatever the filter, kept in the order that _sorter gives as its
            /// SortPredicate. UpdateWordCounts counts this list rather than the view, so its totals
            /// include entries the filter hides.
            /// </summary>
            SortedListModel < PronCheckEntry > _lm = new SortedListModel < PronCheckEntry > () ;
            /// <summary>
            /// Combines the PronStateFilter flag bits, driven by the Show check boxes, with an
            /// optional dictionary id. A null or empty DictionaryFilter means no dictionary
            /// restriction, which is how Load and UpdateWordCounts test it with IsNullOrEmpty.
            /// </summary>
            PronCheckEntryFilter _filter = new PronCheckEntryFilter() ;
            /// <summary>
            /// Changed at run time by the sort combo (SortBy) and the Ascending check box
            /// (IsAscending).
            /// </summary>
            PronCheckEntrySorter _sorter = new PronCheckEntrySorter() ;

            /// <summary>
            /// The grid is bound to this view, so grid row r shows _fm[r - FixedRows]. The
            /// selection helpers walk this view, so only entries passing the filter are
            /// examined.
            /// </summary>
            FilteredListModel < PronCheckEntry > _fm ;

            /// <summary>
            /// Grid row indices, header offset included, of selected rows whose corrections were
            /// folded into the displayed values. Element 0 supplies the values that
            /// OnSelectionRangeChanged puts into the controls.
            /// </summary>
            List < int > _selectedEntryIndices = new List<int>() ;
            /// <summary>
            /// One bit per correction field, set once two folded corrections differ in that field,
            /// so a set bit means "mixed values" despite the name. The bits this file reads are 1
            /// voice, 2 language variant, 4 vendor, 32 case sensitive, 64 plural forms, 128 type
            /// and 256 dictionary; 511 is all nine low bits set.
            /// </summary>
            int _sameValueFieldMask ;
            /// <summary>
            /// Set when any folded correction is not editable, or when the selection holds rows but
            /// no correction at all. OnSelectionRangeChanged disables every correction control
            /// while it is true.
            /// </summary>
            bool _haveMultipleInvalidatedEntries;
            /// <summary>
            /// True only while OnSelectionRangeChanged pushes values into the controls. Every
            /// control handler returns at once while it is set, so displaying a value never writes
            /// it back into the selected corrections.
            /// </summary>
            bool _ignoreEventHandlers;

        #endregion



        #region Other Private Members

            /// <summary>
            /// Taken from the voice that was current at construction. It supplies the pronunciation
            /// server, the dictionary settings and the language name used in the title.
            /// </summary>
            readonly LanguageTransforms _langTransforms ;
            readonly Text2GoLocalServer _localServer ;
            /// <summary>
            /// An empty list means the whole session: the title then uses WholeSession and
            /// CheckPronunciation receives a null voice name.
            /// </summary>
            readonly List < Text2GoDoc > _docsToCheck ;
            /// <summary>
            /// Wraps InitialisePronServer so that the server's state-change callback can post it to
            /// the form's thread with BeginInvoke.
            /// </summary>
            readonly Updater _uiUpdater ;

            /// <summary>
            /// Records how far the server's lists have been copied into _lm.
            /// HandlePronServerStateChanged compares it with &lt;, so the enum's declaration order
            /// matters.
            /// </summary>
            LoadedLists _loadedLists ;

            /// <summary>
            /// Created in Load, not in the constructor, because it needs the configured grid and
            /// _fm. IntegrationState, SaveNow, CancelEditing and CheckWholeDoc all dereference it,
            /// so they need the form to have loaded.
            /// </summary>
            WordListIntegrator _wli ;

        #endregion

        #endregion

        #region Public Constructor & Destructor

            /// <summary>
            /// Constructor for CheckPronunciationDlg
            /// </summary>
            /// <param name="localServer">The local Text2GoPronServer to use for checking pronunciations</param>
            /// <param name="docsToCheck">The docs to check</param>
            /// <param name="pronCheckStateFilter">Which entries should be hidden</param>
            /// <param name="dictionaryFilter">Which dictionary's corrections should be shown. If null or empty, show all</param>
            public CheckPronunciationDlg ( Text2GoLocalServer localServer,
                                           List < Text2GoDoc > docsToCheck,
                                           PronCheckState pronCheckStateFilter,
                                           string dictionaryFilter )
            {
                // The designer controls must exist before FitToScreen resizes the form and before
                // the fields below reference the combos and grid.
                InitializeComponent ();

                FormUtilities.FitToScreen ( this );
                IntPtr iconHandle = SharedProperties.CheckCurrentMenu.GetHicon () ;
                using ( Icon borrowedIcon = Icon.FromHandle ( iconHandle ) )
                {
                    Icon = (Icon) borrowedIcon.Clone () ;
                }
                if ( Environment.OSVersion.Platform == PlatformID.Win32NT )
                    DestroyIcon ( iconHandle ) ;

                _localServer = localServer ;
                _langTransforms = localServer.LanguageTransformsForCurrentVoice ;
                _docsToCheck = docsToCheck ;

                // The delegate is built once here and reused for every state-change notification.
                _uiUpdater = new Updater ( InitialisePronServer ) ;

                // The sort predicate is attached before the filtered view wraps _lm, so the view
                // sees the list in sorted order from the start.
                _lm.SortPredicate = _sorter;
                _fm = new FilteredListModel < PronCheckEntry > ( _lm ) ;

            //  Filter
                _filter.PronStateFilter = pronCheckStateFilter;
                _filter.DictionaryFilter = dictionaryFilter ;
                // Both filter properties are set before the view receives the filter object.
                _fm.Filter = _filter ;

            //  Dlg Title
                string type = docsToCheck.Count > 0 ? SR.TT.DocSelection : SR.TT.WholeSession ;
                // The second format argument is an empty string for English; otherwise it is
                // LanguageDialect followed by the language name, so only non-English titles name a
                // language.
                Text = String.Format ( SR.TT.CheckPronunciationDlgTitle,
                                       type,
                                       ((_langTransforms.IsEnglish) ? String.Empty : (SR.TT.LanguageDialect + _langTransforms.LanguageName) ) ) ;
            }

            /// <summary>
            /// Disposing components also disposes the ToolTip, because InitializeComponent created
            /// it with components as its container.
            /// </summary>
            protected override void Dispose ( bool disposing )
            {
                if ( disposing && components != null )
                {
                    components.Dispose () ;
                }

                base.Dispose ( disposing ) ;
            }

            [DllImport ( "user32.dll" )]
            static extern bool DestroyIcon ( IntPtr hIcon ) ;

        #endregion

        #region Public Overridable Routines

            /// <summary>
            /// The server raises this event itself, possibly off the UI thread. BeginInvoke queues
            /// _uiUpdater on the form's thread and returns at once, so every change to the list
            /// model and labels happens on the UI thread. FormClosed removes the subscription,
            /// because BeginInvoke on a form whose handle is gone throws.
            /// </summary>
            public void remotePronServerStateChanged ( object sender, EventArgs e )
            {
                BeginInvoke ( _uiUpdater ) ;
            }

        #endregion


        #region Internal Routines

            /// <summary>
            /// Reads _wli, which exists only after Load.
            /// </summary>
            internal WordListIntegrator.IntegrationState IntegrationState
            {
                get { return _wli.GetState () ; }
            }

            /// <summary>
            /// Always resolved through the transforms captured at construction, so it stays the
            /// server for the voice that was current when the dialog opened, even if the voice
            /// combo changes later.
            /// </summary>
            internal PronServer PronunciationServer
            {
                get { return _langTransforms.PronunciationServer ; }
            }

            internal void showSearchDialog ()
            {
                // The search dialog receives the view, the grid and the selected voice, so it
                // operates on the same rows the user sees.
                var prnSearchDialog = new PronCheckFilterDlg ( _localServer, _wli, _fm, _grid, (string) _cmbVoiceSelect.SelectedItem ) ;

                prnSearchDialog.StartPosition = FormStartPosition.Manual ;
                // Places the search dialog beside the grid. At the designer sizes (client 774 by
                // 578, grid right edge 2 + 369 = 371) it starts 371 pixels right of the client
                // origin and is 774 - 371 = 403 pixels wide and 578 high, covering the right-hand
                // panel.
                Point p = PointToScreen ( ClientRectangle.Location ) ;
                p.Offset ( _grid.Right, 0 ) ;
                prnSearchDialog.Location = p ;
                Size size = ClientSize ;
                size.Width -= _grid.Right ;
                prnSearchDialog.Size = size ;

                // Modal: this call returns only when the search dialog closes.
                using ( prnSearchDialog )
                    prnSearchDialog.ShowDialog () ;
            }

            /// <summary>
            /// Selects the contiguous run of rows that begins at the first row in the view with the
            /// same State as the active row. Example with FixedRows 1 and view states [Misspelt,
            /// Misspelt, Corrected, Corrected, Misspelt]: if the active row holds a Corrected
            /// entry, startRow is 2 and endRow is 3, so grid rows 3 to 4 are selected. A later,
            /// separate run of the same state is not included.
            /// </summary>
            internal void SelectCurrentGroup ()
            {
                Position currentPosition = _grid.Selection.ActivePosition;
                // No active cell means there is no reference state.
                if ( currentPosition.IsEmpty () )
                {
                    return;
                }

                PronCheckEntry entry = GetEntryFromIndex ( currentPosition.Row ) ;
                int startRow = -1 ;
                int endRow = -1 ;

                int count = _fm.Count;
                int index;
                // Finds the first index with the reference state. The active entry is itself in
                // the view, so a match is always found when the entry resolves.
                for ( index = 0; index < count; ++index )
                    if ( _fm[ index ].State == entry.State )
                    {
                        startRow = index ;
                        endRow = index ;
                        break ;
                    }

                int index2 = startRow + 1 ;
                // Extends endRow while the state matches and stops at the first different one.
                for ( ; index2 < count; ++index2 )
                {
                    if ( _fm[ index2 ].State != entry.State )
                    {
                        break ;
                    }

                    endRow = index2 ;
                }


                if (startRow == -1)
                {
                    return;
                }

                // The old selection is dropped, so the group replaces it rather than adding to it.
                _grid.Selection.ResetSelection(false);
                // View indices become grid rows by adding FixedRows. The range spans only the
                // first column; the grid is in row-selection mode.
                var selectedRange = new Range(
                                              _grid.FixedRows + startRow,
                                              _grid.FixedColumns,
                                              _grid.FixedRows + endRow,
                                              _grid.FixedColumns
                                             );
                _grid.Selection.SelectRange(selectedRange,true);
                _grid.InvalidateRange ( selectedRange ) ;
            }

            /// <summary>
            /// Selects every run of rows whose NewState equals state, one range per contiguous run.
            /// Example with FixedRows 1 and NewStates [Unchecked, Unchecked, Correct, Unchecked]:
            /// asking for Unchecked selects grid rows 1 to 2 and then grid row 4.
            /// </summary>
            internal void SelectAllFailed ( PronNewState state )
            {
                _grid.Selection.ResetSelection ( false ) ;
                int startRow = -1 ;
                int endRow = -1 ;

                int count = _fm.Count ;
                for ( int index = 0; index < count; ++index )
                {
                    // A matching row opens a run or extends the open one; continue skips the
                    // run-closing code below.
                    if ( _fm[ index ].NewState == state )
                    {
                        if ( startRow == -1 )
                        {
                            startRow = index ;
                        }

                        endRow = index ;
                        continue ;
                    }

                    // The first non-matching row after a run closes it: the run is selected, and
                    // the markers reset so the next match opens a new run.
                    if ( startRow != -1 )
                    {
                        var failedRange = new Range (
                                                      _grid.FixedRows + startRow,
                                                      _grid.FixedColumns,
                                                      _grid.FixedRows + endRow,
                                                      _grid.FixedColumns
                                                     ) ;

                        _grid.Selection.SelectRange ( failedRange, true ) ;
                        _grid.InvalidateRange ( failedRange ) ;

                        startRow = -1 ;
                        endRow = -1 ;
                    }
                }

                // A run that reaches the last row never meets a non-matching row inside the loop,
                // so it is closed here.
                if ( startRow != -1 )
                {
                    var failedRange = new Range (
                                                  _grid.FixedRows + startRow,
                                                  _grid.FixedColumns,
                                                  _grid.FixedRows + endRow,
                                                  _grid.FixedColumns
                                                 ) ;

                    _grid.Selection.SelectRange ( failedRange, true ) ;
                    _grid.InvalidateRange ( failedRange ) ;
                }
            }

            internal void SaveNow ( WordListIntegrator.GridSaveCmd cmd )
            {
                // Any grid edit in progress is cancelled first, so Save works from the stored
                // entry values.
                CancelEditing () ;
                _wli.Reset ( 0 ) ;
                // Selected rows are passed as grid row indices, header offset included. With
                // nothing selected the save command is not issued at all.
                int[ ] selectedIndices = _grid.Selection.GetSelectionRegion ().GetRowsIndex ();
                if ( selectedIndices.GetLength ( 0 ) > 0 )
                {
                    // The voice picked in the Voice combo is passed with the rows.
                    _wli.Save ( selectedIndices, (string) _cmbVoiceSelect.SelectedItem, cmd ) ;
                }
            }

            internal void CancelEditing ()
            {
                _wli.CancelEditing () ;
            }

            /// <summary>
            /// A suspended integration is resumed rather than restarted.
            /// </summary>
            internal void CheckWholeDoc ()
            {
                if ( _wli.GetState () == WordListIntegrator.IntegrationState.Suspended )
                {
                    _wli.Resume () ;
                    return ;
                }

                _wli.Start () ;
            }

            /// <summary>
            /// Applies state as the NewState of every selected entry.
            /// </summary>
            internal void ChangeAllSelectedTo ( PronNewState state )
            {
                List < PronCheckEntry > enumerableSelectedEntries = GetSelectedEntries () ;
                var selectedEntries = new List < PronCheckEntry > ( enumerableSelectedEntries.Count ) ;

                foreach ( PronCheckEntry entry in enumerableSelectedEntries )
                {
                    // Only entries whose NewState actually changes are collected, so the view is
                    // told about real changes only; an empty list is still passed when nothing
                    // changed.
                    if ( entry.NewState != state )
                    {
                        entry.NewState = state ;
                        selectedEntries.Add ( entry ) ;
                    }
                }

                _fm.NotifyItemsChanged ( selectedEntries ) ;
            }

            /// <summary>
            /// Converts a grid row to a view entry. With FixedRows 1, row 0 (the header) gives
            /// index -1 and returns null, row 1 gives _fm[0], and a row at or past FixedRows +
            /// Count returns null.
            /// </summary>
            internal PronCheckEntry GetEntryFromIndex ( int gridRowIndex )
            {
                int internalIndex = gridRowIndex - _grid.FixedRows ;
                if (internalIndex < 0
                    || internalIndex >= _fm.Count )
                {
                    return null ;
                }

                return _fm [ internalIndex ] ;
            }

        #endregion


        #region Private Routines

            /// <summary>
            /// Runs once when the form loads, after the constructor. It configures the grid and the
            /// side controls, sets up the default new-entry correction, wires selection and change
            /// events, creates _wli and finally starts the check that feeds the state-change event.
            /// </summary>
            void CheckPronunciationDlg_Load ( object sender, EventArgs e )
            {
                // Must be None before the server event is subscribed, so that the first
                // notification loads the correct and corrected words.
                _loadedLists = LoadedLists.None ;

                PronServer pronServer = PronunciationServer ;
                // From here the server can post state changes to this form; FormClosed removes the
                // handler.
                pronServer.PronServerStateChanged += remotePronServerStateChanged ;

//              Configure the UI visually
                _grid.BorderStyle = BorderStyle.FixedSingle ;
                // One header row and no fixed columns: GetEntryFromIndex and every range built in
                // this file subtract or add FixedRows on that basis.
                _grid.FixedColumns = 0 ;
                _grid.FixedRows = 1 ;

                // Giving the focused selection the normal selection colour keeps the highlight
                // identical whether or not the grid has focus.
                _grid.Selection.FocusBackColor = _grid.Selection.BackColor ;
                DevAge.Drawing.RectangleBorder border = _grid.Selection.Border;
                border.SetWidth ( 1 ) ;
                border.SetColor ( Color.RoyalBlue ) ;
                _grid.Selection.Border = border ;

                // A single virtual cell describes every row of the original-word column:
                // status, tool tip and word models, a context menu controller over _lm, a custom
                // view, and a string text box editor for in-place editing.
                var leftCell = new SourceGrid.Cells.Virtual.CellVirtual () ;
                leftCell.Model.AddModel ( new GridVirtualStatusModel () ) ;
                leftCell.Model.AddModel ( new GridVirtualToolTipTextModel () ) ;
                leftCell.Model.AddModel ( new OriginalWordModel () ) ;
                leftCell.AddController ( new OriginalWordMenu(this,_lm) ) ;
                leftCell.View = new OriginalWordView () ;
                leftCell.Editor = new SourceGrid.Cells.Editors.TextBox ( typeof (string) ) ;

                // Balloon tooltips without an icon for the word cells.
                var toolTips = new SourceGrid.Cells.Controllers.ToolTipText ()
                {
                    ToolTipIcon =  ToolTipIcon.None,
                    IsBalloon = true
                } ;
                leftCell.AddController ( toolTips ) ;

                // Column 0 shows the original word, column 1 the correction; the width split below
                // assumes exactly these two columns.
                _grid.PropGridColumns.Add ( new PronPropGridColumn( new NamedColumnHeader(SR.TT.OriginalWordColumn), leftCell) ) ;
                _grid.PropGridColumns.Add ( new FullCheckPropGridColumn () ) ;


            //  Load up the data into the grid
                _grid.TheArray = _fm ;

                // Splits the width left beside the vertical scrollbar evenly. At the designer
                // width of 369 and a 17-pixel scrollbar, (369 - 17 - 4) / 2 gives each column 174
                // pixels.
                int currentWidth = _grid.Size.Width - SystemInformation.VerticalScrollBarWidth - 4 ;
                _grid.Columns.SetWidth ( 0, currentWidth / 2 ) ;
                _grid.Columns.SetWidth ( 1, currentWidth / 2 ) ;

                // Sets the Show check boxes from the filter passed to the constructor.
                UpdateFilters () ;


                // The combo items follow the SortType enum, so SelectedIndex and the enum value
                // are used interchangeably. Setting the index here raises SortByChanged, which
                // writes the same value back to the sorter.
                GridUtils.LoadEnumIntoComboBox ( _cmbSortBy, typeof (PronCheckEntrySorter.SortType ), true ) ;
                _cmbSortBy.SelectedIndex = (int) _sorter.SortBy ;
                // The box is labelled Ascending and its checked state mirrors IsAscending.
                _chkAscending.Checked = _sorter.IsAscending ;

                // This entry stands in for the selection when nothing with a correction is
                // selected; the correction controls then edit it instead.
                _grid.DefaultPronEntry = new PronEntry ();
                // With a dictionary filter the new-entry correction goes to that dictionary,
                // otherwise to the configured default user dictionary.
                string dictionaryId = String.IsNullOrEmpty(_filter.DictionaryFilter) ? _langTransforms.PronDictionarySettings.DefaultUserDictionaryId : _filter.DictionaryFilter ;
                _grid.DefaultPronEntry.ParentCollection = (PronDictionary) PronunciationServer.EnsureDefaultUserDictionaryExists ( dictionaryId ) ;
                // When the server returns a dictionary with a different id from the one asked for,
                // that id is stored as the new default and the settings are saved, so the next
                // dialog asks for it directly.
                if ( dictionaryId != _grid.DefaultPronEntry.ParentCollection.Id )
                {
                    _langTransforms.PronDictionarySettings.DefaultUserDictionaryId = _grid.DefaultPronEntry.ParentCollection.Id ;
                    _langTransforms.SaveSettings () ;
                }

            //  Update Dictionaries
                UpdateAllDictionaries ( true ) ;

                // The correction Voice combo offers friendly voice names, while the Voice group
                // combo further down lists the server's voice names.
                _cmbMatchVoice.Items.Clear () ;
                _cmbMatchVoice.Items.AddRange ( _localServer.FriendlyVoiceNames.ToArray () ) ;

                _cmbLanguageVariant.Items.Clear () ;
                // Language variants come from a semicolon-separated resource string; an empty or
                // null value leaves the combo without items.
                string languageVariants = Properties.Resources.PronCheckDicts;
                if ( !String.IsNullOrEmpty ( languageVariants ) )
                    _cmbLanguageVariant.Items.AddRange (
                                                      languageVariants.Split ( new char[] { ';' } )
                                                     ) ;

                // As with the sort combo, item order follows the enum, so the handlers cast
                // SelectedIndex straight to PluralForm and PronEntryType.
                GridUtils.LoadEnumIntoComboBox ( _cmbPluralFormMatch, typeof ( PluralForm ), true ) ;
                GridUtils.LoadEnumIntoComboBox ( _cmbType, typeof ( PronEntryType ), true ) ;

                UpdateVoiceSelection () ;


                // Subscribed only after the grid and its list model are in place.
                _grid.Selection.SelectionChanged += _grid_SelectionChanged ;

           //  Forms Controls Initialisation
                OnSelectionRangeChanged () ;
                // Starts with Apply and OK disabled and the cancel button reading Close.
                CancelCorrectionChanges () ;

                // The filtered view's changed items may enable Apply.
                _fm.ItemsChanged += _fm_ItemsChanged ;

                // Built only now, once the grid columns, list model and default entry exist.
                _wli = new WordListIntegrator ( _localServer, _fm, _grid ) ;
                // Passes the current voice name only when specific documents are being checked,
                // together with the dictionary filter.
                _langTransforms.CheckPronunciation ( _docsToCheck, _docsToCheck.Count > 0 ? _localServer.CurrentVoiceName : null, _filter.DictionaryFilter ) ;

                // With a dictionary filter, adding words is allowed only if the default entry's
                // dictionary accepts additions.
                _btnInsert.Enabled = String.IsNullOrEmpty ( _filter.DictionaryFilter ) || _grid.DefaultPronEntry.ParentCollection.CanAddTo ;

                // Each setting's tooltip is put on both the control and its label, so hovering
                // either shows it.
                _toolTip.SetToolTip ( _cmbMatchVoice, "Only apply the correction when this voice is speaking" ) ;
                _toolTip.SetToolTip ( _lblMatchVoice, "Only apply the correction when this voice is speaking" ) ;
                _toolTip.SetToolTip ( _cmbLanguageVariant, "Only apply the correction for this language variant" ) ;
                _toolTip.SetToolTip ( _lblLanguageVariant, "Only apply the correction for this language variant" ) ;
                _toolTip.SetToolTip ( _cmbPluralFormMatch, "Which plural forms of the word the correction applies to" ) ;
                _toolTip.SetToolTip ( _lblPluralFormMatch, "Which plural forms of the word the correction applies to" ) ;
                _toolTip.SetToolTip ( _cmbDictionaryParent, "The dictionary the correction is stored in" ) ;
                _toolTip.SetToolTip ( _lblDictionaryParent, "The dictionary the correction is stored in" ) ;
                _toolTip.SetToolTip ( _cmbVendor, "Only apply the correction for voices from this vendor" ) ;
                _toolTip.SetToolTip ( _lblVendor, "Only apply the correction for voices from this vendor" ) ;
                _toolTip.SetToolTip ( _cmbType, "The type of the correction" ) ;
                _toolTip.SetToolTip ( _lblType, "The type of the correction" ) ;
                _toolTip.SetToolTip ( _cmbSortBy, "How the words are sorted" ) ;
                _toolTip.SetToolTip ( _lblSortBy, "How the words are sorted" ) ;
            }

            /// <summary>
            /// Keyboard shortcuts for the grid actions. A handled key returns true so the grid and
            /// the form do not also act on it; every other key goes to the base processing.
            /// </summary>
            protected override bool ProcessCmdKey ( ref Message msg, Keys keyData )
            {
                switch ( keyData )
                {
                case (Keys.Control | Keys.K):
                    showSearchDialog () ;
                    return true ;

                // Ctrl+A selects the entries still marked Unchecked, not every row.
                case (Keys.Control | Keys.A):
                    SelectAllFailed ( PronNewState.Unchecked ) ;
                    return true ;

                case (Keys.Control | Keys.B):
                    SelectCurrentGroup () ;
                    return true ;

                case (Keys.Control | Keys.I):
                    SelectAllFailed ( PronNewState.Incorrect ) ;
                    return true ;

                // Ctrl+T, Ctrl+W and Ctrl+R set the selected entries to Correct, Incorrect and
                // Unchecked.
                case (Keys.Control | Keys.T):
                    ChangeAllSelectedTo ( PronNewState.Correct ) ;
                    return true ;

                case (Keys.Control | Keys.W):
                    ChangeAllSelectedTo ( PronNewState.Incorrect ) ;
                    return true ;

                case (Keys.Control | Keys.R):
                    ChangeAllSelectedTo ( PronNewState.Unchecked ) ;
                    return true ;

                // Ctrl+S, Ctrl+D and Ctrl+F all save the current grid selection through SaveNow;
                // they differ only in the command passed.
                case (Keys.Control | Keys.S):
                    SaveNow ( WordListIntegrator.GridSaveCmd.Update ) ;
                    return true ;

                case (Keys.Control | Keys.D):
                    SaveNow ( WordListIntegrator.GridSaveCmd.PurgeSelection ) ;
                    return true ;

                case (Keys.Control | Keys.F):
                    SaveNow ( WordListIntegrator.GridSaveCmd.PurgeAll ) ;
                    return true ;

                case (Keys.Control | Keys.P):
                    CheckWholeDoc () ;
                    return true ;

                case (Keys.Control | Keys.Q):
                    CancelEditing () ;
                    return true ;

                default:
                    return base.ProcessCmdKey ( ref msg, keyData );
                }
            }

            /// <summary>
            /// Keeps the folded selection state in step with the grid. Removed rows are looked at
            /// first: if any of them was folded in, the whole state is rebuilt from the current
            /// selection, and added rows are not looked at separately since the rebuild already
            /// covers them. Only if nothing had to be rebuilt are the added rows folded into the
            /// existing state.
            /// </summary>
            void _grid_SelectionChanged ( object sender, RangeRegionChangedEventArgs e )
            {
                bool selectionChanged = false ;
                if ( e.RemovedRange != null)
                {
                    selectionChanged = SetValuesFromSelectedItems ( e.RemovedRange.GetRowsIndex () ) ;
                }

                if ( !selectionChanged && e.AddedRange != null )
                {
                    selectionChanged = UpdateValuesFromSelectedItems ( e.AddedRange.GetRowsIndex (), false ) ;
                }

                // The controls are refreshed only when the folded state actually changed.
                if ( selectionChanged )
                {
                    OnSelectionRangeChanged () ;
                }
            }

            /// <summary>
            /// Pushes the folded selection into the correction controls: each control shows the
            /// first folded correction's value unless its mask bit marks mixed values, in which
            /// case it is blanked. With nothing folded, the default entry is shown with a zero
            /// mask, so every field is filled.
            /// </summary>
            void OnSelectionRangeChanged ()
            {
                PronEntry firstCorrection = _grid.DefaultPronEntry ;
                int uncommonValuesMask = 0 ;

                if ( _selectedEntryIndices.Count > 0 )
                {
                    // The first folded index always refers to a row with a correction, because
                    // only such rows are added to the list.
                    firstCorrection = GetEntryFromIndex ( _selectedEntryIndices[0] ).Correction ;
                    uncommonValuesMask = _sameValueFieldMask ;
                }

                // Set for the whole block so the assignments below do not trigger the handlers
                // that write values back.
                _ignoreEventHandlers = true;

                // Any non-editable correction, or a selection without corrections, disables every
                // correction control.
                bool canEdit = !_haveMultipleInvalidatedEntries ;

                // Plural Forms
                    _cmbPluralFormMatch.Enabled = canEdit ;
                    // Plural forms use bit 64; -1 clears the combo to show that the selected
                    // corrections differ.
                    if ( ( uncommonValuesMask & 64 ) == 0 )
                    {
                        _cmbPluralFormMatch.SelectedIndex = (int) firstCorrection.MatchPlurals;
                    }
                    else
                    {
                        _cmbPluralFormMatch.SelectedIndex = -1 ;
                    }

                //  Type
                    _cmbType.Enabled = canEdit ;
                    // Type uses bit 128, and the combo index is the enum value.
                    if ( ( uncommonValuesMask & 128 ) == 0 )
                    {
                        _cmbType.SelectedIndex = (int) firstCorrection.Type ;
                    }
                    else
                    {
                        _cmbType.SelectedIndex = -1 ;
                    }

                //  Dictionary
                    _cmbDictionaryParent.Enabled = canEdit;
                    // Dictionary uses bit 256; a null item blanks the combo.
                    if ( ( uncommonValuesMask & 256 ) == 0 )
                    {
                        _cmbDictionaryParent.SelectedItem = firstCorrection.ParentCollection ;
                    }
                    else
                    {
                        _cmbDictionaryParent.SelectedItem = null ;
                    }

                //  Case Sensitive
                    _chkCaseSensitive.Enabled = canEdit;
                    // Case sensitivity uses bit 32. The box is three-state, so Indeterminate shows
                    // mixed values and the handler ignores that state.
                    if ( ( uncommonValuesMask & 32 ) == 0 )
                    {
                        _chkCaseSensitive.Checked = firstCorrection.IsCaseSensitive;
                    }
                    else
                    {
                        _chkCaseSensitive.CheckState = CheckState.Indeterminate ;
                    }

                //  Voice Name
                    _cmbMatchVoice.Enabled = canEdit;
                    // Voice, vendor and language variant (bits 1, 4 and 2) are editable text
                    // combos, so a mixed value is shown as empty text.
                    if ( ( uncommonValuesMask & 1 ) == 0 )
                    {
                        _cmbMatchVoice.Text = firstCorrection.Voice;
                    }
                    else
                    {
                        _cmbMatchVoice.Text = null ;
                    }

                //  Vendor
                    _cmbVendor.Enabled = canEdit;
                    if ( ( uncommonValuesMask & 4 ) == 0 )
                    {
                        _cmbVendor.Text = firstCorrection.Vendor;
                    }
                    else
                    {
                        _cmbVendor.Text = null ;
                    }

                //  Language Variant
                    _cmbLanguageVariant.Enabled = canEdit;
                    if ( ( uncommonValuesMask & 2 ) == 0 )
                    {
                        _cmbLanguageVariant.Text = firstCorrection.LanguageVariant;
                    }
                    else
                    {
                        _cmbLanguageVariant.Text = null ;
                    }


                // From here on, user changes to the controls are applied to the selection again.
                _ignoreEventHandlers = false;
            }

            List < PronCheckEntry > GetSelectedEntries ()
            {
                // Rows come from the whole selection region, so every selected row is returned in
                // region order, one entry per row.
                int[ ] selectedRows = _grid.Selection.GetSelectionRegion ().GetRowsIndex () ;
                var selectedEntries = new List < PronCheckEntry > ( selectedRows.Length ) ;

                foreach ( int rowIndex in selectedRows )
                {
                    selectedEntries.Add ( GetEntryFromIndex ( rowIndex ) ) ;
                }

                return selectedEntries ;
            }


            /// <returns>True if one or more of the selected items are locked or the same row selection</returns>
            bool UpdateValuesFromSelectedItems ( int[] rowsIndex, bool clear )
            {
                // Folds the corrections of rowsIndex into the shared selection state and returns
                // whether that state changed. With clear set, the old state is discarded first.
                // The first row with a correction becomes the reference; later ones are compared
                // with it through GetFieldDifferences, which updates _sameValueFieldMask, and are
                // recorded when that call returns true. Rows without a correction are skipped.
                bool selectionChanged = false ;

                // Clearing counts as a change only when something had been folded before.
                if ( clear && _selectedEntryIndices.Count > 0 )
                {
                    _selectedEntryIndices.Clear () ;
                    _sameValueFieldMask = 0 ;
                    _haveMultipleInvalidatedEntries = false ;
                    selectionChanged = true ;
                }

                PronEntry firstCorrection = null ;
                // When adding to an existing fold, the reference is the correction of the first
                // folded row.
                if ( _selectedEntryIndices.Count > 0 )
                {
                    PronCheckEntry entry = GetEntryFromIndex ( _selectedEntryIndices[0] ) ;
                    if ( entry != null )
                    {
                        firstCorrection = entry.Correction ;
                    }
                }

                foreach ( int rowIndex in rowsIndex )
                {
                    PronEntry correction = GetEntryFromIndex ( rowIndex ).Correction ;
                    if ( correction == null )
                    {
                        continue ;
                    }

                    // The first correction found becomes the reference, and its editability alone
                    // sets the locked flag.
                    if ( firstCorrection == null )
                    {
                        firstCorrection = correction ;
                        _selectedEntryIndices.Add ( rowIndex ) ;

                        _haveMultipleInvalidatedEntries = ! firstCorrection.IsEditable ;
                        selectionChanged = true ;
                    }
                    else
                    {
                        // The row is recorded only when GetFieldDifferences returns true for it.
                        if ( firstCorrection.GetFieldDifferences ( correction, ref _sameValueFieldMask ) )
                        {
                            _selectedEntryIndices.Add ( rowIndex ) ;
                            selectionChanged = true ;
                        }

                        // A single non-editable correction is enough to lock the controls for the
                        // whole selection.
                        if ( _haveMultipleInvalidatedEntries == false && ! correction.IsEditable )
                        {
                            _haveMultipleInvalidatedEntries = true ;
                        }

                        // Once all nine field bits are set, every control is already blanked and
                        // further rows cannot change the display, so the scan stops.
                        if ( _sameValueFieldMask == 511 )
                        {
                            break ;
                        }
                    }
                }

                // Rows are selected but none has a correction. Example: two freshly found words
                // without corrections give firstCorrection null and rowsIndex.Length 2, so the
                // flag is set and the controls are disabled.
                if ( !_haveMultipleInvalidatedEntries && firstCorrection == null  )
                {
                    if ( _selectedEntryIndices.Count > 0 || rowsIndex.Length > 0 )
                    {
                        _haveMultipleInvalidatedEntries = true ;
                        selectionChanged = true ;
                    }
                }

                return selectionChanged ;
            }

            /// <summary>
            /// Handles rows leaving the selection. It returns false when none of them was folded,
            /// since the displayed values still hold; otherwise it rebuilds the fold from the whole
            /// current selection and returns true.
            /// </summary>
            bool SetValuesFromSelectedItems ( int[] rowsIndex )
            {
                bool haveRemovedSelectedItem = false ;
                foreach ( int index in rowsIndex )
                {
                    if ( _selectedEntryIndices.Contains ( index ) )
                    {
                        haveRemovedSelectedItem = true ;
                        break ;
                    }
                }

                if ( haveRemovedSelectedItem == false )
                {
                    return false ;
                }

                // The rebuild reads the grid's current selection region, so it already reflects
                // the removal.
                UpdateValuesFromSelectedItems ( _grid.Selection.GetSelectionRegion ().GetRowsIndex (), true ) ;

                return true ;
            }

            /// <summary>
            /// Applies the chosen plural form to every selected correction.
            /// </summary>
            void _cmbMatchCountMode_SelectedIndexChanged ( object sender, EventArgs e )
            {
                if (_ignoreEventHandlers)
                {
                    return;
                }

                // -1 is the mixed-values display set by OnSelectionRangeChanged, not a user
                // choice.
                if (_cmbPluralFormMatch.SelectedIndex < 0)
                {
                    return ;
                }

                // Items follow the PluralForm enum order, so the index is the enum value.
                var newValue = (PluralForm) _cmbPluralFormMatch.SelectedIndex;

                List<PronCheckEntry> selectedEntries = GetSelectedEntries ();
                bool foundSelectedEntry = false ;
                foreach ( PronCheckEntry entry in selectedEntries )
                {
                    // Selected rows without a correction are left out.
                    if ( entry.Correction != null )
                    {
                        entry.Correction.MatchPlurals = newValue ;
                        foundSelectedEntry = true ;
                    }
                }

                // With no selected correction, the choice sets the default entry that stands in
                // for the selection.
                if ( foundSelectedEntry == false )
                {
                    _grid.DefaultPronEntry.MatchPlurals = newValue;
                    return;
                }

                // Enables Apply if any selected entry now reports itself modified.
                UpdateActionControls ( selectedEntries ) ;
            }

            /// <summary>
            /// Same pattern as the plural-form handler, applied to the correction type.
            /// </summary>
            void _cmbPronType_SelectedIndexChanged ( object sender, EventArgs e )
            {
                if (_ignoreEventHandlers)
                {
                    return;
                }

                if ( _cmbType.SelectedIndex < 0 )
                {
                    return ;
                }

                var newValue = ( PronEntryType ) _cmbType.SelectedIndex ;

                List<PronCheckEntry> selectedEntries = GetSelectedEntries ();
                bool foundSelectedEntry = false ;

                foreach ( PronCheckEntry entry in selectedEntries )
                {
                    if ( entry.Correction != null )
                    {
                        entry.Correction.Type = newValue ;
                        foundSelectedEntry = true ;
                    }
                }

                if ( foundSelectedEntry == false )
                {
                    _grid.DefaultPronEntry.Type = newValue ;
                    return;
                }

                UpdateActionControls ( selectedEntries ) ;
            }

            /// <summary>
            /// Moves selected corrections to the chosen dictionary. A dictionary that cannot be
            /// added to is refused with a message; locked corrections are skipped and counted.
            /// </summary>
            void _cmbDictionaryParent_SelectedIndexChanged ( object sender, EventArgs e )
            {
                if (_ignoreEventHandlers)
                {
                    return;
                }


                // A null item is the mixed-values display.
                if ( _cmbDictionaryParent.SelectedItem == null )
                {
                    return ;
                }

                var newValue = ( PronDictionary ) _cmbDictionaryParent.SelectedItem ;
                if ( ! newValue.CanAddTo )
                {
                    string message;
                    // For a shared dictionary the message adds a reason, and which reason depends
                    // on whether the user shares pronunciation updates.
                    if ( newValue.IsSharedCollection )
                    {
                        string reason = _localServer.SettingsUpdater.SharePronUpdates ? SR.TT.UserHasShareLocksReason : SR.TT.UserHasBeenNotifiedOfShareLocksReason;
                        message = String.Format ( SR.TT.CannotMakeCorrectionsToAReadOnlyPronDictionaryWithEmbeddeReason, newValue.Name, reason ) ;
                    }
                    else
                    {
                        message = String.Format ( SR.TT.CannotMakeCorrectionsToAReadOnlyPronDictionaryWithoutEmbeddedReason, newValue.Name);
                    }

                    MessageBox.Show ( message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information ) ;
                    // Puts the previous values back into the controls, which reverts the combo's
                    // selection from the refused dictionary.
                    OnSelectionRangeChanged () ;
                    return;
                }

                List<PronCheckEntry> selectedEntries = GetSelectedEntries ();
                bool foundSelectedEntry = false ;
                int skippedLockCount = 0 ;

                foreach ( PronCheckEntry entry in selectedEntries )
                {
                    if ( entry.Correction != null )
                    {
                        // Non-editable corrections keep their dictionary and are counted for the
                        // message below.
                        if ( entry.Correction.IsEditable )
                        {
                            // The parent is assigned only when it differs.
                            if ( entry.Correction.ParentCollection != newValue )
                            {
                                entry.Correction.ParentCollection = newValue ;
                            }
                        }
                        else
                        {
                            ++skippedLockCount ;
                        }

                        // Locked entries count as found as well, so the default entry changes only
                        // when the selection has no correction at all.
                        foundSelectedEntry = true ;
                    }
                }

                if ( foundSelectedEntry == false )
                {
                    _grid.DefaultPronEntry.ParentCollection = newValue;
                }
                else
                {
                    UpdateActionControls ( selectedEntries ) ;
                }

                // One message for all skipped entries; the count picks the plural or singular verb
                // (AreLower above one).
                if ( skippedLockCount > 0 )
                {
                        MessageBox.Show ( String.Format ( SR.TT.ProhibitedWordCorrectionsIgnored, skippedLockCount, ((skippedLockCount>1) ? SR.TT.AreLower : SR.TT.IsLower ) ),  Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information ) ;
                }
            }

            /// <summary>
            /// Applies the typed voice when focus leaves the combo, so typing does not touch the
            /// corrections until the user moves on.
            /// </summary>
            void _cmbMatchVoice_Leave ( object sender, EventArgs e )
            {
                if (_ignoreEventHandlers)
                {
                    return;
                }

                // Empty text is skipped while it still shows blanked mixed values;
                // OnSelectionRangeChanged assigns null, which reads back as empty.
                string newValue = _cmbMatchVoice.Text;
                if (newValue == null || ( newValue.Length == 0 && ( _sameValueFieldMask & 1 ) != 0 && _selectedEntryIndices.Count > 0 ))
                {
                    return ;
                }


                List<PronCheckEntry> selectedEntries = GetSelectedEntries ();
                bool foundSelectedEntry = false ;
                foreach ( PronCheckEntry entry in selectedEntries )
                {
                    if ( entry.Correction != null )
                    {
                        entry.Correction.Voice = newValue;
                        foundSelectedEntry = true ;
                    }
                }

                // With no selected correction the voice goes to the default entry.
                if ( foundSelectedEntry == false )
                {
                    _grid.DefaultPronEntry.Voice = newValue;
                    return;
                }

                UpdateActionControls ( selectedEntries ) ;
            }

            /// <summary>
            /// Vendor counterpart of the voice handler, also applied on Leave.
            /// </summary>
            void _cmbVendor_Leave ( object sender, EventArgs e )
            {
                if (_ignoreEventHandlers)
                {
                    return;
                }

                string newValue = _cmbVendor.Text;
                if (newValue == null || ( newValue.Length == 0 && ( _sameValueFieldMask & 4 ) != 0 && _selectedEntryIndices.Count > 0 ))
                {
                    return ;
                }

                List<PronCheckEntry> selectedEntries = GetSelectedEntries ();
                bool foundSelectedEntry = false ;
                foreach ( PronCheckEntry entry in selectedEntries )
                {
                    if ( entry.Correction != null )
                    {
                        entry.Correction.Vendor = newValue;
                        foundSelectedEntry = true ;
                    }
                }

                if ( foundSelectedEntry == false )
                {
                    _grid.DefaultPronEntry.Vendor = newValue;
                    return;
                }

                UpdateActionControls ( selectedEntries ) ;
            }

            /// <summary>
            /// Language-variant counterpart of the voice handler, also applied on Leave.
            /// </summary>
            void _cmbLanguageVariant_Leave ( object sender, EventArgs e )
            {
                if (_ignoreEventHandlers)
                {
                    return;
                }

                string newValue = _cmbLanguageVariant.Text;
                if (newValue == null || ( newValue.Length == 0 && ( _sameValueFieldMask & 2 ) != 0 && _selectedEntryIndices.Count > 0 ))
                {
                    return ;
                }

                List<PronCheckEntry> selectedEntries = GetSelectedEntries ();

                bool foundSelectedEntry = false ;
                foreach ( PronCheckEntry entry in selectedEntries )
                {
                    if ( entry.Correction != null )
                    {
                        entry.Correction.LanguageVariant = newValue;
                        foundSelectedEntry = true ;
                    }
                }

                if ( foundSelectedEntry == false )
                {
                    _grid.DefaultPronEntry.LanguageVariant = newValue;
                    return;
                }

                UpdateActionControls ( selectedEntries ) ;
            }

            /// <summary>
            /// Applies the check box to every selected correction.
            /// </summary>
            void _chkCaseSensitive_CheckStateChanged ( object sender, EventArgs e )
            {
                if (_ignoreEventHandlers)
                {
                    return;
                }

                // Indeterminate only displays mixed values; it is never written to a correction.
                if ( _chkCaseSensitive.CheckState == CheckState.Indeterminate )
                {
                    return ;
                }

                bool newValue = _chkCaseSensitive.Checked;

                List<PronCheckEntry> selectedEntries = GetSelectedEntries ();
                bool foundSelectedEntry = false ;
                foreach ( PronCheckEntry entry in selectedEntries )
                {
                    if ( entry.Correction != null )
                    {
                        entry.Correction.IsCaseSensitive = newValue;
                        foundSelectedEntry = true ;
                    }
                }

                if ( foundSelectedEntry == false )
                {
                    _grid.DefaultPronEntry.IsCaseSensitive = newValue;
                    return;
                }

                UpdateActionControls ( selectedEntries ) ;
            }

            /// <summary>
            /// Removes the server subscription first, so no more updates are posted to the closing
            /// form, then cancels any edit in the word list integrator.
            /// </summary>
            void CheckPronunciationDlg_FormClosed ( object sender, FormClosedEventArgs e )
            {
                PronServer pronServer = PronunciationServer ;
                pronServer.PronServerStateChanged -= remotePronServerStateChanged ;

                CancelEditing () ;
            }

            /// <summary>
            /// Enables Apply and OK and relabels the cancel button once any given entry is
            /// modified. While Apply is already enabled nothing is checked, so the buttons stay on
            /// until CancelCorrectionChanges.
            /// </summary>
            void UpdateActionControls ( List < PronCheckEntry > selectedEntries )
            {
                if ( _btnApply.Enabled == false )
                {
                    foreach ( PronCheckEntry entry in selectedEntries )
                    {
                        if ( entry.IsModified )
                        {
                            _btnApply.Enabled = true ;
                            _btnOK.Enabled = true ;
                            _btnCancel.Text = SR.TT.SaveDots ;
                            break ;
                        }
                    }
                }
            }

            /// <summary>
            /// Copies the event's changed items into a typed list for UpdateActionControls.
            /// </summary>
            void _fm_ItemsChanged ( object sender, ListChangeEventArgs e )
            {
                var itemsChanged = new List < PronCheckEntry >( e.ChangedItems.Count ) ;
                foreach ( PronCheckEntry entryChanged in e.ChangedItems )
                {
                    itemsChanged.Add ( entryChanged ) ;
                }

                UpdateActionControls ( itemsChanged ) ;
            }

            /// <summary>
            /// Restores the state with nothing to save: Apply and OK disabled, the cancel button
            /// reading Close. Called at load and after every save.
            /// </summary>
            void CancelCorrectionChanges ()
            {
                _btnApply.Enabled = false ;
                _btnOK.Enabled = false ;
                _btnCancel.Text = SR.TT.CloseCaption ;
            }

            /// <summary>
            /// Saves and keeps the dialog open.
            /// </summary>
            void _btnApply_Click ( object sender, EventArgs e )
            {
                SaveChanges () ;
            }

            /// <summary>
            /// Saves and then closes.
            /// </summary>
            void _btnOK_Click ( object sender, EventArgs e )
            {
                SaveChanges () ;
                Close () ;
            }

            /// <summary>
            /// Writes every modified entry, shown or hidden by the filter, to the pronunciation server. It
            /// first asks once whether updates should be shared, then sorts entries into buckets by
            /// old State and NewState, applies the wrong-pronunciation changes before the
            /// good-pronunciation ones, and finally resets the buttons and recounts.
            /// </summary>
            void SaveChanges ()
            {
                // The sharing question is asked only until the user answers Yes or No.
                if ( _localServer.SettingsUpdater.HasUserBeenAskedToSharePronUpdates == false )
                {
                    DialogResult result = MessageBox.Show ( SR.TT.WouldYouLikeToShareCorrectionChangesInTheCloud, Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question ) ;
                    // Cancel leaves the settings untouched, so the question comes back on the next
                    // save; the save itself still goes ahead.
                    switch ( result )
                    {
                    case DialogResult.Yes:
                        _localServer.SettingsUpdater.HasUserBeenAskedToSharePronUpdates = true ;
                        _localServer.SettingsUpdater.SharePronUpdates = true ;
                        _localServer.SettingsUpdater.apply () ;
                        break ;

                    case DialogResult.No:
                        _localServer.SettingsUpdater.HasUserBeenAskedToSharePronUpdates = true ;
                        _localServer.SettingsUpdater.SharePronUpdates = false ;
                        _localServer.SettingsUpdater.apply () ;
                        break;
                    }
                }


               //   Separate the modified records into different buckets
                    var addedWrongPronunciations = new List<PronCheckEntry>() ;
                    // Five buckets; one entry can land in two of them (removed wrong and added
                    // good).
                    var removedWrongPronunciations = new List<PronCheckEntry>() ;
                    var updatedWrongPronunciations = new List<PronCheckEntry>() ;
                    var addedGoodPronunciations = new List<PronCheckEntry>();
                    var removedGoodPronunciations = new List<PronCheckEntry>() ;

                    int skippedLockCount = 0 ;

                    // Every entry is examined, including those the filter hides.
                    foreach ( PronCheckEntry entry in _lm )
                    {
                        if ( entry.IsModified )
                        {
                            // An entry whose current or original correction is not editable is
                            // skipped and counted, whatever its state.
                            if ( (entry.Correction != null && entry.Correction.IsEditable == false )
                                 || (entry.OriginalCorrection != null && entry.OriginalCorrection.IsEditable == false )
                                )
                            {
                                ++skippedLockCount ;
                                continue ;
                            }


                            // Words without a stored correction: Correct adds them to the good
                            // list, Incorrect adds a correction, and Unchecked does nothing.
                            switch ( entry.State )
                            {
                            case PronCheckState.Misspelt:
                            case PronCheckState.CorrectlySpelt:
                            case PronCheckState.New:
                                switch ( entry.NewState )
                                {
                                case PronNewState.Correct :
                                    addedGoodPronunciations.Add ( entry ) ;
                                    break ;

                                case PronNewState.Incorrect:
                                    addedWrongPronunciations.Add ( entry ) ;
                                    break ;
                                }
                                break ;

                            // A corrected word that stays Incorrect is an update. Otherwise its
                            // correction is removed, and it also joins the good list when marked
                            // Correct.
                            case PronCheckState.CorrectedPron:
                                if ( entry.NewState == PronNewState.Incorrect )
                                {
                                    updatedWrongPronunciations.Add ( entry ) ;
                                }
                                else
                                {
                                    removedWrongPronunciations.Add ( entry ) ;
                                    if ( entry.NewState == PronNewState.Correct )
                                    {
                                        addedGoodPronunciations.Add ( entry );
                                    }
                                }

                                break ;

                            // A known good word that is no longer Correct is removed from the good
                            // list.
                            case PronCheckState.CorrectPron:
                                if ( entry.NewState != PronNewState.Correct )
                                {
                                    removedGoodPronunciations.Add ( entry );
                                }
                                break ;
                            }
                        }
                    }

                // Process the result
                    UpdateWrongPronunciations ( addedWrongPronunciations, removedWrongPronunciations, updatedWrongPronunciations ) ;
                    // Runs after the wrong-pronunciation pass, so a formerly corrected word marked
                    // Correct ends as CorrectPron: the first pass re-inserts it as CorrectlySpelt
                    // and this pass moves it on.
                    UpdateGoodPronunciations ( addedGoodPronunciations, removedGoodPronunciations ) ;

                    CancelCorrectionChanges () ;
                    // Recounted from the entries' new states.
                    UpdateWordCounts () ;

                    if ( skippedLockCount > 0 )
                    {
                        MessageBox.Show ( String.Format ( SR.TT.ProhibitedWordCorrectionsIgnored, skippedLockCount, ((skippedLockCount>1) ? SR.TT.AreLower : SR.TT.IsLower ) ),  Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information ) ;
                    }
            }

            /// <summary>
            /// Recounts _lm and refreshes the labels. CorrectPron entries feed the correct-words
            /// label and CorrectedPron the amended label; New entries, and corrected entries from
            /// another dictionary while a dictionary filter is set, are left out of the total.
            /// Example: 10 entries with 2 New and 1 corrected entry from another dictionary show a
            /// total of 7.
            /// </summary>
            void UpdateWordCounts ()
            {
                int amendedCount = 0 ;
                int correctCount = 0 ;
                int misspeltCount = 0 ;
                int correctSpellCount = 0 ;
                int foreignCount = 0 ;
                int newCount = 0 ;

                string currentDictionaryId = _filter.DictionaryFilter ;
                bool filteringByDictionary = !String.IsNullOrEmpty ( currentDictionaryId ) ;

                foreach ( PronCheckEntry entry in _lm )
                {
                    switch ( entry.State )
                    {
                    case PronCheckState.CorrectedPron:
                        // An entry without a correction always counts towards the amended label,
                        // even while filtering.
                        if ( !filteringByDictionary || entry.Correction == null || entry.Correction.ParentCollection.Id == currentDictionaryId )
                        {
                            ++amendedCount ;
                        }
                        else
                        {
                            ++foreignCount ;
                        }    
                        break ;

                    case PronCheckState.CorrectlySpelt:
                        ++correctSpellCount ;
                        break;

                    case PronCheckState.CorrectPron:
                        ++correctCount ;
                        break;

                    case PronCheckState.Misspelt:
                        ++misspeltCount ;
                        break ;

                    case PronCheckState.New:
                        ++newCount ;
                        break ;
                    }
                }

                _slabelPronCorrectWords.Text = correctCount.ToString () ;
                _slabelPronAmendedWords.Text = amendedCount.ToString () ;
                _slabelIncorrectWords.Text = misspeltCount.ToString () ;
                _slabelCorrectSpellingCount.Text = correctSpellCount.ToString () ;
                // Total is all entries minus New ones and corrections from other dictionaries.
                _lblPronTotalFilteredCount.Text = ( _lm.Count - newCount - foreignCount ).ToString () ;
            }

            /// <summary>
            /// Refills the dictionary combo: all transform collections during initialisation,
            /// otherwise the list from GetTransformCollectionsByAuthor(false).
            /// </summary>
            void UpdateAllDictionaries ( bool inInitialisation )
            {
                _cmbDictionaryParent.Items.Clear ();
                List < TextTransformCollection > dicts = inInitialisation ? PronunciationServer.TransformCollections : PronunciationServer.GetTransformCollectionsByAuthor ( false ) ;
                foreach ( TextTransformCollection dict in dicts )
                {
                    _cmbDictionaryParent.Items.Add ( dict );
                }
            }

            /// <summary>
            /// Refills the voice combo with the server's voice names and selects the current voice.
            /// </summary>
            void UpdateVoiceSelection ()
            {
                List< string > voiceNames = _localServer.VoiceNames ;

                _cmbVoiceSelect.Items.Clear () ;
                _cmbVoiceSelect.Items.AddRange ( voiceNames.ToArray () ) ;
                _cmbVoiceSelect.SelectedItem = _localServer.CurrentVoiceName ;
            }

            /// <summary>
            /// Records good-word changes. Each affected entry is taken out of _lm, its State
            /// changed, and put back, so the sorted list places it afresh; the words are then sent
            /// to the server as plain strings. Added words become CorrectPron and removed ones
            /// CorrectlySpelt.
            /// </summary>
            void UpdateGoodPronunciations ( List<PronCheckEntry> addedCorrectEntries, List<PronCheckEntry> removedCorrectEntries )
            {
                // Nothing changed, so the server is not called.
                if (addedCorrectEntries.Count == 0 && removedCorrectEntries.Count == 0 )
                {
                    return ;
                }

                var addedList = new List < string > ( addedCorrectEntries.Count ) ;
                var removedList = new List < string > ( removedCorrectEntries.Count ) ;

                if (addedCorrectEntries.Count > 0)
                {
                    _lm.RemoveRange ( addedCorrectEntries ) ;

                    foreach ( PronCheckEntry entry in addedCorrectEntries )
                    {
                        entry.State = PronCheckState.CorrectPron ;
                        addedList.Add (entry.OriginalWord) ;
                    }

                    _lm.AddRange ( addedCorrectEntries ) ;
                }

                if (removedCorrectEntries.Count > 0)
                {
                    _lm.RemoveRange ( removedCorrectEntries ) ;

                    foreach ( PronCheckEntry entry in removedCorrectEntries )
                    {
                        entry.State = PronCheckState.CorrectlySpelt ;
                        removedList.Add ( entry.OriginalWord ) ;
                    }

                    _lm.AddRange ( removedCorrectEntries ) ;
                }

                // The server receives original words, not entries.
                PronunciationServer.UpdateCorrectWordList ( addedList, removedList ) ;
            }

            /// <summary>
            /// Records correction changes. Added entries become CorrectedPron and send their
            /// correction. Removed entries send their original correction; those marked Correct
            /// come back as CorrectlySpelt, while the rest stay out of _lm. Updated entries whose
            /// dictionary changed are sent as a remove of the old correction plus an add of the new
            /// one; the others go as parallel old/new lists.
            /// </summary>
            void UpdateWrongPronunciations ( List<PronCheckEntry> addedCorrectedEntries, List<PronCheckEntry> removedCorrectedEntries, List<PronCheckEntry> updatedCorrectedEntries )
            {
                // No bucket has anything, so the server is not called.
                if (addedCorrectedEntries.Count == 0 && removedCorrectedEntries.Count == 0 && updatedCorrectedEntries.Count == 0)
                {
                    return ;
                }

                var addedEntries = new List < PronEntry > ( addedCorrectedEntries.Count ) ;
                var removedEntries = new List < PronEntry > ( removedCorrectedEntries.Count ) ;

                var updatedNewEntries = new List < PronEntry > ( updatedCorrectedEntries.Count ) ;
                var updatedOldEntries = new List < PronEntry > ( updatedCorrectedEntries.Count ) ;

                if (addedCorrectedEntries.Count > 0)
                {
//                  Refresh the UI
                    _lm.RemoveRange ( addedCorrectedEntries ) ;

                    // State is changed while the entries are out of _lm, and they are then
                    // re-inserted under the new state.
                    foreach ( PronCheckEntry entry in addedCorrectedEntries )
                    {
                        entry.State = PronCheckState.CorrectedPron ;
                        addedEntries.Add (entry.Correction) ;
                    }

                    _lm.AddRange ( addedCorrectedEntries ) ;
                }

                if (removedCorrectedEntries.Count > 0)
                {
                    _lm.RemoveRange ( removedCorrectedEntries ) ;

                    var reinstateEntries = new List < PronCheckEntry> () ;

                    foreach ( PronCheckEntry entry in removedCorrectedEntries )
                    {
                        removedEntries.Add (entry.OriginalCorrection) ;

                        // Only entries marked Correct are re-inserted; the good-pronunciation pass
                        // then moves them to CorrectPron.
                        if (entry.NewState == PronNewState.Correct)
                        {
                            entry.State = PronCheckState.CorrectlySpelt ;
                            reinstateEntries.Add (entry) ;
                        }
                    }

                    if (reinstateEntries.Count > 0)
                    {
                        _lm.AddRange ( reinstateEntries ) ;
                    }
                }

                if (updatedCorrectedEntries.Count > 0)
                {
                    var reinstateEntries = new List < PronCheckEntry > () ;

                    foreach ( PronCheckEntry entry in updatedCorrectedEntries )
                    {
                        // A change of dictionary cannot be an in-place update, so it is sent as a
                        // removal from the old dictionary and an addition to the new one.
                        if ( entry.Correction.ParentCollection != entry.OriginalCorrection.ParentCollection )
                        {
                            addedEntries.Add ( entry.Correction ) ;
                            removedEntries.Add ( entry.OriginalCorrection ) ;

                            reinstateEntries.Add (entry) ;
                        }
                        else
                        {
                            // Old and new corrections are added at the same positions, so index i
                            // in both lists describes one entry.
                            updatedOldEntries.Add ( entry.OriginalCorrection ) ;
                            updatedNewEntries.Add ( entry.Correction ) ;
                        }
                    }

                    // Entries that moved dictionary are re-inserted so their place in the sorted
                    // list is computed again.
                    if (reinstateEntries.Count > 0)
                    {
                        _lm.RemoveRange ( reinstateEntries ) ;
                        _lm.AddRange ( reinstateEntries ) ;
                    }
                }

//              Update the engine
                PronunciationServer.UpdatePronEntries ( addedEntries, removedEntries, updatedNewEntries, updatedOldEntries ) ;

//              Now that it is all successfully updated we can reset the locally cached copies
                ResetCorrectionChanges ( addedCorrectedEntries );
                // Removed entries are not reset.
                ResetCorrectionChanges ( updatedCorrectedEntries );
            }

            /// <summary>
            /// Makes each entry's current correction its new baseline once the server has the
            /// change.
            /// </summary>
            void ResetCorrectionChanges ( List <PronCheckEntry> changedEntries )
            {
                foreach ( PronCheckEntry entry in changedEntries )
                {
                    entry.ResetCorrectionChanges ();
                }
            }

            /// <summary>
            /// Adds an empty New entry and opens the editor on it. An edit already open in the
            /// active cell is ended first with its value kept, so the new editor does not start
            /// while another is open.
            /// </summary>
            void _btnInsert_Click ( object sender, EventArgs e )
            {
                // An empty word with a count of 0; its position in the filtered view decides the
                // grid row edited below.
                var newEntry = new PronCheckEntry ( PronCheckState.New, String.Empty, 0 ) ;
                int index = _lm.Add ( newEntry ) ;
                if ( ! _grid.Selection.ActivePosition.IsEmpty () )
                {
                    CellContext cellContext = new CellContext ( _grid, _grid.Selection.ActivePosition ) ;
                    if ( cellContext.IsEditing () )
                    {
                        cellContext.EndEdit ( true ) ;
                    }
                }

                // The entry's view index is found, since the filter may hide earlier rows; a hidden
                // entry has no row to edit.
                for ( index = _fm.Count - 1; index >= 0 && ! ReferenceEquals ( _fm[ index ], newEntry ); --index )
                {
                }

                if ( index < 0 )
                {
                    return ;
                }

                // FixedRows is added to turn the view index into a grid row, in the word column.
                var newContext = new CellContext ( _grid, new Position ( _grid.FixedRows + index, _grid.FixedColumns ) ) ;
                newContext.StartEdit ();
            }


        #endregion

        #region Event Handling Functions for the Pronunciation Server

            /// <summary>
            /// The parameterless delegate type that _uiUpdater holds for BeginInvoke.
            /// </summary>
            delegate void Updater ();

            /// <summary>
            /// Loading stages in order; _loadedLists only moves forward.
            /// </summary>
            enum LoadedLists
            {
                None,
                CorrectWords,
                MisspeltWords
            }


            /// <summary>
            /// Runs on the UI thread for each server state change. While nothing is loaded it shows
            /// a modeless progress dialog centred on this form, then processes the new state.
            /// </summary>
            void InitialisePronServer ()
            {
                if (_loadedLists == LoadedLists.None)
                {
                    var progressDialog = new ShowProgressDlg ( PronunciationServer ) ;

                    progressDialog.StartPosition = FormStartPosition.Manual ;
                    // Centres the progress dialog: example with this form at (100, 50) sized 774
                    // by 578 and a 300 by 120 dialog gives (100 + 237, 50 + 229) = (337, 279).
                    progressDialog.Location = new Point ( Location.X + ( Width - progressDialog.Width) / 2, Location.Y + ( Height - progressDialog.Height) / 2 ) ;
                    progressDialog.Show ( this ) ;
                }

                HandlePronServerStateChanged ();
            }

            /// <summary>
            /// Copies the server's lists into _lm in two stages. Once the state reaches
            /// HaveUserPronDictionary, the correct and corrected words are loaded and the method
            /// returns; misspelt and correctly spelt words load on a later call, once the state is
            /// past HaveMisspelWordList.
            /// </summary>
            void HandlePronServerStateChanged ()
            {
                PronServer pronServer = PronunciationServer ;

                // >= on the state and the None check make this stage run once.
                if ( pronServer.State >= PronServerState.HaveUserPronDictionary && _loadedLists == LoadedLists.None )
                {
                    _loadedLists = LoadedLists.CorrectWords ;

                    var addedCorrectWords = new List < PronCheckEntry > ();

                    List < KeyValuePair < string, int > > correctWordList = pronServer.CorrectWordList ;
                    foreach ( KeyValuePair < string , int > correctWord in correctWordList )
                    {
                        addedCorrectWords.Add ( new PronCheckEntry ( PronCheckState.CorrectPron, correctWord.Key, correctWord.Value ) ) ;
                    }

                    // Each corrected word carries a new PronEntry built from the server's entry as
                    // its correction, with null passed as the last argument.
                    List < KeyValuePair < PronEntry, int > > correctedWordList = pronServer.CorrectedWordList ;
                    foreach ( KeyValuePair < PronEntry , int > correctedWord in correctedWordList )
                    {
                        addedCorrectWords.Add (
                                               new PronCheckEntry (
                                                                 PronCheckState.CorrectedPron,
                                                                 correctedWord.Key.OriginalWord,
                                                                 correctedWord.Value,
                                                                 new PronEntry ( correctedWord.Key ),
                                                                 null
                                                                )
                                             ) ;
                    }

                    // One AddRange for the whole batch.
                    _lm.AddRange ( addedCorrectWords ) ;

                    _slabelPronCorrectWords.Text = correctWordList.Count.ToString () ;
                    _slabelPronAmendedWords.Text = correctedWordList.Count.ToString () ;
                    _lblPronTotalFilteredCount.Text = _lm.Count.ToString () ;
                    // Returns here even if the server is already past the misspelt stage; that
                    // stage waits for the next notification.
                    return ;
                }

                // The state must be strictly past HaveMisspelWordList, and the < check keeps this
                // stage from running twice.
                if ( pronServer.State > PronServerState.HaveMisspelWordList && _loadedLists < LoadedLists.MisspeltWords )
                {
                    _loadedLists = LoadedLists.MisspeltWords ;

                    List < MisspeltWord > misspeltWordList = pronServer.MisspeltWordList ;
                    var addedIncorrectWords = new List < PronCheckEntry > ( misspeltWordList.Count ) ;

                    foreach ( MisspeltWord misspeltWord in misspeltWordList )
                    {
                        addedIncorrectWords.Add (
                                               new PronCheckEntry (
                                                                 PronCheckState.Misspelt,
                                                                 misspeltWord.OriginalWord,
                                                                 misspeltWord.Count,
                                                                 misspeltWord.Suggestions
                                                                )
                                             ) ;
                    }

                    // Correctly spelt words join the same batch, so both kinds enter _lm in one
                    // AddRange.
                    List < KeyValuePair < string, int > > correctlySpeltWordList = pronServer.CorrectlySpeltWordList ;
                    foreach ( KeyValuePair < string , int > correctWord in correctlySpeltWordList )
                    {
                        addedIncorrectWords.Add ( new PronCheckEntry ( PronCheckState.CorrectlySpelt, correctWord.Key, correctWord.Value ) ) ;
                    }

                    _lm.AddRange ( addedIncorrectWords ) ;

                    _slabelIncorrectWords.Text = misspeltWordList.Count.ToString ();
                    _slabelCorrectSpellingCount.Text = correctlySpeltWordList.Count.ToString ();
                    _lblPronTotalFilteredCount.Text = _lm.Count.ToString () ;
                }
            }

            /// <summary>
            /// Each Show check box sets or clears its own bit in the state filter, leaving the
            /// other bits alone.
            /// </summary>
            void _lmPronMisspelt_CheckedChanged ( object sender, EventArgs e )
            {
                if (_chkbxPronMisspelt.Checked)
                {
                    _filter.PronStateFilter |= PronCheckState.Misspelt ;
                }
                else
                {
                    _filter.PronStateFilter &= ~PronCheckState.Misspelt ;
                }
            }

            /// <summary>
            /// Same bit handling, for correctly spelt words.
            /// </summary>
            void _lmPronCorrectSpelling_CheckedChanged ( object sender, EventArgs e )
            {
                if (_chkbxCorrectSpelling.Checked)
                {
                    _filter.PronStateFilter |= PronCheckState.CorrectlySpelt ;
                }
                else
                {
                    _filter.PronStateFilter &= ~PronCheckState.CorrectlySpelt ;
                }
            }

            /// <summary>
            /// Same bit handling, for corrected pronunciations.
            /// </summary>
            void _lmPronCorrectedPron_CheckedChanged ( object sender, EventArgs e )
            {
                if (_chkbxCorrectedPron.Checked)
                {
                    _filter.PronStateFilter |= PronCheckState.CorrectedPron;
                }
                else
                {
                    _filter.PronStateFilter &= ~PronCheckState.CorrectedPron;
                }
            }

            /// <summary>
            /// Same bit handling, for correct pronunciations.
            /// </summary>
            void _lmPronCorrectPron_CheckedChanged ( object sender, EventArgs e )
            {
                if (_chkbxCorrectPron.Checked)
                {
                    _filter.PronStateFilter |= PronCheckState.CorrectPron ;
                }
                else
                {
                    _filter.PronStateFilter &= ~PronCheckState.CorrectPron ;
                }
            }

            /// <summary>
            /// Sets each check box from its filter bit. Changing Checked raises the box's handler,
            /// which writes the same bit back, so the filter is unchanged.
            /// </summary>
            void UpdateFilters ()
            {
                _chkbxPronMisspelt.Checked = ((_filter.PronStateFilter & PronCheckState.Misspelt) != 0);
                _chkbxCorrectedPron.Checked = ((_filter.PronStateFilter & PronCheckState.CorrectedPron) != 0);
                _chkbxCorrectPron.Checked = ((_filter.PronStateFilter & PronCheckState.CorrectPron) != 0);
                _chkbxCorrectSpelling.Checked = ((_filter.PronStateFilter & PronCheckState.CorrectlySpelt) != 0);
            }

            /// <summary>
            /// Wired to the cancel/Close button: it tells the server to cancel. The button's
            /// DialogResult is Cancel, so a modally shown dialog also closes.
            /// </summary>
            void CancelWordList ( object sender, EventArgs e )
            {
                PronunciationServer.cancel () ;
            }

            /// <summary>
            /// The check box state is copied into the sorter as is.
            /// </summary>
            void ChangeSortDirection ( object sender, EventArgs e )
            {
                _sorter.IsAscending = _chkAscending.Checked ;
            }

            /// <summary>
            /// Before the first sort by compound words, the server is asked to find them and a
            /// modal progress dialog is shown. Every entry whose word is reported then gets
            /// IsCompoundWord set and a hyphenated suggestion at the front of its list.
            /// </summary>
            void SortByChanged ( object sender, EventArgs e )
            {
                var newSortType = (PronCheckEntrySorter.SortType) _cmbSortBy.SelectedIndex;
                if (newSortType == PronCheckEntrySorter.SortType.CompoundWords
                    && PronunciationServer.HaveLookedForCompoundWords == false )
                {
                    // The search is started and then a modal progress dialog blocks until it is
                    // done, so the list read below is the finished one.
                    PronunciationServer.FindCompoundWords () ;
                    using ( var progressDialog = new ShowProgressDlg ( PronunciationServer ) )
                        progressDialog.ShowDialog () ;

                    List < KeyValuePair < string, int > > compoundWordList = PronunciationServer.CompoundWords ;

                    foreach ( KeyValuePair< string, int > keyValPair in compoundWordList )
                    {
                        // Each compound word is checked against every entry, so the cost grows
                        // with compound words times entries, and every matching entry is marked.
                        foreach ( PronCheckEntry entry in _lm )
                        {
                            if ( entry.OriginalWord == keyValPair.Key )
                            {
                                entry.IsCompoundWord = true ;
                                if (entry.Suggestions == null)
                                {
                                    entry.Suggestions = new List<string>(1);
                                }
                                // The pair's value is the split position. Example: "football" with
                                // value 4 gives "foot" + '-' + "ball" = "foot-ball", inserted at
                                // index 0 so it is offered first.
                                entry.Suggestions.Insert ( 0, entry.OriginalWord.Substring ( 0, keyValPair.Value ) + '-' + entry.OriginalWord.Substring ( keyValPair.Value ) ) ;
                            }
                        }
                    }
                }

                // The sorter is updated last, after any compound marking, so the new order already
                // sees IsCompoundWord.
                _sorter.SortBy = newSortType ;
            }

        #endregion

        #region Windows Form Designer generated code

            /// <summary>
            /// Owns designer components such as the ToolTip and is disposed in Dispose.
            /// </summary>
            IContainer components ;
            Button _btnApply ;
            Button _btnCancel ;
            Button _btnOK ;
            ToolTip _toolTip ;
            GroupBox _grpShow ;
            CheckBox _chkbxCorrectSpelling ;
            CheckBox _chkbxPronMisspelt ;
            CheckBox _chkbxCorrectPron ;
            CheckBox _chkbxCorrectedPron ;
            GroupBox _grpVoice ;
            ComboBox _cmbVoiceSelect ;
            GroupBox _grpCorrection ;
            CheckBox _chkCaseSensitive ;
            Label _lblPluralFormMatch ;
            ComboBox _cmbPluralFormMatch ;
            Label _lblType ;
            ComboBox _cmbType ;
            Label _lblMatchVoice ;
            ComboBox _cmbMatchVoice ;
            Label _lblVendor ;
            ComboBox _cmbVendor ;
            Label _lblLanguageVariant ;
            ComboBox _cmbLanguageVariant ;
            Label _lblDictionaryParent ;
            ComboBox _cmbDictionaryParent ;
            PronunciationGrid _grid ;
            ComboBox _cmbSortBy ;
            Label _lblSortBy ;
            CheckBox _chkAscending ;
            Label _slabelIncorrectWords ;
            Label _lblTotal ;
            Label _lblPronTotalFilteredCount ;
            Label _slabelPronCorrectWords ;
            Label _slabelPronAmendedWords ;
            Label _slabelCorrectSpellingCount ;
            Button _btnInsert ;

            void InitializeComponent ()
            {
                // The container must exist before the ToolTip that registers with it.
                components = new Container () ;
                _btnApply = new Button () ;
                _btnCancel = new Button () ;
                _btnOK = new Button () ;
                _toolTip = new ToolTip ( components ) ;
                _cmbVoiceSelect = new ComboBox () ;
                _chkCaseSensitive = new CheckBox () ;
                _btnInsert = new Button () ;
                _grpShow = new GroupBox () ;
                _lblTotal = new Label () ;
                _lblPronTotalFilteredCount = new Label () ;
                _slabelPronCorrectWords = new Label () ;
                _slabelPronAmendedWords = new Label () ;
                _slabelCorrectSpellingCount = new Label () ;
                _slabelIncorrectWords = new Label () ;
                _chkbxCorrectPron = new CheckBox () ;
                _chkbxCorrectedPron = new CheckBox () ;
                _chkbxCorrectSpelling = new CheckBox () ;
                _chkbxPronMisspelt = new CheckBox () ;
                _grpVoice = new GroupBox () ;
                _grpCorrection = new GroupBox () ;
                _lblDictionaryParent = new Label () ;
                _cmbDictionaryParent = new ComboBox () ;
                _lblVendor = new Label () ;
                _cmbVendor = new ComboBox () ;
                _lblLanguageVariant = new Label () ;
                _cmbLanguageVariant = new ComboBox () ;
                _lblMatchVoice = new Label () ;
                _cmbMatchVoice = new ComboBox () ;
                _lblType = new Label () ;
                _cmbType = new ComboBox () ;
                _lblPluralFormMatch = new Label () ;
                _cmbPluralFormMatch = new ComboBox () ;
                _cmbSortBy = new ComboBox () ;
                _lblSortBy = new Label () ;
                _chkAscending = new CheckBox () ;
                _grid = new PronunciationGrid () ;
                _grpShow.SuspendLayout () ;
                _grpVoice.SuspendLayout () ;
                _grpCorrection.SuspendLayout () ;
                // Layout is suspended while every control is configured and resumed at the end, to
                // avoid a re-layout per property.
                SuspendLayout () ;
                //
                // _btnApply
                //
                _btnApply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right ;
                _btnApply.Location = new Point ( 691, 543 ) ;
                _btnApply.Name = "_btnApply" ;
                _btnApply.Size = new Size ( 75, 25 ) ;
                _btnApply.TabIndex = 0 ;
                _btnApply.Text = "Apply" ;
                _btnApply.UseVisualStyleBackColor = true ;
                _btnApply.Click += _btnApply_Click ;
                //
                // _btnCancel
                //
                _btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right ;
                // With validation off, clicking the button does not wait on focused-control
                // validation.
                _btnCancel.CausesValidation = false ;
                // Cancel as its DialogResult means pressing it closes a modal dialog after
                // CancelWordList runs.
                _btnCancel.DialogResult = DialogResult.Cancel ;
                _btnCancel.Location = new Point ( 609, 543 ) ;
                _btnCancel.Name = "_btnCancel" ;
                _btnCancel.Size = new Size ( 75, 25 ) ;
                _btnCancel.TabIndex = 11 ;
                _btnCancel.Text = "Cancel" ;
                _btnCancel.UseVisualStyleBackColor = true ;
                _btnCancel.Click += CancelWordList ;
                //
                // _btnOK
                //
                _btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right ;
                // OK as its DialogResult also closes a modal dialog; the Click handler saves first
                // and then calls Close itself.
                _btnOK.DialogResult = DialogResult.OK ;
                _btnOK.Location = new Point ( 528, 543 ) ;
                _btnOK.Name = "_btnOK" ;
                _btnOK.Size = new Size ( 75, 25 ) ;
                _btnOK.TabIndex = 10 ;
                _btnOK.Text = "OK" ;
                _btnOK.UseVisualStyleBackColor = true ;
                _btnOK.Click += _btnOK_Click ;
                //
                // _cmbVoiceSelect
                //
                _cmbVoiceSelect.DropDownStyle = ComboBoxStyle.DropDownList ;
                // A drop-down list: the user can only pick listed voices.
                _cmbVoiceSelect.FormattingEnabled = true ;
                _cmbVoiceSelect.Location = new Point ( 6, 19 ) ;
                _cmbVoiceSelect.Name = "_cmbVoiceSelect" ;
                _cmbVoiceSelect.Size = new Size ( 361, 21 ) ;
                _cmbVoiceSelect.TabIndex = 0 ;
                _toolTip.SetToolTip ( _cmbVoiceSelect, "The voice used to speak the words" ) ;
                //
                // _chkCaseSensitive
                //
                _chkCaseSensitive.AutoSize = true ;
                _chkCaseSensitive.Location = new Point ( 16, 29 ) ;
                _chkCaseSensitive.Name = "_chkCaseSensitive" ;
                _chkCaseSensitive.Size = new Size ( 96, 17 ) ;
                _chkCaseSensitive.TabIndex = 0 ;
                _chkCaseSensitive.Text = "Case sensitive" ;
                // Three-state, so OnSelectionRangeChanged can show Indeterminate for mixed values.
                _chkCaseSensitive.ThreeState = true ;
                _toolTip.SetToolTip ( _chkCaseSensitive, "Only apply the correction when the case of the word matches" ) ;
                _chkCaseSensitive.UseVisualStyleBackColor = true ;
                _chkCaseSensitive.CheckStateChanged += _chkCaseSensitive_CheckStateChanged ;
                //
                // _btnInsert
                //
                _btnInsert.Anchor = AnchorStyles.Bottom | AnchorStyles.Left ;
                _btnInsert.Image = Properties.Resources.AddWord ;
                _btnInsert.Location = new Point ( 2, 544 ) ;
                _btnInsert.Name = "_btnInsert" ;
                _btnInsert.Size = new Size ( 75, 25 ) ;
                _btnInsert.TabIndex = 6 ;
                _btnInsert.Text = "Add" ;
                _btnInsert.TextImageRelation = TextImageRelation.ImageBeforeText ;
                _toolTip.SetToolTip ( _btnInsert, "Add a new word" ) ;
                _btnInsert.UseVisualStyleBackColor = true ;
                _btnInsert.Click += _btnInsert_Click ;
                //
                // _grpShow
                //
                _grpShow.Anchor = AnchorStyles.Top | AnchorStyles.Right ;
                _grpShow.Controls.Add ( _lblTotal ) ;
                _grpShow.Controls.Add ( _lblPronTotalFilteredCount ) ;
                _grpShow.Controls.Add ( _slabelPronCorrectWords ) ;
                _grpShow.Controls.Add ( _slabelPronAmendedWords ) ;
                _grpShow.Controls.Add ( _slabelCorrectSpellingCount ) ;
                _grpShow.Controls.Add ( _slabelIncorrectWords ) ;
                _grpShow.Controls.Add ( _chkbxCorrectPron ) ;
                _grpShow.Controls.Add ( _chkbxCorrectedPron ) ;
                _grpShow.Controls.Add ( _chkbxCorrectSpelling ) ;
                _grpShow.Controls.Add ( _chkbxPronMisspelt ) ;
                _grpShow.Location = new Point ( 387, 12 ) ;
                _grpShow.Name = "_grpShow" ;
                _grpShow.Size = new Size ( 379, 132 ) ;
                _grpShow.TabIndex = 2 ;
                _grpShow.TabStop = false ;
                _grpShow.Text = "Show" ;
                //
                // _lblTotal
                //
                _lblTotal.Font = new Font ( "Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ( (byte) ( 0 ) ) ) ;
                _lblTotal.Location = new Point ( 257, 116 ) ;
                _lblTotal.Name = "_lblTotal" ;
                _lblTotal.Size = new Size ( 68, 13 ) ;
                _lblTotal.TabIndex = 8 ;
                _lblTotal.Text = "Total" ;
                //
                // _lblPronTotalFilteredCount
                //
                _lblPronTotalFilteredCount.Font = new Font ( "Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ( (byte) ( 0 ) ) ) ;
                _lblPronTotalFilteredCount.Location = new Point ( 176, 116 ) ;
                _lblPronTotalFilteredCount.Name = "_lblPronTotalFilteredCount" ;
                _lblPronTotalFilteredCount.Size = new Size ( 75, 13 ) ;
                _lblPronTotalFilteredCount.TabIndex = 7 ;
                _lblPronTotalFilteredCount.TextAlign = ContentAlignment.TopRight ;
                //
                // _slabelPronCorrectWords
                //
                _slabelPronCorrectWords.Location = new Point ( 176, 90 ) ;
                _slabelPronCorrectWords.Name = "_slabelPronCorrectWords" ;
                _slabelPronCorrectWords.Size = new Size ( 75, 13 ) ;
                _slabelPronCorrectWords.TabIndex = 6 ;
                _slabelPronCorrectWords.TextAlign = ContentAlignment.TopRight ;
                //
                // _slabelPronAmendedWords
                //
                _slabelPronAmendedWords.Location = new Point ( 176, 67 ) ;
                _slabelPronAmendedWords.Name = "_slabelPronAmendedWords" ;
                _slabelPronAmendedWords.Size = new Size ( 75, 13 ) ;
                _slabelPronAmendedWords.TabIndex = 4 ;
                _slabelPronAmendedWords.TextAlign = ContentAlignment.TopRight ;
                //
                // _slabelCorrectSpellingCount
                //
                _slabelCorrectSpellingCount.Location = new Point ( 176, 44 ) ;
                _slabelCorrectSpellingCount.Name = "_slabelCorrectSpellingCount" ;
                _slabelCorrectSpellingCount.Size = new Size ( 75, 13 ) ;
                _slabelCorrectSpellingCount.TabIndex = 10 ;
                _slabelCorrectSpellingCount.TextAlign = ContentAlignment.TopRight ;
                //
                // _slabelIncorrectWords
                //
                _slabelIncorrectWords.Location = new Point ( 176, 20 ) ;
                _slabelIncorrectWords.Name = "_slabelIncorrectWords" ;
                _slabelIncorrectWords.Size = new Size ( 75, 13 ) ;
                _slabelIncorrectWords.TabIndex = 1 ;
                _slabelIncorrectWords.TextAlign = ContentAlignment.TopRight ;
                //
                // _chkbxCorrectPron
                //
                _chkbxCorrectPron.AutoSize = true ;
                _chkbxCorrectPron.Location = new Point ( 6, 90 ) ;
                _chkbxCorrectPron.Name = "_chkbxCorrectPron" ;
                _chkbxCorrectPron.Size = new Size ( 128, 17 ) ;
                _chkbxCorrectPron.TabIndex = 5 ;
                _chkbxCorrectPron.Text = "Correct pronunciation" ;
                _chkbxCorrectPron.UseVisualStyleBackColor = true ;
                _chkbxCorrectPron.CheckedChanged += _lmPronCorrectPron_CheckedChanged ;
                //
                // _chkbxCorrectedPron
                //
                _chkbxCorrectedPron.AutoSize = true ;
                _chkbxCorrectedPron.Location = new Point ( 7, 67 ) ;
                _chkbxCorrectedPron.Name = "_chkbxCorrectedPron" ;
                _chkbxCorrectedPron.Size = new Size ( 140, 17 ) ;
                _chkbxCorrectedPron.TabIndex = 3 ;
                _chkbxCorrectedPron.Text = "Corrected pronunciation" ;
                _chkbxCorrectedPron.UseVisualStyleBackColor = true ;
                _chkbxCorrectedPron.CheckedChanged += _lmPronCorrectedPron_CheckedChanged ;
                //
                // _chkbxCorrectSpelling
                //
                _chkbxCorrectSpelling.AutoSize = true ;
                _chkbxCorrectSpelling.Location = new Point ( 7, 44 ) ;
                _chkbxCorrectSpelling.Name = "_chkbxCorrectSpelling" ;
                _chkbxCorrectSpelling.Size = new Size ( 94, 17 ) ;
                _chkbxCorrectSpelling.TabIndex = 2 ;
                _chkbxCorrectSpelling.Text = "Correct spelling" ;
                _chkbxCorrectSpelling.UseVisualStyleBackColor = true ;
                _chkbxCorrectSpelling.CheckedChanged += _lmPronCorrectSpelling_CheckedChanged ;
                //
                // _chkbxPronMisspelt
                //
                _chkbxPronMisspelt.AutoSize = true ;
                _chkbxPronMisspelt.Location = new Point ( 7, 20 ) ;
                _chkbxPronMisspelt.Name = "_chkbxPronMisspelt" ;
                _chkbxPronMisspelt.Size = new Size ( 92, 17 ) ;
                _chkbxPronMisspelt.TabIndex = 0 ;
                _chkbxPronMisspelt.Text = "Misspelt words" ;
                _chkbxPronMisspelt.UseVisualStyleBackColor = true ;
                _chkbxPronMisspelt.CheckedChanged += _lmPronMisspelt_CheckedChanged ;
                //
                // _grpVoice
                //
                _grpVoice.Anchor = AnchorStyles.Top | AnchorStyles.Right ;
                _grpVoice.Controls.Add ( _cmbVoiceSelect ) ;
                _grpVoice.Location = new Point ( 387, 150 ) ;
                _grpVoice.Name = "_grpVoice" ;
                _grpVoice.Size = new Size ( 379, 51 ) ;
                _grpVoice.TabIndex = 3 ;
                _grpVoice.TabStop = false ;
                _grpVoice.Text = "Voice" ;
                //
                // _grpCorrection
                //
                _grpCorrection.Anchor = AnchorStyles.Top | AnchorStyles.Right ;
                _grpCorrection.Controls.Add ( _lblDictionaryParent ) ;
                _grpCorrection.Controls.Add ( _cmbDictionaryParent ) ;
                _grpCorrection.Controls.Add ( _lblVendor ) ;
                _grpCorrection.Controls.Add ( _cmbVendor ) ;
                _grpCorrection.Controls.Add ( _lblLanguageVariant ) ;
                _grpCorrection.Controls.Add ( _cmbLanguageVariant ) ;
                _grpCorrection.Controls.Add ( _lblMatchVoice ) ;
                _grpCorrection.Controls.Add ( _cmbMatchVoice ) ;
                _grpCorrection.Controls.Add ( _lblType ) ;
                _grpCorrection.Controls.Add ( _cmbType ) ;
                _grpCorrection.Controls.Add ( _lblPluralFormMatch ) ;
                _grpCorrection.Controls.Add ( _cmbPluralFormMatch ) ;
                _grpCorrection.Controls.Add ( _chkCaseSensitive ) ;
                _grpCorrection.Location = new Point ( 387, 204 ) ;
                _grpCorrection.Name = "_grpCorrection" ;
                _grpCorrection.Size = new Size ( 379, 197 ) ;
                _grpCorrection.TabIndex = 4 ;
                _grpCorrection.TabStop = false ;
                _grpCorrection.Text = "Correction" ;
                //
                // _lblDictionaryParent
                //
                _lblDictionaryParent.AutoSize = true ;
                _lblDictionaryParent.Location = new Point ( 13, 142 ) ;
                _lblDictionaryParent.Name = "_lblDictionaryParent" ;
                _lblDictionaryParent.Size = new Size ( 54, 13 ) ;
                _lblDictionaryParent.TabIndex = 11 ;
                _lblDictionaryParent.Text = "Dictionary" ;
                //
                // _cmbDictionaryParent
                //
                _cmbDictionaryParent.DropDownStyle = ComboBoxStyle.DropDownList ;
                _cmbDictionaryParent.FormattingEnabled = true ;
                _cmbDictionaryParent.Location = new Point ( 16, 160 ) ;
                _cmbDictionaryParent.Name = "_cmbDictionaryParent" ;
                _cmbDictionaryParent.Size = new Size ( 339, 21 ) ;
                _cmbDictionaryParent.TabIndex = 12 ;
                _cmbDictionaryParent.SelectedIndexChanged += _cmbDictionaryParent_SelectedIndexChanged ;
                //
                // _lblVendor
                //
                _lblVendor.AutoSize = true ;
                _lblVendor.Location = new Point ( 173, 96 ) ;
                _lblVendor.Name = "_lblVendor" ;
                _lblVendor.Size = new Size ( 41, 13 ) ;
                _lblVendor.TabIndex = 9 ;
                _lblVendor.Text = "Vendor" ;
                //
                // _cmbVendor
                //
                _cmbVendor.AutoCompleteMode = AutoCompleteMode.Suggest ;
                // Vendor, voice and language variant are editable combos that suggest matching
                // list items, so free text is accepted and applied on Leave.
                _cmbVendor.AutoCompleteSource = AutoCompleteSource.ListItems ;
                _cmbVendor.FormattingEnabled = true ;
                _cmbVendor.Items.AddRange ( new object[] {
                                                "Vendor 1",
                                                "Vendor 2",
                                                "Vendor 3" } ) ;
                _cmbVendor.Location = new Point ( 176, 115 ) ;
                _cmbVendor.Name = "_cmbVendor" ;
                _cmbVendor.Size = new Size ( 179, 21 ) ;
                _cmbVendor.TabIndex = 10 ;
                _cmbVendor.Leave += _cmbVendor_Leave ;
                //
                // _lblLanguageVariant
                //
                _lblLanguageVariant.AutoSize = true ;
                _lblLanguageVariant.Location = new Point ( 13, 97 ) ;
                _lblLanguageVariant.Name = "_lblLanguageVariant" ;
                _lblLanguageVariant.Size = new Size ( 91, 13 ) ;
                _lblLanguageVariant.TabIndex = 7 ;
                _lblLanguageVariant.Text = "Language variant" ;
                //
                // _cmbLanguageVariant
                //
                _cmbLanguageVariant.AutoCompleteMode = AutoCompleteMode.Suggest ;
                _cmbLanguageVariant.AutoCompleteSource = AutoCompleteSource.ListItems ;
                _cmbLanguageVariant.FormattingEnabled = true ;
                _cmbLanguageVariant.Location = new Point ( 16, 115 ) ;
                _cmbLanguageVariant.Name = "_cmbLanguageVariant" ;
                _cmbLanguageVariant.Size = new Size ( 140, 21 ) ;
                _cmbLanguageVariant.TabIndex = 8 ;
                _cmbLanguageVariant.Leave += _cmbLanguageVariant_Leave ;
                //
                // _lblMatchVoice
                //
                _lblMatchVoice.AutoSize = true ;
                _lblMatchVoice.Location = new Point ( 173, 54 ) ;
                _lblMatchVoice.Name = "_lblMatchVoice" ;
                _lblMatchVoice.Size = new Size ( 48, 13 ) ;
                _lblMatchVoice.TabIndex = 5 ;
                _lblMatchVoice.Text = "Voice" ;
                //
                // _cmbMatchVoice
                //
                _cmbMatchVoice.AutoCompleteMode = AutoCompleteMode.Suggest ;
                _cmbMatchVoice.AutoCompleteSource = AutoCompleteSource.ListItems ;
                _cmbMatchVoice.FormattingEnabled = true ;
                _cmbMatchVoice.Location = new Point ( 176, 71 ) ;
                _cmbMatchVoice.Name = "_cmbMatchVoice" ;
                _cmbMatchVoice.Size = new Size ( 179, 21 ) ;
                _cmbMatchVoice.TabIndex = 6 ;
                _cmbMatchVoice.Leave += _cmbMatchVoice_Leave ;
                //
                // _lblType
                //
                _lblType.AutoSize = true ;
                _lblType.Location = new Point ( 176, 12 ) ;
                _lblType.Name = "_lblType" ;
                _lblType.Size = new Size ( 31, 13 ) ;
                _lblType.TabIndex = 1 ;
                _lblType.Text = "Type" ;
                //
                // _cmbType
                //
                _cmbType.DropDownStyle = ComboBoxStyle.DropDownList ;
                _cmbType.FormattingEnabled = true ;
                _cmbType.Location = new Point ( 176, 29 ) ;
                _cmbType.Name = "_cmbType" ;
                _cmbType.Size = new Size ( 179, 21 ) ;
                _cmbType.TabIndex = 2 ;
                _cmbType.SelectedIndexChanged += _cmbPronType_SelectedIndexChanged ;
                //
                // _lblPluralFormMatch
                //
                _lblPluralFormMatch.AutoSize = true ;
                _lblPluralFormMatch.Location = new Point ( 26, 54 ) ;
                _lblPluralFormMatch.Name = "_lblPluralFormMatch" ;
                _lblPluralFormMatch.Size = new Size ( 71, 13 ) ;
                _lblPluralFormMatch.TabIndex = 3 ;
                _lblPluralFormMatch.Text = "Plural forms" ;
                //
                // _cmbPluralFormMatch
                //
                _cmbPluralFormMatch.DropDownStyle = ComboBoxStyle.DropDownList ;
                _cmbPluralFormMatch.FormattingEnabled = true ;
                _cmbPluralFormMatch.Location = new Point ( 16, 71 ) ;
                _cmbPluralFormMatch.Name = "_cmbPluralFormMatch" ;
                _cmbPluralFormMatch.Size = new Size ( 140, 21 ) ;
                _cmbPluralFormMatch.TabIndex = 4 ;
                _cmbPluralFormMatch.SelectedIndexChanged += _cmbMatchCountMode_SelectedIndexChanged ;
                //
                // _cmbSortBy
                //
                _cmbSortBy.Anchor = AnchorStyles.Bottom | AnchorStyles.Right ;
                _cmbSortBy.DropDownStyle = ComboBoxStyle.DropDownList ;
                _cmbSortBy.FormattingEnabled = true ;
                _cmbSortBy.Location = new Point ( 177, 546 ) ;
                _cmbSortBy.Name = "_cmbSortBy" ;
                _cmbSortBy.Size = new Size ( 116, 21 ) ;
                _cmbSortBy.TabIndex = 8 ;
                _cmbSortBy.SelectedIndexChanged += SortByChanged ;
                //
                // _lblSortBy
                //
                _lblSortBy.Anchor = AnchorStyles.Bottom | AnchorStyles.Right ;
                _lblSortBy.AutoSize = true ;
                _lblSortBy.Location = new Point ( 145, 549 ) ;
                _lblSortBy.Name = "_lblSortBy" ;
                _lblSortBy.Size = new Size ( 26, 13 ) ;
                _lblSortBy.TabIndex = 7 ;
                _lblSortBy.Text = "Sort" ;
                //
                // _chkAscending
                //
                _chkAscending.Anchor = AnchorStyles.Bottom | AnchorStyles.Right ;
                _chkAscending.AutoSize = true ;
                _chkAscending.Location = new Point ( 300, 548 ) ;
                _chkAscending.Name = "_chkAscending" ;
                _chkAscending.Size = new Size ( 76, 17 ) ;
                _chkAscending.TabIndex = 9 ;
                _chkAscending.Text = "Ascending" ;
                _chkAscending.UseVisualStyleBackColor = true ;
                _chkAscending.CheckedChanged += ChangeSortDirection ;
                //
                // _grid
                //
                _grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right ;
                // Left null here; Load assigns the real default entry.
                _grid.DefaultPronEntry = null ;
                _grid.Location = new Point ( 2, 12 ) ;
                _grid.Name = "_grid" ;
                // Row selection mode: ranges built on the first column in this file select whole
                // rows.
                _grid.SelectionMode = GridSelectionMode.Row ;
                _grid.Size = new Size ( 369, 525 ) ;
                _grid.TabIndex = 0 ;
                _grid.TabStop = true ;
                _grid.ToolTipText = "" ;
                //
                // CheckPronunciationDlg
                //
                AutoScaleDimensions = new SizeF ( 6F, 13F ) ;
                AutoScaleMode = AutoScaleMode.Font ;
                // Designer client size; FitToScreen may change it in the constructor, and the
                // layout offsets computed at run time use the live sizes.
                ClientSize = new Size ( 774, 578 ) ;
                Controls.Add ( _btnInsert ) ;
                Controls.Add ( _chkAscending ) ;
                Controls.Add ( _lblSortBy ) ;
                Controls.Add ( _cmbSortBy ) ;
                Controls.Add ( _grid ) ;
                Controls.Add ( _grpCorrection ) ;
                Controls.Add ( _grpVoice ) ;
                Controls.Add ( _grpShow ) ;
                Controls.Add ( _btnApply ) ;
                Controls.Add ( _btnCancel ) ;
                Controls.Add ( _btnOK ) ;
                MinimizeBox = false ;
                // The minimum size keeps the right-hand panels and the bottom buttons from
                // overlapping the grid.
                MinimumSize = new Size ( 720, 480 ) ;
                Name = "CheckPronunciationDlg" ;
                StartPosition = FormStartPosition.CenterScreen ;
                Text = "Check Pronunciation" ;
                // Load builds the grid and starts the check; FormClosed drops the server
                // subscription.
                Load += CheckPronunciationDlg_Load ;
                FormClosed += CheckPronunciationDlg_FormClosed ;
                _grpShow.ResumeLayout ( false ) ;
                _grpShow.PerformLayout () ;
                _grpVoice.ResumeLayout ( false ) ;
                _grpCorrection.ResumeLayout ( false ) ;
                _grpCorrection.PerformLayout () ;
                // Layout resumes only after every control has been added.
                ResumeLayout ( false ) ;
                PerformLayout () ;
            }

        #endregion

    }


}
