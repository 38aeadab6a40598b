/*
 * Shows the server's pending, completed and failed documents in one list view per tab, and routes
 * every button to whichever list is on the active tab. The shared index mDocListInUse names that
 * list, and only that list carries the selection and double-click handlers, which move with each
 * tab switch. Load must set mDocListInUse before any button or selection handler runs, because
 * they all index mDocListView with it. Two outside events keep buttons current: the server's
 * IsSpeakingChanged flips the Speak button between play and stop, and the pending list's
 * ListEmptyStateChanged enables or disables Cancel. FormClosed unhooks both events and detaches
 * the lists from the server's collections.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Text2GoServerLib;

namespace QuadaRen
{

    /// <summary>
    /// Displays the current status of Text2Go queued, completed, and canceled voicings.
    /// </summary>
    public partial class Text2GoStatusDlg : Form
    {
        /// <summary>
        /// Local Text2Go server object.
        /// </summary>
        private Text2GoLocalServer mLocalServer;

        /// <summary>
        /// Set once the background document load has been requested.
        /// </summary>
        private bool mBackgroundLoadingStarted;

        /// <summary>
        /// Tab page to display first.
        /// </summary>
        private int mInitialTabIndex;

        /// <summary>
        /// Document list views, indexed by tab page.
        /// </summary>
        private Text2GoDocListView[] mDocListView = new Text2GoDocListView[3];

        /// <summary>
        /// Index of the document list currently in use, or -1 if none.
        /// </summary>
        private int mDocListInUse = -1;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Displays the current status of Text2Go queued, completed, and canceled voicings and
        /// voice conversions.
        /// </summary>
        /// <param name="localServer">Local Text2Go server object.</param>
        /// <param name="initialTabPage">Initial tab page to display.</param>
        public Text2GoStatusDlg(Text2GoLocalServer localServer,
            Text2GoLib.StatusTabPage initialTabPage)
        {
            // InitializeComponent must run first, because it creates every control the lines below
            // read or change.
            InitializeComponent();
            // Fit status dialog within the user's screen
            FormUtilities.FitToScreen(this);
            // Icon 
            IntPtr hIcon = Properties.Resources.t2gIconBlue.GetHicon();
            using (System.Drawing.Icon tmpIcon = System.Drawing.Icon.FromHandle(hIcon))
                this.Icon = (System.Drawing.Icon)tmpIcon.Clone();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                DestroyIcon(hIcon);
            // Local server
            mLocalServer = localServer;
            // Init selected tab page
            mInitialTabIndex = (int)initialTabPage;
            // Load list pointers
            mDocListView[0] = ttsDocListView;
            // The array order must match the tab order (0 pending, 1 completed, 2 failed), because
            // mInitialTabIndex and tabControl.SelectedIndex are both used directly as indexes into
            // this array.
            mDocListView[1] = completedTtsDocListView;
            mDocListView[2] = canceledTtsDocListView;
            // Register for TTS flow change events
            mLocalServer.IsSpeakingChanged +=
                new EventHandler(mLocalServer_IsSpeakingChanged);
        }

        /// <summary>
        /// Displays the current status of Text2Go queued, completed, and canceled voicings and
        /// voice conversions.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        void Text2GoStatusDlg_Load(object sender, EventArgs e)
        {
            // Each list view is bound to the server's collection for its tab, and FormClosed sets
            // all three back to null.
            ttsDocListView.Documents = mLocalServer.PendingDocuments;
            ttsDocListView.ListEmptyStateChanged +=
                new EventHandler(ttsDocListView_ListEmptyStateChanged);
            completedTtsDocListView.Documents = mLocalServer.CompletedDocuments;
            canceledTtsDocListView.Documents = mLocalServer.FailedDocuments;

            // Cancel takes the Edit button's place on screen, and the two never show together:
            // updateMainButtons shows Cancel only on the pending tab and Edit only on the others.
            btnCancelTTS.Location = btnEditTTS.Location;
            // This sets the starting enabled state, and later changes arrive through
            // ListEmptyStateChanged.
            updateCancelButtonEnabledState();

            // Setting SelectedIndex to the value it already has raises no SelectedIndexChanged, so
            // in that case the handler is called directly. Without that call mDocListInUse would
            // stay -1. For example, with initial tab 0 and the designer's SelectedIndex 0, the
            // direct call is the only thing that selects list 0.
            if (tabControl.SelectedIndex != mInitialTabIndex)
                tabControl.SelectedIndex = mInitialTabIndex;
            else
                tabControl_SelectedIndexChanged(mInitialTabIndex);
        }

        /// <summary>
        /// Change the setting of the tab reporting voicings that have been completed or
        /// voice conversions that have failed.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The event is forwarded to the int overload, which Load also calls directly.
            tabControl_SelectedIndexChanged(tabControl.SelectedIndex);

        }

        /// <summary>
        /// Change the setting of the tab reporting voicings that have been completed or
        /// voice conversions that have failed.
        /// </summary>
        /// <param name="tabIndex">
        /// Indicates tab where list selection took place.
        /// </param>
        void tabControl_SelectedIndexChanged(int tabIndex)
        {
            // Removing the handlers from the old list keeps only the visible list wired. Otherwise
            // a selection change on a hidden tab would reset the buttons for the wrong list.
            // Removal with a new delegate works because delegates with the same target and method
            // compare equal.
            if (mDocListInUse >= 0) // Clean up previously used list
            {
                mDocListView[mDocListInUse].SelectionModel.SelectionChanged -=
                    new EventHandler(listview_SelectionChanged);
                mDocListView[mDocListInUse].ListViewDoubleClick -=
                    new EventHandler(listview_DoubleClick);
            }

            // tabIndex is not range-checked, so it must be 0, 1 or 2 to index mDocListView.
            mDocListInUse = tabIndex;

            mDocListView[mDocListInUse].SelectionModel.SelectionChanged +=
                new EventHandler(listview_SelectionChanged);
            mDocListView[mDocListInUse].ListViewDoubleClick +=
                new EventHandler(listview_DoubleClick);

            // Both updates read mDocListInUse, so they must come after it is assigned.
            updateMainButtons();
            updateMultipleSelectButtons();

            // The background load is requested only once, the first time tab 1 or 2 is shown. For
            // example, opening on the pending tab and staying there never starts it, while moving
            // to completed starts it and later switches do not repeat it.
            if (!mBackgroundLoadingStarted && mDocListInUse > 0)
            {
                mBackgroundLoadingStarted = true;
                mLocalServer.beginDocumentLoad();
            }
        }

        /// <summary>
        /// Shuts down the status dialog.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        void Text2GoStatusDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            // These two unsubscriptions stop the pending list and the server from calling this
            // form's handlers after it has closed.
            ttsDocListView.ListEmptyStateChanged -=
                new EventHandler(ttsDocListView_ListEmptyStateChanged);
            mLocalServer.IsSpeakingChanged -=
                new EventHandler(mLocalServer_IsSpeakingChanged);
            // Nulling Documents detaches each list view from the server collection assigned in
            // Load.
            ttsDocListView.Documents = null;
            completedTtsDocListView.Documents = null;
            canceledTtsDocListView.Documents = null;
        }

        /// <summary>
        /// Updates the visible state for various main buttons.
        /// </summary>
        private void updateMainButtons()
        {

            // Tab 0 is the pending tab, which shows only Cancel. Every other tab hides Cancel and
            // shows the rest.
            bool isPendingDoc = (mDocListInUse == 0);

            btnCancelTTS.Visible = isPendingDoc;
            btnConvert.Visible = !isPendingDoc;
            btnDelete.Visible = !isPendingDoc;
            btnSpeakTTS.Visible = !isPendingDoc;
            btnCheckPronuncTTS.Visible = !isPendingDoc;
            btnEditTTS.Visible = !isPendingDoc;
            btnRecall.Visible = !isPendingDoc;

        } // END updateMainButtons

        /// <summary>
        /// Updates the buttons when the selection in the list in use changes.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        void listview_SelectionChanged(object sender, EventArgs e)
        {
            updateMultipleSelectButtons();
        }

        /// <summary>
        /// Updates the enabled state for the buttons that act upon multiple selections.
        /// </summary>
        private void updateMultipleSelectButtons()
        {
            // Every button's enabled state follows the count of the full selection. For example, 0
            // selected disables all six, 1 enables all six, and 3 enables only Convert, Delete and
            // Check Pronunciation.
            int numSelections = mDocListView[mDocListInUse].SelectionModel.GetCompleteSelection().Count;
            bool isNonEmptySelection = numSelections > 0;
            bool isSingleSelection = (numSelections == 1);

            // Enable or disable only for buttons that act on multiple selections
            btnConvert.Enabled = isNonEmptySelection;
            btnDelete.Enabled = isNonEmptySelection;
            btnCheckPronuncTTS.Enabled = isNonEmptySelection;

            // Buttons that don't act on multiple selections
            btnSpeakTTS.Enabled = isSingleSelection;
            // These buttons read GetSelection, which yields a single document, so they are enabled
            // only for exactly one selected item.
            btnEditTTS.Enabled = isSingleSelection;
            btnRecall.Enabled = isSingleSelection;

        } // END updateMultipleSelectButtons

        /// <summary>
        /// Double click means edit.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        void listview_DoubleClick(object sender, EventArgs e)
        {
            // A double-click calls the edit handler straight away, whatever the Edit button's
            // visible or enabled state. The handler itself checks for a null selection.
            btnEditTTS_Click(sender, e);
        }

        /// <summary>
        /// Edits a document as selected by the user.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void btnEditTTS_Click(object sender, EventArgs e)
        {
            Text2GoDoc selectedDoc = mDocListView[mDocListInUse].SelectionModel.GetSelection();

            // A null selection means there is nothing to edit, so the click is ignored.
            if (selectedDoc == null)
                return;
            // If viewEditDocument returns false, the whole status dialog closes.
            if (!mLocalServer.viewEditDocument(selectedDoc))
                Close(); // Edit failed
        }

        /// <summary>
        /// Queues one or more docs to be converted from text to voice.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void btnConvert_Click(object sender, EventArgs e)
        {
            List<Text2GoDoc> selectedDocs = mDocListView[mDocListInUse].SelectionModel.GetCompleteSelection();
            // When the setting is on, a modal pronunciation check covers all selected documents
            // first. Conversion then proceeds afterward, because the dialog's result is not
            // checked.
            if (mLocalServer.SettingsUpdater.CheckPronBeforeConvert)
            {
                using (CheckPronunciationDlg pronCheckDlg = new CheckPronunciationDlg(mLocalServer,
                    selectedDocs, PronCheckState.all, null))
                    pronCheckDlg.ShowDialog();
            }
            // Each selected document is queued with its own call, in selection order.
            foreach (Text2GoDoc selectedDoc in selectedDocs)
                mLocalServer.convertExistingDoc(selectedDoc);
        }

        /// <summary>
        /// Recall an already-converted document.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        void btnRecall_Click(object sender, EventArgs e)
        {
            Text2GoDoc selectedDoc =
                mDocListView[mDocListInUse].SelectionModel.GetSelection();
            if (selectedDoc == null)
                return;
            mLocalServer.recallExistingDoc(selectedDoc);
        }

        /// <summary>
        /// Starts or stops speaking the selected doc.
        /// </summary>
        void btnSpeakTTS_Click(object sender, EventArgs e)
        {
            // One button both starts and stops speech. While speaking, any click stops it,
            // whatever the selection.
            if (mLocalServer.IsSpeaking)
            {
                mLocalServer.cancelSpeaking();
                return;
            }
            Text2GoDoc selectedDoc = mDocListView[mDocListInUse].SelectionModel.GetSelection();
            if (selectedDoc == null)
                return;
            // The document must be deserialized before its Voice, LocationUrl and Text are read
            // below, and a false return closes the dialog.
            if (!mLocalServer.deserializeDocument(selectedDoc))
            {
                Close(); // Bail out of here.
                return;
            }
            mLocalServer.speakText(
                selectedDoc.Voice, selectedDoc.LocationUrl, selectedDoc.Text, true);
        }

        /// <summary>
        /// Notes change in TTS activity.
        /// </summary>
        void mLocalServer_IsSpeakingChanged(object sender, EventArgs e)
        {
            // The button follows the server's reported state rather than the click, so speech that
            // ends or stops elsewhere also resets it.
            updateSpeakButtonState();
        }

        /// <summary>
        /// Update the Speak button image and text per the speaking state.
        /// </summary>
        void updateSpeakButtonState()
        {
            if (mLocalServer.IsSpeaking)
            {
                btnSpeakTTS.Text = CommonClientConstants.STOP_BUTTON_TITLE;
                btnSpeakTTS.Image = Properties.Resources.editGroupStop;
            }
            else
            {
                btnSpeakTTS.Text = CommonClientConstants.PLAY_BUTTON_TITLE;
                btnSpeakTTS.Image = Properties.Resources.editGroupPlay;
            }
        }

        /// <summary>
        /// Deletes an existing document in the local server.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        void btnDelete_Click(object sender, EventArgs e)
        {
            List<Text2GoDoc> selectedDocs = mDocListView[mDocListInUse].SelectionModel.GetCompleteSelection();
            // The whole selection goes to the server in one call, unlike Convert, which makes one
            // call per document.
            mLocalServer.deleteExistingDocs(selectedDocs);
        }

        /// <summary>
        /// Cancels non-started tasks.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        void btnCancelTTS_Click(object sender, EventArgs e)
        {
            // cancel takes no document, so it acts on the server's pending work as a whole rather
            // than on the list selection.
            mLocalServer.cancel();
        }

        /// <summary>
        /// Disables the Cancel button when there are no pending texts.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        void ttsDocListView_ListEmptyStateChanged(object sender, EventArgs e)
        {
            updateCancelButtonEnabledState();
        }

        /// <summary>
        /// Disables the Cancel button when there are no pending texts.
        /// </summary>
        void updateCancelButtonEnabledState()
        {
            // Cancel depends only on whether the pending list is empty, not on any selection.
            btnCancelTTS.Enabled = !(ttsDocListView.IsEmpty);
        }

        /// <summary>
        /// Checks pronunciations of the selected documents.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        void btnCheckPronuncTTS_Click(object sender, EventArgs e)
        {
            List<Text2GoDoc> selectedDocs = mDocListView[mDocListInUse].SelectionModel.GetCompleteSelection();
            // This opens the same dialog as the pre-check in btnConvert_Click, with
            // PronCheckState.all, but no conversion follows.
            using (CheckPronunciationDlg pronCheckDlg = new CheckPronunciationDlg(mLocalServer,
                selectedDocs, PronCheckState.all, null))
                pronCheckDlg.ShowDialog();
        }
    } // END class Text2GoStatusDlg

} // END namespace QuadaRen
