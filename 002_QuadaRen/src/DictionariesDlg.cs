/*
 * Lets the user review the pronunciation dictionaries of the voice currently selected on the local
 * server, and commits the option changes made in the embedded transform control. The constructor
 * binds that control to the server's dictionary libraries and options. The edit-entries button
 * opens a pronunciation check dialog for the selected dictionary. OK copies the options back,
 * saving and reconfiguring only when something changed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Text2GoServerLib.TextTransform;
using Text2GoServerLib;

namespace QuadaRen
{
    public class DictionariesDlg : Form
    {
	    /// <summary>
	    /// Kept so that the pronunciation dialog opened from here works against the same server.
	    /// </summary>
	    private Text2GoLocalServer localServerWithTransformsForCurrentVoice;
        private LanguageTransforms transforms;

        // ==== designer ====
        private System.ComponentModel.IContainer components = null;
        private Button btnCancel;
        private Button btnOkay;
        private TextTransformCtrl transformCtrl;

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);
		
		/// <summary>
		/// This constructor is needed for designer support.
		/// </summary>
		public DictionariesDlg ()
		{
			InitializeComponent();
		}

		public DictionariesDlg (Text2GoLocalServer localServer)
		{
			InitializeComponent();
            FormUtilities.FitToScreen(this);

			// use icon from the edit dictionaries menu item
            IntPtr hIcon = SharedProperties.EditDictionariesMenu.GetHicon();
            using (System.Drawing.Icon tmpIcon = System.Drawing.Icon.FromHandle(hIcon))
                Icon = (System.Drawing.Icon)tmpIcon.Clone();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                DestroyIcon(hIcon);
			
			this.localServerWithTransformsForCurrentVoice = localServer;
			// Read once here; every later read, and the save in ButtonOkayClick, goes through this
			// same object.
			this.transforms = localServer.LanguageTransformsForCurrentVoice;
			this.transformCtrl.TransformLibrary = this.transforms.PronDictionaryLibraries;
			this.transformCtrl.CollectionOptions = this.transforms.PronDictionarySettings.PronDictionaryOptions;

			// set up image buttons
			this.transformCtrl.ButtonAdd.Image = Properties.Resources.Add2White;
			this.transformCtrl.ButtonEditDetails.Image = Properties.Resources.Details2;
			this.transformCtrl.ButtonEditEntries.Image = Properties.Resources.EditTransformEntries;
			this.transformCtrl.ButtonEditEntries.Click += new EventHandler(ButtonEditPronunciationClick);
			this.transformCtrl.ButtonDelete.Image = Properties.Resources.Del2White;
			
			// Display language in dialog box title
			Text = "Edit Dictionaries" + (this.transforms.IsEnglish ? "" : " for " + this.transforms.LanguageName);
		}
		
        /// <summary>
        /// Does nothing when no dictionary is selected. Otherwise it opens the check dialog modally
        /// with an empty document list, limited to selected text, for the chosen dictionary's id.
        /// Afterwards it redraws that dictionary's details, because its entries may have been
        /// edited.
        /// </summary>
        void ButtonEditPronunciationClick (object sender, EventArgs e)
        {
            TextTransformCollection xtCol = this.transformCtrl.SelectedCollection;
            if (xtCol == null)
                return;

            using (CheckPronunciationDlg dlgPron = new CheckPronunciationDlg(this.localServerWithTransformsForCurrentVoice,
                new System.Collections.Generic.List<Text2GoDoc>(), PronCheckState.SelectedTextOnly, xtCol.Id))
                dlgPron.ShowDialog();

            // refresh details for this dictionary
            this.transformCtrl.DisplayCollectionDetails(xtCol);
        }

		/// <summary>
		/// Saving comes before reconfiguring. When IsModified is false both are skipped, so
		/// pressing OK with no changes does no work.
		/// </summary>
		void ButtonOkayClick(object sender, EventArgs e)
		{
			this.transforms.PronDictionarySettings.PronDictionaryOptions = transformCtrl.CollectionOptions;
			if (transforms.PronDictionarySettings.IsModified)
			{
				// save changes
				this.transforms.SaveSettings();
				
				// reconfigure the dictionaries
				this.transforms.ConfigureDictionaries();
			}
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOkay = new System.Windows.Forms.Button();
            this.transformCtrl = new QuadaRen.TextTransformCtrl();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(467, 500);
            this.btnCancel.Name = "";
            this.btnCancel.Size = new System.Drawing.Size(91, 23);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOkay
            // 
            this.btnOkay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOkay.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOkay.Location = new System.Drawing.Point(370, 500);
            this.btnOkay.Name = "";
            this.btnOkay.Size = new System.Drawing.Size(91, 23);
            this.btnOkay.TabIndex = 12;
            this.btnOkay.Text = "";
            this.btnOkay.UseVisualStyleBackColor = true;
            this.btnOkay.Click += new System.EventHandler(this.ButtonOkayClick);
            // 
            // transformCtrl
            // 
            this.transformCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.transformCtrl.CollectionOptions = null;
            this.transformCtrl.Location = new System.Drawing.Point(12, 12);
            this.transformCtrl.Name = "";
            this.transformCtrl.Size = new System.Drawing.Size(546, 482);
            this.transformCtrl.TabIndex = 14;
            this.transformCtrl.TabStop = false;
            // 
            // DictionariesDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(570, 532);
            this.Controls.Add(this.transformCtrl);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOkay);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(563, 414);
            this.Name = "";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "";
            this.ResumeLayout(false);
        }
    }
}
