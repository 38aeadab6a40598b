/*
 * Runs an automatic pronunciation check over the words selected in a grid, driven by a
 * PronunciationCheckerWithCancel that raises PronChecked after each word. On load, checking starts
 * at the selected grid rows. Each PronChecked marks the newest word Correct unless the user
 * flagged it Incorrect, and closes the dialog once the checker is out of range. Buttons, mouse
 * clicks and keys pause, resume, step back or flag the current word, and every state change is
 * reported to the shared filtered list. Closing unsubscribes, closes the checker and stores the
 * chosen pause in the user settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Text2GoLib.Models;
using SR = QuadaRen.Properties.Resources;
using CheckerState = QuadaRen.PronunciationCheckerWithCancel.CheckerState;
using PronCheckPositionReference = QuadaRen.PronunciationCheckerWithCancel.PronCheckPositionReference;



namespace QuadaRen
{
    internal class AutoCheckPronunciationDlg : Form
    {
        // ==== data objects ====
        Text2GoLocalServer localServer;

        PronunciationCheckerWithCancel currentReviewer; // underlying object for executing commands; also informs this object of checked pronunciations

        FilteredListModel<PronCheckEntry> entriesToCheck; // reference to filtered list model passed in; notified whenever the check state of an entry changes

        string dictId; // the dictionary we are adding words to


        // ==== grid dataview ====
        PronunciationGrid pronunciationGrid;


        // ==== designer ====
        private System.ComponentModel.IContainer components = null;
        private GroupBox grpShortcuts;
        private Label lblShortcutKeys;
        private Label lblShortcutActions;
        private Panel pnlButtons;
        private Button btnPause;
        private Button btnBack;
        private Button btnResume;
        private Button btnClose;
        private GroupBox grpPause;
        private NumericUpDown NumSeconds;

        // <<<<<<<<<<<<<<<<<<<<< Initialization >>>>>>>>>>>>>>>>>>>>>>>


        internal AutoCheckPronunciationDlg() { InitializeComponent(); }
        internal AutoCheckPronunciationDlg(Text2GoLocalServer localServer,
                                         PronunciationCheckerWithCancel pronChecker, FilteredListModel<PronCheckEntry> entriesToCheck,
                                         PronunciationGrid pronunciationGrid, string dictId)
        {
            InitializeComponent();

            // set up data objects
            this.localServer = localServer;
            currentReviewer = pronChecker;
            currentReviewer.PronChecked += new EventHandler(PronChecked);
            currentReviewer.SetDelay(localServer.SettingsUpdater.InterwordPause);                                                // get the user settings for the delay (ms) before checking the next word
            // Maps milliseconds onto the 1–10 spinner. For example, 300 ms gives 300/100+1 = 4,
            // and SetPause turns 4 back into (4-1)*100 = 300 ms. Any value other than the initial
            // 1 raises ValueChanged, so the delay is set again through SetPause here.
            this.NumSeconds.Value = (currentReviewer.GetDelay() / 100) + 1;
            this.entriesToCheck = entriesToCheck; // reference to parent dlg's collection so that changed entries can be reported
            this.pronunciationGrid = pronunciationGrid;
            // Pause and resume share one position; ManageButtonStates shows only one of them at a
            // time.
            this.btnPause.Left = btnResume.Left;
            this.dictId = dictId;
        }

        void ManageButtonStates()
        {
            // ==== pause/resume tool ====
            // pause shows while checking is running
            // resume shows while checking is paused
            this.btnPause.Visible = currentReviewer.GetState() == CheckerState.Running;
            this.btnResume.Visible = currentReviewer.GetState() == CheckerState.Paused;
            // Resume is disabled once the checker is out of range, since no words are left to
            // resume.
            this.btnResume.Enabled = !currentReviewer.IsOutOfRange();

            // ==== Back ====
            // only allow going back when checking is not running and some words have been checked
            this.btnBack.Enabled = (currentReviewer.GetState() != CheckerState.Running && currentReviewer.GetSize() > 0);
        }
        private void MarkIncorrect()
        {
            // Flags only the word the checker is on now; with no current word the action is
            // ignored.
            PronCheckEntry currWord = currentReviewer.GetCurrentWord();

            if (currWord != null)
                UpdateCheckStateForCurrentWord(currWord, PronNewState.Incorrect);
        }
        private void PauseChecking()
        {
            currentReviewer.Pause();
            ManageButtonStates();
        }
        private void ContinueChecking()
        {
            currentReviewer.Resume();
            ManageButtonStates();
        }
        private void RecheckPreviousWord()
        {
            // Steps the checker back first, then clears the mark on the word it now reports as
            // last checked, so that word is judged again when checking continues.
            currentReviewer.StepBack();
            UpdateCheckStateForCurrentWord(currentReviewer.GetLastCheckedWord(), PronNewState.Unchecked);
            ManageButtonStates();
        }
        void PronChecked(object sender, System.EventArgs m)
        {
            // The entry at index size−1 is the word just checked. If it is still Unchecked, the
            // user did not flag it, so it counts as Correct; an Incorrect mark set by
            // MarkIncorrect is kept.
            PronCheckEntry currentWord = currentReviewer.GetWordToProcess(currentReviewer.GetSize() - 1);
            if (currentWord != null)
                if (currentWord.NewState == PronNewState.Unchecked)
                    UpdateCheckStateForCurrentWord(currentWord, PronNewState.Correct);

            // After the last word the dialog closes itself, which runs the cleanup in the
            // FormClosed handler.
            if (currentReviewer.IsOutOfRange())
            {
                ManageButtonStates();
                Close();
            }
        }
        /// <summary>
        /// Every state change goes through here, so the shared list model is told about the changed
        /// entry.
        /// </summary>
        void UpdateCheckStateForCurrentWord(PronCheckEntry currentWord, PronNewState stateX)
        {
            currentWord.NewState = stateX;
            entriesToCheck.NotifyItemChanged(currentWord);
        }

        void CollectionBoxLoad (object sender, EventArgs e)
        {
            // start reviewing at first selected word
            currentReviewer.ResumeChecking(pronunciationGrid.Selection.GetSelectionRegion().GetRowsIndex(), dictId, PronCheckPositionReference.Beginning);
            ManageButtonStates();
        }

        private void btnPause_Click(object sender, EventArgs m)
        {
            PauseChecking();
        }

        private void btnResume_Click(object sender, EventArgs m)
        {
            ContinueChecking();
        }

        private void btnBack_Click(object sender, EventArgs m)
        {
            RecheckPreviousWord();
        }

        /// <summary>
        /// Bound to the form and to both shortcut labels. A left click flags the current word while
        /// running, otherwise it steps back. A right click pauses while running, otherwise it
        /// resumes. Other mouse buttons do nothing.
        /// </summary>
        private void Shortcut_MouseClick(object sender, MouseEventArgs m)
        {
            switch (m.Button)
            {
                case MouseButtons.Left:
                    if (currentReviewer.GetState() == CheckerState.Running)
                    {
                        MarkIncorrect();
                        return;
                    }
                    RecheckPreviousWord();
                    return;
                case MouseButtons.Right:
                    if (currentReviewer.GetState() == CheckerState.Running)
                    {
                        PauseChecking();
                        return;
                    }
                    ContinueChecking();
                    return;
            }
        }

        /// <summary>
        /// KeyPreview is on, so these keys reach the form before the focused control. Escape
        /// toggles between pause and resume, and Space flags the current word only while running.
        /// Handled keys set SuppressKeyPress so they do not also act on the focused control.
        /// </summary>
        private void AutoCheckPronunciationDlg_KeyDown(object sender, KeyEventArgs m)
        {
            if (m.KeyCode == Keys.Escape)
            {
                if (currentReviewer.GetState() == CheckerState.Running)
                    PauseChecking();
                else
                    ContinueChecking();
                m.SuppressKeyPress = true;
                return;
            }

            if (m.KeyCode == Keys.Space && currentReviewer.GetState() == CheckerState.Running)
            {
                MarkIncorrect();
                m.SuppressKeyPress = true;
                return;
            }

            if (m.KeyCode == Keys.Add || m.KeyCode == Keys.Oemplus)
            {
                // Clamped to the spinner's 1–10 range; the change raises ValueChanged, which
                // updates the checker's delay.
                NumSeconds.Value = Math.Min(NumSeconds.Maximum, NumSeconds.Value + 1);
                m.SuppressKeyPress = true;
                return;
            }

            if (m.KeyCode == Keys.Subtract || m.KeyCode == Keys.OemMinus)
            {
                NumSeconds.Value = Math.Max(NumSeconds.Minimum, NumSeconds.Value - 1);
                m.SuppressKeyPress = true;
            }
        }

        private void CheckPronunciationDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A new delegate unsubscribes correctly because delegates compare equal by target and
            // method. This stops PronChecked being delivered to the closed form.
            currentReviewer.PronChecked -= new EventHandler(PronChecked);
            currentReviewer.Close();
            // The delay is read back from the checker rather than the spinner, and the settings
            // are applied only when they changed.
            localServer.SettingsUpdater.InterwordPause = currentReviewer.GetDelay();

            if (localServer.SettingsUpdater.IsModified)
                localServer.SettingsUpdater.apply();
        }

        private void NumSeconds_ValueChanged(object sender, EventArgs e)
        {
            SetPause();
        }
        private void SetPause()
        {
            // A spinner value of 1 means no delay, and each step adds 100 ms, so 10 gives 900 ms.
            currentReviewer.SetDelay(Convert.ToInt32(NumSeconds.Value - 1) * 100);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.grpShortcuts = new System.Windows.Forms.GroupBox();
            this.lblShortcutActions = new System.Windows.Forms.Label();
            this.lblShortcutKeys = new System.Windows.Forms.Label();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnPause = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnResume = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.grpPause = new System.Windows.Forms.GroupBox();
            this.NumSeconds = new System.Windows.Forms.NumericUpDown();
            this.grpShortcuts.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.grpPause.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumSeconds)).BeginInit();
            this.SuspendLayout();
            // 
            // grpShortcuts
            // 
            this.grpShortcuts.BackColor = System.Drawing.SystemColors.Control;
            this.grpShortcuts.Controls.Add(this.lblShortcutActions);
            this.grpShortcuts.Controls.Add(this.lblShortcutKeys);
            this.grpShortcuts.Location = new System.Drawing.Point(12, 12);
            this.grpShortcuts.Name = "";
            this.grpShortcuts.Size = new System.Drawing.Size(328, 131);
            this.grpShortcuts.TabIndex = 16;
            this.grpShortcuts.TabStop = false;
            this.grpShortcuts.Text = "";
            // 
            // lblShortcutActions
            // 
            this.lblShortcutActions.Location = new System.Drawing.Point(136, 26);
            this.lblShortcutActions.Name = "";
            this.lblShortcutActions.Size = new System.Drawing.Size(177, 92);
            this.lblShortcutActions.TabIndex = 7;
            this.lblShortcutActions.Text = "";
            this.lblShortcutActions.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Shortcut_MouseClick);
            // 
            // lblShortcutKeys
            // 
            this.lblShortcutKeys.Location = new System.Drawing.Point(9, 26);
            this.lblShortcutKeys.Name = "";
            this.lblShortcutKeys.Size = new System.Drawing.Size(121, 92);
            this.lblShortcutKeys.TabIndex = 6;
            this.lblShortcutKeys.Text = "";
            this.lblShortcutKeys.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblShortcutKeys.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Shortcut_MouseClick);
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnPause);
            this.pnlButtons.Controls.Add(this.btnBack);
            this.pnlButtons.Controls.Add(this.btnResume);
            this.pnlButtons.Controls.Add(this.btnClose);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 653);
            this.pnlButtons.Name = "";
            this.pnlButtons.Size = new System.Drawing.Size(352, 49);
            this.pnlButtons.TabIndex = 17;
            // 
            // btnPause
            // 
            this.btnPause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnPause.Image = SR.Pause;
            this.btnPause.Location = new System.Drawing.Point(165, 14);
            this.btnPause.Name = "";
            this.btnPause.Size = new System.Drawing.Size(75, 23);
            this.btnPause.TabIndex = 10;
            this.btnPause.Text = "";
            this.btnPause.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnPause.UseVisualStyleBackColor = true;
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // btnBack
            // 
            this.btnBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnBack.Image = SR.Back;
            this.btnBack.Location = new System.Drawing.Point(3, 14);
            this.btnBack.Name = "";
            this.btnBack.Size = new System.Drawing.Size(75, 23);
            this.btnBack.TabIndex = 7;
            this.btnBack.Text = "";
            this.btnBack.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnResume
            // 
            this.btnResume.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnResume.Image = SR.Resume;
            this.btnResume.Location = new System.Drawing.Point(84, 14);
            this.btnResume.Name = "";
            this.btnResume.Size = new System.Drawing.Size(75, 23);
            this.btnResume.TabIndex = 6;
            this.btnResume.Text = "";
            this.btnResume.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnResume.UseVisualStyleBackColor = true;
            this.btnResume.Click += new System.EventHandler(this.btnResume_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Image = SR.Okay;
            this.btnClose.Location = new System.Drawing.Point(265, 14);
            this.btnClose.Name = "";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "";
            this.btnClose.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // grpPause
            // 
            this.grpPause.Controls.Add(this.NumSeconds);
            this.grpPause.Location = new System.Drawing.Point(12, 149);
            this.grpPause.Name = "";
            this.grpPause.Size = new System.Drawing.Size(328, 72);
            this.grpPause.TabIndex = 18;
            this.grpPause.TabStop = false;
            this.grpPause.Text = "";
            // 
            // NumSeconds
            // 
            this.NumSeconds.Location = new System.Drawing.Point(12, 29);
            this.NumSeconds.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.NumSeconds.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.NumSeconds.Name = "";
            this.NumSeconds.Size = new System.Drawing.Size(67, 20);
            this.NumSeconds.TabIndex = 9;
            this.NumSeconds.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.NumSeconds.ValueChanged += new System.EventHandler(this.NumSeconds_ValueChanged);
            // 
            // AutoCheckPronunciationDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(352, 702);
            this.Controls.Add(this.grpPause);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.grpShortcuts);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CheckPronunciationDlg_FormClosed);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Shortcut_MouseClick);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AutoCheckPronunciationDlg_KeyDown);
            this.Load += new System.EventHandler(this.CollectionBoxLoad);
            this.grpShortcuts.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.grpPause.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.NumSeconds)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
