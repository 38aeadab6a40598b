/*
 * Lists a text transform library's collections in a checked list box, where the user can tick,
 * reorder, add, edit and delete them, and shows the selected collection's fields in a details
 * panel. The host sets TransformLibrary and CollectionOptions before the control loads. OnLoad
 * then calls RestoreState, which puts the saved collections first in their saved order and appends
 * the rest. After that, transformCollections and the list box's Items must keep the same order,
 * because the CollectionOptions getter reads each tick state by index. Every move, add and delete
 * therefore updates both lists. Selection changes refresh the details panel and, through
 * UpdateControls, the buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Text2Go.Common;
using Text2GoServerLib.TextTransform;

namespace QuadaRen
{
	/// <summary>
	/// This class represents the text transform GUI control.
	/// </summary>
	public class TextTransformCtrl : UserControl
	{
		#region Variables
		/// <summary>
		/// The library whose collections are listed. RestoreState reads its names and collections,
		/// and add and delete go through it.
		/// </summary>
		private TextTransformLibrary transformLibrary;
		/// <summary>
		/// The saved order and enabled flags set by the host. Only RestoreState reads them, and the
		/// getter returns them unchanged until the list has been built.
		/// </summary>
		private List<TextTransformOptions> collectionOptions;

		// This list will contain the text transform collections USED IN THE CONTROL'S CHECKLISPBOX!!!
		private List<TextTransformCollection> transformCollections;
		#endregion

		#region Designer variables
		private IContainer components;
		private Label labelAuthorCaption;
		private Label labelIdCaption;
		private Label labelVersionCaption;
		private Label labelLastUpdateCaption;
		private Label labelCollectionName;
		private Label labelNameCaption;
		private Label labelCollectionInfo;
		private Button buttonMoveUp;
		private Button buttonMoveDown;
		private Label labelCollectionDescription;
		private Label labelDescriptionCaption;
		private Label labelLastUpdate;
		private Label labelId;
		private GroupBox groupBoxCollections;
		private CheckedListBox checkListBoxCollections;
		private Label labelVersion;
		private Label labelLanguage;
		private Label labelDomain;
		private Label labelAuthor;
		private Label labelDomainCaption;
		private Label labelLanguageCaption;
		private GroupBox groupBoxDetails;
		private ToolTip toolTip;
		private Button buttonEditDetails;
		private Button buttonAdd;
		private Button buttonEditEntries;
		private Button buttonDelete;
		private Label labelUses;
		private Label labelUsesCaption;
		#endregion

		#region TextTransformCtrl()
		/// <summary>
		/// The constructor.
		/// </summary>
		public TextTransformCtrl()
		{
			InitializeComponent();
		}
		#endregion

		#region Designer methods
		#region Dispose()
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region InitializeComponent()
		/// <summary>
		/// Builds the collections and details group boxes and the button column on the right. It
		/// wires Load, the list's SelectedIndexChanged and the button clicks to the handlers below.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.labelAuthorCaption = new Label();
			this.labelIdCaption = new Label();
			this.labelVersionCaption = new Label();
			this.labelLastUpdateCaption = new Label();
			this.labelCollectionName = new Label();
			this.labelNameCaption = new Label();
			this.labelCollectionInfo = new Label();
			this.buttonMoveUp = new Button();
			this.buttonMoveDown = new Button();
			this.labelCollectionDescription = new Label();
			this.labelDescriptionCaption = new Label();
			this.labelLastUpdate = new Label();
			this.labelId = new Label();
			this.groupBoxCollections = new GroupBox();
			this.checkListBoxCollections = new CheckedListBox();
			this.labelVersion = new Label();
			this.labelLanguage = new Label();
			this.labelDomain = new Label();
			this.labelAuthor = new Label();
			this.labelDomainCaption = new Label();
			this.labelLanguageCaption = new Label();
			this.groupBoxDetails = new GroupBox();
			this.labelUses = new Label();
			this.labelUsesCaption = new Label();
			this.toolTip = new ToolTip(this.components);
			this.buttonEditDetails = new Button();
			this.buttonAdd = new Button();
			this.buttonEditEntries = new Button();
			this.buttonDelete = new Button();
			this.groupBoxCollections.SuspendLayout();
			this.groupBoxDetails.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelAuthorCaption
			// 
			this.labelAuthorCaption.AutoSize = true;
			this.labelAuthorCaption.ForeColor = SystemColors.ActiveCaption;
			this.labelAuthorCaption.Location = new Point(6, 44);
			this.labelAuthorCaption.Name = "labelAuthorCaption";
			this.labelAuthorCaption.Size = new Size(38, 13);
			this.labelAuthorCaption.TabIndex = 5;
			this.labelAuthorCaption.Text = "Author:";
			// 
			// labelIdCaption
			// 
			this.labelIdCaption.AutoSize = true;
			this.labelIdCaption.ForeColor = SystemColors.ActiveCaption;
			this.labelIdCaption.Location = new Point(6, 111);
			this.labelIdCaption.Name = "labelIdCaption";
			this.labelIdCaption.Size = new Size(18, 13);
			this.labelIdCaption.TabIndex = 4;
			this.labelIdCaption.Text = "Id:";
			// 
			// labelVersionCaption
			// 
			this.labelVersionCaption.AutoSize = true;
			this.labelVersionCaption.ForeColor = SystemColors.ActiveCaption;
			this.labelVersionCaption.Location = new Point(316, 87);
			this.labelVersionCaption.Name = "labelVersionCaption";
			this.labelVersionCaption.Size = new Size(42, 13);
			this.labelVersionCaption.TabIndex = 3;
			this.labelVersionCaption.Text = "Version:";
			// 
			// labelLastUpdateCaption
			// 
			this.labelLastUpdateCaption.AutoSize = true;
			this.labelLastUpdateCaption.ForeColor = SystemColors.ActiveCaption;
			this.labelLastUpdateCaption.Location = new Point(6, 87);
			this.labelLastUpdateCaption.Name = "labelLastUpdateCaption";
			this.labelLastUpdateCaption.Size = new Size(65, 13);
			this.labelLastUpdateCaption.TabIndex = 2;
			this.labelLastUpdateCaption.Text = "Last update:";
			// 
			// labelCollectionName
			// 
			this.labelCollectionName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.labelCollectionName.Location = new Point(74, 26);
			this.labelCollectionName.Name = "labelCollectionName";
			this.labelCollectionName.Size = new Size(245, 13);
			this.labelCollectionName.TabIndex = 1;
			this.labelCollectionName.Text = string.Empty;
			// 
			// labelNameCaption
			// 
			this.labelNameCaption.AutoSize = true;
			this.labelNameCaption.ForeColor = SystemColors.ActiveCaption;
			this.labelNameCaption.Location = new Point(6, 26);
			this.labelNameCaption.Name = "labelNameCaption";
			this.labelNameCaption.Size = new Size(35, 13);
			this.labelNameCaption.TabIndex = 0;
			this.labelNameCaption.Text = "Name:";
			// 
			// labelCollectionInfo
			// 
			this.labelCollectionInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			this.labelCollectionInfo.Location = new Point(457, 295);
			this.labelCollectionInfo.Name = "labelCollectionInfo";
			this.labelCollectionInfo.Size = new Size(93, 204);
			this.labelCollectionInfo.TabIndex = 16;
			this.labelCollectionInfo.Text = string.Empty;
			// 
			// buttonMoveUp
			// 
			this.buttonMoveUp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonMoveUp.Image = Properties.Resources.MoveUp;
			this.buttonMoveUp.ImageAlign = ContentAlignment.MiddleLeft;
			this.buttonMoveUp.Location = new Point(453, 228);
			this.buttonMoveUp.Name = "buttonMoveUp";
			this.buttonMoveUp.Size = new Size(97, 25);
			this.buttonMoveUp.TabIndex = 14;
			this.buttonMoveUp.Text = "Move up";
			this.buttonMoveUp.TextAlign = ContentAlignment.MiddleLeft;
			this.buttonMoveUp.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.buttonMoveUp.UseVisualStyleBackColor = true;
			this.buttonMoveUp.Click += new EventHandler(this.OnMoveUp);
			// 
			// buttonMoveDown
			// 
			this.buttonMoveDown.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonMoveDown.Image = Properties.Resources.MoveDown;
			this.buttonMoveDown.ImageAlign = ContentAlignment.MiddleLeft;
			this.buttonMoveDown.Location = new Point(453, 259);
			this.buttonMoveDown.Name = "buttonMoveDown";
			this.buttonMoveDown.Size = new Size(97, 25);
			this.buttonMoveDown.TabIndex = 15;
			this.buttonMoveDown.Text = "Move down";
			this.buttonMoveDown.TextAlign = ContentAlignment.MiddleLeft;
			this.buttonMoveDown.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.buttonMoveDown.UseVisualStyleBackColor = true;
			this.buttonMoveDown.Click += new EventHandler(this.OnMoveDown);
			// 
			// labelCollectionDescription
			// 
			this.labelCollectionDescription.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.labelCollectionDescription.Location = new Point(74, 135);
			this.labelCollectionDescription.Name = "labelCollectionDescription";
			this.labelCollectionDescription.Size = new Size(356, 59);
			this.labelCollectionDescription.TabIndex = 9;
			this.labelCollectionDescription.Text = string.Empty;
			// 
			// labelDescriptionCaption
			// 
			this.labelDescriptionCaption.AutoSize = true;
			this.labelDescriptionCaption.ForeColor = SystemColors.ActiveCaption;
			this.labelDescriptionCaption.Location = new Point(6, 135);
			this.labelDescriptionCaption.Name = "labelDescriptionCaption";
			this.labelDescriptionCaption.Size = new Size(60, 13);
			this.labelDescriptionCaption.TabIndex = 8;
			this.labelDescriptionCaption.Text = "Description:";
			// 
			// labelLastUpdate
			// 
			this.labelLastUpdate.Location = new Point(74, 87);
			this.labelLastUpdate.Name = "labelLastUpdate";
			this.labelLastUpdate.Size = new Size(241, 13);
			this.labelLastUpdate.TabIndex = 14;
			this.labelLastUpdate.Text = string.Empty;
			// 
			// labelId
			// 
			this.labelId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.labelId.Location = new Point(74, 108);
			this.labelId.Name = "labelId";
			this.labelId.Size = new Size(356, 16);
			this.labelId.TabIndex = 13;
			this.labelId.Text = string.Empty;
			// 
			// groupBoxCollections
			// 
			this.groupBoxCollections.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBoxCollections.Controls.Add(this.checkListBoxCollections);
			this.groupBoxCollections.Location = new Point(3, 3);
			this.groupBoxCollections.Name = "groupBoxCollections";
			this.groupBoxCollections.Size = new Size(444, 288);
			this.groupBoxCollections.TabIndex = 12;
			this.groupBoxCollections.TabStop = false;
			this.groupBoxCollections.Text = "Collections";
			// 
			// checkListBoxCollections
			// 
			this.checkListBoxCollections.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.checkListBoxCollections.FormattingEnabled = true;
			this.checkListBoxCollections.IntegralHeight = false;
			this.checkListBoxCollections.Location = new Point(9, 19);
			this.checkListBoxCollections.Name = "checkListBoxCollections";
			this.checkListBoxCollections.Size = new Size(424, 262);
			this.checkListBoxCollections.TabIndex = 1;
			this.checkListBoxCollections.SelectedIndexChanged += new EventHandler(this.OnSelectedItemChanged);
			// 
			// labelVersion
			// 
			this.labelVersion.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.labelVersion.Location = new Point(373, 87);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new Size(57, 13);
			this.labelVersion.TabIndex = 15;
			this.labelVersion.Text = string.Empty;
			// 
			// labelLanguage
			// 
			this.labelLanguage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.labelLanguage.Location = new Point(373, 66);
			this.labelLanguage.Name = "labelLanguage";
			this.labelLanguage.Size = new Size(57, 13);
			this.labelLanguage.TabIndex = 12;
			this.labelLanguage.Text = string.Empty;
			// 
			// labelDomain
			// 
			this.labelDomain.Location = new Point(74, 66);
			this.labelDomain.Name = "labelDomain";
			this.labelDomain.Size = new Size(241, 13);
			this.labelDomain.TabIndex = 11;
			this.labelDomain.Text = string.Empty;
			// 
			// labelAuthor
			// 
			this.labelAuthor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.labelAuthor.Location = new Point(74, 44);
			this.labelAuthor.Name = "labelAuthor";
			this.labelAuthor.Size = new Size(356, 13);
			this.labelAuthor.TabIndex = 10;
			this.labelAuthor.Text = string.Empty;
			// 
			// labelDomainCaption
			// 
			this.labelDomainCaption.AutoSize = true;
			this.labelDomainCaption.ForeColor = SystemColors.ActiveCaption;
			this.labelDomainCaption.Location = new Point(6, 66);
			this.labelDomainCaption.Name = "labelDomainCaption";
			this.labelDomainCaption.Size = new Size(43, 13);
			this.labelDomainCaption.TabIndex = 7;
			this.labelDomainCaption.Text = "Domain:";
			// 
			// labelLanguageCaption
			// 
			this.labelLanguageCaption.AutoSize = true;
			this.labelLanguageCaption.ForeColor = SystemColors.ActiveCaption;
			this.labelLanguageCaption.Location = new Point(316, 66);
			this.labelLanguageCaption.Name = "labelLanguageCaption";
			this.labelLanguageCaption.Size = new Size(55, 13);
			this.labelLanguageCaption.TabIndex = 6;
			this.labelLanguageCaption.Text = "Language:";
			// 
			// groupBoxDetails
			// 
			this.groupBoxDetails.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBoxDetails.Controls.Add(this.labelUses);
			this.groupBoxDetails.Controls.Add(this.labelUsesCaption);
			this.groupBoxDetails.Controls.Add(this.labelVersion);
			this.groupBoxDetails.Controls.Add(this.labelLastUpdate);
			this.groupBoxDetails.Controls.Add(this.labelId);
			this.groupBoxDetails.Controls.Add(this.labelLanguage);
			this.groupBoxDetails.Controls.Add(this.labelDomain);
			this.groupBoxDetails.Controls.Add(this.labelAuthor);
			this.groupBoxDetails.Controls.Add(this.labelDomainCaption);
			this.groupBoxDetails.Controls.Add(this.labelLanguageCaption);
			this.groupBoxDetails.Controls.Add(this.labelAuthorCaption);
			this.groupBoxDetails.Controls.Add(this.labelIdCaption);
			this.groupBoxDetails.Controls.Add(this.labelVersionCaption);
			this.groupBoxDetails.Controls.Add(this.labelLastUpdateCaption);
			this.groupBoxDetails.Controls.Add(this.labelCollectionName);
			this.groupBoxDetails.Controls.Add(this.labelNameCaption);
			this.groupBoxDetails.Controls.Add(this.labelCollectionDescription);
			this.groupBoxDetails.Controls.Add(this.labelDescriptionCaption);
			this.groupBoxDetails.Location = new Point(3, 295);
			this.groupBoxDetails.Name = "groupBoxDetails";
			this.groupBoxDetails.Size = new Size(444, 207);
			this.groupBoxDetails.TabIndex = 13;
			this.groupBoxDetails.TabStop = false;
			this.groupBoxDetails.Text = "Details";
			// 
			// labelUses
			// 
			this.labelUses.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.labelUses.Location = new Point(373, 26);
			this.labelUses.Name = "labelUses";
			this.labelUses.Size = new Size(57, 13);
			this.labelUses.TabIndex = 17;
			this.labelUses.Text = string.Empty;
			// 
			// labelUsesCaption
			// 
			this.labelUsesCaption.AutoSize = true;
			this.labelUsesCaption.ForeColor = SystemColors.ActiveCaption;
			this.labelUsesCaption.Location = new Point(316, 26);
			this.labelUsesCaption.Name = "labelUsesCaption";
			this.labelUsesCaption.Size = new Size(39, 13);
			this.labelUsesCaption.TabIndex = 16;
			this.labelUsesCaption.Text = "Uses:";
			// 
			// buttonEditDetails
			// 
			this.buttonEditDetails.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonEditDetails.Image = Properties.Resources.EditDetails;
			this.buttonEditDetails.ImageAlign = ContentAlignment.MiddleLeft;
			this.buttonEditDetails.Location = new Point(453, 53);
			this.buttonEditDetails.Name = "buttonEditDetails";
			this.buttonEditDetails.Size = new Size(97, 25);
			this.buttonEditDetails.TabIndex = 17;
			this.buttonEditDetails.Text = "Edit details";
			this.buttonEditDetails.TextAlign = ContentAlignment.MiddleLeft;
			this.buttonEditDetails.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.buttonEditDetails.UseVisualStyleBackColor = true;
			this.buttonEditDetails.Click += new EventHandler(this.OnEditDetails);
			// 
			// buttonAdd
			// 
			this.buttonAdd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonAdd.Image = Properties.Resources.Add;
			this.buttonAdd.ImageAlign = ContentAlignment.MiddleLeft;
			this.buttonAdd.Location = new Point(453, 22);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new Size(97, 25);
			this.buttonAdd.TabIndex = 18;
			this.buttonAdd.Text = "Add";
			this.buttonAdd.TextAlign = ContentAlignment.MiddleLeft;
			this.buttonAdd.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new EventHandler(this.OnAdd);
			// 
			// buttonEditEntries
			// 
			this.buttonEditEntries.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonEditEntries.Image = Properties.Resources.EditEntries;
			this.buttonEditEntries.ImageAlign = ContentAlignment.MiddleLeft;
			this.buttonEditEntries.Location = new Point(453, 84);
			this.buttonEditEntries.Name = "buttonEditEntries";
			this.buttonEditEntries.Size = new Size(97, 25);
			this.buttonEditEntries.TabIndex = 19;
			this.buttonEditEntries.Text = "Edit entries";
			this.buttonEditEntries.TextAlign = ContentAlignment.MiddleLeft;
			this.buttonEditEntries.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.buttonEditEntries.UseVisualStyleBackColor = true;
			// 
			// buttonDelete
			// 
			this.buttonDelete.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonDelete.Image = Properties.Resources.Delete;
			this.buttonDelete.ImageAlign = ContentAlignment.MiddleLeft;
			this.buttonDelete.Location = new Point(453, 115);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new Size(97, 25);
			this.buttonDelete.TabIndex = 20;
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.TextAlign = ContentAlignment.MiddleLeft;
			this.buttonDelete.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new EventHandler(this.OnDelete);
			// 
			// TextTransformCtrl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonEditEntries);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.buttonEditDetails);
			this.Controls.Add(this.labelCollectionInfo);
			this.Controls.Add(this.buttonMoveUp);
			this.Controls.Add(this.buttonMoveDown);
			this.Controls.Add(this.groupBoxCollections);
			this.Controls.Add(this.groupBoxDetails);
			this.Name = "TextTransformCtrl";
			this.Size = new Size(556, 509);
			this.Load += new EventHandler(this.OnLoad);
			this.groupBoxCollections.ResumeLayout(false);
			this.groupBoxDetails.ResumeLayout(false);
			this.groupBoxDetails.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
		#endregion

		#region Public properties
		#region TransformLibrary
		/// <summary>
		/// Gets/sets the transform library. Does not have to be set in design-mode.
		/// </summary>
		[
		Browsable(false)
		]
		public TextTransformLibrary TransformLibrary
		{
			get { return transformLibrary; }
			set { transformLibrary = value; }
		}
		#endregion

		#region CollectionOptions
		/// <summary>
		/// Gets/sets the list of text transform collection options. Does not have to be set in design-mode.
		/// </summary>
		[
		Browsable(false)
		]
		public List<TextTransformOptions> CollectionOptions
		{
			// After RestoreState has run, the getter builds a new list from the current row order
			// and tick states. For example, rows A, B, C with B unticked give (A,true), (B,false),
			// (C,true).
			get
			{
				if (transformCollections != null)
				{
					// Update collectionIsEnabled:
					var list = new List<TextTransformOptions>(transformCollections.Count);
					for (int i = 0; i < transformCollections.Count; i++)
						list.Add(new TextTransformOptions(transformCollections[i].Id, checkListBoxCollections.GetItemChecked(i)));
					return list;
				}
				else
					return collectionOptions;
			}
			// Only stores the value. RestoreState, called only from OnLoad, is what applies it to
			// the list.
			set { collectionOptions = value; }
		}
		#endregion

		#region ButtonAdd
		/// <summary>
		/// A reference to the "add" button.
		/// </summary>
		public Button ButtonAdd
		{
			get { return buttonAdd; }
		}
		#endregion

		#region ButtonEditDetails
		/// <summary>
		/// A reference to the "edit details" button.
		/// </summary>
		public Button ButtonEditDetails
		{
			get { return buttonEditDetails; }
		}
		#endregion

		#region ButtonEditEntries
		/// <summary>
		/// A reference to the "edit entries" button.
		/// </summary>
		public Button ButtonEditEntries
		{
			get { return buttonEditEntries; }
		}
		#endregion

		#region ButtonDelete
		/// <summary>
		/// A reference to the "delete" button.
		/// </summary>
		public Button ButtonDelete
		{
			get { return buttonDelete; }
		}
		#endregion

		#region SelectedCollection
		/// <summary>
		/// The selected transform collection.
		/// </summary>
		public TextTransformCollection SelectedCollection
		{
			// Null when no row is selected, because SelectedItem is null then.
			get { return checkListBoxCollections.SelectedItem as TextTransformCollection; }
		}
		#endregion
		#endregion

		#region Public methods
		#region DisplayCollectionDetails()
		/// <summary>
		/// Sets the control's fields with a given transform collection to the values provided.
		/// </summary>
		/// <param name="collection">The collection.</param>
		public void DisplayCollectionDetails(TextTransformCollection collection)
		{
			// A null collection clears every detail label and removes all tooltips.
			if (collection == null)
			{
				toolTip.RemoveAll();
				labelCollectionName.Text = string.Empty;
				labelUses.Text = string.Empty;
				labelCollectionDescription.Text = string.Empty;
				labelAuthor.Text = string.Empty;
				labelDomain.Text = string.Empty;
				labelLanguage.Text = string.Empty;
				labelLastUpdate.Text = string.Empty;
				labelId.Text = string.Empty;
				labelVersion.Text = string.Empty;
			}
			else
			{
				labelCollectionName.Text = collection.Name;
				labelUses.Text = collection.EntryCount.ToString();
				toolTip.SetToolTip(labelCollectionName, labelCollectionName.Text);
				labelCollectionDescription.Text = collection.Description;
				toolTip.SetToolTip(labelCollectionDescription, labelCollectionDescription.Text);
				toolTip.SetToolTip(labelCollectionDescription, labelCollectionDescription.Text);
				labelAuthor.Text = collection.Author;
				toolTip.SetToolTip(labelAuthor, labelAuthor.Text);
				labelDomain.Text = collection.Domain;
				toolTip.SetToolTip(labelDomain, labelDomain.Text);
				labelLanguage.Text = collection.Language;
				// Language is treated as a culture name. If the CultureInfo constructor throws,
				// the label keeps the raw string; otherwise it shows the English name, so "de-DE"
				// becomes "German (Germany)".
				try
				{
					if (!string.IsNullOrEmpty(collection.Language))
					{
						var c = new CultureInfo(collection.Language);
						if (c != null)
							labelLanguage.Text = c.EnglishName;
					}
				}
				catch (Exception)
				{
					// ignore, continue with language-id as is...
				}
				toolTip.SetToolTip(labelLanguage, labelLanguage.Text);
				// A zero-tick LastUpdate, the default DateTime, shows as blank rather than as a
				// year-one date.
				labelLastUpdate.Text = collection.LastUpdate.Ticks > 0 ? collection.LastUpdate.ToString() : string.Empty;
				toolTip.SetToolTip(labelLastUpdate, labelLastUpdate.Text);
				labelId.Text = collection.Id;
				toolTip.SetToolTip(labelId, labelId.Text);
				labelVersion.Text = collection.Version;
				toolTip.SetToolTip(labelVersion, labelVersion.Text);
			}
		}
		#endregion
		#endregion

		#region State saving methods
		#region RestoreState()
		/// <summary>
		/// Applies a new set of collection options to the control state. Can assume transformLibrary isn't null.
		/// </summary>
		private void RestoreState()
		{
			// The captions take the library's own singular and plural names.
			groupBoxCollections.Text = transformLibrary.PluralName;
			groupBoxDetails.Text = string.Format(Res.LangRes.SelectedText2GoType, transformLibrary.SingularName);
			labelCollectionInfo.Text = string.Format(Res.LangRes.Transformeshint, transformLibrary.PluralName, transformLibrary.PluralName.ToLower());

			// build transformCollections from available collections and input collections (gui-state)
			List<TextTransformCollection> tmpTransformCollections = new List<TextTransformCollection>(transformLibrary.TransformCollections);
			transformCollections = new List<TextTransformCollection>(tmpTransformCollections.Count);
			List<TextTransformOptions> tmpCollectionOptions = collectionOptions;
			// Every collection starts ticked. Only collections named in the options get their
			// saved flag.
			List<bool> tmpIsChecked = new List<bool>(tmpTransformCollections.Count);
			int i;
			for (i = 0; i < tmpTransformCollections.Count; i++)
				tmpIsChecked.Add(true);

			int tmpSelectedIndex;
			// Walks the options in saved order and moves each matching collection from the pool to
			// the end of transformCollections. Unknown ids are skipped, and a repeated id matches
			// nothing because its collection was already removed. For example, library [A,B,C]
			// with options [(C,false),(X,true),(A,true)] gives [C,A] with flags false, true.
			foreach (var tmpCollectionOption in tmpCollectionOptions)
			{
				tmpSelectedIndex = TextTransformOptionsHelper.getTransformCollectionIndexById(tmpTransformCollections, tmpCollectionOption.Id);
				if (tmpSelectedIndex != -1)
				{
					transformCollections.Add(tmpTransformCollections[tmpSelectedIndex]);
					// Count - 1 is the index just appended, so each flag lines up with its
					// collection's position.
					tmpIsChecked[transformCollections.Count - 1] = tmpCollectionOption.IsEnabled;
					tmpTransformCollections.RemoveAt(tmpSelectedIndex);
				}
			}

			// Collections not named in the options keep library order and stay ticked. Continuing
			// the example, the list becomes [C,A,B] with flags false, true, true.
			transformCollections.AddRange(tmpTransformCollections);

			// Items are added in transformCollections order, so row i matches
			// transformCollections[i].
			checkListBoxCollections.Items.Clear();
			for (i = 0; i < transformCollections.Count; i++)
				checkListBoxCollections.Items.Add(transformCollections[i], tmpIsChecked[i]);

			// Selecting the first row raises SelectedIndexChanged, which shows its details.
			// UpdateControls still runs so the buttons are set when the list is empty.
			if (transformCollections.Count > 0)
				checkListBoxCollections.SelectedItem = transformCollections[0];
			UpdateControls();
		}
		#endregion
		#endregion

		#region Event handlers
		#region OnLoad()
		private void OnLoad(object sender, EventArgs args)
		{
			// In the designer, and until all three values are set, the list stays empty and
			// transformCollections stays null.
			if (DesignMode)
				return;
			if ((transformLibrary == null) || (transformLibrary.TransformCollections == null) || (collectionOptions == null))
				return;
			RestoreState();
		}
		#endregion

		#region OnSelectedItemChanged()
		private void OnSelectedItemChanged(object sender, EventArgs args)
		{
			DisplayCollectionDetails(checkListBoxCollections.SelectedItem as TextTransformCollection);
			UpdateControls();
		}
		#endregion

		#region OnMoveUp()
		private void OnMoveUp(object sender, EventArgs args)
		{
			// SelectedIndex is -1 when nothing is selected. The check tmp > 0 skips both that case
			// and the top row.
			var tmp = checkListBoxCollections.SelectedIndex;
			if (tmp > 0)
				SimulateMove(tmp, tmp - 1);
		}
		#endregion

		#region OnMoveDown()
		private void OnMoveDown(object sender, EventArgs args)
		{
			var tmp = checkListBoxCollections.SelectedIndex;
			if (tmp < checkListBoxCollections.Items.Count - 1)
				SimulateMove(tmp, tmp + 1);
		}
		#endregion

		#region SimulateMove()
		/// <summary>
		/// Moves one collection in both the list box and transformCollections. The list box's
		/// Insert adds the row unchecked and removing the row drops the selection, so both are put
		/// back afterwards. For example, moving index 2 to 1 in [A,B,C] gives [A,B] and then
		/// [A,C,B].
		/// </summary>
		private void SimulateMove(int fromIndex, int toIndex)
		{
			var tmpItem = transformCollections[fromIndex];
			var tmpSelected = checkListBoxCollections.SelectedIndex == fromIndex;
			var tmpChecked = checkListBoxCollections.GetItemChecked(fromIndex);
			checkListBoxCollections.Items.RemoveAt(fromIndex);
			transformCollections.RemoveAt(fromIndex);
			checkListBoxCollections.Items.Insert(toIndex, tmpItem);
			transformCollections.Insert(toIndex, tmpItem);
			if (tmpSelected)
				checkListBoxCollections.SelectedIndex = toIndex;
			if (tmpChecked)
				checkListBoxCollections.SetItemChecked(toIndex, true);
		}
		#endregion

		#region UpdateControls()
		/// <summary>
		/// The move buttons are disabled with no selection, at the top or at the bottom. For
		/// example, with three rows and index 2 selected, up is enabled and down is not. Only an
		/// editable selection enables edit details and delete and gets the edit wording on the
		/// entries button.
		/// </summary>
		private void UpdateControls()
		{
			var tmpMoveUpEnabled = true;
			var tmpMoveDownEnabled = true;
			var tmpSelected = checkListBoxCollections.SelectedIndex != -1;
			// The && stops SelectedCollection from being read when nothing is selected.
			var tmpIsEditable = tmpSelected && SelectedCollection.IsEditable;
			if (!tmpSelected)
			{
				tmpMoveUpEnabled = false;
				tmpMoveDownEnabled = false;
			}
			if (checkListBoxCollections.SelectedIndex == 0)
				tmpMoveUpEnabled = false;
			if (checkListBoxCollections.SelectedIndex == checkListBoxCollections.Items.Count - 1)
				tmpMoveDownEnabled = false;

			buttonMoveUp.Enabled = tmpMoveUpEnabled;
			buttonMoveDown.Enabled = tmpMoveDownEnabled;
			buttonEditEntries.Text = tmpIsEditable ? Res.LangRes.EdittransformWords : Res.LangRes.ViewtransformWords;
			ButtonEditDetails.Enabled = tmpIsEditable;
			ButtonDelete.Enabled = tmpIsEditable;
		}
		#endregion

		#region OnEditDetails()
		/// <summary>
		/// The dialog edits the selected collection in place. Invalidate then repaints the list so
		/// a changed name shows, and the details are redrawn.
		/// </summary>
		private void OnEditDetails(object sender, EventArgs args)
		{
			var tmpCol = SelectedCollection;
			if ((tmpCol == null) || !tmpCol.IsEditable)
				return;
			using (var dlg = new EditTransformCollectionDlg((Bitmap)ButtonEditDetails.Image, tmpCol))
				dlg.ShowDialog();
			checkListBoxCollections.Invalidate();
			DisplayCollectionDetails(tmpCol);
		}
		#endregion

		#region OnAdd()
		private void OnAdd(object sender, EventArgs args)
		{
			//open new form
			var tmpNewCollection = transformLibrary.AddNewCollection();
			tmpNewCollection.IsModified = true;
			using (var dlg = new EditTransformCollectionDlg((Bitmap)ButtonAdd.Image, tmpNewCollection))
				dlg.ShowDialog();

			if (tmpNewCollection.LastUpdate.Ticks == 0)
			{
				transformLibrary.DeleteCollection(tmpNewCollection);
				return;
			}
			// Appended to both lists and ticked, keeping them aligned. Selecting it refreshes the
			// details and buttons.
			transformCollections.Add(tmpNewCollection);
			checkListBoxCollections.Items.Add(tmpNewCollection, true);
			checkListBoxCollections.SelectedItem = tmpNewCollection;
		}
		#endregion

		#region OnDelete()
		private void OnDelete(object sender, EventArgs args)
		{
			var tmpChangeType = SelectedCollection;
			// System collections are never deleted here, and nothing happens without a selection.
			if ((tmpChangeType == null) || (tmpChangeType.IsSystemCollection))
				return;

			// Only a collection with entries asks for confirmation, and exactly one entry picks
			// the singular wording. An empty collection is deleted at once.
			if (tmpChangeType.EntryCount > 0)
			{
				if (MessageBox.Show(
						string.Format(Res.LangRes.DeleteTransformTypeMessage, 
								transformLibrary.SingularName.ToLower(), 
								tmpChangeType.Name, 
								tmpChangeType.EntryCount, 
								tmpChangeType.EntryCount == 1 ? 
									Res.LangRes.EntryWording : 
									Res.LangRes.EntriesWording),
						Application.ProductName,
						MessageBoxButtons.OKCancel,
						MessageBoxIcon.Question) == DialogResult.Cancel)
					return;
			}

			// Removed from the library first, then from both lists by reference, so the rows and
			// transformCollections stay aligned.
			transformLibrary.DeleteCollection(tmpChangeType);
			transformCollections.Remove(tmpChangeType);
			checkListBoxCollections.Items.Remove(tmpChangeType);
		}
		#endregion
		#endregion
	}
}
