/*
 * A modal editor loads a text cleanup rule into its fields and checks the find pattern against
 * sample text as the user works. It can read the sample or the result aloud through the local
 * speech server, and it writes the edited rule into the rule collection chosen in the folder box.
 * Load fills the controls and then works out the button states. Leaving a field or clicking an
 * option compares every field with the rule to decide which buttons are enabled. Saving copies the
 * fields back into the rule and writes each affected collection to disk. A timer widens or narrows
 * the form to show or hide a help browser.
 */
namespace QuadaRen
{
    // ========================================================
    //
    // Edit Cleanup Rule dialog box
    //
    // ========================================================
    public class EditCleanupRuleDlg : System.Windows.Forms.Form
    {
        //--------------------------------------------------------------------------
        //
        // Public Methods
        //
        //--------------------------------------------------------------------------

        public EditCleanupRuleDlg()
        {
            // Only builds the controls; no server or rule is attached, so the event handlers that
            // use them have nothing to work on.
            InitializeComponent();
        }

        public EditCleanupRuleDlg(Text2GoLocalServer localServer, System.Drawing.Bitmap imageForCaption,
                                    Text2GoServerLib.TextTransform.TextCleanupRule rule)
        {
            InitializeComponent();
            FormUtilities.FitToScreen(this);

            m_localServer = localServer;
            // The language transforms are taken once, for the voice that is current when the
            // dialog opens; both the folder list and saving use them.
            m_transforms = localServer.LanguageTransformsForCurrentVoice;
            // The caption icon is made from the bitmap passed in, through a native icon handle.
            System.IntPtr hCaptionIcon = imageForCaption.GetHicon();
            using (System.Drawing.Icon captionIcon = System.Drawing.Icon.FromHandle(hCaptionIcon))
                Icon = (System.Drawing.Icon)captionIcon.Clone();
            if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
                DestroyIcon(hCaptionIcon);
            m_ctfm = rule;

            // set initial width - do not use "Width = cSmallerWidth" cause Setting the width in the 
            //  constructor also sets "PreferredSize". When the user resizes the box, the windom manager 
            //  resizes the box back to PreferredSize.
            if (!DesignMode)
                Width = cSmallerWidth;

            // The subscription must be removed in editRuleDlg_FormClosed, or the server keeps a
            // reference to this form after it closes.
            m_localServer.IsSpeakingChanged += new System.EventHandler(this.isSpeakingChanged_listener);
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool DestroyIcon(System.IntPtr hIcon);

        protected override void Dispose(bool disposing)
        {
            // The designer's container owns the tooltip and the timer, so disposing it also stops
            // timerExpand.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        //--------------------------------------------------------------------------
        //
        // Event Listeners
        //
        //--------------------------------------------------------------------------

		private bool m_newRule;
        private void editRuleDlg_Load(System.Object sender, System.EventArgs e)
        {
			// A rule with a null or empty name counts as new, and that choice sets the title text.
			// A new rule can be saved even when no field differs from it.
			m_newRule = string.IsNullOrEmpty(m_ctfm.Name);
            Text = string.Format(QuadaRen.Properties.Resources.sdsf, m_newRule ? QuadaRen.Properties.Resources.sawer : QuadaRen.Properties.Resources.jugko,
                                    QuadaRen.Properties.Resources.zfdgg);
            m_IsInit = true;

            txtRuleName.Text = m_ctfm.Name;
            txtDescription.Text = m_ctfm.Description;
            txtCreator.Text = m_ctfm.DisplayedAuthor;
            txtVersion.Text = m_ctfm.Version;
            txtMatch.Text = m_ctfm.RegExMatch;
            txtReplace.Text = m_ctfm.RegExReplace;
            txtSample.Text = m_ctfm.SampleText;
            // The check box shows the opposite of the IgnoreCase bit. For example, stored options
            // IgnoreCase|Multiline leave Case sensitive and Singleline unchecked and Multiline
            // checked.
            cbxCaseSensitive.Checked = ((m_ctfm.RegExOptions & System.Text.RegularExpressions.RegexOptions.IgnoreCase) == 0);
            cbxSingleline.Checked = ((m_ctfm.RegExOptions & System.Text.RegularExpressions.RegexOptions.Singleline) != 0);
            cbxMultiline.Checked = ((m_ctfm.RegExOptions & System.Text.RegularExpressions.RegexOptions.Multiline) != 0);

            cbxVoice.Items.Clear();
            // The voice text is set after the list is filled. Because the combo box is not a
            // drop-down list, a voice missing from the list still shows as typed text.
            cbxVoice.Items.AddRange(m_localServer.FriendlyVoiceNames.ToArray());
            cbxVoice.Text = m_ctfm.Voice;

            cbxVendor.Text = m_ctfm.Vendor;
            txtWebsite.Text = m_ctfm.Website;
            cbxLangVar.Items.Clear();
            // Language variants come from one semicolon-separated resource string, so "a;b" gives
            // two items. An empty resource leaves the list empty and still shows the rule's own
            // variant as text.
            string strLangVar = QuadaRen.Properties.Resources.fdsregtger;
            if (!string.IsNullOrEmpty(strLangVar))
                cbxLangVar.Items.AddRange(strLangVar.Split(';'));
            cbxLangVar.Text = m_ctfm.LanguageVariant;

            // The folder box has to be filled before the comparison in isModifiedListener runs,
            // because that comparison checks the selected item by reference.
            refreshBucketFolderCombobox();

            // buttons
            refreshSampleListener();

            // The preview must run before isModifiedListener. refreshControls treats an empty
            // error label as a valid pattern, and the designer gives that label a non-empty
            // placeholder that only refreshSampleListener clears.
            m_IsInit = false;

            isModifiedListener();
            refreshIsSpeakingUI();
            refreshHelpControlUI();
        }

        /// <summary>
        /// Lists a collection if it already holds this rule, if it accepts new rules, or if system
        /// transforms may be edited. The rule's current collection is then selected. When that
        /// parent is null, nothing is selected and saveRule refuses to save until the user picks a
        /// folder.
        /// </summary>
        private void refreshBucketFolderCombobox()
        {
            cbxBucketFolder.Items.Clear();

            System.Collections.Generic.List<Text2GoServerLib.TextTransform.TextTransformCollection>
                        transCollections = m_transforms.TextCleanupRuleLibraries.TransformCollections;

            foreach (Text2GoServerLib.TextTransform.TextTransformCollection tfmCollection in transCollections)
            {
                // Casting to object forces a reference comparison, so only the very collection
                // that holds the rule matches, whatever equality the type defines.
                if ((object)m_ctfm.ParentCollection == (object)tfmCollection
                    || tfmCollection.CanAddTo
                    || Text2GoServerLib.TextTransform.TextTransform.CanEditSystemTransforms)
                    cbxBucketFolder.Items.Add(tfmCollection);
            }

            // select the folder that's holding this cleanup rule
            cbxBucketFolder.SelectedItem = m_ctfm.ParentCollection;
        }

        /// <summary>
        /// Removing a newly built delegate works because delegates with the same target and method
        /// compare equal.
        /// </summary>
        private void editRuleDlg_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // remove this event or it may stay open after edit dlg box is closed
            m_localServer.IsSpeakingChanged -= new System.EventHandler(isSpeakingChanged_listener);
        }

        /// <summary>
        /// Wired to Leave on the find, replace and sample boxes and to Click on the three option
        /// boxes. The preview therefore updates when focus leaves a field, not on every keystroke.
        /// </summary>
        private void listener_RegExChanged(System.Object sender, System.EventArgs e)
        {
            refreshSampleListener();
            isModifiedListener();
        }

        private void refreshSampleListener()
        {
            // The error label and result are cleared first, so an empty find box leaves no error
            // and no result. refreshControls then treats the pattern as invalid.
            lblRegexError.Text = string.Empty;
            toolTip1.SetToolTip(lblRegexError, string.Empty);

            txtResult.Text = string.Empty;
            if (string.IsNullOrEmpty(txtMatch.Text))
                return;

            try
            {
                // Compiled is added only for this preview. getRegExOoptions never returns it, so
                // the stored options and the modified check are not affected.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(txtMatch.Text,
                            getRegExOoptions() | System.Text.RegularExpressions.RegexOptions.Compiled);

                // The replacement text may use group substitutions. For example, find "(\d+)%"
                // with replace "$1 percent" turns "50%" into "50 percent".
                txtResult.Text = regex.Replace(txtSample.Text, txtReplace.Text);
            }
            catch (System.ArgumentException exor)
            {
                // A pattern that cannot be parsed, such as a lone "(", throws ArgumentException.
                // Its message goes into the label and its tooltip, and the result stays empty.
                lblRegexError.Text = exor.Message;
                toolTip1.SetToolTip(lblRegexError, lblRegexError.Text);
            }
        }

        /// <summary>
        /// This is the reverse of the mapping used in Load: an unchecked Case sensitive box adds
        /// IgnoreCase, and the other two boxes add their own flag when checked.
        /// </summary>
        private System.Text.RegularExpressions.RegexOptions getRegExOoptions()
        {
            System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
            if (!this.cbxCaseSensitive.Checked)
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            if (this.cbxSingleline.Checked)
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            if (this.cbxMultiline.Checked)
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;

            return options;
        }

        private void btnSampleSpeak_Click(object sender, System.EventArgs e)
        {
            // True marks the sample as the text being spoken; refreshIsSpeakingUI reads the flag
            // when the server reports a change.
            m_SpeakingSample = true;
            speak(txtSample.Text); // listen for event IsSpeakingChanged to know when finish
        }

        private void btnResultSpeak_Click(object sender, System.EventArgs e)
        {
            m_SpeakingSample = false;
            speak(txtResult.Text); // listen for event IsSpeakingChanged to know when finish
        }

        /// <summary>
        /// Acts as a toggle: while anything is speaking, either button cancels the speech instead
        /// of starting new speech. Empty text is never sent. The settings come from the server's
        /// current voice, not from the voice chosen in this dialog.
        /// </summary>
        private void speak(string strToSpeak)
        {
            if (m_localServer.IsSpeaking)
            {
                m_localServer.cancelSpeaking();
                return;
            }

            if (!string.IsNullOrEmpty(strToSpeak))
                m_localServer.speakText(m_localServer.getSettingsForVoice(m_localServer.CurrentVoiceName), null, strToSpeak, false);
        }

        private void isSpeakingChanged_listener(object sender, System.EventArgs e)
        {
            refreshIsSpeakingUI();
        }

        /// <summary>
        /// While speaking, the button that started the speech shows a stop image and the other
        /// button is disabled. When speech ends, both buttons return to play and are enabled.
        /// </summary>
        private void refreshIsSpeakingUI()
        {
            if (m_localServer.IsSpeaking)
            {
                if (m_SpeakingSample) // turn on Sample Speaking
                {
                    btnSampleSpeak.Image = QuadaRen.Properties.Resources.STOCK_MEDIA_STOP;
                    toolTip1.SetToolTip(btnSampleSpeak, QuadaRen.Properties.Resources.szgwt);
                    btnResultSpeak.Enabled = false;
                }
                else // turn on Replace Result
                {
                    btnResultSpeak.Image = QuadaRen.Properties.Resources.STOCK_MEDIA_STOP;
                    toolTip1.SetToolTip(btnResultSpeak, QuadaRen.Properties.Resources.zgrdzj);
                    btnSampleSpeak.Enabled = false;
                }
            }
            else
            {
                btnSampleSpeak.Image = QuadaRen.Properties.Resources.STOCK_MEDIA_PLAY;
                btnSampleSpeak.Enabled = true;
                btnResultSpeak.Image = QuadaRen.Properties.Resources.STOCK_MEDIA_PLAY;
                btnResultSpeak.Enabled = true;
                toolTip1.SetToolTip(btnSampleSpeak, QuadaRen.Properties.Resources.dfhfhfrgthhdsd);
                toolTip1.SetToolTip(btnResultSpeak, QuadaRen.Properties.Resources.fg654);
            }
        }

        /// <summary>
        /// Every editable field is compared with the rule as it was loaded or last saved, and the
        /// folder is compared by reference. Any difference marks the dialog as modified.
        /// refreshControls runs on every call, including when the flag does not change.
        /// </summary>
        private void isModifiedListener()
        {
            // update IsModified
            bool set = !(Text2GoLib.StringUtilities.AreEquivalent(txtRuleName.Text, m_ctfm.Name)
                    && Text2GoLib.StringUtilities.AreEquivalent(txtDescription.Text, m_ctfm.Description)
                    && Text2GoLib.StringUtilities.AreEquivalent(txtCreator.Text, m_ctfm.DisplayedAuthor)
                    && Text2GoLib.StringUtilities.AreEquivalent(txtVersion.Text, m_ctfm.Version)
                    && Text2GoLib.StringUtilities.AreEquivalent(txtMatch.Text, m_ctfm.RegExMatch)
                    && Text2GoLib.StringUtilities.AreEquivalent(txtReplace.Text, m_ctfm.RegExReplace)
                    && getRegExOoptions() == m_ctfm.RegExOptions
                    && Text2GoLib.StringUtilities.AreEquivalent(txtSample.Text, m_ctfm.SampleText)
                    && Text2GoLib.StringUtilities.AreEquivalent(cbxVoice.Text, m_ctfm.Voice)
                    && cbxBucketFolder.SelectedItem == (object)m_ctfm.ParentCollection
                    && Text2GoLib.StringUtilities.AreEquivalent(cbxVendor.Text, m_ctfm.Vendor)
                    && Text2GoLib.StringUtilities.AreEquivalent(cbxLangVar.Text, m_ctfm.LanguageVariant)
                    && Text2GoLib.StringUtilities.AreEquivalent(txtWebsite.Text, m_ctfm.Website));
            if (m_IsModified != set)
                m_IsModified = set;

            // update UI
            refreshControls();
        }

        private void refreshControls()
        {
            // For example, a new rule named "Dashes" with find "-+" and no error label enables OK
            // and Save. Clearing the name disables both.
            bool ruleNameFilled = !string.IsNullOrEmpty(txtRuleName.Text);
            bool regExValid = !string.IsNullOrEmpty(txtMatch.Text) && string.IsNullOrEmpty(lblRegexError.Text);
            bool bShouldSave = m_IsModified || m_newRule;
            btnAccept.Enabled = bShouldSave && ruleNameFilled && regExValid;
            btnSave.Enabled = bShouldSave && ruleNameFilled && regExValid;
            // The cancel button's caption comes from one of two resources, depending on whether
            // there is anything to save.
            btnCancelOk.Text = bShouldSave ? QuadaRen.Properties.Resources.dgdfg7 : QuadaRen.Properties.Resources.bjkik7;
        }

        /// <summary>
        /// Wired to Leave on the plain text and combo fields and to SelectedIndexChanged on the
        /// folder box.
        /// </summary>
        private void listener_ValueChanged(System.Object sender, System.EventArgs e)
        {
            isModifiedListener();
        }

        private void accept_Click(object sender, System.EventArgs e)
        {
            // The dialog closes only after a successful save; a failed save keeps it open with the
            // edits in place. The button carries no result, as Mono starts closing a modal form
            // when a button with a result is clicked, before this handler runs.
            if (!saveRule())
                return;

            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void save_Click(object sender, System.EventArgs e)
        {
            saveRule();
            // Comparing again against the rule that was just updated clears the modified state, so
            // Save and OK become disabled until the next edit.
            isModifiedListener();
        }

        private bool saveRule()
        {
            // query state of UI
            Text2GoServerLib.TextTransform.TextCleanupRules tfms = cbxBucketFolder.SelectedItem
                                    as Text2GoServerLib.TextTransform.TextCleanupRules;
            // The old collection is read before ParentCollection is overwritten below. A new rule
            // has none, so it always goes through the add branch.
            Text2GoServerLib.TextTransform.TextCleanupRules oldbucket = m_newRule ? null : m_ctfm.ParentCollection;

            // a rule can only be saved into a folder
            if (tfms == null)
                return false;

            // save data
            m_ctfm.Name = txtRuleName.Text;
            m_ctfm.Description = txtDescription.Text;
            m_ctfm.DisplayedAuthor = txtCreator.Text;
            m_ctfm.Version = txtVersion.Text;
            m_ctfm.RegExMatch = txtMatch.Text;
            m_ctfm.RegExReplace = txtReplace.Text;
            m_ctfm.RegExOptions = getRegExOoptions();
            m_ctfm.SampleText = txtSample.Text;
            m_ctfm.Voice = cbxVoice.Text;
            m_ctfm.ParentCollection = tfms;
            m_ctfm.Vendor = cbxVendor.Text;
            m_ctfm.LanguageVariant = cbxLangVar.Text;
            m_ctfm.Website = txtWebsite.Text;
            // The update time is the local clock at the moment of saving.
            m_ctfm.LastUpdate = System.DateTime.Now;

            // if change folder, put into new folder and save both folders, else just
            //  save one folder
            tfms.IsModified = true;
            Text2GoServerLib.TextTransform.TextCleanupRuleLibrary ctfmlib = m_transforms.TextCleanupRuleLibraries;
            // Moving a rule from collection A to B adds it to B and saves B, then removes it from
            // A and saves A. If the collection is unchanged, only that one file is written.
            if ((object)tfms != (object)oldbucket)
            {
                tfms.AddRule(m_ctfm);
                if (!ctfmlib.saveTransformCollection(tfms, ctfmlib.GetTransformCollectionPathname(tfms)))
                    return false;

                // no longer a new cleanup rule since we saved it to some folder
                m_newRule = false;

                if (oldbucket != null)
                {
                    oldbucket.IsModified = true;
                    // if the combobox is changed, the rule should be moved to the selected folder; so we need to
                    //   remove it from other folders
                    oldbucket.RemoveRule(m_ctfm);
                    if (!ctfmlib.saveTransformCollection(oldbucket, ctfmlib.GetTransformCollectionPathname(oldbucket)))
                        return false;
                }
            }
            else
            {
                if (!ctfmlib.saveTransformCollection(tfms, ctfmlib.GetTransformCollectionPathname(tfms)))
                    return false;
            }

            // we've saved the last change, so it shouldn't accidentally save the changes again
            //   when clicking on other stuff
            ctfmlib.AddChangedRule(m_ctfm.Id);
            // Runs only after every needed collection was written, with the changed rule's id
            // recorded first.
            ctfmlib.ProcessLoadedTransformCollections();

            // no longer modified if succesfully saved
            m_IsModified = false;
            // Returning false at any earlier point leaves m_IsModified set, so the buttons stay
            // enabled for another attempt.
            return true;
        }

        private void onHelp_Click(object sender, System.EventArgs e)
        {
            m_bHelpOpen = !m_bHelpOpen;

            // The help page is navigated to only on the first expand; later toggles reuse the
            // loaded document.
            if (m_bHelpOpen && webHelp.Document == null) // load once on first expand
            {
                string url = QuadaRen.Properties.Resources.wergdthwregwrth + System.IO.Path.Combine(Text2GoLib.FileUtilities.Text2GoHelpDirectory,
                                        QuadaRen.Properties.Resources.werg65);
                webHelp.Navigate(url);
            }

            refreshHelpControlUI();
            // The timer animates the width toward whichever size m_bHelpOpen now calls for.
            timerExpand.Enabled = true;
        }

        private void refreshHelpControlUI()
        {
            // switch icons on help button
            btnShowHelp.Image = m_bHelpOpen ? QuadaRen.Properties.Resources.TwoArrow : QuadaRen.Properties.Resources.ExpandArrow;
            toolTip1.SetToolTip(btnShowHelp, m_bHelpOpen ? QuadaRen.Properties.Resources.wewqfgrweaaaf : QuadaRen.Properties.Resources.sfsesdfes234);
        }

        private void timerExpand_Tick(object sender, System.EventArgs e)
        {
            if (m_bHelpOpen)
            {
                // Every 50 ms tick widens the form by 40 and clamps it at the larger width. From
                // 463, eight ticks reach 783 and a ninth clamps to 788, which stops the timer.
                this.Width = System.Math.Min(this.Width + cExpandMove, cBiggerWidth);
                if (this.Width == cBiggerWidth)
                    timerExpand.Enabled = false;
            }
            else
            {
                // Narrowing works the same way with a floor at the smaller width. A click in the
                // middle of an animation reverses direction from the current width.
                this.Width = System.Math.Max(this.Width - cExpandMove, cSmallerWidth);
                if (this.Width == cSmallerWidth)
                    timerExpand.Enabled = false;
            }
        }

        //--------------------------------------------------------------------------
        //
        // Layout
        //
        //--------------------------------------------------------------------------

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.txtVersion = new System.Windows.Forms.TextBox();
            this.txtCreator = new System.Windows.Forms.TextBox();
            this.txtRuleName = new System.Windows.Forms.TextBox();
            this.lblCreator = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblRuleName = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblBucketFolder = new System.Windows.Forms.Label();
            this.cbxBucketFolder = new System.Windows.Forms.ComboBox();
            this.lblWebsite = new System.Windows.Forms.Label();
            this.lblVendor = new System.Windows.Forms.Label();
            this.cbxVendor = new System.Windows.Forms.ComboBox();
            this.lblLangVar = new System.Windows.Forms.Label();
            this.cbxLangVar = new System.Windows.Forms.ComboBox();
            this.lblVoice = new System.Windows.Forms.Label();
            this.cbxVoice = new System.Windows.Forms.ComboBox();
            this.lblSample = new System.Windows.Forms.Label();
            this.lblResult = new System.Windows.Forms.Label();
            this.txtReplace = new System.Windows.Forms.TextBox();
            this.txtMatch = new System.Windows.Forms.TextBox();
            this.lblReplace = new System.Windows.Forms.Label();
            this.lblMatch = new System.Windows.Forms.Label();
            this.cbxCaseSensitive = new System.Windows.Forms.CheckBox();
            this.webHelp = new System.Windows.Forms.WebBrowser();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancelOk = new System.Windows.Forms.Button();
            this.btnAccept = new System.Windows.Forms.Button();
            this.lblRegexError = new System.Windows.Forms.Label();
            this.cbxSingleline = new System.Windows.Forms.CheckBox();
            this.cbxMultiline = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.txtResult = new System.Windows.Forms.TextBox();
            this.txtSample = new System.Windows.Forms.TextBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.txtWebsite = new System.Windows.Forms.TextBox();
            this.btnResultSpeak = new System.Windows.Forms.Button();
            this.btnSampleSpeak = new System.Windows.Forms.Button();
            this.timerExpand = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // txtDescription
            // 
            this.txtDescription.AcceptsReturn = true;
            this.txtDescription.Location = new System.Drawing.Point(100, 71);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDescription.Size = new System.Drawing.Size(322, 45);
            this.txtDescription.TabIndex = 5;
            this.txtDescription.Leave += new System.EventHandler(this.listener_ValueChanged);
            // 
            // txtVersion
            // 
            this.txtVersion.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtVersion.Location = new System.Drawing.Point(345, 371);
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.Size = new System.Drawing.Size(77, 20);
            this.txtVersion.TabIndex = 24;
            this.txtVersion.Leave += new System.EventHandler(this.listener_ValueChanged);
            // 
            // txtCreator
            // 
            this.txtCreator.Location = new System.Drawing.Point(100, 45);
            this.txtCreator.Name = "txtCreator";
            this.txtCreator.Size = new System.Drawing.Size(322, 20);
            this.txtCreator.TabIndex = 3;
            this.txtCreator.Leave += new System.EventHandler(this.listener_ValueChanged);
            // 
            // txtRuleName
            // 
            this.txtRuleName.Location = new System.Drawing.Point(100, 19);
            this.txtRuleName.Name = "txtRuleName";
            this.txtRuleName.Size = new System.Drawing.Size(322, 20);
            this.txtRuleName.TabIndex = 1;
            this.txtRuleName.Leave += new System.EventHandler(this.listener_ValueChanged);
            // 
            // lblCreator
            // 
            this.lblCreator.AutoSize = true;
            this.lblCreator.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCreator.Location = new System.Drawing.Point(5, 48);
            this.lblCreator.Name = "lblCreator";
            this.lblCreator.Size = new System.Drawing.Size(38, 13);
            this.lblCreator.TabIndex = 2;
            this.lblCreator.Text = "Author:";
            // 
            // lblVersion
            // 
            this.lblVersion.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.lblVersion.AutoSize = true;
            this.lblVersion.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblVersion.Location = new System.Drawing.Point(294, 374);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(42, 13);
            this.lblVersion.TabIndex = 23;
            this.lblVersion.Text = "Version:";
            // 
            // lblRuleName
            // 
            this.lblRuleName.AutoSize = true;
            this.lblRuleName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblRuleName.Location = new System.Drawing.Point(5, 22);
            this.lblRuleName.Name = "lblRuleName";
            this.lblRuleName.Size = new System.Drawing.Size(35, 13);
            this.lblRuleName.TabIndex = 0;
            this.lblRuleName.Text = "Name:";
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDescription.Location = new System.Drawing.Point(5, 71);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(60, 13);
            this.lblDescription.TabIndex = 4;
            this.lblDescription.Text = "Description:";
            // 
            // lblBucketFolder
            // 
            this.lblBucketFolder.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.lblBucketFolder.AutoSize = true;
            this.lblBucketFolder.Location = new System.Drawing.Point(3, 458);
            this.lblBucketFolder.Name = "lblBucketFolder";
            this.lblBucketFolder.Size = new System.Drawing.Size(63, 13);
            this.lblBucketFolder.TabIndex = 31;
            this.lblBucketFolder.Text = "Folder:";
            // 
            // cbxBucketFolder
            // 
            this.cbxBucketFolder.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.cbxBucketFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxBucketFolder.FormattingEnabled = true;
            this.cbxBucketFolder.Location = new System.Drawing.Point(100, 455);
            this.cbxBucketFolder.Name = "cbxBucketFolder";
            this.cbxBucketFolder.Size = new System.Drawing.Size(322, 21);
            this.cbxBucketFolder.TabIndex = 32;
            this.cbxBucketFolder.SelectedIndexChanged += new System.EventHandler(this.listener_ValueChanged);
            // 
            // lblWebsite
            // 
            this.lblWebsite.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.lblWebsite.AutoSize = true;
            this.lblWebsite.Location = new System.Drawing.Point(5, 428);
            this.lblWebsite.Name = "lblWebsite";
            this.lblWebsite.Size = new System.Drawing.Size(46, 13);
            this.lblWebsite.TabIndex = 29;
            this.lblWebsite.Text = "Website:";
            // 
            // lblVendor
            // 
            this.lblVendor.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.lblVendor.AutoSize = true;
            this.lblVendor.Location = new System.Drawing.Point(238, 401);
            this.lblVendor.Name = "lblVendor";
            this.lblVendor.Size = new System.Drawing.Size(41, 13);
            this.lblVendor.TabIndex = 27;
            this.lblVendor.Text = "Vendor:";
            // 
            // cbxVendor
            // 
            this.cbxVendor.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.cbxVendor.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cbxVendor.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbxVendor.FormattingEnabled = true;
            this.cbxVendor.Items.AddRange(new object[] {
            "Vendor A",
            "Vendor B",
            "Vendor C"});
            this.cbxVendor.Location = new System.Drawing.Point(285, 398);
            this.cbxVendor.Name = "cbxVendor";
            this.cbxVendor.Size = new System.Drawing.Size(137, 21);
            this.cbxVendor.TabIndex = 28;
            this.cbxVendor.Leave += new System.EventHandler(this.listener_ValueChanged);
            // 
            // lblLangVar
            // 
            this.lblLangVar.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.lblLangVar.AutoSize = true;
            this.lblLangVar.Location = new System.Drawing.Point(3, 401);
            this.lblLangVar.Name = "lblLangVar";
            this.lblLangVar.Size = new System.Drawing.Size(91, 13);
            this.lblLangVar.TabIndex = 25;
            this.lblLangVar.Text = "Language variant:";
            // 
            // cbxLangVar
            // 
            this.cbxLangVar.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.cbxLangVar.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cbxLangVar.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbxLangVar.FormattingEnabled = true;
            this.cbxLangVar.Location = new System.Drawing.Point(100, 398);
            this.cbxLangVar.Name = "cbxLangVar";
            this.cbxLangVar.Size = new System.Drawing.Size(120, 21);
            this.cbxLangVar.TabIndex = 26;
            this.cbxLangVar.Leave += new System.EventHandler(this.listener_ValueChanged);
            // 
            // lblVoice
            // 
            this.lblVoice.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.lblVoice.AutoSize = true;
            this.lblVoice.Location = new System.Drawing.Point(5, 374);
            this.lblVoice.Name = "lblVoice";
            this.lblVoice.Size = new System.Drawing.Size(34, 13);
            this.lblVoice.TabIndex = 21;
            this.lblVoice.Text = "Voice:";
            // 
            // cbxVoice
            // 
            this.cbxVoice.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.cbxVoice.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cbxVoice.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbxVoice.FormattingEnabled = true;
            this.cbxVoice.Location = new System.Drawing.Point(100, 371);
            this.cbxVoice.Name = "cbxVoice";
            this.cbxVoice.Size = new System.Drawing.Size(179, 21);
            this.cbxVoice.TabIndex = 22;
            this.cbxVoice.Leave += new System.EventHandler(this.listener_ValueChanged);
            // 
            // lblSample
            // 
            this.lblSample.AutoSize = true;
            this.lblSample.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSample.Location = new System.Drawing.Point(5, 218);
            this.lblSample.Name = "lblSample";
            this.lblSample.Size = new System.Drawing.Size(66, 13);
            this.lblSample.TabIndex = 15;
            this.lblSample.Text = "Sample text:";
            // 
            // lblResult
            // 
            this.lblResult.AutoSize = true;
            this.lblResult.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblResult.Location = new System.Drawing.Point(5, 290);
            this.lblResult.Name = "lblResult";
            this.lblResult.Size = new System.Drawing.Size(72, 13);
            this.lblResult.TabIndex = 18;
            this.lblResult.Text = "Sample result:";
            // 
            // txtReplace
            // 
            this.txtReplace.Location = new System.Drawing.Point(100, 192);
            this.txtReplace.Name = "txtReplace";
            this.txtReplace.Size = new System.Drawing.Size(322, 20);
            this.txtReplace.TabIndex = 14;
            this.txtReplace.Leave += new System.EventHandler(this.listener_RegExChanged);
            // 
            // txtMatch
            // 
            this.txtMatch.Location = new System.Drawing.Point(100, 127);
            this.txtMatch.Name = "txtMatch";
            this.txtMatch.Size = new System.Drawing.Size(322, 20);
            this.txtMatch.TabIndex = 7;
            this.txtMatch.Leave += new System.EventHandler(this.listener_RegExChanged);
            // 
            // lblReplace
            // 
            this.lblReplace.AutoSize = true;
            this.lblReplace.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblReplace.Location = new System.Drawing.Point(5, 195);
            this.lblReplace.Name = "lblReplace";
            this.lblReplace.Size = new System.Drawing.Size(47, 13);
            this.lblReplace.TabIndex = 13;
            this.lblReplace.Text = "Replace:";
            // 
            // lblMatch
            // 
            this.lblMatch.AutoSize = true;
            this.lblMatch.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMatch.Location = new System.Drawing.Point(5, 130);
            this.lblMatch.Name = "lblMatch";
            this.lblMatch.Size = new System.Drawing.Size(27, 13);
            this.lblMatch.TabIndex = 6;
            this.lblMatch.Text = "Find:";
            // 
            // cbxCaseSensitive
            // 
            this.cbxCaseSensitive.AutoSize = true;
            this.cbxCaseSensitive.Location = new System.Drawing.Point(100, 169);
            this.cbxCaseSensitive.Name = "cbxCaseSensitive";
            this.cbxCaseSensitive.Size = new System.Drawing.Size(96, 17);
            this.cbxCaseSensitive.TabIndex = 10;
            this.cbxCaseSensitive.Text = "Case sensitive";
            this.toolTip1.SetToolTip(this.cbxCaseSensitive, "Match upper and lower case exactly");
            this.cbxCaseSensitive.UseVisualStyleBackColor = true;
            this.cbxCaseSensitive.Click += new System.EventHandler(this.listener_RegExChanged);
            // 
            // webHelp
            // 
            this.webHelp.AllowNavigation = false;
            this.webHelp.AllowWebBrowserDrop = false;
            this.webHelp.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                                    | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.webHelp.Location = new System.Drawing.Point(457, 22);
            this.webHelp.MinimumSize = new System.Drawing.Size(20, 20);
            this.webHelp.Name = "webHelp";
            this.webHelp.Size = new System.Drawing.Size(313, 454);
            this.webHelp.TabIndex = 36;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnSave.Location = new System.Drawing.Point(347, 488);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 25);
            this.btnSave.TabIndex = 35;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.save_Click);
            // 
            // btnCancelOk
            // 
            this.btnCancelOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnCancelOk.CausesValidation = false;
            this.btnCancelOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancelOk.Location = new System.Drawing.Point(270, 488);
            this.btnCancelOk.Name = "btnCancelOk";
            this.btnCancelOk.Size = new System.Drawing.Size(75, 25);
            this.btnCancelOk.TabIndex = 34;
            this.btnCancelOk.Text = "Cancel";
            this.btnCancelOk.UseVisualStyleBackColor = true;
            // 
            // btnAccept
            // 
            this.btnAccept.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnAccept.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnAccept.Location = new System.Drawing.Point(189, 488);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(75, 25);
            this.btnAccept.TabIndex = 33;
            this.btnAccept.Text = "OK";
            this.btnAccept.UseVisualStyleBackColor = true;
            this.btnAccept.Click += new System.EventHandler(this.accept_Click);
            // 
            // lblRegexError
            // 
            this.lblRegexError.AutoEllipsis = true;
            this.lblRegexError.ForeColor = System.Drawing.Color.Red;
            this.lblRegexError.Location = new System.Drawing.Point(100, 151);
            this.lblRegexError.Name = "lblRegexError";
            this.lblRegexError.Size = new System.Drawing.Size(322, 15);
            this.lblRegexError.TabIndex = 9;
            this.lblRegexError.Text = "Regular expression error";
            // 
            // cbxSingleline
            // 
            this.cbxSingleline.AutoSize = true;
            this.cbxSingleline.Location = new System.Drawing.Point(228, 169);
            this.cbxSingleline.Name = "cbxSingleline";
            this.cbxSingleline.Size = new System.Drawing.Size(71, 17);
            this.cbxSingleline.TabIndex = 11;
            this.cbxSingleline.Text = "Singleline";
            this.toolTip1.SetToolTip(this.cbxSingleline, "The dot also matches line breaks");
            this.cbxSingleline.UseVisualStyleBackColor = true;
            this.cbxSingleline.Click += new System.EventHandler(this.listener_RegExChanged);
            // 
            // cbxMultiline
            // 
            this.cbxMultiline.AutoSize = true;
            this.cbxMultiline.Location = new System.Drawing.Point(345, 169);
            this.cbxMultiline.Name = "cbxMultiline";
            this.cbxMultiline.Size = new System.Drawing.Size(64, 17);
            this.cbxMultiline.TabIndex = 12;
            this.cbxMultiline.Text = "Multiline";
            this.toolTip1.SetToolTip(this.cbxMultiline, "^ and $ match at the start and end of every line");
            this.cbxMultiline.UseVisualStyleBackColor = true;
            this.cbxMultiline.Click += new System.EventHandler(this.listener_RegExChanged);
            // 
            // txtResult
            // 
            this.txtResult.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                                    | System.Windows.Forms.AnchorStyles.Left;
            this.txtResult.Location = new System.Drawing.Point(100, 290);
            this.txtResult.Multiline = true;
            this.txtResult.Name = "txtResult";
            this.txtResult.ReadOnly = true;
            this.txtResult.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtResult.Size = new System.Drawing.Size(322, 66);
            this.txtResult.TabIndex = 19;
            this.toolTip1.SetToolTip(this.txtResult, "The sample text after the rule has been applied");
            // 
            // txtSample
            // 
            this.txtSample.AcceptsReturn = true;
            this.txtSample.AcceptsTab = true;
            this.txtSample.Location = new System.Drawing.Point(100, 218);
            this.txtSample.Multiline = true;
            this.txtSample.Name = "txtSample";
            this.txtSample.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSample.Size = new System.Drawing.Size(322, 66);
            this.txtSample.TabIndex = 16;
            this.toolTip1.SetToolTip(this.txtSample, "Text to test the rule with");
            this.txtSample.Leave += new System.EventHandler(this.listener_RegExChanged);
            // 
            // btnShowHelp
            // 
            this.btnShowHelp.Image = QuadaRen.Properties.Resources.ExpandArrow;
            this.btnShowHelp.Location = new System.Drawing.Point(428, 125);
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.Size = new System.Drawing.Size(23, 23);
            this.btnShowHelp.TabIndex = 8;
            this.btnShowHelp.UseVisualStyleBackColor = true;
            this.btnShowHelp.Click += new System.EventHandler(this.onHelp_Click);
            // 
            // txtWebsite
            // 
            this.txtWebsite.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtWebsite.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.txtWebsite.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.AllUrl;
            this.txtWebsite.Location = new System.Drawing.Point(100, 425);
            this.txtWebsite.Name = "txtWebsite";
            this.txtWebsite.Size = new System.Drawing.Size(322, 20);
            this.txtWebsite.TabIndex = 30;
            this.txtWebsite.Leave += new System.EventHandler(this.listener_ValueChanged);
            // 
            // btnResultSpeak
            // 
            this.btnResultSpeak.Image = QuadaRen.Properties.Resources.STOCK_MEDIA_PLAY;
            this.btnResultSpeak.Location = new System.Drawing.Point(428, 290);
            this.btnResultSpeak.Name = "btnResultSpeak";
            this.btnResultSpeak.Size = new System.Drawing.Size(23, 23);
            this.btnResultSpeak.TabIndex = 20;
            this.btnResultSpeak.UseVisualStyleBackColor = true;
            this.btnResultSpeak.Click += new System.EventHandler(this.btnResultSpeak_Click);
            // 
            // btnSampleSpeak
            // 
            this.btnSampleSpeak.Image = QuadaRen.Properties.Resources.STOCK_MEDIA_PLAY;
            this.btnSampleSpeak.Location = new System.Drawing.Point(428, 218);
            this.btnSampleSpeak.Name = "btnSampleSpeak";
            this.btnSampleSpeak.Size = new System.Drawing.Size(23, 23);
            this.btnSampleSpeak.TabIndex = 17;
            this.btnSampleSpeak.UseVisualStyleBackColor = true;
            this.btnSampleSpeak.Click += new System.EventHandler(this.btnSampleSpeak_Click);
            // 
            // timerExpand
            // 
            this.timerExpand.Interval = 50;
            this.timerExpand.Tick += new System.EventHandler(this.timerExpand_Tick);
            // 
            // EditCleanupRuleDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(780, 525);
            this.Controls.Add(this.btnResultSpeak);
            this.Controls.Add(this.btnSampleSpeak);
            this.Controls.Add(this.txtResult);
            this.Controls.Add(this.txtSample);
            this.Controls.Add(this.txtWebsite);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.cbxMultiline);
            this.Controls.Add(this.cbxSingleline);
            this.Controls.Add(this.lblRegexError);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancelOk);
            this.Controls.Add(this.btnAccept);
            this.Controls.Add(this.webHelp);
            this.Controls.Add(this.cbxCaseSensitive);
            this.Controls.Add(this.txtReplace);
            this.Controls.Add(this.txtMatch);
            this.Controls.Add(this.lblReplace);
            this.Controls.Add(this.lblMatch);
            this.Controls.Add(this.lblResult);
            this.Controls.Add(this.lblSample);
            this.Controls.Add(this.lblBucketFolder);
            this.Controls.Add(this.cbxBucketFolder);
            this.Controls.Add(this.lblWebsite);
            this.Controls.Add(this.lblVendor);
            this.Controls.Add(this.cbxVendor);
            this.Controls.Add(this.lblLangVar);
            this.Controls.Add(this.cbxLangVar);
            this.Controls.Add(this.lblVoice);
            this.Controls.Add(this.cbxVoice);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.txtVersion);
            this.Controls.Add(this.txtCreator);
            this.Controls.Add(this.txtRuleName);
            this.Controls.Add(this.lblCreator);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblRuleName);
            this.Controls.Add(this.lblDescription);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(16, 558);
            this.Name = "EditCleanupRuleDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Cleanup Rule";
            this.Load += new System.EventHandler(this.editRuleDlg_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.editRuleDlg_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        //--------------------------------------------------------------------------
        //
        // Constants
        //
        //--------------------------------------------------------------------------
        private const int cSmallerWidth = 463;
        /// <summary>
        /// The larger width leaves room for webHelp, which starts at x 457 and is 313 wide. The
        /// smaller width, set in the constructor, cuts the form off just right of the speak and
        /// help buttons.
        /// </summary>
        private const int cBiggerWidth = 788;
        private const int cExpandMove = 40;
        
        //--------------------------------------------------------------------------
        //
        // Private Properties
        //
        //--------------------------------------------------------------------------

        private Text2GoServerLib.TextTransform.TextCleanupRule m_ctfm;
        /// <summary>
        /// This is the server used for voice names, speech and the IsSpeakingChanged event.
        /// </summary>
        private Text2GoLocalServer m_localServer;
        private Text2GoServerLib.TextTransform.LanguageTransforms m_transforms;
        private bool m_IsInit;
        /// <summary>
        /// Decides which speak button becomes the stop button while speech is in progress.
        /// </summary>
        private bool m_SpeakingSample;
        /// <summary>
        /// Set by isModifiedListener and cleared after a successful save; together with m_newRule
        /// it decides whether saving is allowed.
        /// </summary>
        private bool m_IsModified;
        /// <summary>
        /// This is the state the expand timer moves toward; it is toggled on each help click.
        /// </summary>
        private bool m_bHelpOpen;

        //--------------------------------------------------------------------------
        //
        // Controls
        //
        //--------------------------------------------------------------------------

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.TextBox txtVersion;
        private System.Windows.Forms.TextBox txtCreator;
        private System.Windows.Forms.TextBox txtRuleName;
        private System.Windows.Forms.Label lblCreator;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblRuleName;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Label lblBucketFolder;
        /// <summary>
        /// Items are collection objects, not strings. Only those that are TextCleanupRules can be
        /// saved into.
        /// </summary>
        private System.Windows.Forms.ComboBox cbxBucketFolder;
        private System.Windows.Forms.Label lblWebsite;
        private System.Windows.Forms.Label lblVendor;
        private System.Windows.Forms.ComboBox cbxVendor;
        private System.Windows.Forms.Label lblLangVar;
        private System.Windows.Forms.ComboBox cbxLangVar;
        private System.Windows.Forms.Label lblVoice;
        private System.Windows.Forms.ComboBox cbxVoice;
        private System.Windows.Forms.Label lblSample;
        private System.Windows.Forms.Label lblResult;
        private System.Windows.Forms.TextBox txtReplace;
        private System.Windows.Forms.TextBox txtMatch;
        private System.Windows.Forms.Label lblReplace;
        private System.Windows.Forms.Label lblMatch;
        private System.Windows.Forms.CheckBox cbxCaseSensitive;
        private System.Windows.Forms.WebBrowser webHelp;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancelOk;
        private System.Windows.Forms.Button btnAccept;
        /// <summary>
        /// Its text doubles as the pattern validity flag read by refreshControls.
        /// </summary>
        private System.Windows.Forms.Label lblRegexError;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox cbxSingleline;
        private System.Windows.Forms.CheckBox cbxMultiline;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.TextBox txtWebsite;
        private System.Windows.Forms.Button btnResultSpeak;
        private System.Windows.Forms.Button btnSampleSpeak;
        private System.Windows.Forms.TextBox txtResult;
        private System.Windows.Forms.TextBox txtSample;
        /// <summary>
        /// Runs only while the width is animating and turns itself off at either limit.
        /// </summary>
        private System.Windows.Forms.Timer timerExpand;
    }
}
