/*
 * Edits the metadata of one transform collection in a dialog. Load copies the collection's fields
 * into the text boxes, with a guard flag set so that this copying does not count as an edit. Each
 * later text change compares every box against the collection, stores the result in the
 * collection's IsModified, and refreshes the button states. Applying a change first renames the
 * collection through its language, then copies the other fields and saves. A failed rename stops
 * the process before anything else is written.
 */
using System;
using System.Windows.Forms;
using Text2GoServerLib.TextTransform;
using System.Drawing;
using System.Runtime.InteropServices;
using Text2GoLib;
using Text2GoServerLib;

namespace QuadaRen
{
	public class EditTransformCollectionDlg : Form
	{
		/// <summary>
		/// Taken from the collection's library; it performs the rename and the save.
		/// </summary>
		private LanguageTransforms _language;
		private TextTransformCollection _tfCollection;
		/// <summary>
		/// True only while Load fills the text boxes, so m_textBox_TextChanged skips the
		/// modification check for that programmatic filling.
		/// </summary>
		private bool _inComboUpdate;

		private System.ComponentModel.IContainer components = null;
		private Label m_lastUpdate;
		private Label m_collectionId;
		private Label _lblDomain;
		private Label _lblId;
		private Label _lblVersion;
		private Label _lblLastUpdate;
		private GroupBox _gbCollection;
		private Label m_language;
		private Label _lblLanguage;
		private Label _lblAuthor;
		private Label _lblName;
		private Label _lblDescription;
		private TextBox m_name;
		private Button m_apply;
		private Button m_cancel;
		private Button m_ok;
		private TextBox m_domain;
		private TextBox m_author;
		private TextBox m_description;
		private TextBox m_version;
		private Label m_entryCount;
		private Label _lblEntryCount;

		public EditTransformCollectionDlg()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The parameterless constructor leaves both fields null, which makes Load return early.
		/// </summary>
		public EditTransformCollectionDlg(Bitmap imageForCaption, TextTransformCollection transformCollection)
		{
			InitializeComponent();
			FormUtilities.FitToScreen(this);

			IntPtr hIcon = imageForCaption.GetHicon();
			using (Icon tempIcon = Icon.FromHandle(hIcon))
				this.Icon = (Icon)tempIcon.Clone();
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				DestroyIcon(hIcon);
			this._language = transformCollection.Library.Language;
			this._tfCollection = transformCollection;
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool DestroyIcon(IntPtr hIcon);

		private void EditTransformCollectionDlg_Load(object sender, EventArgs e)
		{
			// In the designer, or when both fields are null, Load returns here and the controls
			// keep their placeholder texts.
			if (DesignMode || this._language == null || this._tfCollection == null) return;

			Text = String.Format(AppRes.EditCollection_Title,
				String.IsNullOrEmpty(this._tfCollection.Name) ? AppRes.EditCollection_NewTransformCollection : AppRes.EditCollection_EditTransformCollection,
				this._tfCollection.Library.SingularName);
			_gbCollection.Text = String.Format(AppRes.EditCollection_CollectionInfo, this._tfCollection.Library.SingularName);

			_inComboUpdate = true;
			m_name.Text = this._tfCollection.Name;
			m_description.Text = this._tfCollection.Description;
			m_author.Text = this._tfCollection.Author;
			m_domain.Text = this._tfCollection.Domain;
			m_version.Text = this._tfCollection.Version;
			
			m_language.Text = this._language.LanguageName;
			// Zero ticks is the default DateTime, which is shown as empty rather than as a date.
			m_lastUpdate.Text = (this._tfCollection.LastUpdate.Ticks > 0) ? this._tfCollection.LastUpdate.ToString() : String.Empty;
			m_collectionId.Text = this._tfCollection.Id;
			m_entryCount.Text = this._tfCollection.EntryCount.ToString();
			_inComboUpdate = false;

			UpdateDialog();
		}

		private void OnComponentModified(Object sender, EventArgs e)
		{
			// Every field is compared against the collection, so typing a change and then
			// reverting it clears the modified state again.
			bool modified =
				!StringUtilities.AreEquivalent(m_name.Text, this._tfCollection.Name) ||
				!StringUtilities.AreEquivalent(m_description.Text, this._tfCollection.Description) ||
				!StringUtilities.AreEquivalent(m_author.Text, this._tfCollection.Author) ||
				!StringUtilities.AreEquivalent(m_domain.Text, this._tfCollection.Domain) ||
				!StringUtilities.AreEquivalent(m_version.Text, this._tfCollection.Version);

			if (this._tfCollection.IsModified != modified)
				this._tfCollection.IsModified = modified;

			UpdateDialog();
		}

		private void UpdateDialog()
		{
			bool modified = this._tfCollection.IsModified;
			// Apply and OK stay disabled while the name is empty, even when other fields changed.
			bool hasName = !String.IsNullOrEmpty(m_name.Text);
			this.m_apply.Enabled = modified && hasName;
			this.m_ok.Enabled = modified && hasName;
			this.m_cancel.Text = modified ? AppRes.Btn_Cancel : AppRes.Btn_Close;
		}

		private void m_apply_Click(object sender, EventArgs e)
		{
			ApplyChanges();

			// The collection now holds the applied values, so this recomparison normally clears
			// IsModified and disables the buttons; it stays set if the rename failed.
			OnComponentModified(sender, e);
		}

		private void m_ok_Click(object sender, EventArgs e)
		{
			// A failed rename keeps the dialog open so the name can be corrected.
			if (!ApplyChanges())
				return;

			Close();
		}

		private void m_cancel_Click(object sender, EventArgs e)
		{
			// Unapplied edits exist only in the text boxes, so clearing the flag discards them;
			// anything already applied stays saved.
			this._tfCollection.IsModified = false;
			Close();
		}

		private void m_textBox_TextChanged(object sender, EventArgs e)
		{
			if (!this._inComboUpdate)
				OnComponentModified(sender, e);
		}

		private bool ApplyChanges()
		{
			if (this._tfCollection.IsModified)
			{
				// The rename is attempted only on an exact string difference, while the modified
				// check uses AreEquivalent.
				if (this._tfCollection.Name != m_name.Text)
				{
					// When the language rejects the rename, an error is shown and description,
					// author, domain and version are left unchanged.
					if (!this._language.RenameTransformCollection(this._tfCollection, m_name.Text))
					{
						MessageBox.Show(String.Format(AppRes.CollectionRename_MessageText, this._tfCollection.Library.SingularName, m_name.Text), AppRes.CollectionRename_MessageHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
				}

				this._tfCollection.Description = m_description.Text;
				this._tfCollection.Author = m_author.Text;
				this._tfCollection.Domain = m_domain.Text;
				this._tfCollection.Version = m_version.Text;

				this._language.SaveTransformCollection(this._tfCollection);
			}

			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.m_lastUpdate = new System.Windows.Forms.Label();
			this.m_collectionId = new System.Windows.Forms.Label();
			this._lblDomain = new System.Windows.Forms.Label();
			this._lblId = new System.Windows.Forms.Label();
			this._lblVersion = new System.Windows.Forms.Label();
			this._lblLastUpdate = new System.Windows.Forms.Label();
			this._gbCollection = new System.Windows.Forms.GroupBox();
			this.m_entryCount = new System.Windows.Forms.Label();
			this._lblEntryCount = new System.Windows.Forms.Label();
			this.m_description = new System.Windows.Forms.TextBox();
			this.m_version = new System.Windows.Forms.TextBox();
			this.m_domain = new System.Windows.Forms.TextBox();
			this.m_author = new System.Windows.Forms.TextBox();
			this.m_name = new System.Windows.Forms.TextBox();
			this.m_language = new System.Windows.Forms.Label();
			this._lblLanguage = new System.Windows.Forms.Label();
			this._lblAuthor = new System.Windows.Forms.Label();
			this._lblName = new System.Windows.Forms.Label();
			this._lblDescription = new System.Windows.Forms.Label();
			this.m_apply = new System.Windows.Forms.Button();
			this.m_cancel = new System.Windows.Forms.Button();
			this.m_ok = new System.Windows.Forms.Button();
			this._gbCollection.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_lastUpdate
			// 
			this.m_lastUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.m_lastUpdate.Location = new System.Drawing.Point(74, 198);
			this.m_lastUpdate.Name = "m_lastUpdate";
			this.m_lastUpdate.Size = new System.Drawing.Size(164, 13);
			this.m_lastUpdate.TabIndex = 11;
			this.m_lastUpdate.Text = "-";
			// 
			// m_collectionId
			// 
			this.m_collectionId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_collectionId.Location = new System.Drawing.Point(74, 219);
			this.m_collectionId.Name = "m_collectionId";
			this.m_collectionId.Size = new System.Drawing.Size(236, 16);
			this.m_collectionId.TabIndex = 15;
			this.m_collectionId.Text = "-";
			// 
			// _lblDomain
			// 
			this._lblDomain.AutoSize = true;
			this._lblDomain.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this._lblDomain.Location = new System.Drawing.Point(6, 80);
			this._lblDomain.Name = "_lblDomain";
			this._lblDomain.Size = new System.Drawing.Size(43, 13);
			this._lblDomain.TabIndex = 4;
			this._lblDomain.Text = "Domain:";
			// 
			// _lblId
			// 
			this._lblId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._lblId.AutoSize = true;
			this._lblId.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this._lblId.Location = new System.Drawing.Point(6, 222);
			this._lblId.Name = "_lblId";
			this._lblId.Size = new System.Drawing.Size(18, 13);
			this._lblId.TabIndex = 14;
			this._lblId.Text = "Id:";
			// 
			// _lblVersion
			// 
			this._lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._lblVersion.AutoSize = true;
			this._lblVersion.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this._lblVersion.Location = new System.Drawing.Point(285, 80);
			this._lblVersion.Name = "_lblVersion";
			this._lblVersion.Size = new System.Drawing.Size(42, 13);
			this._lblVersion.TabIndex = 6;
			this._lblVersion.Text = "Version:";
			// 
			// _lblLastUpdate
			// 
			this._lblLastUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._lblLastUpdate.AutoSize = true;
			this._lblLastUpdate.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this._lblLastUpdate.Location = new System.Drawing.Point(6, 198);
			this._lblLastUpdate.Name = "_lblLastUpdate";
			this._lblLastUpdate.Size = new System.Drawing.Size(65, 13);
			this._lblLastUpdate.TabIndex = 10;
			this._lblLastUpdate.Text = "Last Update:";
			// 
			// _gbCollection
			// 
			this._gbCollection.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this._gbCollection.Controls.Add(this.m_entryCount);
			this._gbCollection.Controls.Add(this._lblEntryCount);
			this._gbCollection.Controls.Add(this.m_description);
			this._gbCollection.Controls.Add(this.m_version);
			this._gbCollection.Controls.Add(this.m_domain);
			this._gbCollection.Controls.Add(this.m_author);
			this._gbCollection.Controls.Add(this.m_name);
			this._gbCollection.Controls.Add(this.m_lastUpdate);
			this._gbCollection.Controls.Add(this.m_collectionId);
			this._gbCollection.Controls.Add(this.m_language);
			this._gbCollection.Controls.Add(this._lblDomain);
			this._gbCollection.Controls.Add(this._lblLanguage);
			this._gbCollection.Controls.Add(this._lblAuthor);
			this._gbCollection.Controls.Add(this._lblId);
			this._gbCollection.Controls.Add(this._lblVersion);
			this._gbCollection.Controls.Add(this._lblLastUpdate);
			this._gbCollection.Controls.Add(this._lblName);
			this._gbCollection.Controls.Add(this._lblDescription);
			this._gbCollection.Location = new System.Drawing.Point(12, 12);
			this._gbCollection.Name = "_gbCollection";
			this._gbCollection.Size = new System.Drawing.Size(437, 250);
			this._gbCollection.TabIndex = 0;
			this._gbCollection.TabStop = false;
			this._gbCollection.Text = "Collection Info";
			// 
			// m_entryCount
			// 
			this.m_entryCount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_entryCount.Location = new System.Drawing.Point(355, 219);
			this.m_entryCount.Name = "m_entryCount";
			this.m_entryCount.Size = new System.Drawing.Size(68, 13);
			this.m_entryCount.TabIndex = 19;
			this.m_entryCount.Text = "0";
			// 
			// _lblEntryCount
			// 
			this._lblEntryCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._lblEntryCount.AutoSize = true;
			this._lblEntryCount.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this._lblEntryCount.Location = new System.Drawing.Point(316, 219);
			this._lblEntryCount.Name = "_lblEntryCount";
			this._lblEntryCount.Size = new System.Drawing.Size(39, 13);
			this._lblEntryCount.TabIndex = 18;
			this._lblEntryCount.Text = "Entries:";
			// 
			// m_description
			// 
			this.m_description.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_description.Location = new System.Drawing.Point(77, 106);
			this.m_description.Multiline = true;
			this.m_description.Name = "m_description";
			this.m_description.Size = new System.Drawing.Size(346, 78);
			this.m_description.TabIndex = 9;
			this.m_description.TextChanged += new System.EventHandler(this.m_textBox_TextChanged);
			// 
			// m_version
			// 
			this.m_version.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_version.Location = new System.Drawing.Point(329, 77);
			this.m_version.Name = "m_version";
			this.m_version.Size = new System.Drawing.Size(94, 20);
			this.m_version.TabIndex = 7;
			this.m_version.TextChanged += new System.EventHandler(this.m_textBox_TextChanged);
			// 
			// m_domain
			// 
			this.m_domain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_domain.Location = new System.Drawing.Point(77, 77);
			this.m_domain.Name = "m_domain";
			this.m_domain.Size = new System.Drawing.Size(190, 20);
			this.m_domain.TabIndex = 5;
			this.m_domain.TextChanged += new System.EventHandler(this.m_textBox_TextChanged);
			// 
			// m_author
			// 
			this.m_author.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_author.Location = new System.Drawing.Point(77, 49);
			this.m_author.Name = "m_author";
			this.m_author.Size = new System.Drawing.Size(346, 20);
			this.m_author.TabIndex = 3;
			this.m_author.TextChanged += new System.EventHandler(this.m_textBox_TextChanged);
			// 
			// m_name
			// 
			this.m_name.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_name.Location = new System.Drawing.Point(77, 23);
			this.m_name.Name = "m_name";
			this.m_name.Size = new System.Drawing.Size(346, 20);
			this.m_name.TabIndex = 1;
			this.m_name.TextChanged += new System.EventHandler(this.m_textBox_TextChanged);
			// 
			// m_language
			// 
			this.m_language.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_language.Location = new System.Drawing.Point(356, 198);
			this.m_language.Name = "m_language";
			this.m_language.Size = new System.Drawing.Size(67, 13);
			this.m_language.TabIndex = 13;
			this.m_language.Text = "-";
			// 
			// _lblLanguage
			// 
			this._lblLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._lblLanguage.AutoSize = true;
			this._lblLanguage.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this._lblLanguage.Location = new System.Drawing.Point(298, 198);
			this._lblLanguage.Name = "_lblLanguage";
			this._lblLanguage.Size = new System.Drawing.Size(55, 13);
			this._lblLanguage.TabIndex = 12;
			this._lblLanguage.Text = "Language:";
			// 
			// _lblAuthor
			// 
			this._lblAuthor.AutoSize = true;
			this._lblAuthor.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this._lblAuthor.Location = new System.Drawing.Point(6, 52);
			this._lblAuthor.Name = "_lblAuthor";
			this._lblAuthor.Size = new System.Drawing.Size(38, 13);
			this._lblAuthor.TabIndex = 2;
			this._lblAuthor.Text = "Author:";
			// 
			// _lblName
			// 
			this._lblName.AutoSize = true;
			this._lblName.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this._lblName.Location = new System.Drawing.Point(6, 26);
			this._lblName.Name = "_lblName";
			this._lblName.Size = new System.Drawing.Size(35, 13);
			this._lblName.TabIndex = 0;
			this._lblName.Text = "Name:";
			// 
			// _lblDescription
			// 
			this._lblDescription.AutoSize = true;
			this._lblDescription.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this._lblDescription.Location = new System.Drawing.Point(6, 106);
			this._lblDescription.Name = "_lblDescription";
			this._lblDescription.Size = new System.Drawing.Size(60, 13);
			this._lblDescription.TabIndex = 8;
			this._lblDescription.Text = "Description:";
			// 
			// m_apply
			// 
			this.m_apply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_apply.Location = new System.Drawing.Point(374, 268);
			this.m_apply.Name = "m_apply";
			this.m_apply.Size = new System.Drawing.Size(75, 23);
			this.m_apply.TabIndex = 3;
			this.m_apply.Text = "&Apply";
			this.m_apply.UseVisualStyleBackColor = true;
			this.m_apply.Click += new System.EventHandler(this.m_apply_Click);
			// 
			// m_cancel
			// 
			this.m_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cancel.CausesValidation = false;
			this.m_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancel.Location = new System.Drawing.Point(292, 268);
			this.m_cancel.Name = "m_cancel";
			this.m_cancel.Size = new System.Drawing.Size(75, 23);
			this.m_cancel.TabIndex = 2;
			this.m_cancel.Text = "Cancel";
			this.m_cancel.UseVisualStyleBackColor = true;
			this.m_cancel.Click += new System.EventHandler(this.m_cancel_Click);
			// 
			// m_ok
			// 
			this.m_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_ok.Location = new System.Drawing.Point(211, 268);
			this.m_ok.Name = "m_ok";
			this.m_ok.Size = new System.Drawing.Size(75, 23);
			this.m_ok.TabIndex = 1;
			this.m_ok.Text = "OK";
			this.m_ok.UseVisualStyleBackColor = true;
			this.m_ok.Click += new System.EventHandler(this.m_ok_Click);
			// 
			// EditTransformCollectionDlg
			// 
			this.AcceptButton = this.m_ok;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_cancel;
			this.ClientSize = new System.Drawing.Size(461, 303);
			this.Controls.Add(this.m_apply);
			this.Controls.Add(this.m_cancel);
			this.Controls.Add(this.m_ok);
			this.Controls.Add(this._gbCollection);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(469, 337);
			this.Name = "EditTransformCollectionDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Transform Collection";
			this.Load += new System.EventHandler(this.EditTransformCollectionDlg_Load);
			this._gbCollection.ResumeLayout(false);
			this._gbCollection.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
