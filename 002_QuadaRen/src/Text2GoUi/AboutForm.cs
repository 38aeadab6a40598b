/*
 * Builds a fixed, topmost About dialog. InitializeComponent lays out the controls, then the
 * constructor fills in the icon, logo, contact link, tooltips and a centred, coloured line of
 * conversion totals. Yes, No and Close end the dialog with OK, Retry or Cancel. Clicking the link
 * opens a web address through the shell and closes the form.
 */
using System.Diagnostics;
using System.Windows.Forms;
using ProcessMemoryTools;

namespace Text2GoUi {
    public class AboutForm : Form {
        private System.ComponentModel.IContainer components;
        private TextBox InfoTextBox;
        private Button YesButton;
        private Button NoButton;
        private Button CloseButton;
        private ToolTip toolTip1;
        private Label FooterLabel;
        private LinkLabel LinkEmail;
        private PictureBox Logo;
        private RichTextBox HelpRichTextBox;

        public AboutForm() {
            InitializeComponent();
            this.Icon = Text2GoLib.SharedProperties.Text2Go;
            this.Logo.Image = QuadaRen.SharedProperties.LogoGraphic;
            this.LinkEmail.Text = Text2GoLib.Text2GoUrls.getFriendlyEmail("Text2GoServer@vendor.example");
            toolTip1.SetToolTip(this.YesButton, Text2GoLib.Text2GoUrls.getFriendlyUrl("Text2GoServer:Support"));
            toolTip1.SetToolTip(this.NoButton, ProcessMemoryHelper.DecryptResourceString(6822));
            toolTip1.SetToolTip(this.LinkEmail, this.LinkEmail.Text);

            // Stats
            HelpRichTextBox.SelectionAlignment = HorizontalAlignment.Center;
            // Each SelectedText assignment inserts at the caret in the colour set just before it,
            // so the colour must change before each piece; with 12 tracks the line reads " 12
            // converted tracks totalling " plus the length and a full stop, with both figures in
            // green.
            HelpRichTextBox.SelectedText = " ";
            HelpRichTextBox.SelectionColor = System.Drawing.Color.ForestGreen;
            HelpRichTextBox.SelectedText = Text2GoLib.Text2GoStats.TotalConvertedTracks.ToString();
            HelpRichTextBox.SelectionColor = System.Drawing.Color.Black;
            HelpRichTextBox.SelectedText = " converted tracks totalling ";
            HelpRichTextBox.SelectionColor = System.Drawing.Color.ForestGreen;
            HelpRichTextBox.SelectedText = Text2GoLib.Text2GoStats.TotalTrackLength;
            HelpRichTextBox.SelectionColor = System.Drawing.Color.Black;
            HelpRichTextBox.SelectedText = ".";

        }
        /// <summary>
        /// Process.Start passes the address to the shell's default handler, then the dialog closes.
        /// </summary>
        private void LinkEmail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            System.Diagnostics.Process.Start("https://dx.doi.org/10.1080/13658816.2014.992617");
            this.Close();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.InfoTextBox = new TextBox();
            this.YesButton = new Button();
            this.NoButton = new Button();
            this.CloseButton = new Button();
            this.toolTip1 = new ToolTip(this.components);
            this.FooterLabel = new Label();
            this.LinkEmail = new LinkLabel();
            this.Logo = new PictureBox();
            this.HelpRichTextBox = new RichTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.Logo)).BeginInit();
            this.SuspendLayout();
            // InfoTextBox
            this.InfoTextBox.AcceptsReturn = true;
            this.InfoTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.InfoTextBox.Font = new System.Drawing.Font(ProcessMemoryHelper.DecryptResourceString(5436), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InfoTextBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.InfoTextBox.Location = new System.Drawing.Point(15, 159);
            this.InfoTextBox.Multiline = true;
            this.InfoTextBox.Name = ProcessMemoryHelper.DecryptResourceString(5480);
            this.InfoTextBox.ReadOnly = true;
            this.InfoTextBox.Size = new System.Drawing.Size(468, 170);
            this.InfoTextBox.TabIndex = 4;
            this.InfoTextBox.Text = resources.GetString(ProcessMemoryHelper.DecryptResourceString(5514));
            this.InfoTextBox.TextAlign = HorizontalAlignment.Center;
            // YesButton
            this.YesButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.YesButton.DialogResult = DialogResult.OK;
            this.YesButton.Font = new System.Drawing.Font(ProcessMemoryHelper.DecryptResourceString(5558), 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.YesButton.ForeColor = System.Drawing.Color.MediumBlue;
            this.YesButton.Location = new System.Drawing.Point(12, 346);
            this.YesButton.Name = ProcessMemoryHelper.DecryptResourceString(5602);
            this.YesButton.Size = new System.Drawing.Size(145, 34);
            this.YesButton.TabIndex = 0;
            this.YesButton.Text = ProcessMemoryHelper.DecryptResourceString(5632);
            this.YesButton.UseVisualStyleBackColor = true;
            // NoButton
            this.NoButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.NoButton.DialogResult = DialogResult.Retry;
            this.NoButton.Font = new System.Drawing.Font(ProcessMemoryHelper.DecryptResourceString(5652), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NoButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.NoButton.Location = new System.Drawing.Point(196, 346);
            this.NoButton.Name = ProcessMemoryHelper.DecryptResourceString(5696);
            this.NoButton.Size = new System.Drawing.Size(145, 34);
            this.NoButton.TabIndex = 1;
            this.NoButton.Text = ProcessMemoryHelper.DecryptResourceString(5730);
            this.NoButton.UseVisualStyleBackColor = true;
            // CloseButton
            this.CloseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.CloseButton.DialogResult = DialogResult.Cancel;
            this.CloseButton.Font = new System.Drawing.Font(ProcessMemoryHelper.DecryptResourceString(5784), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CloseButton.Location = new System.Drawing.Point(408, 346);
            this.CloseButton.Name = ProcessMemoryHelper.DecryptResourceString(5828);
            this.CloseButton.Size = new System.Drawing.Size(75, 34);
            this.CloseButton.TabIndex = 2;
            this.CloseButton.Text = ProcessMemoryHelper.DecryptResourceString(5862);
            this.CloseButton.UseVisualStyleBackColor = true;
            // FooterLabel
            this.FooterLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.FooterLabel.Location = new System.Drawing.Point(12, 408);
            this.FooterLabel.Name = ProcessMemoryHelper.DecryptResourceString(5884);
            this.FooterLabel.Size = new System.Drawing.Size(471, 36);
            this.FooterLabel.TabIndex = 5;
            this.FooterLabel.Text = ProcessMemoryHelper.DecryptResourceString(5916);
            // LinkEmail
            this.LinkEmail.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.LinkEmail.AutoSize = true;
            this.LinkEmail.Location = new System.Drawing.Point(363, 429);
            this.LinkEmail.Name = ProcessMemoryHelper.DecryptResourceString(6162);
            this.LinkEmail.Size = new System.Drawing.Size(97, 13);
            this.LinkEmail.TabIndex = 3;
            this.LinkEmail.TabStop = true;
            this.LinkEmail.Text = ProcessMemoryHelper.DecryptResourceString(6202);
            this.LinkEmail.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LinkEmail_LinkClicked);
            // Logo
            this.Logo.BorderStyle = BorderStyle.FixedSingle;
            this.Logo.Location = new System.Drawing.Point(15, 13);
            this.Logo.Name = ProcessMemoryHelper.DecryptResourceString(6244);
            this.Logo.Size = new System.Drawing.Size(470, 130);
            this.Logo.TabIndex = 6;
            this.Logo.TabStop = false;
            // HelpRichTextBox
            this.HelpRichTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.HelpRichTextBox.BorderStyle = BorderStyle.None;
            this.HelpRichTextBox.Font = new System.Drawing.Font(ProcessMemoryHelper.DecryptResourceString(6278), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HelpRichTextBox.Location = new System.Drawing.Point(20, 240);
            this.HelpRichTextBox.Name = ProcessMemoryHelper.DecryptResourceString(6322);
            this.HelpRichTextBox.ReadOnly = true;
            this.HelpRichTextBox.Size = new System.Drawing.Size(458, 48);
            this.HelpRichTextBox.TabIndex = 7;
            this.HelpRichTextBox.Text = "";
            // AboutForm
            this.AcceptButton = this.YesButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.CloseButton;
            this.ClientSize = new System.Drawing.Size(495, 450);
            this.Controls.Add(this.HelpRichTextBox);
            this.Controls.Add(this.Logo);
            this.Controls.Add(this.LinkEmail);
            this.Controls.Add(this.FooterLabel);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.NoButton);
            this.Controls.Add(this.YesButton);
            this.Controls.Add(this.InfoTextBox);
            this.Font = new System.Drawing.Font(ProcessMemoryHelper.DecryptResourceString(6360), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(501, 553);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(501, 413);
            this.Name = ProcessMemoryHelper.DecryptResourceString(6404);
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = ProcessMemoryHelper.DecryptResourceString(6450);
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.Logo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
