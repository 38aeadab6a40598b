/*
 * Shows the cleanup rules of the current voice's enabled libraries as a checked list, with the
 * selected rule's details beneath it, and lets the user add, edit and delete rules in editable
 * libraries. A second tab hosts a TextTransformCtrl bound to the same voice's libraries and
 * library options. A snapshot of those options decides which collections the list shows, and
 * returning to the rules tab rebuilds the list when the options have changed. RefreshList is the
 * common end of load, add, edit, delete and tab changes, and it calls ShowRuleDetails and
 * UpdateState in turn. Tick states and library options reach the settings only in OK_Click, while
 * deletions and a changed default user library are saved at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Text2GoServerLib.TextTransform;

namespace QuadaRen
{
    public class CleanupRulesDlg : Form
    {
        /// <summary>
        /// Passed through to EditCleanupRuleDlg by onAdd and onEdit.
        /// </summary>
        private Text2GoLocalServer m_LocalServer;
        private LanguageTransforms m_LanguageTransforms;
        /// <summary>
        /// Copy of the saved per-rule options taken at construction; RefreshList reads each rule's
        /// starting check state from it.
        /// </summary>
        private List<TextCleanupRuleOption> m_TextCleanupRuleOptionsBeingModified;
        /// <summary>
        /// Snapshot of the library options that RefreshList uses to pick enabled collections, so
        /// the rule list follows the libraries tab only when the snapshot is renewed on load or on
        /// returning to the rules tab.
        /// </summary>
        private List<TextTransformOptions> m_TextTransformOptionsBackup = new List<TextTransformOptions>();

        /// <summary>
        /// Builds the controls only; no server or rule data is bound, so the fields above stay
        /// unset.
        /// </summary>
        public CleanupRulesDlg()
        {
            InitializeComponent();
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public CleanupRulesDlg(Text2GoLocalServer localServer)
        {
            InitializeComponent();
            FormUtilities.FitToScreen(this);
            IntPtr hIcon = SharedProperties.EditCleanupRulesMenu.GetHicon();
            using (Icon tmpIcon = Icon.FromHandle(hIcon))
                Icon = (Icon)tmpIcon.Clone();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                DestroyIcon(hIcon);

            m_LocalServer = localServer;
            // Everything this dialog shows and saves belongs to the transforms of the voice that
            // is current when it opens.
            m_LanguageTransforms = localServer.LanguageTransformsForCurrentVoice;
            // The libraries tab edits the same library list and options object that OK_Click later
            // stores back into the settings.
            textTransformCtrl1.TransformLibrary = m_LanguageTransforms.TextCleanupRuleLibraries;
            textTransformCtrl1.CollectionOptions = m_LanguageTransforms.TextRuleLibrarySettings.TextCleanupRulesOptions;
            textTransformCtrl1.ButtonAdd.Image = QuadaRen.Properties.Resources.Button_Add;
            textTransformCtrl1.ButtonEditDetails.Image = QuadaRen.Properties.Resources.Button_Edit;
            textTransformCtrl1.ButtonEditEntries.Visible = false;
            textTransformCtrl1.ButtonDelete.Image = QuadaRen.Properties.Resources.Button_Delete;
            m_TextCleanupRuleOptionsBeingModified = new List<TextCleanupRuleOption>(m_LanguageTransforms.TextRuleLibrarySettings.IndividualTextCleanupRuleOption);

            // The language name is appended to the title only for non-English voices.
            Text = string.Format("Select the cleanup rules that will be automatically applied to voice text{0}", m_LanguageTransforms.IsEnglish ? string.Empty : "       (" + m_LanguageTransforms.LanguageName + ")");
        }

        void CleanupRulesDlg_Load(object sender, EventArgs e)
        {
            // Takes the first snapshot before the first list build, which depends on it.
            TextTransformOptionsHelper.duplicateTextTransformOptions(m_TextTransformOptionsBackup, textTransformCtrl1.CollectionOptions);
            RefreshList();
        }

        private void RefreshList()
        {
            object selectedItem = listBox.SelectedItem;

            listBox.Items.Clear();
            // Collections are filtered by the snapshot rather than by the live control options, so
            // unsaved changes on the libraries tab are not shown until the snapshot is renewed.
            List<TextTransformCollection> enabledCollections = TextTransformOptionsHelper.getEnabledCollections(textTransformCtrl1.TransformLibrary.TransformCollections, m_TextTransformOptionsBackup);
            // The cast in the foreach assumes every enabled collection is a TextCleanupRules and
            // throws InvalidCastException otherwise.
            foreach (TextCleanupRules transformCollection in enabledCollections)
            {
                foreach (TextCleanupRule entry in transformCollection.Entries)
                {
                    int index = TextCleanupRuleOptionHelper.getTextCleanupRuleOptionIndexById(m_TextCleanupRuleOptionsBeingModified, entry.Id);
                    CheckState checkState;
                    // A rule with no stored option counts as enabled, so new rules start ticked;
                    // Enabled ticks, Disabled clears, and Ignore or any other state shows the
                    // indeterminate box.
                    if (index == -1)
                        checkState = CheckState.Checked;
                    else
                    {
                        switch (m_TextCleanupRuleOptionsBeingModified[index].State)
                        {
                            case TextCleanupRuleState.Enabled: checkState = CheckState.Checked; break;
                            case TextCleanupRuleState.Disabled: checkState = CheckState.Unchecked; break;
                            case TextCleanupRuleState.Ignore:
                            default: checkState = CheckState.Indeterminate; break;
                        }
                    }
                    listBox.Items.Add(entry, checkState);
                }
            }

            // The previous selection is kept only if the same rule object is still listed;
            // otherwise the first row is chosen, and an empty list leaves nothing selected so the
            // details are cleared.
            if (selectedItem != null && listBox.Items.Contains(selectedItem))
                listBox.SelectedItem = selectedItem;
            else if (listBox.Items.Count > 0)
                listBox.SelectedIndex = 0;

            ShowRuleDetails(listBox.SelectedItem as TextCleanupRule);
            UpdateState();
        }

        void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowRuleDetails(listBox.SelectedItem as TextCleanupRule);
            UpdateState();
        }

        /// <summary>
        /// Fills the details panel from a rule, or blanks every field and tooltip when given null.
        /// </summary>
        private void ShowRuleDetails(TextCleanupRule rule)
        {
            if (rule != null)
            {
                name.Text = rule.Name;
                // Each value is repeated as a tooltip so text cut off by the fixed-width labels
                // can still be read.
                toolTip.SetToolTip(name, name.Text);

                description.Text = rule.Description;
                toolTip.SetToolTip(description, description.Text);

                contributor.Text = rule.DisplayedAuthor;
                toolTip.SetToolTip(contributor, contributor.Text);

                libraryName.Text = rule.ParentCollection.Name;
                toolTip.SetToolTip(libraryName, libraryName.Text);

                domain.Text = rule.ParentCollection.Domain;
                toolTip.SetToolTip(domain, domain.Text);

                regexMatch.Text = rule.RegExMatch;
                toolTip.SetToolTip(regexMatch, regexMatch.Text);

                regexReplace.Text = rule.RegExReplace;
                toolTip.SetToolTip(regexReplace, regexReplace.Text);

                // Read by value: a call on a field of the remote rule fails across domains.
                regexOptions.Text = Convert.ToString(rule.RegExOptions);
                toolTip.SetToolTip(regexOptions, regexOptions.Text);

                voice.Text = rule.Voice;
                toolTip.SetToolTip(voice, voice.Text);
                vendor.Text = rule.Vendor;
                toolTip.SetToolTip(vendor, vendor.Text);
                // The raw language tag is shown first and kept when it is empty or not a known
                // culture, since CultureInfo then throws and the exception is swallowed; a tag
                // such as "en-US" becomes its English culture name.
                language.Text = rule.LanguageVariant;
                website.Text = rule.Website;
                toolTip.SetToolTip(website, website.Text);
                try
                {
                    if (!string.IsNullOrEmpty(rule.LanguageVariant))
                    {
                        System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(rule.LanguageVariant);
                        if (cultureInfo != null)
                            language.Text = cultureInfo.EnglishName;
                    }
                }
                catch (Exception)
                {
                }
                toolTip.SetToolTip(language, language.Text);

                // The rule's own date wins when it is set (Ticks above zero); otherwise the
                // library's date is used, and a zero date in both leaves the field blank.
                DateTime updateTime = (rule.LastUpdate.Ticks > 0 || rule.ParentCollection == null) ? rule.LastUpdate : rule.ParentCollection.LastUpdate;
                lastUpdate.Text = (updateTime.Ticks > 0) ? updateTime.ToString() : string.Empty;
                toolTip.SetToolTip(lastUpdate, lastUpdate.Text);

                // An empty rule version falls back to its library's version.
                version.Text = (string.IsNullOrEmpty(rule.Version) && rule.ParentCollection != null) ? rule.ParentCollection.Version : rule.Version;
                toolTip.SetToolTip(version, version.Text);

                id.Text = rule.Id;
                toolTip.SetToolTip(id, id.Text);
            }
            else
            {
                toolTip.RemoveAll();
                name.Text = string.Empty;
                description.Text = string.Empty;
                contributor.Text = string.Empty;
                libraryName.Text = string.Empty;
                domain.Text = string.Empty;
                regexMatch.Text = string.Empty;
                regexReplace.Text = string.Empty;
                regexOptions.Text = string.Empty;
                voice.Text = string.Empty;
                vendor.Text = string.Empty;
                language.Text = string.Empty;
                lastUpdate.Text = string.Empty;
                version.Text = string.Empty;
                id.Text = string.Empty;
                website.Text = string.Empty;
            }
        }

        /// <summary>
        /// Runs on the OK click before the dialog closes; Cancel skips it, so no ticks or library
        /// options are stored.
        /// </summary>
        void OK_Click(object sender, EventArgs e)
        {
            m_LanguageTransforms.TextRuleLibrarySettings.TextCleanupRulesOptions = textTransformCtrl1.CollectionOptions;

            // Rules whose box is cleared are recorded as Disabled and indeterminate ones as
            // Ignore; ticked rules get no entry and show as ticked on the next load.
            List<TextCleanupRuleOption> individuals = new List<TextCleanupRuleOption>();
            for (int i = 0; i < listBox.Items.Count; ++i)
            {
                CheckState itemState = listBox.GetItemCheckState(i);
                if (itemState != CheckState.Checked)
                {
                    TextCleanupRule rule = (listBox.Items[i] as TextCleanupRule);
                    individuals.Add(new TextCleanupRuleOption(rule.Name, rule.Id, itemState == CheckState.Unchecked ? TextCleanupRuleState.Disabled : TextCleanupRuleState.Ignore));
                }
            }
            m_LanguageTransforms.TextRuleLibrarySettings.IndividualTextCleanupRuleOption = individuals;

            // Saving and rebuilding the active cleanup rules happen only when the settings report
            // a change.
            if (m_LanguageTransforms.TextRuleLibrarySettings.IsModified)
            {
                m_LanguageTransforms.SaveSettings();
                m_LanguageTransforms.ConfigureTextCleanupRules();
            }
        }

        private void MainTabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (MainTabs.SelectedIndex)
            {
                // Only a switch back to the rules tab (index 0) acts, and it rebuilds the list
                // only when the library options differ from the snapshot, keeping the snapshot in
                // step.
                case 0:
                    if (!TextTransformOptionsHelper.areTextTransformOptionsIdentical(m_TextTransformOptionsBackup, textTransformCtrl1.CollectionOptions))
                    {
                        TextTransformOptionsHelper.duplicateTextTransformOptions(m_TextTransformOptionsBackup, textTransformCtrl1.CollectionOptions);
                        RefreshList();
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates a rule in the default user library, creating that library first if it does not
        /// exist, and opens the rule editor on it.
        /// </summary>
        private void onAdd(object sender, EventArgs e)
        {
            string userLibId = m_LanguageTransforms.TextRuleLibrarySettings.DefaultUserRuleLibraryId;
            TextCleanupRules collection = (TextCleanupRules)m_LanguageTransforms.TextCleanupRuleLibraries.EnsureDefaultUserCollectionExists(userLibId);
            TextCleanupRule rule = collection.CreateRule();
            using (EditCleanupRuleDlg dlg = new EditCleanupRuleDlg(m_LocalServer, (Bitmap)ButtonEdit.Image, rule))
                dlg.ShowDialog();
            // The editor may have moved the rule to another library; that library becomes the new
            // default and is saved at once.
            if (userLibId != rule.ParentCollection.Id)
            {
                m_LanguageTransforms.TextRuleLibrarySettings.DefaultUserRuleLibraryId = rule.ParentCollection.Id;
                m_LanguageTransforms.SaveSettings();
            }
            RefreshList(); // this will pick up the new name, if the user hit OK
            // Selects the new rule by reference, which happens only if it ended up in a library
            // that is currently enabled.
            foreach (TextCleanupRule r in listBox.Items)
                if (rule == r)
                {
                    listBox.SelectedItem = rule;
                    break;
                }
        }

        /// <summary>
        /// Only reachable when a rule in an editable library is selected, since UpdateState
        /// disables the button otherwise.
        /// </summary>
        private void onEdit(object sender, EventArgs e)
        {
            using (EditCleanupRuleDlg dlg = new EditCleanupRuleDlg(m_LocalServer, (Bitmap)ButtonEdit.Image, (listBox.SelectedItem as TextCleanupRule)))
                dlg.ShowDialog();
            RefreshList(); // this will pick up the new name, if the user hit OK
        }

        private void onDelete(object sender, EventArgs e)
        {
            TextCleanupRule rule = (listBox.SelectedItem as TextCleanupRule);
            if (MessageBox.Show(string.Format("PERMANENTLY remove cleanup rule \"{0}\"?", rule.Name), Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                return;

            // The rule is removed from its library, the library file is rewritten, the rule's id
            // is passed to RemoveChangedRule and the loaded collections are processed again, all
            // before the list is rebuilt from the updated collections.
            TextCleanupRules parentCollection = rule.ParentCollection;
            parentCollection.RemoveRule(rule);

            TextCleanupRuleLibrary library = m_LanguageTransforms.TextCleanupRuleLibraries;
            library.saveTransformCollection(parentCollection, library.GetTransformCollectionPathname(parentCollection));
            library.RemoveChangedRule(rule.Id);
            library.ProcessLoadedTransformCollections();
            RefreshList();
        }

        /// <summary>
        /// Edit and Delete are enabled only for a selected rule whose library is editable; Add is
        /// never disabled here.
        /// </summary>
        private void UpdateState()
        {
            TextCleanupRule rule = listBox.SelectedItem as TextCleanupRule;
            bool enable = (rule != null && rule.ParentCollection.IsEditable);
            ButtonEdit.Enabled = enable;
            ButtonDelete.Enabled = enable;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both OK and Cancel carry a DialogResult, so either closes the modal dialog; OK_Click is
        /// wired to the OK button, and the list, tab, button and Load events are hooked up here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.ButtonAdd = new System.Windows.Forms.Button();
            this.ButtonEdit = new System.Windows.Forms.Button();
            this.ButtonDelete = new System.Windows.Forms.Button();
            this.MainTabs = new System.Windows.Forms.TabControl();
            this.rulesTab = new System.Windows.Forms.TabPage();
            this.rulesGroup = new System.Windows.Forms.GroupBox();
            this.listBox = new System.Windows.Forms.CheckedListBox();
            this.detailsGroup = new System.Windows.Forms.GroupBox();
            this.version = new System.Windows.Forms.Label();
            this.lastUpdate = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.lastUpdateLabel = new System.Windows.Forms.Label();
            this.libraryName = new System.Windows.Forms.Label();
            this.libraryNameLabel = new System.Windows.Forms.Label();
            this.vendor = new System.Windows.Forms.Label();
            this.voice = new System.Windows.Forms.Label();
            this.id = new System.Windows.Forms.Label();
            this.language = new System.Windows.Forms.Label();
            this.domain = new System.Windows.Forms.Label();
            this.contributor = new System.Windows.Forms.Label();
            this.domainLabel = new System.Windows.Forms.Label();
            this.languageLabel = new System.Windows.Forms.Label();
            this.contributorLabel = new System.Windows.Forms.Label();
            this.idLabel = new System.Windows.Forms.Label();
            this.vendorLabel = new System.Windows.Forms.Label();
            this.voiceLabel = new System.Windows.Forms.Label();
            this.name = new System.Windows.Forms.Label();
            this.nameLabel = new System.Windows.Forms.Label();
            this.description = new System.Windows.Forms.Label();
            this.websiteLabel = new System.Windows.Forms.Label();
            this.website = new System.Windows.Forms.Label();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.regexOptions = new System.Windows.Forms.Label();
            this.regexOptionsLabel = new System.Windows.Forms.Label();
            this.regexReplace = new System.Windows.Forms.Label();
            this.regexReplaceLabel = new System.Windows.Forms.Label();
            this.regexMatch = new System.Windows.Forms.Label();
            this.regexMatchLabel = new System.Windows.Forms.Label();
            this.librariesTab = new System.Windows.Forms.TabPage();
            this.textTransformCtrl1 = new TextTransformCtrl();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.MainTabs.SuspendLayout();
            this.rulesTab.SuspendLayout();
            this.rulesGroup.SuspendLayout();
            this.detailsGroup.SuspendLayout();
            this.librariesTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // Cancel
            // 
            this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Cancel.CausesValidation = false;
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(600, 554);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 23);
            this.Cancel.TabIndex = 4;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // OK
            // 
            this.OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK.Location = new System.Drawing.Point(519, 554);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(75, 23);
            this.OK.TabIndex = 3;
            this.OK.Text = "OK";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // ButtonAdd
            // 
            this.ButtonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonAdd.Image = QuadaRen.Properties.Resources.Button_Add;
            this.ButtonAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonAdd.Location = new System.Drawing.Point(560, 22);
            this.ButtonAdd.Name = "ButtonAdd";
            this.ButtonAdd.Size = new System.Drawing.Size(91, 25);
            this.ButtonAdd.TabIndex = 18;
            this.ButtonAdd.Text = "Add";
            this.ButtonAdd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonAdd.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonAdd.UseVisualStyleBackColor = true;
            this.ButtonAdd.Click += new System.EventHandler(this.onAdd);
            // 
            // ButtonEdit
            // 
            this.ButtonEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonEdit.Image = QuadaRen.Properties.Resources.Button_Edit;
            this.ButtonEdit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonEdit.Location = new System.Drawing.Point(560, 53);
            this.ButtonEdit.Name = "ButtonEdit";
            this.ButtonEdit.Size = new System.Drawing.Size(91, 25);
            this.ButtonEdit.TabIndex = 19;
            this.ButtonEdit.Text = "Edit";
            this.ButtonEdit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonEdit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonEdit.UseVisualStyleBackColor = true;
            this.ButtonEdit.Click += new System.EventHandler(this.onEdit);
            // 
            // ButtonDelete
            // 
            this.ButtonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonDelete.Image = QuadaRen.Properties.Resources.Button_Delete;
            this.ButtonDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonDelete.Location = new System.Drawing.Point(560, 182);
            this.ButtonDelete.Name = "ButtonDelete";
            this.ButtonDelete.Size = new System.Drawing.Size(91, 25);
            this.ButtonDelete.TabIndex = 20;
            this.ButtonDelete.Text = "Delete";
            this.ButtonDelete.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonDelete.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonDelete.UseVisualStyleBackColor = true;
            this.ButtonDelete.Click += new System.EventHandler(this.onDelete);
            // 
            // MainTabs
            // 
            this.MainTabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.MainTabs.Controls.Add(this.rulesTab);
            this.MainTabs.Controls.Add(this.librariesTab);
            this.MainTabs.Location = new System.Drawing.Point(12, 12);
            this.MainTabs.Name = "MainTabs";
            this.MainTabs.SelectedIndex = 0;
            this.MainTabs.Size = new System.Drawing.Size(666, 536);
            this.MainTabs.TabIndex = 5;
            this.MainTabs.SelectedIndexChanged += new System.EventHandler(this.MainTabs_SelectedIndexChanged);
            // 
            // rulesTab
            // 
            this.rulesTab.Controls.Add(this.rulesGroup);
            this.rulesTab.Controls.Add(this.ButtonDelete);
            this.rulesTab.Controls.Add(this.ButtonEdit);
            this.rulesTab.Controls.Add(this.ButtonAdd);
            this.rulesTab.Controls.Add(this.detailsGroup);
            this.rulesTab.Location = new System.Drawing.Point(4, 22);
            this.rulesTab.Name = "rulesTab";
            this.rulesTab.Padding = new System.Windows.Forms.Padding(3);
            this.rulesTab.Size = new System.Drawing.Size(658, 510);
            this.rulesTab.TabIndex = 0;
            this.rulesTab.Text = "Rules";
            this.rulesTab.UseVisualStyleBackColor = true;
            // 
            // rulesGroup
            // 
            this.rulesGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.rulesGroup.Controls.Add(this.listBox);
            this.rulesGroup.Location = new System.Drawing.Point(6, 6);
            this.rulesGroup.Name = "rulesGroup";
            this.rulesGroup.Size = new System.Drawing.Size(546, 210);
            this.rulesGroup.TabIndex = 14;
            this.rulesGroup.TabStop = false;
            // 
            // listBox
            // 
            this.listBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox.FormattingEnabled = true;
            this.listBox.IntegralHeight = false;
            this.listBox.Location = new System.Drawing.Point(9, 19);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(526, 184);
            this.listBox.TabIndex = 1;
            this.listBox.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
            // 
            // detailsGroup
            // 
            this.detailsGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.detailsGroup.Controls.Add(this.version);
            this.detailsGroup.Controls.Add(this.lastUpdate);
            this.detailsGroup.Controls.Add(this.versionLabel);
            this.detailsGroup.Controls.Add(this.lastUpdateLabel);
            this.detailsGroup.Controls.Add(this.libraryName);
            this.detailsGroup.Controls.Add(this.libraryNameLabel);
            this.detailsGroup.Controls.Add(this.vendor);
            this.detailsGroup.Controls.Add(this.voice);
            this.detailsGroup.Controls.Add(this.id);
            this.detailsGroup.Controls.Add(this.language);
            this.detailsGroup.Controls.Add(this.domain);
            this.detailsGroup.Controls.Add(this.contributor);
            this.detailsGroup.Controls.Add(this.domainLabel);
            this.detailsGroup.Controls.Add(this.languageLabel);
            this.detailsGroup.Controls.Add(this.contributorLabel);
            this.detailsGroup.Controls.Add(this.idLabel);
            this.detailsGroup.Controls.Add(this.vendorLabel);
            this.detailsGroup.Controls.Add(this.voiceLabel);
            this.detailsGroup.Controls.Add(this.name);
            this.detailsGroup.Controls.Add(this.nameLabel);
            this.detailsGroup.Controls.Add(this.description);
            this.detailsGroup.Controls.Add(this.descriptionLabel);
            this.detailsGroup.Controls.Add(this.regexOptions);
            this.detailsGroup.Controls.Add(this.regexOptionsLabel);
            this.detailsGroup.Controls.Add(this.regexReplace);
            this.detailsGroup.Controls.Add(this.regexReplaceLabel);
            this.detailsGroup.Controls.Add(this.regexMatch);
            this.detailsGroup.Controls.Add(this.regexMatchLabel);
            this.detailsGroup.Controls.Add(this.websiteLabel);
            this.detailsGroup.Controls.Add(this.website);
            this.detailsGroup.Location = new System.Drawing.Point(6, 222);
            this.detailsGroup.Name = "detailsGroup";
            this.detailsGroup.Size = new System.Drawing.Size(646, 282);
            this.detailsGroup.TabIndex = 15;
            this.detailsGroup.TabStop = false;
            this.detailsGroup.Text = "Rule details";
            // 
            // version
            // 
            this.version.Location = new System.Drawing.Point(254, 238);
            this.version.Name = "version";
            this.version.Size = new System.Drawing.Size(60, 13);
            this.version.TabIndex = 27;
            this.version.Text = string.Empty;
            // 
            // lastUpdate
            // 
            this.lastUpdate.Location = new System.Drawing.Point(74, 238);
            this.lastUpdate.Name = "lastUpdate";
            this.lastUpdate.Size = new System.Drawing.Size(124, 13);
            this.lastUpdate.TabIndex = 26;
            this.lastUpdate.Text = string.Empty;
            // 
            // versionLabel
            // 
            this.versionLabel.AutoSize = true;
            this.versionLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.versionLabel.Location = new System.Drawing.Point(207, 238);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(42, 13);
            this.versionLabel.TabIndex = 25;
            this.versionLabel.Text = "Version";
            // 
            // lastUpdateLabel
            // 
            this.lastUpdateLabel.AutoSize = true;
            this.lastUpdateLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lastUpdateLabel.Location = new System.Drawing.Point(6, 238);
            this.lastUpdateLabel.Name = "lastUpdateLabel";
            this.lastUpdateLabel.Size = new System.Drawing.Size(65, 13);
            this.lastUpdateLabel.TabIndex = 24;
            this.lastUpdateLabel.Text = "Last update";
            // 
            // libraryName
            // 
            this.libraryName.Location = new System.Drawing.Point(74, 67);
            this.libraryName.Name = "libraryName";
            this.libraryName.Size = new System.Drawing.Size(241, 13);
            this.libraryName.TabIndex = 17;
            this.libraryName.Text = string.Empty;
            // 
            // libraryNameLabel
            // 
            this.libraryNameLabel.AutoSize = true;
            this.libraryNameLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.libraryNameLabel.Location = new System.Drawing.Point(6, 67);
            this.libraryNameLabel.Name = "libraryNameLabel";
            this.libraryNameLabel.Size = new System.Drawing.Size(38, 13);
            this.libraryNameLabel.TabIndex = 16;
            this.libraryNameLabel.Text = "Library";
            // 
            // vendor
            // 
            this.vendor.Location = new System.Drawing.Point(254, 114);
            this.vendor.Name = "vendor";
            this.vendor.Size = new System.Drawing.Size(109, 13);
            this.vendor.TabIndex = 15;
            this.vendor.Text = string.Empty;
            // 
            // voice
            // 
            this.voice.Location = new System.Drawing.Point(74, 114);
            this.voice.Name = "voice";
            this.voice.Size = new System.Drawing.Size(127, 13);
            this.voice.TabIndex = 14;
            this.voice.Text = string.Empty;
            // 
            // id
            // 
            this.id.Location = new System.Drawing.Point(77, 261);
            this.id.Name = "id";
            this.id.Size = new System.Drawing.Size(283, 13);
            this.id.TabIndex = 13;
            this.id.Text = string.Empty;
            // 
            // language
            // 
            this.language.Location = new System.Drawing.Point(74, 138);
            this.language.Name = "language";
            this.language.Size = new System.Drawing.Size(286, 13);
            this.language.TabIndex = 12;
            this.language.Text = string.Empty;
            // 
            // domain
            // 
            this.domain.Location = new System.Drawing.Point(74, 91);
            this.domain.Name = "domain";
            this.domain.Size = new System.Drawing.Size(289, 13);
            this.domain.TabIndex = 11;
            this.domain.Text = string.Empty;
            // 
            // contributor
            // 
            this.contributor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.contributor.Location = new System.Drawing.Point(74, 44);
            this.contributor.Name = "contributor";
            this.contributor.Size = new System.Drawing.Size(558, 13);
            this.contributor.TabIndex = 10;
            this.contributor.Text = string.Empty;
            // 
            // domainLabel
            // 
            this.domainLabel.AutoSize = true;
            this.domainLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.domainLabel.Location = new System.Drawing.Point(6, 91);
            this.domainLabel.Name = "domainLabel";
            this.domainLabel.Size = new System.Drawing.Size(43, 13);
            this.domainLabel.TabIndex = 7;
            this.domainLabel.Text = "Domain";
            // 
            // languageLabel
            // 
            this.languageLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.languageLabel.Location = new System.Drawing.Point(4, 138);
            this.languageLabel.Name = "languageLabel";
            this.languageLabel.Size = new System.Drawing.Size(55, 33);
            this.languageLabel.TabIndex = 6;
            this.languageLabel.Text = "Language";
            // 
            // contributorLabel
            // 
            this.contributorLabel.AutoSize = true;
            this.contributorLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.contributorLabel.Location = new System.Drawing.Point(6, 44);
            this.contributorLabel.Name = "contributorLabel";
            this.contributorLabel.Size = new System.Drawing.Size(38, 13);
            this.contributorLabel.TabIndex = 5;
            this.contributorLabel.Text = "Author";
            // 
            // idLabel
            // 
            this.idLabel.AutoSize = true;
            this.idLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.idLabel.Location = new System.Drawing.Point(6, 261);
            this.idLabel.Name = "idLabel";
            this.idLabel.Size = new System.Drawing.Size(18, 13);
            this.idLabel.TabIndex = 4;
            this.idLabel.Text = "ID";
            // 
            // vendorLabel
            // 
            this.vendorLabel.AutoSize = true;
            this.vendorLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.vendorLabel.Location = new System.Drawing.Point(207, 114);
            this.vendorLabel.Name = "vendorLabel";
            this.vendorLabel.Size = new System.Drawing.Size(41, 13);
            this.vendorLabel.TabIndex = 3;
            this.vendorLabel.Text = "Vendor";
            // 
            // voiceLabel
            // 
            this.voiceLabel.AutoSize = true;
            this.voiceLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.voiceLabel.Location = new System.Drawing.Point(6, 114);
            this.voiceLabel.Name = "voiceLabel";
            this.voiceLabel.Size = new System.Drawing.Size(34, 13);
            this.voiceLabel.TabIndex = 2;
            this.voiceLabel.Text = "Voice";
            // 
            // name
            // 
            this.name.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.name.Location = new System.Drawing.Point(74, 26);
            this.name.Name = "name";
            this.name.Size = new System.Drawing.Size(558, 13);
            this.name.TabIndex = 1;
            this.name.Text = string.Empty;
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.nameLabel.Location = new System.Drawing.Point(6, 26);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(35, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "Name";
            // 
            // description
            // 
            this.description.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.description.Location = new System.Drawing.Point(369, 83);
            this.description.Name = "description";
            this.description.Size = new System.Drawing.Size(271, 85);
            this.description.TabIndex = 9;
            this.description.Text = string.Empty;
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.descriptionLabel.Location = new System.Drawing.Point(369, 67);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(60, 13);
            this.descriptionLabel.TabIndex = 8;
            this.descriptionLabel.Text = "Description";
            // 
            // regexOptions
            // 
            this.regexOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.regexOptions.Location = new System.Drawing.Point(74, 220);
            this.regexOptions.Name = "regexOptions";
            this.regexOptions.Size = new System.Drawing.Size(266, 13);
            this.regexOptions.TabIndex = 29;
            this.regexOptions.Text = string.Empty;
            // 
            // regexOptionsLabel
            // 
            this.regexOptionsLabel.AutoSize = true;
            this.regexOptionsLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.regexOptionsLabel.Location = new System.Drawing.Point(6, 220);
            this.regexOptionsLabel.Name = "regexOptionsLabel";
            this.regexOptionsLabel.Size = new System.Drawing.Size(43, 13);
            this.regexOptionsLabel.TabIndex = 28;
            this.regexOptionsLabel.Text = "Options";
            // 
            // regexReplace
            // 
            this.regexReplace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.regexReplace.Location = new System.Drawing.Point(74, 198);
            this.regexReplace.Name = "regexReplace";
            this.regexReplace.Size = new System.Drawing.Size(566, 13);
            this.regexReplace.TabIndex = 21;
            this.regexReplace.Text = string.Empty;
            // 
            // regexReplaceLabel
            // 
            this.regexReplaceLabel.AutoSize = true;
            this.regexReplaceLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.regexReplaceLabel.Location = new System.Drawing.Point(6, 198);
            this.regexReplaceLabel.Name = "regexReplaceLabel";
            this.regexReplaceLabel.Size = new System.Drawing.Size(47, 13);
            this.regexReplaceLabel.TabIndex = 20;
            this.regexReplaceLabel.Text = "Replace";
            // 
            // regexMatch
            // 
            this.regexMatch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.regexMatch.Location = new System.Drawing.Point(74, 175);
            this.regexMatch.Name = "regexMatch";
            this.regexMatch.Size = new System.Drawing.Size(566, 13);
            this.regexMatch.TabIndex = 19;
            this.regexMatch.Text = string.Empty;
            // 
            // regexMatchLabel
            // 
            this.regexMatchLabel.AutoSize = true;
            this.regexMatchLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.regexMatchLabel.Location = new System.Drawing.Point(6, 175);
            this.regexMatchLabel.Name = "regexMatchLabel";
            this.regexMatchLabel.Size = new System.Drawing.Size(37, 13);
            this.regexMatchLabel.TabIndex = 18;
            this.regexMatchLabel.Text = "Match";
            // 
            // website
            // 
            this.website.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.website.Location = new System.Drawing.Point(369, 238);
            this.website.Name = "website";
            this.website.Size = new System.Drawing.Size(271, 13);
            this.website.TabIndex = 41;
            this.website.Text = string.Empty;
            // 
            // websiteLabel
            // 
            this.websiteLabel.AutoSize = true;
            this.websiteLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.websiteLabel.Location = new System.Drawing.Point(369, 220);
            this.websiteLabel.Name = "websiteLabel";
            this.websiteLabel.Size = new System.Drawing.Size(60, 13);
            this.websiteLabel.TabIndex = 40;
            this.websiteLabel.Text = "Website";
            // 
            // librariesTab
            // 
            this.librariesTab.Controls.Add(this.textTransformCtrl1);
            this.librariesTab.Location = new System.Drawing.Point(4, 22);
            this.librariesTab.Name = "librariesTab";
            this.librariesTab.Padding = new System.Windows.Forms.Padding(3);
            this.librariesTab.Size = new System.Drawing.Size(658, 510);
            this.librariesTab.TabIndex = 1;
            this.librariesTab.Text = "Rule libraries";
            this.librariesTab.UseVisualStyleBackColor = true;
            // 
            // textTransformCtrl1
            // 
            this.textTransformCtrl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textTransformCtrl1.Location = new System.Drawing.Point(6, 6);
            this.textTransformCtrl1.Name = "textTransformCtrl1";
            this.textTransformCtrl1.Size = new System.Drawing.Size(649, 501);
            this.textTransformCtrl1.TabIndex = 0;
            this.textTransformCtrl1.TabStop = false;
            // 
            // CleanupRulesDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(690, 589);
            this.Controls.Add(this.MainTabs);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(560, 526);
            this.Name = "CleanupRulesDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Cleanup Rules";
            this.Load += new System.EventHandler(this.CleanupRulesDlg_Load);
            this.MainTabs.ResumeLayout(false);
            this.rulesTab.ResumeLayout(false);
            this.rulesGroup.ResumeLayout(false);
            this.detailsGroup.ResumeLayout(false);
            this.detailsGroup.PerformLayout();
            this.librariesTab.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.TabControl MainTabs;
        private System.Windows.Forms.TabPage rulesTab;
        private System.Windows.Forms.TabPage librariesTab;
        private TextTransformCtrl textTransformCtrl1;
        private System.Windows.Forms.GroupBox rulesGroup;
        private System.Windows.Forms.CheckedListBox listBox;
        private System.Windows.Forms.GroupBox detailsGroup;
        private System.Windows.Forms.Label vendor;
        private System.Windows.Forms.Label voice;
        private System.Windows.Forms.Label id;
        private System.Windows.Forms.Label language;
        private System.Windows.Forms.Label domain;
        private System.Windows.Forms.Label contributor;
        private System.Windows.Forms.Label domainLabel;
        private System.Windows.Forms.Label languageLabel;
        private System.Windows.Forms.Label contributorLabel;
        private System.Windows.Forms.Label idLabel;
        private System.Windows.Forms.Label vendorLabel;
        private System.Windows.Forms.Label voiceLabel;
        private System.Windows.Forms.Label name;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Label description;
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.Label libraryName;
        private System.Windows.Forms.Label libraryNameLabel;
        private System.Windows.Forms.Label regexReplace;
        private System.Windows.Forms.Label regexReplaceLabel;
        private System.Windows.Forms.Label regexMatch;
        private System.Windows.Forms.Label regexMatchLabel;
        private System.Windows.Forms.Label version;
        private System.Windows.Forms.Label lastUpdate;
        private System.Windows.Forms.Label versionLabel;
        private System.Windows.Forms.Label lastUpdateLabel;
        private System.Windows.Forms.Label regexOptions;
        private System.Windows.Forms.Label regexOptionsLabel;
        /// <summary>
        /// Holds a tooltip per detail label; ShowRuleDetails sets them and clears them all when no
        /// rule is selected.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button ButtonAdd;
        private System.Windows.Forms.Button ButtonEdit;
        private System.Windows.Forms.Button ButtonDelete;
        private System.Windows.Forms.Label websiteLabel;
        private System.Windows.Forms.Label website;
    }
}
