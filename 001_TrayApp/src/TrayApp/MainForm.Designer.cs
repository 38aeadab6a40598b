namespace TrayApp {
    using System;
    using System.Windows.Forms;

    partial class MainForm {

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                theServer.RemoteServerConnectionStateChanged -= new EventHandler(onRemoteServerConnectionStateChanged);
                theServer.Text2AudioBegin -= new EventHandler(onState_propertyChanged);
                theServer.Text2AudioComplete -= new EventHandler(onState_propertyChanged);
                theServer.TrackExportBegin -= new EventHandler(onState_propertyChanged);
                theServer.TrackExportComplete -= new EventHandler(onState_propertyChanged);
                theServer.ITunesAvailibilityChanged -= new EventHandler(onState_propertyChanged);
                theServer.PronUpdateStateChanged -= new EventHandler(onState_propertyChanged);
                theServer.IsAutoAddFromClipboardEnabledChanged -= new EventHandler(onIsAutoAddFromClipboardEnabledChanged);
                theServer.HotKeysChanged -= new EventHandler(onHotKeysChanged);
                autoAddFromClipboard.Dispose();
                commonController.Dispose();
                QuadaRen.Text2GoLocalServer.Instance = null;
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            QuadaRen.AutomaticToolTipManager newToolTipManager = new QuadaRen.AutomaticToolTipManager();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.optionsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuOptionsCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuPronunciationCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuCheckClipboardCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuCheckCurrentDocCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuCheckExistingDocsCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.optionsMenuEditCorrectionsCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuDictionariesCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuCleanupRulesCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuGettingStartedCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuSupportCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuHelpCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuAboutCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuRegisterCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.playListCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.voicesMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.showTaskCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.cancelScheduledCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.viewEditCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.clearLastCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.clearAllCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.speakAllCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.autoSpeakCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.stopCurrentCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureText2GoCommandMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.openMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openUrlMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.openClipboardUrlMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.autoAddMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.addClipboardCommand = new QuadaRen.AddFromClipboardToolStripMenuItem();
            this.statusMsgCheckTimer = new System.Windows.Forms.Timer(this.components);
            this.timerForStatusMsg = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Text = "";
            this.notifyIcon.Visible = true;
            this.notifyIcon.Click += new System.EventHandler(this.onNotifyIconClicked);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsMenu,
            this.playListCommand,
            this.voicesMenu,
            this.toolStripMenuItem4,
            this.showTaskCommand,
            this.cancelScheduledCommand,
            this.toolStripMenuItem3,
            this.viewEditCommand,
            this.clearLastCommand,
            this.clearAllCommand,
            this.toolStripMenuItem5,
            this.speakAllCommand,
            this.autoSpeakCommand,
            this.stopCurrentCommand,
            this.pictureText2GoCommandMenuItem,
            this.toolStripMenuItem6,
            this.openMenuItem,
            this.toolStripMenuItem7,
            this.autoAddMenu,
            this.addClipboardCommand});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(183, 364);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.onContextMenuOpening);
            // 
            // optionsMenu
            // 
            this.optionsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsMenuOptionsCommand,
            this.optionsMenuPronunciationCommand,
            this.optionsMenuGettingStartedCommand,
            this.optionsMenuSupportCommand,
            this.optionsMenuHelpCommand,
            this.optionsMenuAboutCommand,
            this.optionsMenuRegisterCommand,
            this.toolStripMenuItem1,
            this.exitMenuItem});
            this.optionsMenu.Name = "optionsMenu";
            this.optionsMenu.Size = new System.Drawing.Size(182, 22);
            this.optionsMenu.Text = "&Options";
            // 
            // optionsMenuOptionsCommand
            // 
            this.optionsMenuOptionsCommand.Name = "optionsMenuOptionsCommand";
            this.optionsMenuOptionsCommand.Size = new System.Drawing.Size(162, 22);
            this.optionsMenuOptionsCommand.Text = "&Options";
            // 
            // optionsMenuPronunciationCommand
            // 
            this.optionsMenuPronunciationCommand.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsMenuCheckClipboardCommand,
            this.optionsMenuCheckCurrentDocCommand,
            this.optionsMenuCheckExistingDocsCommand,
            this.toolStripMenuItem2,
            this.optionsMenuEditCorrectionsCommand,
            this.optionsMenuDictionariesCommand,
            this.optionsMenuCleanupRulesCommand});
            this.optionsMenuPronunciationCommand.Name = "optionsMenuPronunciationCommand";
            this.optionsMenuPronunciationCommand.Size = new System.Drawing.Size(162, 22);
            this.optionsMenuPronunciationCommand.Text = "&Pronunciation and text cleanup";
            // 
            // optionsMenuCheckClipboardCommand
            // 
            this.optionsMenuCheckClipboardCommand.Name = "optionsMenuCheckClipboardCommand";
            this.optionsMenuCheckClipboardCommand.Size = new System.Drawing.Size(188, 22);
            this.optionsMenuCheckClipboardCommand.Text = "Convert &Clipboard";
            // 
            // optionsMenuCheckCurrentDocCommand
            // 
            this.optionsMenuCheckCurrentDocCommand.Name = "optionsMenuCheckCurrentDocCommand";
            this.optionsMenuCheckCurrentDocCommand.Size = new System.Drawing.Size(188, 22);
            this.optionsMenuCheckCurrentDocCommand.Text = "Convert Curre&nt Document";
            // 
            // optionsMenuCheckExistingDocsCommand
            // 
            this.optionsMenuCheckExistingDocsCommand.Name = "optionsMenuCheckExistingDocsCommand";
            this.optionsMenuCheckExistingDocsCommand.Size = new System.Drawing.Size(188, 22);
            this.optionsMenuCheckExistingDocsCommand.Text = "Convert E&xisting Documents";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(185, 6);
            // 
            // optionsMenuEditCorrectionsCommand
            // 
            this.optionsMenuEditCorrectionsCommand.Name = "optionsMenuEditCorrectionsCommand";
            this.optionsMenuEditCorrectionsCommand.Size = new System.Drawing.Size(188, 22);
            this.optionsMenuEditCorrectionsCommand.Text = "Edit &corrections...";
            // 
            // optionsMenuDictionariesCommand
            // 
            this.optionsMenuDictionariesCommand.Name = "optionsMenuDictionariesCommand";
            this.optionsMenuDictionariesCommand.Size = new System.Drawing.Size(188, 22);
            this.optionsMenuDictionariesCommand.Text = "Pro&nunciation dictionaries...";
            // 
            // optionsMenuCleanupRulesCommand
            // 
            this.optionsMenuCleanupRulesCommand.Name = "optionsMenuCleanupRulesCommand";
            this.optionsMenuCleanupRulesCommand.Size = new System.Drawing.Size(188, 22);
            this.optionsMenuCleanupRulesCommand.Text = "&Other cleanup rules...";
            // 
            // optionsMenuGettingStartedCommand
            // 
            this.optionsMenuGettingStartedCommand.Name = "optionsMenuGettingStartedCommand";
            this.optionsMenuGettingStartedCommand.Size = new System.Drawing.Size(162, 22);
            this.optionsMenuGettingStartedCommand.Text = "G&etting started...";
            // 
            // optionsMenuSupportCommand
            // 
            this.optionsMenuSupportCommand.Name = "optionsMenuSupportCommand";
            this.optionsMenuSupportCommand.Size = new System.Drawing.Size(162, 22);
            this.optionsMenuSupportCommand.Text = "Contact Support";
            // 
            // optionsMenuHelpCommand
            // 
            this.optionsMenuHelpCommand.Name = "optionsMenuHelpCommand";
            this.optionsMenuHelpCommand.Size = new System.Drawing.Size(162, 22);
            this.optionsMenuHelpCommand.Text = "Help Online";
            // 
            // optionsMenuAboutCommand
            // 
            this.optionsMenuAboutCommand.Name = "optionsMenuAboutCommand";
            this.optionsMenuAboutCommand.Size = new System.Drawing.Size(162, 22);
            this.optionsMenuAboutCommand.Text = "&About...";
            // 
            // optionsMenuRegisterCommand
            // 
            this.optionsMenuRegisterCommand.Name = "optionsMenuRegisterCommand";
            this.optionsMenuRegisterCommand.Size = new System.Drawing.Size(162, 22);
            this.optionsMenuRegisterCommand.Text = "Registration...";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(159, 6);
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Image = global::Text2GoServer.Properties.Resources.ButtonBitmap;
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.Size = new System.Drawing.Size(162, 22);
            this.exitMenuItem.Text = "E&xit";
            this.exitMenuItem.Click += new System.EventHandler(this.onExit);
            // 
            // playListCommand
            // 
            this.playListCommand.Name = "playListCommand";
            this.playListCommand.Size = new System.Drawing.Size(182, 22);
            this.playListCommand.Text = "&Playlist...";
            // 
            // voicesMenu
            // 
            this.voicesMenu.Name = "voicesMenu";
            this.voicesMenu.Size = new System.Drawing.Size(182, 22);
            this.voicesMenu.Text = "&Voices...";
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(179, 6);
            // 
            // showTaskCommand
            // 
            this.showTaskCommand.Name = "showTaskCommand";
            this.showTaskCommand.Size = new System.Drawing.Size(182, 22);
            this.showTaskCommand.Text = "Show S&tatus...";
            // 
            // cancelScheduledCommand
            // 
            this.cancelScheduledCommand.Name = "cancelScheduledCommand";
            this.cancelScheduledCommand.Size = new System.Drawing.Size(182, 22);
            this.cancelScheduledCommand.Text = "Cancel Scheduled &Speech";
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(179, 6);
            // 
            // viewEditCommand
            // 
            this.viewEditCommand.Name = "viewEditCommand";
            this.viewEditCommand.Size = new System.Drawing.Size(182, 22);
            this.viewEditCommand.Text = "&View/Edit Text...";
            // 
            // clearLastCommand
            // 
            this.clearLastCommand.Name = "clearLastCommand";
            this.clearLastCommand.Size = new System.Drawing.Size(182, 22);
            this.clearLastCommand.Text = "Clear &Previous Text";
            // 
            // clearAllCommand
            // 
            this.clearAllCommand.Name = "clearAllCommand";
            this.clearAllCommand.Size = new System.Drawing.Size(182, 22);
            this.clearAllCommand.Text = "&Clear All Text";
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(179, 6);
            // 
            // speakAllCommand
            // 
            this.speakAllCommand.Name = "speakAllCommand";
            this.speakAllCommand.Size = new System.Drawing.Size(182, 22);
            this.speakAllCommand.Text = "S&peak All";
            // 
            // autoSpeakCommand
            // 
            this.autoSpeakCommand.Name = "autoSpeakCommand";
            this.autoSpeakCommand.Size = new System.Drawing.Size(182, 22);
            this.autoSpeakCommand.Text = "Speak &Automatically";
            // 
            // stopCurrentCommand
            // 
            this.stopCurrentCommand.Name = "stopCurrentCommand";
            this.stopCurrentCommand.Size = new System.Drawing.Size(182, 22);
            this.stopCurrentCommand.Text = "Stop Spea&king";
            // 
            // pictureText2GoCommandMenuItem
            // 
            this.pictureText2GoCommandMenuItem.Name = "pictureText2GoCommandMenuItem";
            this.pictureText2GoCommandMenuItem.Size = new System.Drawing.Size(182, 22);
            this.pictureText2GoCommandMenuItem.Text = "Convert Text on Curre&nt Page";
            this.pictureText2GoCommandMenuItem.Click += new System.EventHandler(this.onConvertCurrPage);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(179, 6);
            // 
            // openMenuItem
            // 
            this.openMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openFileMenuItem,
            this.openUrlMenuItem,
            this.toolStripMenuItem8,
            this.openClipboardUrlMenuItem});
            this.openMenuItem.Name = "openMenuItem";
            this.openMenuItem.Size = new System.Drawing.Size(182, 22);
            this.openMenuItem.Text = "&Open...";
            // 
            // openFileMenuItem
            // 
            this.openFileMenuItem.Name = "openFileMenuItem";
            this.openFileMenuItem.Size = new System.Drawing.Size(175, 22);
            this.openFileMenuItem.Text = "Open &File...";
            // 
            // openUrlMenuItem
            // 
            this.openUrlMenuItem.Name = "openUrlMenuItem";
            this.openUrlMenuItem.Size = new System.Drawing.Size(175, 22);
            this.openUrlMenuItem.Text = "Open &URL...";
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Size = new System.Drawing.Size(172, 6);
            // 
            // openClipboardUrlMenuItem
            // 
            this.openClipboardUrlMenuItem.Name = "openClipboardUrlMenuItem";
            this.openClipboardUrlMenuItem.Size = new System.Drawing.Size(175, 22);
            this.openClipboardUrlMenuItem.Text = "Open URL from &Clipboard";
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(179, 6);
            // 
            // autoAddMenu
            // 
            this.autoAddMenu.Name = "autoAddMenu";
            this.autoAddMenu.Size = new System.Drawing.Size(182, 22);
            this.autoAddMenu.Text = "Add &Texts Automatically";
            // 
            // addClipboardCommand
            // 
            this.addClipboardCommand.Image = ((System.Drawing.Image)(resources.GetObject("addClipboardCommand.Image")));
            this.addClipboardCommand.Name = "addClipboardCommand";
            this.addClipboardCommand.Size = new System.Drawing.Size(182, 22);
            this.addClipboardCommand.Text = "Add &Text from Clipboard";
            this.addClipboardCommand.ToolTipManager = newToolTipManager;
            this.addClipboardCommand.ToolTipText = "Add text now in the windows clipboard";
            this.addClipboardCommand.Click += new System.EventHandler(this.onAddClipboardText);
            // 
            // timerForStatusMsg
            // 
            this.timerForStatusMsg.Interval = 10000;
            this.timerForStatusMsg.Tick += new System.EventHandler(this.onStatusMessageAdded);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(414, 390);
            this.Name = "Text2GoServerForm";
            this.ShowInTaskbar = false;
            this.Text = "Text2Go - Notify window";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.onText2GoServerFormLoaded);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.onClosing);
            this.Resize += new System.EventHandler(this.onResized);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private QuadaRen.Text2GoCommonController commonController = new QuadaRen.Text2GoCommonController();
        private bool startupEnded = true;
        private LocalHttpServer.HttpCommandServer httpCommandServer = new LocalHttpServer.HttpCommandServer();
        private NotifyIcon notifyIcon;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem pictureText2GoCommandMenuItem;
        private ToolStripMenuItem optionsMenu;
        private ToolStripMenuItem exitMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem optionsMenuAboutCommand;
        private QuadaRen.AddFromClipboardToolStripMenuItem addClipboardCommand;
        private ToolStripMenuItem optionsMenuSupportCommand;
        private ToolStripMenuItem optionsMenuGettingStartedCommand;
        private ToolStripMenuItem playListCommand;
        private ToolStripMenuItem voicesMenu;
        private ToolStripMenuItem showTaskCommand;
        private ToolStripMenuItem cancelScheduledCommand;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem viewEditCommand;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem optionsMenuOptionsCommand;
        private ToolStripMenuItem optionsMenuHelpCommand;
        private ToolStripMenuItem optionsMenuAboutCommandPlaceholderUnused;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem speakAllCommand;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem optionsMenuPronunciationCommand;
        private ToolStripMenuItem optionsMenuDictionariesCommand;
        private ToolStripMenuItem optionsMenuCleanupRulesCommand;
        private System.Windows.Forms.Timer statusMsgCheckTimer;
        private ToolStripMenuItem optionsMenuCheckClipboardCommand;
        private ToolStripMenuItem optionsMenuCheckCurrentDocCommand;
        private ToolStripMenuItem optionsMenuCheckExistingDocsCommand;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem optionsMenuEditCorrectionsCommand;
        private ToolStripMenuItem autoAddMenu;
        private ToolStripMenuItem autoSpeakCommand;
        private ToolStripMenuItem stopCurrentCommand;
        private ToolStripMenuItem clearLastCommand;
        private ToolStripMenuItem clearAllCommand;
        private ToolStripMenuItem optionsMenuRegisterCommand;
        private ToolStripMenuItem openMenuItem;
        private ToolStripSeparator toolStripMenuItem7;
        private ToolStripMenuItem openFileMenuItem;
        private ToolStripMenuItem openUrlMenuItem;
        private ToolStripSeparator toolStripMenuItem8;
        private ToolStripMenuItem openClipboardUrlMenuItem;
        private System.Windows.Forms.Timer timerForStatusMsg;
        private System.AppDomain httpServerDomain;
        private System.Runtime.Remoting.ObjectHandle serverHandle;
        private QuadaRen.Text2GoLocalServer theServer;
        private QuadaRen.AppCommands.HotKeyManager hotKeyManager;
        private QuadaRen.AutoAddTextFromClipboard autoAddFromClipboard;
        private QuadaRen.AutoSpeakTextFromClipboard autoSpeakFromClipboard;
        private AnimatedTrayIcon.FrameAnimator flashNotifyIcon;
        private bool showingEditTextDlg;
    }
}
