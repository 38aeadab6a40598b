/*
 * Shows a fixed dialog naming the local port the server will be installed on. OK, Retry and the
 * NoteLabel button close it with OK, Retry or Cancel, and Enter and Escape map to OK and
 * NoteLabel.
 */
using System;
using System.Windows.Forms;
using ProcessMemoryTools;

namespace Text2GoDialogs {
    public class ResultDialog : Form {
        private System.ComponentModel.IContainer components;
        private Button NoteLabel;
        private Button RetryButton;
        private Button OkButton;
        private PictureBox LogoPicture;
        private Label TitleLabel;
        private Label HeadlineLabel;
        private Label DetailLabel;

        public ResultDialog() : this(5) { }
        public ResultDialog(int PortNumber) {
            InitializeComponent();
            this.Icon = Text2GoLib.SharedProperties.Text2Go;
            // A PortNumber of 1 yields text naming port 80, and any other value, such as the
            // default 5, is formatted in as given. This runs after InitializeComponent, whose own
            // NoteLabel text it replaces.
            if (PortNumber == 1)
                this.NoteLabel.Text = "We will install our server on your local machine on Port 80.";
            else
                this.NoteLabel.Text = String.Format("We will install our server on your local machine on Port {0}.", PortNumber);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.NoteLabel = new Button();
            this.RetryButton = new Button();
            this.OkButton = new Button();
            this.TitleLabel = new Label();
            this.HeadlineLabel = new Label();
            this.DetailLabel = new Label();
            this.LogoPicture = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.LogoPicture)).BeginInit();
            this.SuspendLayout();
            // NoteLabel
            this.NoteLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.NoteLabel.DialogResult = DialogResult.Cancel;
            this.NoteLabel.Font = new System.Drawing.Font(ProcessMemoryHelper.DecryptResourceString(7508), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NoteLabel.Location = new System.Drawing.Point(208, 241);
            this.NoteLabel.Name = ProcessMemoryHelper.DecryptResourceString(7552);
            this.NoteLabel.Size = new System.Drawing.Size(180, 34);
            this.NoteLabel.TabIndex = 1;
            this.NoteLabel.Text = ProcessMemoryHelper.DecryptResourceString(7586);
            this.NoteLabel.UseVisualStyleBackColor = true;
            // RetryButton
            this.RetryButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.RetryButton.DialogResult = DialogResult.Retry;
            this.RetryButton.Font = new System.Drawing.Font(ProcessMemoryHelper.DecryptResourceString(7608), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RetryButton.ForeColor = System.Drawing.Color.Black;
            this.RetryButton.Location = new System.Drawing.Point(396, 241);
            this.RetryButton.Name = ProcessMemoryHelper.DecryptResourceString(7652);
            this.RetryButton.Size = new System.Drawing.Size(180, 34);
            this.RetryButton.TabIndex = 2;
            this.RetryButton.Text = ProcessMemoryHelper.DecryptResourceString(7698);
            this.RetryButton.UseVisualStyleBackColor = true;
            // OkButton
            this.OkButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.OkButton.DialogResult = DialogResult.OK;
            this.OkButton.Font = new System.Drawing.Font(ProcessMemoryHelper.DecryptResourceString(7738), 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OkButton.ForeColor = System.Drawing.Color.MediumBlue;
            this.OkButton.Location = new System.Drawing.Point(12, 241);
            this.OkButton.Name = ProcessMemoryHelper.DecryptResourceString(7782);
            this.OkButton.Size = new System.Drawing.Size(180, 34);
            this.OkButton.TabIndex = 0;
            this.OkButton.Text = ProcessMemoryHelper.DecryptResourceString(7812);
            this.OkButton.UseVisualStyleBackColor = true;
            // TitleLabel
            this.TitleLabel.Font = new System.Drawing.Font(ProcessMemoryHelper.DecryptResourceString(7832), 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TitleLabel.Location = new System.Drawing.Point(202, 25);
            this.TitleLabel.Name = ProcessMemoryHelper.DecryptResourceString(7846);
            this.TitleLabel.Size = new System.Drawing.Size(332, 78);
            this.TitleLabel.TabIndex = 14;
            this.TitleLabel.Text = ProcessMemoryHelper.DecryptResourceString(7862);
            this.TitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // HeadlineLabel
            this.HeadlineLabel.Font = new System.Drawing.Font(ProcessMemoryHelper.DecryptResourceString(7924), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HeadlineLabel.Location = new System.Drawing.Point(170, 122);
            this.HeadlineLabel.Name = ProcessMemoryHelper.DecryptResourceString(7968);
            this.HeadlineLabel.Size = new System.Drawing.Size(396, 43);
            this.HeadlineLabel.TabIndex = 15;
            this.HeadlineLabel.Text = ProcessMemoryHelper.DecryptResourceString(7984);
            this.HeadlineLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // DetailLabel
            this.DetailLabel.Location = new System.Drawing.Point(171, 177);
            this.DetailLabel.Name = ProcessMemoryHelper.DecryptResourceString(8140);
            this.DetailLabel.Size = new System.Drawing.Size(372, 43);
            this.DetailLabel.TabIndex = 16;
            this.DetailLabel.Text = ProcessMemoryHelper.DecryptResourceString(8156);
            this.DetailLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // LogoPicture
            this.LogoPicture.Image = Text2GoServer.Properties.Resources.LogoImage;
            this.LogoPicture.Location = new System.Drawing.Point(23, 25);
            this.LogoPicture.Name = ProcessMemoryHelper.DecryptResourceString(8358);
            this.LogoPicture.Size = new System.Drawing.Size(128, 128);
            this.LogoPicture.SizeMode = PictureBoxSizeMode.AutoSize;
            this.LogoPicture.TabIndex = 13;
            this.LogoPicture.TabStop = false;
            // ResultDialog
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.NoteLabel;
            this.ClientSize = new System.Drawing.Size(588, 287);
            this.Controls.Add(this.DetailLabel);
            this.Controls.Add(this.HeadlineLabel);
            this.Controls.Add(this.TitleLabel);
            this.Controls.Add(this.LogoPicture);
            this.Controls.Add(this.NoteLabel);
            this.Controls.Add(this.RetryButton);
            this.Controls.Add(this.OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = ProcessMemoryHelper.DecryptResourceString(8404);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = ProcessMemoryHelper.DecryptResourceString(8442);
            ((System.ComponentModel.ISupportInitialize)(this.LogoPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
