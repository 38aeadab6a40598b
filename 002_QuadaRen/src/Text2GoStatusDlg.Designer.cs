namespace QuadaRen
{
    partial class Text2GoStatusDlg
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPagePending;
        private System.Windows.Forms.TabPage tabPageCompleted;
        private System.Windows.Forms.TabPage tabPageFailed;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnEditTTS;
        private System.Windows.Forms.Button btnConvert;
        private System.Windows.Forms.Button btnSpeakTTS;
        private System.Windows.Forms.Button btnCancelTTS;
        private Text2GoDocListView ttsDocListView;
        private Text2GoDocListView completedTtsDocListView;
        private Text2GoDocListView canceledTtsDocListView;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnRecall;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button btnCheckPronuncTTS;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPagePending = new System.Windows.Forms.TabPage();
            this.ttsDocListView = new Text2GoDocListView();
            this.tabPageCompleted = new System.Windows.Forms.TabPage();
            this.completedTtsDocListView = new Text2GoDocListView();
            this.tabPageFailed = new System.Windows.Forms.TabPage();
            this.canceledTtsDocListView = new Text2GoDocListView();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnCancelTTS = new System.Windows.Forms.Button();
            this.btnSpeakTTS = new System.Windows.Forms.Button();
            this.btnConvert = new System.Windows.Forms.Button();
            this.btnEditTTS = new System.Windows.Forms.Button();
            this.btnRecall = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnCheckPronuncTTS = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.tabPagePending.SuspendLayout();
            this.tabPageCompleted.SuspendLayout();
            this.tabPageFailed.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tabControl.Controls.Add(this.tabPagePending);
            this.tabControl.Controls.Add(this.tabPageCompleted);
            this.tabControl.Controls.Add(this.tabPageFailed);
            this.tabControl.Location = new System.Drawing.Point(12, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(533, 499);
            this.tabControl.TabIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPagePending
            // 
            this.tabPagePending.Controls.Add(this.ttsDocListView);
            this.tabPagePending.Location = new System.Drawing.Point(4, 22);
            this.tabPagePending.Name = "tabPagePending";
            this.tabPagePending.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagePending.Size = new System.Drawing.Size(525, 473);
            this.tabPagePending.TabIndex = 0;
            this.tabPagePending.Text = "";
            this.tabPagePending.UseVisualStyleBackColor = true;
            // 
            // ttsDocListView
            // 
            this.ttsDocListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ttsDocListView.Documents = null;
            this.ttsDocListView.Location = new System.Drawing.Point(3, 3);
            this.ttsDocListView.Name = "ttsDocListView";
            this.ttsDocListView.Size = new System.Drawing.Size(519, 467);
            this.ttsDocListView.TabIndex = 0;
            // 
            // tabPageCompleted
            // 
            this.tabPageCompleted.Controls.Add(this.completedTtsDocListView);
            this.tabPageCompleted.Location = new System.Drawing.Point(4, 22);
            this.tabPageCompleted.Name = "tabPageCompleted";
            this.tabPageCompleted.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCompleted.Size = new System.Drawing.Size(525, 473);
            this.tabPageCompleted.TabIndex = 1;
            this.tabPageCompleted.Text = "";
            this.tabPageCompleted.UseVisualStyleBackColor = true;
            // 
            // completedTtsDocListView
            // 
            this.completedTtsDocListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.completedTtsDocListView.Documents = null;
            this.completedTtsDocListView.Location = new System.Drawing.Point(3, 3);
            this.completedTtsDocListView.Name = "completedTtsDocListView";
            this.completedTtsDocListView.Size = new System.Drawing.Size(519, 467);
            this.completedTtsDocListView.TabIndex = 0;
            // 
            // tabPageFailed
            // 
            this.tabPageFailed.Controls.Add(this.canceledTtsDocListView);
            this.tabPageFailed.Location = new System.Drawing.Point(4, 22);
            this.tabPageFailed.Name = "tabPageFailed";
            this.tabPageFailed.Size = new System.Drawing.Size(525, 473);
            this.tabPageFailed.TabIndex = 2;
            this.tabPageFailed.Text = "";
            this.tabPageFailed.UseVisualStyleBackColor = true;
            // 
            // canceledTtsDocListView
            // 
            this.canceledTtsDocListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.canceledTtsDocListView.Documents = null;
            this.canceledTtsDocListView.Location = new System.Drawing.Point(0, 0);
            this.canceledTtsDocListView.Name = "canceledTtsDocListView";
            this.canceledTtsDocListView.Size = new System.Drawing.Size(525, 473);
            this.canceledTtsDocListView.TabIndex = 0;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point(552, 486);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(90, 25);
            this.btnClose.TabIndex = 7;
            this.btnClose.Text = "";
            this.btnClose.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnDelete.Image = Properties.Resources.editGroupDelete;
            this.btnDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDelete.Location = new System.Drawing.Point(552, 221);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(91, 25);
            this.btnDelete.TabIndex = 6;
            this.btnDelete.Text = "";
            this.btnDelete.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDelete.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnCancelTTS
            // 
            this.btnCancelTTS.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancelTTS.Image = Properties.Resources.editGroupStop;
            this.btnCancelTTS.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancelTTS.Location = new System.Drawing.Point(552, 190);
            this.btnCancelTTS.Name = "btnCancelTTS";
            this.btnCancelTTS.Size = new System.Drawing.Size(91, 25);
            this.btnCancelTTS.TabIndex = 5;
            this.btnCancelTTS.Text = "";
            this.btnCancelTTS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancelTTS.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnCancelTTS.UseVisualStyleBackColor = true;
            this.btnCancelTTS.Click += new System.EventHandler(this.btnCancelTTS_Click);
            // 
            // btnSpeakTTS
            // 
            this.btnSpeakTTS.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnSpeakTTS.Image = Properties.Resources.editGroupPlay;
            this.btnSpeakTTS.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSpeakTTS.Location = new System.Drawing.Point(551, 159);
            this.btnSpeakTTS.Name = "btnSpeakTTS";
            this.btnSpeakTTS.Size = new System.Drawing.Size(91, 25);
            this.btnSpeakTTS.TabIndex = 4;
            this.btnSpeakTTS.Text = "";
            this.btnSpeakTTS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSpeakTTS.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSpeakTTS.UseVisualStyleBackColor = true;
            this.btnSpeakTTS.Click += new System.EventHandler(this.btnSpeakTTS_Click);
            // 
            // btnConvert
            // 
            this.btnConvert.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnConvert.Image = Properties.Resources.editGroupConvert;
            this.btnConvert.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnConvert.Location = new System.Drawing.Point(551, 65);
            this.btnConvert.Name = "btnConvert";
            this.btnConvert.Size = new System.Drawing.Size(91, 25);
            this.btnConvert.TabIndex = 2;
            this.btnConvert.Text = "";
            this.btnConvert.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnConvert.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnConvert.UseVisualStyleBackColor = true;
            this.btnConvert.Click += new System.EventHandler(this.btnConvert_Click);
            // 
            // btnEditTTS
            // 
            this.btnEditTTS.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnEditTTS.Image = Properties.Resources.editGroupEdit;
            this.btnEditTTS.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnEditTTS.Location = new System.Drawing.Point(551, 34);
            this.btnEditTTS.Name = "btnEditTTS";
            this.btnEditTTS.Size = new System.Drawing.Size(91, 25);
            this.btnEditTTS.TabIndex = 1;
            this.btnEditTTS.Text = "";
            this.btnEditTTS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnEditTTS.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnEditTTS.UseVisualStyleBackColor = true;
            this.btnEditTTS.Click += new System.EventHandler(this.btnEditTTS_Click);
            // 
            // btnRecall
            // 
            this.btnRecall.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnRecall.Image = Properties.Resources.editGroupRecall;
            this.btnRecall.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRecall.Location = new System.Drawing.Point(551, 96);
            this.btnRecall.Name = "btnRecall";
            this.btnRecall.Size = new System.Drawing.Size(91, 25);
            this.btnRecall.TabIndex = 3;
            this.btnRecall.Text = "";
            this.btnRecall.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRecall.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip.SetToolTip(this.btnRecall, "");
            this.btnRecall.UseVisualStyleBackColor = true;
            this.btnRecall.Click += new System.EventHandler(this.btnRecall_Click);
            // 
            // btnCheckPronuncTTS
            // 
            this.btnCheckPronuncTTS.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnCheckPronuncTTS.Image = Properties.Resources.editGroupCheckPronunciation;
            this.btnCheckPronuncTTS.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCheckPronuncTTS.Location = new System.Drawing.Point(551, 127);
            this.btnCheckPronuncTTS.Name = "btnCheckPronuncTTS";
            this.btnCheckPronuncTTS.Size = new System.Drawing.Size(91, 25);
            this.btnCheckPronuncTTS.TabIndex = 8;
            this.btnCheckPronuncTTS.Text = "";
            this.btnCheckPronuncTTS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCheckPronuncTTS.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip.SetToolTip(this.btnCheckPronuncTTS, "");
            this.btnCheckPronuncTTS.UseVisualStyleBackColor = true;
            this.btnCheckPronuncTTS.Click += new System.EventHandler(this.btnCheckPronuncTTS_Click);
            // 
            // Text2GoStatusDlg
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(651, 523);
            this.Controls.Add(this.btnCheckPronuncTTS);
            this.Controls.Add(this.btnRecall);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnCancelTTS);
            this.Controls.Add(this.btnSpeakTTS);
            this.Controls.Add(this.btnConvert);
            this.Controls.Add(this.btnEditTTS);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.tabControl);
            this.MinimumSize = new System.Drawing.Size(491, 288);
            this.Name = "Text2GoStatusDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "";
            this.Load += new System.EventHandler(this.Text2GoStatusDlg_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Text2GoStatusDlg_FormClosed);
            this.tabControl.ResumeLayout(false);
            this.tabPagePending.ResumeLayout(false);
            this.tabPageCompleted.ResumeLayout(false);
            this.tabPageFailed.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
