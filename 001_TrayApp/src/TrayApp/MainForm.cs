/*
 * Runs the hidden tray form that connects to the local speech server singleton, reflects its state
 * in an animated tray icon and balloon tips, and hands the context menu items to a shared
 * controller. The constructor subscribes to the server and clipboard events. Load then gives the
 * menus to the controller. The first connection-state change that settles into a usable state runs
 * the one-time startup: HTTP server, trial voice prompt, then hotkeys. A user close only hides the
 * form. Any other close tears down the clipboard monitor, hotkeys, HTTP server and server
 * connection, and Dispose then detaches the server handlers.
 */
using System;
using System.Windows.Forms;
using Text2GoLib;
using QuadaRen;
using Text2GoServerLib;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Collections.Generic;


namespace TrayApp
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Windows message id for a registered hotkey press; WndProc forwards these to
        /// hotKeyManager.
        /// </summary>
        private const int WM_HOTKEY = 0x0312;

        /// <summary>
        /// InitializeComponent must run first, because the frame animator wraps notifyIcon and
        /// takes the form's icon as its resting image.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            Icon = Text2GoLib.SharedProperties.Text2Go;
            flashNotifyIcon = new AnimatedTrayIcon.FrameAnimator(notifyIcon);
            flashNotifyIcon.Icon = Icon;

            // The server registration type is instantiated inside a separate application domain;
            // only its object handle is kept in serverHandle.
            httpServerDomain = AppDomain.CreateDomain("Text2GoHttpServerDomain");

            serverHandle = httpServerDomain.CreateInstance(
                typeof(Text2GoServerLib.Text2GoServerRegistration).Assembly.FullName, "Text2GoServerLib.Text2GoServerRegistration");

            theServer = Text2GoLocalServer.Instance;
            theServer.StartRemoteServerOnFailureToConnect = false;
            // Handlers are attached before IsConnected is read, so a connection-state event raised
            // while connecting already reaches onRemoteServerConnectionStateChanged.
            theServer.RemoteServerConnectionStateChanged += new EventHandler(onRemoteServerConnectionStateChanged);
            theServer.Text2AudioBegin += new EventHandler(onState_propertyChanged);
            theServer.Text2AudioComplete += new EventHandler(onState_propertyChanged);
            theServer.TrackExportBegin += new EventHandler(onState_propertyChanged);
            theServer.TrackExportComplete += new EventHandler(onState_propertyChanged);
            theServer.ITunesAvailibilityChanged += new EventHandler(onState_propertyChanged);
            theServer.PronUpdateStateChanged += new EventHandler(onState_propertyChanged);
            theServer.IsAutoAddFromClipboardEnabledChanged += new EventHandler(onIsAutoAddFromClipboardEnabledChanged);
            theServer.HotKeysChanged += new EventHandler(onHotKeysChanged);
            theServer.EBookDocToEditAdded += new EventHandler(onEBookDocToEditAdded);
            theServer.StatusMessageAdded += new EventHandler(onStatusMessageAdded);

            Boolean b = theServer.IsConnected;
            ClipboardMonitor.Instance.ClipboardContentsChanged +=new EventHandler(onClipboardContentsChanged);

            // Both clipboard helpers start inactive here in effect; their IsActive flags are set
            // from the server's settings in updateAutoAddFromClipboard and
            // updateAutoSpeakFromClipboard.
            autoAddFromClipboard = new AutoAddTextFromClipboard(theServer);
            autoSpeakFromClipboard = new AutoSpeakTextFromClipboard(theServer);
            
        }

        /// <summary>
        /// Returning null gives this remoting-capable object an unlimited lease, so it is never
        /// disconnected for idleness.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Normal message processing runs first; hotkeys are registered through hotKeyManager
        /// against this window's handle, so their messages are handed back to it.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            if (m.Msg == WM_HOTKEY)
            {
                hotKeyManager.DispatchHotKeyMessage(ref m);
            }
        }

        /// <summary>
        /// Keeps visibility in step with window state: the form starts minimized, so minimizing
        /// hides it and restoring shows it again.
        /// </summary>
        private void onResized(object sender, System.EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                if (Visible)
                    Hide();
            }
            else
            {
                if (!Visible)
                    base.Show();
            }
        }

        /// <summary>
        /// The form stays invisible; only the tray icon is shown. The controller must be
        /// initialised before its tool tip manager and menu items are assigned.
        /// </summary>
        private void onText2GoServerFormLoaded(object sender, System.EventArgs e)
        {
            this.Visible = false;

            pictureText2GoCommandMenuItem.Image = QuadaRen.SharedProperties.Text2Go;

            commonController.initialise();
            commonController.ToolTipManager = new ManualToolTipManager();
            commonController.VoiceMenu = voicesMenu;
            commonController.AutoAddMenu = autoAddMenu;
            commonController.PlayListMenu = playListCommand;
            commonController.ViewEditMenu = viewEditCommand;
            commonController.ClearAllMenu = clearAllCommand;
            commonController.ClearLastMenu = clearLastCommand;
            commonController.SpeakAllMenu = speakAllCommand;
            commonController.AutoSpeakMenu = autoSpeakCommand;
            commonController.StopSpeakingMenu = stopCurrentCommand;
            commonController.CancelMenu = cancelScheduledCommand;
            commonController.ShowStatusMenu = showTaskCommand;
            commonController.PronunciationMenu = optionsMenuPronunciationCommand;
            commonController.CheckClipboardMenu = optionsMenuCheckClipboardCommand;
            commonController.CheckCurrentDocMenu = optionsMenuCheckCurrentDocCommand;
            commonController.CheckExistingDocsMenu = optionsMenuCheckExistingDocsCommand;
            commonController.EditCorrectionsMenu = optionsMenuEditCorrectionsCommand;
            commonController.DictionariesMenu = optionsMenuDictionariesCommand;
            commonController.CleanupRulesMenu = optionsMenuCleanupRulesCommand;
            commonController.OptionsMenu = optionsMenuOptionsCommand;
            commonController.AboutMenu = optionsMenuAboutCommand;
            commonController.HelpMenu = optionsMenuHelpCommand;
            commonController.SupportMenu = optionsMenuSupportCommand;
            commonController.GettingStartedMenu = optionsMenuGettingStartedCommand;
            commonController.RegisterMenu = optionsMenuRegisterCommand;
            commonController.OpenMenu = openMenuItem;
            commonController.OpenFileMenu = openFileMenuItem;
            commonController.OpenUrlMenu = openUrlMenuItem;
            commonController.OpenClipboardUrlMenu = openClipboardUrlMenuItem;

            // Replaces the designer's automatic tool tip manager so this item shares the
            // controller's manual one.
            addClipboardCommand.ToolTipManager = commonController.ToolTipManager;
        }

        /// <summary>
        /// Prompts only when a trial voice can be downloaded; returns that availability, not the
        /// user's choice.
        /// </summary>
        private bool verifyTrialVoice() {
            Boolean b = theServer.CanTrialVoiceBeDownloaded;

            if (b) {
                Text2GoDialogs.ResultDialog dlg = new Text2GoDialogs.ResultDialog();
                DialogResult dr = dlg.ShowDialog();
                // Retry means the user declines the trial: pending settings are reverted first so
                // only the interest flag is changed and applied.
                if (dr == DialogResult.Retry) {
                    theServer.SettingsUpdater.revert();
                    theServer.SettingsUpdater.IsUserInterestedInTrialVoice = false;
                    theServer.SettingsUpdater.apply();
                }
            }

            // Runs whether or not the prompt was shown.
            theServer.RemoveTrialVoicesOnCompletionOfTrialPeriod(true, true);

            return b;
        }

        /// <summary>
        /// A user close is cancelled so the app keeps running in the tray; closes for any other
        /// reason take the teardown path.
        /// </summary>
        private void onClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // cancel deferred close
                e.Cancel = true;

                Hide();
            }
            else
            {
                ClipboardMonitor.Instance = null;

                if (hotKeyManager != null)
                    hotKeyManager.UnregisterAllHandlers();

                httpCommandServer.Stop();

                if (theServer != null)
                    theServer.shutDown();

                notifyIcon.Dispose();
            }
        }

        /// <summary>
        /// Application.Exit raises FormClosing with a non-user close reason, so onClosing performs
        /// the full shutdown.
        /// </summary>
        private void onExit(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void onAddClipboardText(object sender, EventArgs e)
        {
            if (theServer != null)
                theServer.addText(TextSource.Text, string.Empty, string.Empty, true);
        }

        /// <summary>
        /// Menu states are recomputed on every opening because server state changes between uses.
        /// </summary>
        private void onContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (theServer != null)
                commonController.updateSpeechMenuCmdStates();

            updateConvertCurrPageMenu();
        }

        /// <summary>
        /// Tool tip choice: with no server it reads "Connecting to server..."; when the current
        /// document can be converted it shows the server's own tip; otherwise it names the target
        /// device in the "No text found" message.
        /// </summary>
        private void updateConvertCurrPageMenu()
        {
            bool bEnabled = (theServer != null) && theServer.CanCurrentDocBeConverted;
            pictureText2GoCommandMenuItem.Enabled = bEnabled;
            string sToolTip;
            if (theServer == null)
                    sToolTip = "Connecting to server...";
                else
                    sToolTip = bEnabled ? theServer.Text2GoCommandToolTip
                        : string.Format("No text found for {0} on current Text2Go web page.", theServer.TargetDeviceName);

            commonController.ToolTipManager.setToolTip(pictureText2GoCommandMenuItem, sToolTip);
            return;
        }

        private void onConvertCurrPage(object sender, System.EventArgs e)
        {
            if (theServer != null) theServer.convertCurrentDoc();
            return;
        }
        
        /// <summary>
        /// Application.Exit does not end this handler, so it returns after the message box instead
        /// of running the registration and startup checks below.
        /// </summary>
        private void onRemoteServerConnectionStateChanged(object sender, System.EventArgs e)
        {
            if (!theServer.IsText2SpeechAvailable)
            {
                string message = string.Format(
                    "Services Unavailable:\n\n"
                        + "The Text2Go Speech Server is not currently available."
                        + "\nThis may be caused by one of the following:"
                        + "\n\t1. Server is down."
                        + "\n\t2. System is busy."
                        + "\n\t3. Network or firewall problems."
                        + "\nPlease visit\n\n\t{0}\n\nfor more information.",
                    Text2GoLib.Text2GoUrls.getFriendlyUrl("http://www.text2go.example/"));

                MessageBox.Show(message, "Text2Go Services are unavailable");
                Application.Exit();
                return;
            }
            // An invalid registration shows the about dialog: OK opens the registration page,
            // Retry opens the registration dialog.
            if (theServer.Status.State == Text2GoLib.Text2GoState.RegistrationInvalid)
            {
                Text2GoUi.AboutForm dlg = new Text2GoUi.AboutForm();
                DialogResult dr = dlg.ShowDialog();

                if (dr == DialogResult.OK)
                    Process.Start("http://www.text2go.example/register");
                else if (dr == DialogResult.Retry)
                    commonController.ShowRegistrationDlg();
            }
            else if (theServer.Status.State != Text2GoLib.Text2GoState.Connecting && startupEnded) {
                // startupEnded starts true and is cleared here, so DoStartupStuff runs only once,
                // on the first state that is neither Connecting nor RegistrationInvalid.
                startupEnded = false;
                DoStartupStuff();
            }
            updateAutoAddFromClipboard();
            updateNotifyIcon();
        }

        /// <summary>
        /// The HTTP server starts before the possibly blocking trial prompt, and hotkeys are
        /// registered last.
        /// </summary>
        private void DoStartupStuff() {
            startHttpServer();
            verifyTrialVoice();
            initHotKeyManager();
        }

        private void initHotKeyManager()
        {
            // Settings are reverted before the manager is built so hotkeys are read from the
            // stored values, not pending edits.
            theServer.SettingsUpdater.revert();
            hotKeyManager = new QuadaRen.AppCommands.HotKeyManager(this.Handle);
            registerHotKeys();
        }

        private void onHotKeysChanged(object sender, EventArgs e)
        {
            if (hotKeyManager != null)
                registerHotKeys();
        }

        /// <summary>
        /// Registration returns the hotkeys that could not be registered; they are written back to
        /// the settings as FailedHotKeyList. Also called again whenever the server reports changed
        /// hotkeys.
        /// </summary>
        private void registerHotKeys()
        {
            theServer.SettingsUpdater.FailedHotKeyList = hotKeyManager.RegisterCommands(
                theServer, theServer.SettingsUpdater.HotKeyList, theServer.SettingsUpdater.IsHotKeyListDisabled);
        }

        private void startHttpServer()
        {
            // The image handler must be registered before Start; the listen address comes from the
            // server's settings.
            httpCommandServer.RegisterHandler(new ImageHandlers.ImageHandler());
            httpCommandServer.Start(theServer.SettingsUpdater.HttpServerAddress);
        }

        private void onNotifyIconClicked(object sender, System.EventArgs e)
        {
            // Resolves a non-public NotifyIcon method by name at run time; where it does not exist
            // (Mono), the NotifyIcon opens its menu on a right-click itself.
            MethodInfo mi = typeof(NotifyIcon).GetMethod("WmMouseUp",
                  BindingFlags.NonPublic | BindingFlags.Instance);
            if (mi != null) mi.Invoke(notifyIcon, null);
        }

        /// <summary>
        /// Both clipboard helpers are re-synced from the server's flags whenever auto-add is
        /// toggled.
        /// </summary>
        private void onIsAutoAddFromClipboardEnabledChanged(object sender, System.EventArgs e)
        {
            updateAutoAddFromClipboard();
            updateAutoSpeakFromClipboard();
        }

        private void updateAutoAddFromClipboard()
        {
            autoAddFromClipboard.IsActive = theServer.IsAutoAddFromClipboardEnabled;
        }

        private void updateAutoSpeakFromClipboard()
        {
            autoSpeakFromClipboard.IsActive = theServer.IsAutoSpeakFromClipboardEnabled;
        }

        private void onState_propertyChanged(object sender, System.EventArgs e)
        {
            updateNotifyIcon();
        }

        /// <summary>
        /// Busy states play an animation; every other state shows the static icon.
        /// </summary>
        private void updateNotifyIcon()
        {
            Text2GoStatus status = theServer.Status;
            switch (status.State)
            {
                case Text2GoState.ConvertingText:
                    flashNotifyIcon.Bitmap = QuadaRen.SharedProperties.ConvertingText;
                    break;
                case Text2GoState.ConvertingAudio:
                    flashNotifyIcon.Bitmap = QuadaRen.SharedProperties.ITunesImporting;
                    break;
                case Text2GoState.DownloadingRes:
                case Text2GoState.PreparingRes:
                    flashNotifyIcon.Bitmap = QuadaRen.SharedProperties.UpdatingAnimation;
                    break;
                case Text2GoState.ExtractingEBook:
                    flashNotifyIcon.Bitmap = QuadaRen.SharedProperties.DownloadEBook;
                    break;
                default:
                    flashNotifyIcon.Icon = Text2GoLib.SharedProperties.Text2Go;
                    break;
            }

            string sToolTip = (status.State == Text2GoState.Idle)
                ? "Text2Go - Ready"
                : "Text2Go - " + status.DetailedDescription;

            // NotifyIcon.Text accepts fewer than 64 characters, so a 70-character tip becomes its
            // first 60 characters plus "...", 63 in all.
            notifyIcon.Text = (sToolTip.Length < 64) ? sToolTip
                : sToolTip.Substring(0, 60) + "...";
        }

        /// <summary>
        /// ShowDialog pumps messages, so this event can fire again while a dialog is open; the flag
        /// stops a nested loop, and the outer loop picks up the newly added documents.
        /// </summary>
        private void onEBookDocToEditAdded(object sender, EventArgs e)
        {
            if (showingEditTextDlg) return;
            showingEditTextDlg = true;

            Text2GoDoc doc = theServer.CurrentEBookDoc;
            while (doc != null)
            {
                // Each queued document is either converted or cancelled before the next one is
                // read from the server.
                EditDocumentDlg dlg = new EditDocumentDlg(
                    theServer, doc, true);
                if (dlg.ShowDialog() == DialogResult.OK)
                    theServer.ConvertCurrentEBookDoc();
                else
                    theServer.CancelCurrentEBookDoc();
                 dlg.Dispose();
                 doc = theServer.CurrentEBookDoc;
            }
            showingEditTextDlg = false;

        }

        /// <summary>
        /// Also the tick handler of timerForStatusMsg, so queued messages are shown one per timer
        /// interval.
        /// </summary>
        private void onStatusMessageAdded(object sender, EventArgs e)
        {
            showStatusMessage();
        }

        /// <summary>
        /// Three queued messages: the first shows at once, the second after 10000 ms, the third
        /// after 20000 ms; at the next tick the list is empty and the timer stays stopped.
        /// </summary>
        private void showStatusMessage() {

            timerForStatusMsg.Stop();

            List<StatusMessage> list = theServer.StatusMessages;
            if (list.Count == 0) return;

            StatusMessage msg = list[0];

            // the balloonTipText can't be changed while Visible == true.  
            // If we called showBalloonTip without duration, it works fine, since 
            // the property machinery will hide and reshow the balloon tip.
            // In order to have a fixed duration, we will just use a timer.
            notifyIcon.ShowBalloonTip(timerForStatusMsg.Interval, msg.Title, msg.Message, msg.Icon);
            timerForStatusMsg.Start();

            // The shown message is removed so the next call takes the following one.
            theServer.RemoveCurrentStatusMessage();

            return;

        }

        /// <summary>
        /// Every clipboard change is forwarded to the server, which handles it from there.
        /// </summary>
        private void onClipboardContentsChanged(object sender, System.EventArgs e) {
            theServer.NotifyClipboardContentsChanged();
        }

    }
}
