/*
 * Gives each UI thread its own Windows Forms control that stands in front of a Text2Go server
 * object, reached through .NET Remoting over an IPC channel or created inside a given AppDomain.
 * Nearly every public property and method forwards to the RemoteServer property. That property
 * checks the connection on each access. When the link is gone, it swaps in a NullText2GoServer
 * placeholder and starts an asynchronous reconnect that registers the client channel, creates the
 * server object and, if allowed, launches the server process. Events the server raises arrive on
 * remoting threads and are raised again on this control's thread through BeginInvoke, which is why
 * the constructor creates the window handle. Dialogs open through showDialog, which asks the
 * server for permission first and tracks one modal dialog per instance, while the IPC channel and
 * the per-thread instance table are static and shared by all instances.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Windows.Forms;
using System.Collections;

using Text2GoServerLib;
using Text2GoLib;

namespace QuadaRen
{
    /// <summary>
    /// Derives from UserControl so it owns a window handle for BeginInvoke and, being a
    /// MarshalByRefObject through Component, can be the target of calls the server makes back into
    /// this process.
    /// </summary>
    public class Text2GoLocalServer : UserControl
    {
        /// <summary>
        /// Maps a thread's hash code to the instance created for that thread; touched only inside
        /// the synchronized Instance accessors and counted by unregisterChannel to decide when the
        /// shared channel can be released.
        /// </summary>
        private static Dictionary<int, Text2GoLocalServer> mThreadClientMappings = new Dictionary<int, Text2GoLocalServer>();
        /// <summary>
        /// When set, the server object is created inside this AppDomain instead of through the
        /// well-known IPC client type; the constructor also reads it to decide whether launching
        /// the server process is allowed.
        /// </summary>
        private static AppDomain sServerAppDomain = null;
        /// <summary>
        /// Decides whether connectRemoteInitialize may stop and launch the server process after a
        /// failed connection. Held per instance; set in the constructor, cleared while a launch is
        /// attempted and set back only when the launch connects.
        /// </summary>
        private bool sStartRemoteConnectionOnFailedConnectionAttempt = false;

        /// <summary>
        /// Result of the last channel registration made by connectRemoteInitialize.
        /// </summary>
        private bool sChannelRegistered = false;
        /// <summary>
        /// One IPC channel shared by every instance in the AppDomain; created by
        /// registerClientIpcChannel and released by unregisterChannel.
        /// </summary>
        private static IpcChannel sIpcClientChannel = null;

        /// <summary>
        /// True while an asynchronous connect is running; the RemoteServer getter then returns the
        /// current server without checking it again, so only one connect runs per instance at a
        /// time.
        /// </summary>
        private bool sIsCreatingRemoteConnection = false;
        /// <summary>
        /// Starts as the placeholder so property reads have an object to forward to before the
        /// first connection completes.
        /// </summary>
        private IText2GoServer sRemoteServer = new NullText2GoServer();
        /// <summary>
        /// Process id of the server whose events this instance last subscribed to; compared against
        /// the id the server reports to detect a new server and to answer IsConnected.
        /// </summary>
        private int sRemoteProcessId = 0;

        private System.ComponentModel.IContainer components = null;

        //These strings are used as keys for opening and closing specific dialogs
        private const string ABOUT_DIALOG = "AboutDlg";
        private const string OPTIONS_DIALOG = "OptionsDlg";
        private const string EDIT_DIALOG = "EditDlg";
        private const string STATUS_DIALOG = "StatusDlg";
        private const string DICTIONARIES_DIALOG = "DictionariesDlg";
        private const string CLEANUP_RULES_DIALOG = "CleanupRulesDlg";
        private const string CHECK_PRONUNCIATION_DIALOG = "CheckPronunciationDlg";
        private const string VIEW_EDIT_CURRENT_DOC_DIALOG = "ViewEditCurrentDocDlg";

        /// <summary>
        /// Signatures for the asynchronous connect, run on a pool thread with delegate BeginInvoke,
        /// and for the three callbacks marshalled onto the control's thread with
        /// Control.BeginInvoke.
        /// </summary>
        private delegate IText2GoServer ConnectRemoteHandler();
        private delegate void InvokeEventHandler(EventHandler e);
        private delegate void MoveToFrontHandler(string p);
        private delegate void SendExplorerCommandHandler(ExplorerCommandEventArgs e);

        #region Constructors
        //Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Text2GoLocalServer()
        {
            // The constructor is private; instances come only from the Instance getter, so each
            // one is built on the thread that will own its window handle.
            InitializeComponent();

            // The delegates are built once here and reused by every callback and reconnect, so
            // they must exist before the first RemoteServer access can subscribe to server events.
            invokeConnectRemote = new ConnectRemoteHandler(connectRemoteInitialize);
            invokeInvokeEvent = new InvokeEventHandler(invokeEvent);
            invokeMoveToFront = new MoveToFrontHandler(moveToFront);
            invokeSendExplorerCommand = new SendExplorerCommandHandler(onSendExplorerCommand);

            //Ensure that the control's underlying window handle is created.
            //This is necesary because we're going to use Invoke to call
            //the remote object from a different thread then the one the 
            //remote object was created on.
            IntPtr x = this.Handle;

            // Launching the server process is allowed only when no server AppDomain was set at
            // construction; setting ServerAppDomain later does not change an existing instance,
            // though StartRemoteServerOnFailureToConnect can.
            sStartRemoteConnectionOnFailedConnectionAttempt = (sServerAppDomain == null);
        }

        /// <summary>
        /// Returns the abstract factory for the current thread
        /// </summary>
        public static Text2GoLocalServer Instance
        {
            // Synchronized on a static accessor locks on the type, so lookups from several threads
            // cannot create two instances for one thread. Example: the first read on a thread
            // creates and stores an instance, and later reads on that thread return the same one.
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            get
            {
                int threadId = Thread.CurrentThread.GetHashCode();
                Text2GoLocalServer client = null; ;
                if (!mThreadClientMappings.TryGetValue(threadId, out client))
                {
                    client = new Text2GoLocalServer();
                    mThreadClientMappings[threadId] = client;
                }
                return client;
            }

            // Any assignment removes the calling thread's instance from the table and disposes it,
            // whatever value is assigned; with no instance for the thread nothing happens.
            // Removing before Dispose lets unregisterChannel see the reduced count, so disposing
            // the last instance also releases the shared channel.
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            set
            {
                int threadId = Thread.CurrentThread.GetHashCode();
                Text2GoLocalServer client = null; ;
                if (mThreadClientMappings.TryGetValue(threadId, out client))
                {
                    mThreadClientMappings.Remove(threadId);
                    client.Dispose();
                }
            }
        }

        /// <summary>
        /// With disposing true this unsubscribes from the server and calls unregisterChannel
        /// without forcing it, so the channel survives while other threads still hold instances in
        /// the table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                shutdownRemoteServerProcess(false);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        /// <summary>
        /// Static server app domain property
        /// </summary>
        public static AppDomain ServerAppDomain
        {
            // Read by the constructor and by tryStartRemoteServerProcess; it must be set before
            // the first Instance read on a thread to affect that instance's launch decision.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sServerAppDomain; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { sServerAppDomain = value; }
        }
        #endregion

        #region Remote Server properties

        /// <summary>
        /// A boolean value that when examined will return true if the remote
        /// server is available or can be made available via connectRemote
        /// </summary>
        public bool IsConnected
        {
            // Reading RemoteServer first may record a new process id, or swap in the placeholder
            // and start a reconnect. The id the server then reports is compared with the recorded
            // one, and the result is true when they match.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (RemoteServer.ProcessId == sRemoteProcessId); }
        }

        /// <summary>
        /// The forwarding members below go through RemoteServer on every call, so while
        /// disconnected they answer from the placeholder and each read can trigger a connection
        /// check.
        /// </summary>
        public bool IsText2SpeechAvailable { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.IsText2SpeechAvailable; } }

        public Text2GoDoc CurrentDoc { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.CurrentDoc; } }

        public bool IsCurrentDocPresent { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.IsCurrentDocPresent; } }

        public bool CanCurrentDocBeConverted { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.CanCurrentDocBeConverted; } }

        public AsyncListModel<Text2GoDoc> PendingDocuments { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.PendingDocuments; } }

        public AsyncListModel<Text2GoDoc> CompletedDocuments { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.CompletedDocuments; } }

        public AsyncListModel<Text2GoDoc> FailedDocuments { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.FailedDocuments; } }

        public List<String> VoiceNames { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.VoiceNames; } }

        public List<String> FriendlyVoiceNames { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.FriendlyVoiceNames; } }

        public String CurrentVoiceName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A null or empty voice name is returned as String.Empty so callers never get
                // null.
                string voiceName = RemoteServer.CurrentVoiceName;

                if (String.IsNullOrEmpty(voiceName))
                    return String.Empty;

                return voiceName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { RemoteServer.CurrentVoiceName = value; }
        }
        public bool IsProcessing { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.IsProcessing; } }

        public Text2GoDocState ProcessingDocumentState { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.ProcessingDocumentState; } }

        public Text2GoStatus Status { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.Status; } }

        public bool IsSpeaking { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.IsSpeaking; } }

        public bool IsPaused { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.IsPaused; } }

        public String CurrentDocumentText { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.CurrentDocumentText; } }

        public String CurrentDocumentLastTextAdded { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.CurrentDocumentLastTextAdded; } }

        /// <summary>
        /// Exposes the per-instance launch flag; connectRemoteInitialize clears it during a launch
        /// and restores it only on success, so a read here can reflect that.
        /// </summary>
        public bool StartRemoteServerOnFailureToConnect
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sStartRemoteConnectionOnFailedConnectionAttempt; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { sStartRemoteConnectionOnFailedConnectionAttempt = value; }
        }

        public List<PlayList> Text2GoPlayListNames { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.Text2GoPlayListNames; } }

        public PlayList CurrentPlayListName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return RemoteServer.CurrentPlayListName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { RemoteServer.CurrentPlayListName = value; }
        }

        public TrackExporterState ITunesCurrentState { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.ITunesCurrentState; } }

        public Text2GoSettingsUpdater SettingsUpdater { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.SettingsUpdater; } }

        public Text2GoLicenseState LicenseState { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.LicenseState; } }

        public bool CanTrialVoiceBeDownloaded { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.CanTrialVoiceBeDownloaded; } }

        public int DiscountDaysRemaining { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.DiscountDaysRemaining; } }

        /// <summary>
        /// Goes through SettingsUpdater, which is itself fetched from the server on each access.
        /// </summary>
        public bool ToolbarButtonsIconsOnly { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.SettingsUpdater.ToolbarButtonsIconsOnly; } }

        public string TargetDeviceName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Same null-to-empty normalisation as CurrentVoiceName.
                string deviceName = RemoteServer.TargetDeviceName;

                if (String.IsNullOrEmpty(deviceName))
                    return String.Empty;

                return deviceName;
            }
        }

        public Text2GoServerLib.TextTransform.LanguageTransforms LanguageTransformsForCurrentVoice
        {
            // Looks up the transforms for whatever CurrentVoiceName returns, which may be
            // String.Empty.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetLanguageTransformsForVoice(this.CurrentVoiceName); }
        }

        public string Text2GoCommandToolTip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Example: device "Phone", voice "Anna" and no playlist give three lines, "Target
                // Device: Phone", "Voice: Anna" and "PlayList: " with an empty name.
                PlayList p = CurrentPlayListName;
                string playlistName = p != null ? p.Name : string.Empty;
                return String.Format("Target Device: {0}\nVoice: {1}\nPlayList: {2}", TargetDeviceName, CurrentVoiceName, playlistName);
            }
        }

        public bool IsAutoAddFromClipboardEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return RemoteServer.IsAutoAddFromClipboardEnabled; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { RemoteServer.IsAutoAddFromClipboardEnabled = value; }
        }
        public bool IsAutoSpeakFromClipboardEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return RemoteServer.IsAutoSpeakFromClipboardEnabled; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { RemoteServer.IsAutoSpeakFromClipboardEnabled = value; }
        }

        public bool IsInTrialPeriod { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.IsInTrialPeriod; } }
        
        public Text2GoDoc CurrentEBookDoc { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.CurrentEBookDoc; } }

        public List<StatusMessage> StatusMessages { [MethodImpl(MethodImplOptions.NoInlining)] get { return RemoteServer.StatusMessages; } }

        #endregion

        #region Remote Server events

        /// <summary>
        /// Raised on the control's thread by the remote event handlers below;
        /// RemoteServerConnectionStateChanged is raised whenever a real server or a new placeholder
        /// is installed.
        /// </summary>
        public event EventHandler RemoteServerConnectionStateChanged;
        public event EventHandler CurrentDocChanged;
        public event EventHandler CurrentVoiceChanged;
        public event EventHandler CurrentPlayListChanged;
        public event EventHandler PendingDocAdded;
        public event EventHandler EBookDocToEditAdded;
        public event EventHandler Text2AudioBegin;
        public event EventHandler Text2AudioComplete;
        public event EventHandler TrackExportBegin;
        public event EventHandler TrackExportComplete;
        public event EventHandler IsSpeakingChanged;
        public event EventHandler ITunesAvailibilityChanged;
        public event EventHandler SettingsModified;
        public event EventHandler HotKeysChanged;
        public event EventHandler IsAutoAddFromClipboardEnabledChanged;
        public event EventHandler PronUpdateStateChanged;
        public event EventHandler StatusMessageAdded;
        public event ExplorerCommandHandler ExecuteExplorerCommand;
        public event EventHandler ClipboardContentsChanged;
        #endregion

        #region Server Integration

        /// <summary>
        /// Returns false and plays the failure sound when the current document cannot be converted.
        /// When CheckPronBeforeConvert is on, the modal pronunciation dialog runs first and
        /// conversion follows whatever its outcome. If another dialog is already open, showDialog
        /// only brings that one forward and the check is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool convertCurrentDoc()
        {
            if (this.CanCurrentDocBeConverted)
            {
                if (SettingsUpdater.CheckPronBeforeConvert)
                    checkDocPronunciation(this.CurrentDoc, null);

                RemoteServer.convertCurrentDoc();
                // The success sound follows the request being sent, not a result from the server.
                playOperationCompleteSoundEffect(true);
                return true;
            }
            else
            {
                playOperationCompleteSoundEffect(false);
                return false;
            }
        }

        /// <summary>
        /// The sound reflects the boolean the server returns for this document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void convertExistingDoc(Text2GoDoc docToConvert)
        {
            bool success = RemoteServer.convertExistingDoc(docToConvert);
            playOperationCompleteSoundEffect(success);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void recallExistingDoc(Text2GoDoc docToRecall)
        {
            RemoteServer.recallExistingDoc(docToRecall);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void deleteExistingDocs(List<Text2GoDoc> docsToDelete)
        {
            RemoteServer.deleteExistingDocs(docsToDelete);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addText(String textToAdd, String locationUrl, String locationName,
            bool isSoundEffectRequired)
        {
            // Null or empty text is not sent to the server and counts as a failed add for the
            // sound.
            bool added = false;

            if (!string.IsNullOrEmpty(textToAdd))
                added = RemoteServer.addText(textToAdd, locationUrl, locationName);

            if (isSoundEffectRequired)
                playOperationCompleteSoundEffect(added);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void convertText(String textToAdd, String locationUrl)
        {
            // Adds the text silently so that only convertCurrentDoc's sound plays, and the URL's
            // host name becomes the location name. Any exception from these steps plays the
            // failure sound and shows its message.
            try
            {
                String hostName = StringUtilities.GetHostNameFromURL(locationUrl);
                this.addText(textToAdd, locationUrl, hostName, false);
                this.convertCurrentDoc();

            }
            catch (Exception ex)
            {
                playOperationCompleteSoundEffect(false);
                MessageBox.Show (ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void playOperationCompleteSoundEffect(bool wasOperationSuccessful)
        {
            // Nothing plays when sound effects are off or when the chosen file name is null or
            // empty.
            if (this.SettingsUpdater.IsSoundEffectsEnabled)
            {
                string soundFilename = wasOperationSuccessful ?
											this.SettingsUpdater.SuccessSoundFilename : this.SettingsUpdater.FailureSoundFilename;

                if (!String.IsNullOrEmpty(soundFilename))
                    this.playSoundEffect(soundFilename);
            }
        }
        /// <summary>
        /// Unlike playOperationCompleteSoundEffect, this passes the file straight to the player
        /// without checking whether sound effects are enabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void playSoundEffect(String soundFilename)
        {
            mSoundEffectPlayer.playSoundEffect(soundFilename);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void clearLastText()
        {
            RemoteServer.clearLastText();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void clear()
        {
            RemoteServer.clear();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cancel()
        {
            RemoteServer.cancel();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void speakText(String textToSpeak, String locationUrl)
        {
            RemoteServer.speakText(textToSpeak, locationUrl);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void speakText(VoiceSettings voiceSettings, String locationUrl, String textToSpeak, bool cleanupTextFirst)
        {
            RemoteServer.speakText(voiceSettings, locationUrl, textToSpeak, cleanupTextFirst);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cancelSpeaking()
        {
            RemoteServer.cancelSpeaking();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PauseSpeaking()
        {
            RemoteServer.PauseSpeaking();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResumeSpeaking()
        {
            RemoteServer.ResumeSpeaking();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void editOptions()
        {
            showDialog(OPTIONS_DIALOG);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void viewEditCurrentDocument()
        {
            // Without a current document no dialog opens and the failure sound plays.
            Text2GoDoc doc = RemoteServer.CurrentDoc;
            if (doc != null)
                showDialog(VIEW_EDIT_CURRENT_DOC_DIALOG, doc);
            else
                playOperationCompleteSoundEffect(false);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool viewEditDocument(Text2GoDoc docToViewEdit)
        {
            // The document must be deserialized first; on failure the method returns false without
            // showing anything. This dialog is shown directly, so it is not tracked in
            // mTextGoDialog and the server's openDialog and closeDialog are not called.
            bool deserialized = deserializeDocument(docToViewEdit);
            if (!deserialized) return deserialized;

            using (EditDocumentDlg EditDocumentDlg = new EditDocumentDlg(this, docToViewEdit, false))
                EditDocumentDlg.ShowDialog();
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool deserializeDocument(Text2GoDoc doc)
        {
            // A RemotingException shows the restart message and leaves the result false; other
            // exceptions propagate to the caller.
            bool deserialized = false;

            try
            {
                deserialized = doc.deserializeData();
            }
            catch (RemotingException)
            {
                this.handleRemotingException();
            }

            return deserialized;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void viewStatus(StatusTabPage initialTabPage)
        {
            showDialog(STATUS_DIALOG, initialTabPage);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void viewAbout()
        {
            showDialog(ABOUT_DIALOG);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void viewDictionaries()
        {
            showDialog(DICTIONARIES_DIALOG);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void viewCleanupRules()
        {
            showDialog(CLEANUP_RULES_DIALOG);
        } 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VoiceSettings getSettingsForVoice(String voiceName)
        {
            return RemoteServer.getSettingsForVoice(voiceName);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VoiceAttributes getAttributesForVoice(String voiceName)
        {
            return RemoteServer.getAttributesForVoice(voiceName);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateDocument(Text2GoDoc document, UpdateDocumentComponents what)
        {
            RemoteServer.updateDocument(document, what);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addArtworkFromUrl(string imageUrl)
        {
            RemoteServer.addArtworkFromUrl(imageUrl);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addArtworkFromFilename(string srcImageFilename)
        {
            RemoteServer.addArtworkFromFilename(srcImageFilename);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void shutDown()
        {
            RemoteServer.shutDown();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void beginDocumentLoad()
        {
            RemoteServer.beginDocumentLoad();
        }
        #endregion

        #region Dialogs

        /// <summary>
        /// the dialog being shown.  This is the current dialog that the 
        /// user is **interating** with.  Dialogs that are opened but are
        /// no longer in the foreground are not represented by this member
        /// </summary>
        private Form mTextGoDialog = null;
        /// <summary>
        /// Name of the tracked dialog, compared by moveToFront so that a server request activates
        /// only the dialog it names; empty when none is shown.
        /// </summary>
        private string mCurrentDialogName = string.Empty;

        /// <summary>
        /// Keeps at most one tracked dialog per instance: a call while one is open only brings that
        /// one to the front and drops the request with its arguments. Otherwise the server must
        /// agree through openDialog. If it does, a dialog matching the name is built from
        /// positional args and shown modally, so this call blocks until the dialog closes. The
        /// dialog is then disposed, and closeDialog is paired with every successful openDialog,
        /// even for an unknown name that builds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void showDialog(String dialogName, params object[] args)
        {
            if (mTextGoDialog != null)
            {
                mTextGoDialog.BringToFront();
                return;
            }
            // When the server refuses, nothing is shown and closeDialog is not called.
            if (RemoteServer.openDialog(dialogName))
            {
                switch (dialogName)
                {
                    case OPTIONS_DIALOG:
                        mTextGoDialog = new Text2GoOptions(this);
                        break;

                    case STATUS_DIALOG:
                        // STATUS_DIALOG expects a StatusTabPage in args[0]; a missing or
                        // differently typed argument throws here.
                        StatusTabPage initialTabPage = (StatusTabPage)args[0];
                        mTextGoDialog = new Text2GoStatusDlg(this, initialTabPage);
                        break;

                    case ABOUT_DIALOG:
                        mTextGoDialog = new Text2GoUi.AboutForm();
                        break;

                    case DICTIONARIES_DIALOG:
                        mTextGoDialog = new DictionariesDlg(this);
                        break;

                    case CLEANUP_RULES_DIALOG:
                        mTextGoDialog = new CleanupRulesDlg(this);
                        break;

                    case CHECK_PRONUNCIATION_DIALOG:
                        // Expects the list, the PronCheckState and the dictionary filter in
                        // args[0], args[1] and args[2]; the list is read with as, so an argument
                        // of another type reaches the dialog as null.
                        List<Text2GoDoc> docsToCheck = args[0] as List<Text2GoDoc>;
                        PronCheckState pronCheckState = (PronCheckState)args[1];
                        string dictionaryFilter = (string)args[2];
                        mTextGoDialog = new CheckPronunciationDlg(this, docsToCheck, pronCheckState, dictionaryFilter);
                        break;

                    case EDIT_DIALOG:
                    // Both names open the same edit dialog with the document taken from args[0].
                    case VIEW_EDIT_CURRENT_DOC_DIALOG:
                        Text2GoDoc docToEdit = args[0] as Text2GoDoc;
                        mTextGoDialog = new EditDocumentDlg(this, docToEdit, false);
                        break;
                }



                // A name matched by no case leaves mTextGoDialog null, so nothing is shown.
                if (mTextGoDialog != null)
                {
                    mCurrentDialogName = dialogName;
                    // Only a RemotingException from the dialog is caught; it shows the restart
                    // message and the cleanup below still runs.
                    try
                    {
                        mTextGoDialog.ShowDialog();
                    }
                    catch (System.Runtime.Remoting.RemotingException)
                    {
                        this.handleRemotingException();
                    }

                    // Clearing the tracked dialog lets the next showDialog call open a new one.
                    mCurrentDialogName = string.Empty;
                    mTextGoDialog.Dispose();
                    mTextGoDialog = null;

                }

                RemoteServer.closeDialog(dialogName);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlayList createNewPlayList(PlayList newPlayList)
        {
            return RemoteServer.createNewPlayList(newPlayList);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void checkPronunciation(string text, string locationUrl)
        {
            // Wraps the text in a new document that is not added to the server, only passed to the
            // dialog.
            Text2GoDoc doc = new Text2GoDoc();
            doc.addText(text);
            doc.LocationUrl = locationUrl;
            checkDocPronunciation(doc, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void checkDocPronunciation(Text2GoDoc docToCheck, string dictionaryFilter)
        {
            // A null document gives an empty list, which the next overload opens with
            // PronCheckState.Passed.
            List<Text2GoDoc> docsToCheck = new List<Text2GoDoc>(1);

            if (docToCheck != null)
                docsToCheck.Add(docToCheck);

            checkDocPronunciation(docsToCheck, dictionaryFilter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void checkDocPronunciation(List<Text2GoDoc> docsToCheck, string dictionaryFilter)
        {
            // Example: one document gives PronCheckState.Failed as the dialog's starting state,
            // and an empty list gives Passed.
            PronCheckState pronCheckState = docsToCheck.Count > 0 ? PronCheckState.Failed : PronCheckState.Passed;
            showDialog(CHECK_PRONUNCIATION_DIALOG, docsToCheck, pronCheckState, dictionaryFilter);
        }

        #endregion

        #region Transforms

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Text2GoServerLib.TextTransform.LanguageTransforms GetLanguageTransformsForVoice(String voiceName)
        {
            return RemoteServer.GetLanguageTransformsForVoice(voiceName);
        }

        #endregion

        #region Licensing and trialvoice management

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterLicense(String licenseKey)
        {
            // Only a successful registration plays the new-license sound; a failure is silent.
            bool registered = RemoteServer.RegisterLicense(licenseKey);
            if (registered)
                this.playSoundEffect(Text2GoSettings.NEW_LICENSE_KEY_SOUND_FILE_PATH);

            return registered;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterIvonaVoiceLicense(String licenseKey)
        {
            return RemoteServer.RegisterIvonaVoiceLicense(licenseKey);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetLicense(bool resetTrial, bool clearLicense)
        {
            RemoteServer.ResetLicense(resetTrial, clearLicense);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveTrialVoicesOnCompletionOfTrialPeriod(bool doUninstall, bool showMessage)
        {
            // Acts only when a trial voice is installed and the trial period is over. It then
            // unregisters any registered trial voices and, if doUninstall is set, uninstalls them,
            // showing the message first only when showMessage is also set. Returns true whenever
            // this branch runs, even without uninstalling.
            if (TrialVoiceManager.IsTrialVoiceInstalled && !IsInTrialPeriod)
            {
                if (TrialVoiceManager.IsTrialVoiceRegistered)
                    TrialVoiceManager.UnRegisterTrialVoices();

                if (doUninstall)
                {
                    if (showMessage)
                        MessageBox.Show(@"To use Ivona Text2Speech Voices, install a license key", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    TrialVoiceManager.UninstallTrialVoices();
                }
                return true;
            }

            return false;
        }

        #endregion

        #region Document management

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OpenFile()
        {
            // Several files may be chosen; cancelling loads nothing.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = true;

            if (ofd.ShowDialog() == DialogResult.OK)
                LoadFiles(ofd.FileNames);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OpenUrl()
        {
            // The URL dialog is disposed by the using block whatever the result.
            using (OpenURLDlg dlg = new OpenURLDlg())
            if (dlg.ShowDialog() == DialogResult.OK)
                LoadFile(dlg.Url);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OpenUrlInClipboard()
        {
            // Loads only when the clipboard holds a non-empty URL.
            string clipboardUrl = TextSource.Url;
            if (!string.IsNullOrEmpty(clipboardUrl))
                LoadFile(clipboardUrl);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadFiles(string[] filenames)
        {
            RemoteServer.LoadFiles(filenames);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadFile(string filename)
        {
            // A single name is sent as a one-element array through LoadFiles.
            LoadFiles(new string[] { filename });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Skip(SkipDirection direction)
        {
            RemoteServer.Skip(direction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertCurrentEBookDoc()
        {
            RemoteServer.ConvertCurrentEBookDoc();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelCurrentEBookDoc()
        {
            RemoteServer.CancelCurrentEBookDoc();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCurrentStatusMessage()
        {
            RemoteServer.RemoveCurrentStatusMessage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendExplorerCommand(ExplorerCommand command)
        {
            RemoteServer.SendExplorerCommand(command);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyClipboardContentsChanged()
        {
            RemoteServer.NotifyClipboardContentsChanged();
        }

        #endregion

        /// <summary>
        /// Per-instance player used by playSoundEffect.
        /// </summary>
        private SoundEffectPlayer mSoundEffectPlayer = new SoundEffectPlayer();

        /// <summary>
        /// Returning null gives this object an unlimited remoting lease, so the server's event
        /// callbacks into it keep working for as long as the client lives.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        {
            return null;
            //Needed to keep out object from being released after 5 minutes.
        }

        #region Remote event handlers
        // Below this point are methods that implement remote event handlers for events that the remote object fires.

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteCurrentDocChanged(Object sender, EventArgs e)
        {
            // Server events arrive on a remoting thread. BeginInvoke queues the new raise on the
            // thread that owns the handle and returns without waiting, so UI handlers do not hold
            // up the server. The event's current delegate is captured at queue time, so
            // subscribers added before it runs are not included.
            this.BeginInvoke(invokeInvokeEvent, CurrentDocChanged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteCurrentVoiceChanged(Object sender, EventArgs e)
        {
            this.BeginInvoke(invokeInvokeEvent, CurrentVoiceChanged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteCurrentPlayListChanged(Object sender, EventArgs e)
        {
            this.BeginInvoke(invokeInvokeEvent, CurrentPlayListChanged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemotePendingDocAdded(Object sender, EventArgs e)
        {
            this.BeginInvoke(invokeInvokeEvent, PendingDocAdded);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteEBookDocToEditAdded(Object sender, EventArgs e)
        {
            this.BeginInvoke(invokeInvokeEvent, EBookDocToEditAdded);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteText2AudioBegin(Object sender, EventArgs e)
        {
            this.BeginInvoke(invokeInvokeEvent, Text2AudioBegin);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteText2AudioComplete(Object sender, EventArgs e)
        {
            this.BeginInvoke(invokeInvokeEvent, Text2AudioComplete);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteTrackExportBegin(Object sender, EventArgs e)
        {
            this.BeginInvoke(invokeInvokeEvent, TrackExportBegin);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteTrackExportComplete(Object sender, EventArgs e)
        {
            this.BeginInvoke(invokeInvokeEvent, TrackExportComplete);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteIsSpeakingChanged(Object sender, EventArgs e)
        {
            this.BeginInvoke(invokeInvokeEvent, IsSpeakingChanged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onITunesAvailibilityChanged(Object sender, EventArgs e)
        {
            this.BeginInvoke(invokeInvokeEvent, ITunesAvailibilityChanged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onSettingsModified(Object sender, EventArgs e)
        {
            this.BeginInvoke(invokeInvokeEvent, SettingsModified);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnHotKeysChanged(Object sender, EventArgs e)
        {
            this.BeginInvoke(invokeInvokeEvent, HotKeysChanged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteMoveDialogToFront(Object sender, MoveDialogToFrontEventArgs e)
        {
            // Only the dialog name is passed on; moveToFront checks it against the tracked dialog
            // on the control's thread.
            this.BeginInvoke(invokeMoveToFront, e.DialogName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteIsAutoAddFromClipboardEnabledChanged(Object sender, EventArgs e)
        {
            BeginInvoke(invokeInvokeEvent, IsAutoAddFromClipboardEnabledChanged);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemotePronUpdateStateChanged(Object sender, EventArgs e)
        {
            BeginInvoke(invokeInvokeEvent, PronUpdateStateChanged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteStatusMessgeAdded(Object sender, EventArgs e)
        {
            BeginInvoke(invokeInvokeEvent, StatusMessageAdded);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteExecuteExplorerCommand(Object sender, ExplorerCommandEventArgs e)
        {
            // The event arguments are carried unchanged to onSendExplorerCommand.
            BeginInvoke(invokeSendExplorerCommand, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void onRemoteClipboardContentsChanged(Object sender, EventArgs e)
        {
            BeginInvoke(invokeInvokeEvent, ClipboardContentsChanged);
        }

        #endregion



        /// <summary>
        /// Raises the given event with this control as sender; a null delegate means no subscribers
        /// and is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void invokeEvent(EventHandler evt)
        {
            if (evt != null)
                evt(this, EventArgs.Empty);
        }

        /// <summary>
        /// Bound in the constructor to onSendExplorerCommand.
        /// </summary>
        private SendExplorerCommandHandler invokeSendExplorerCommand;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void onSendExplorerCommand(ExplorerCommandEventArgs e)
        {
            // Raises the server's explorer command again with this control as sender, only when
            // there are subscribers.
            if (ExecuteExplorerCommand != null)
                ExecuteExplorerCommand(this, e);
        }


        /// <summary>
        /// the remote object that the local class invokes methods on.
        /// This object is threadsafe
        /// </summary>
        private IText2GoServer RemoteServer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                //This method has a synchronization lock because it is common
                //to have multiple threads call the remote object (each of which
                //have their own instance of the local server) and it is possible
                //that more than one thread sees that the remote object isn't 
                //connected and tries create a new remote object. Also, the remote
                //object is created on its own appDomain thread, so even if the 
                //Windows Forms Application were single threaded more than one new 
                //remote object could have been created.
                lock (this)
                {
                    // While a connect is in progress, the current server, usually the placeholder,
                    // is returned untouched.
                    if (!sIsCreatingRemoteConnection)
                    {
                        //First check to see if the remote connection still exists
                        //and is valid
                        bool isRemoteConnectionValid = false;

                        try
                        {
                            // A nonzero id counts as a live server. When it differs from the
                            // recorded id, the server is new to this instance and its events are
                            // subscribed once. Example: the recorded id is 0 and the server
                            // reports 4321, so 4321 is stored and the handlers are attached; a
                            // later read reporting 4321 again subscribes nothing.
                            int processId = sRemoteServer.ProcessId;
                            isRemoteConnectionValid = (processId != 0);
                            if (processId != sRemoteProcessId)
                            {
                                sRemoteProcessId = processId;
                                RemoteServerProcessCreated(sRemoteServer);
                            }
                        }
                        catch (Exception) { }  //Exception indicates connection no longer valid

                        // When the server throws or reports 0, the placeholder goes in first,
                        // which unsubscribes from the old server and forces the shared channel
                        // off. The flag is then set and the connect runs on a pool thread with
                        // connectRemoteComplete as its callback. If that connect fails, the flag
                        // is cleared again and the next read starts another attempt.
                        if (!isRemoteConnectionValid)
                        {
                            //This "else-if" block can take some time to execute therefore
                            //we will use an async worker thread and return right away from
                            //if the active thread is requesting the connection or the client
                            //has gone away.
                            useDummyRemoteServer();
                            sIsCreatingRemoteConnection = true;
                            invokeConnectRemote.BeginInvoke(connectRemoteComplete, null);
                        }
                    }
                    return sRemoteServer;
                }
            }
        }

        /// <summary>
        /// Connects to a remote server object initially. If the remote object cannot be 
        /// connected to and StartRemoteServerOnFailureToConnect is true then its going to start
        /// a new instance of the remote server process. Once the remote server object has been
        /// created then connectRemote will return the reference to the object.
        /// The local thread is blocked in this method until the remote object has been
        /// created - to avoid blocking the local thread we will invoke this method
        /// asynchronously.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IText2GoServer connectRemoteInitialize()
        {
            // A failed channel registration ends the attempt with null, and connectRemoteComplete
            // then keeps the placeholder.
            sChannelRegistered = registerClientIpcChannel();
            if (!sChannelRegistered)
                return null;

            // First tries to reach a server that may already be running.
            IText2GoServer remoteServer = tryStartRemoteServerProcess();
            if (remoteServer != null)
                return remoteServer;

            // Without permission to launch, a failed first try returns null.
            if (sStartRemoteConnectionOnFailedConnectionAttempt)
            {
                if (Text2GoServerController.isText2GoServerRunning())
                {
                    // A server process that is running but not answering gets one more try after
                    // 10 seconds and is stopped if it is still unreachable.
                    Thread.Sleep(10000);
                    remoteServer = tryStartRemoteServerProcess();
                    if (remoteServer != null)
                        return remoteServer;

                    Text2GoServerController.stopText2GoServer();
                }

                // The flag stays false unless the launch below connects, so after a failed launch
                // later reconnects on this instance do not launch the process again.
                sStartRemoteConnectionOnFailedConnectionAttempt = false;
                if (Text2GoServerController.startText2GoServer())
                {
                    // Example: retryCount starts at 5 and the test uses its value before
                    // decrementing, so the loop runs with 5, 4, 3, 2 and 1. That gives five tries
                    // with a 3 second pause after each failed one, about 15 seconds at most.
                    int retryCount = 5;
                    while (retryCount-- > 0)
                    {
                        remoteServer = tryStartRemoteServerProcess();
                        if (remoteServer != null)
                        {
                            sStartRemoteConnectionOnFailedConnectionAttempt = true;
                            return remoteServer;
                        }
                        Thread.Sleep(3000);
                    }
                }
                else
                    EventLogUtilities.logError(EventLogSource.Text2GoClient, "Could not start the Text2Go remote server process");
            }

            return null;
        }

        /// <summary>
        /// Runs on the pool thread when the asynchronous connect ends, and takes the same lock as
        /// the RemoteServer getter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void connectRemoteComplete(IAsyncResult aResult)
        {
            lock (this)
            {
                //After this method has been called, the user might have gone away.
                //Only copy this remote server object to the current object if the 
                //user is still around.
                IText2GoServer retServer = null;
                // EndInvoke rethrows anything the connect threw; it is logged and treated as a
                // null result.
                try { retServer = invokeConnectRemote.EndInvoke(aResult); }
                catch (Exception e) { EventLogUtilities.logException(EventLogSource.Text2GoClient, e); }
                // Cleared before deciding, so the getter can start a new attempt as soon as the
                // lock is released.
                sIsCreatingRemoteConnection = false;
                if (retServer != null)
                {
                    // The process id was already recorded and the events subscribed inside
                    // tryStartRemoteServerProcess, so the getter's next check sees a matching id
                    // and does not subscribe again.
                    sRemoteServer = retServer;
                    notifyConnectionStateChanged();
                }
                else
                    useDummyRemoteServer();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void useDummyRemoteServer()
        {
            // Does nothing when a placeholder is already in place, so repeated failures raise no
            // extra connection-state events. Otherwise it unsubscribes from the old server and
            // forces the shared channel off for every instance. It then installs a new placeholder
            // and raises RemoteServerConnectionStateChanged on the control's thread.
            if (!(sRemoteServer is NullText2GoServer))
            {
                shutdownRemoteServerProcess(true);
                sRemoteServer = new NullText2GoServer();
                notifyConnectionStateChanged();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoteServerProcessCreated(IText2GoServer remoteServer)
        {
            // Each of these 19 subscriptions has a matching removal in
            // shutdownRemoteServerProcess; add or remove handlers in both places together.
            remoteServer.CurrentDocChanged += onRemoteCurrentDocChanged;
            remoteServer.CurrentVoiceChanged += onRemoteCurrentVoiceChanged;
            remoteServer.CurrentPlayListChanged += onRemoteCurrentPlayListChanged;
            remoteServer.PendingDocAdded += onRemotePendingDocAdded;
            remoteServer.EBookDocToEditAdded += onRemoteEBookDocToEditAdded;
            remoteServer.Text2AudioBegin += onRemoteText2AudioBegin;
            remoteServer.Text2AudioComplete += onRemoteText2AudioComplete;
            remoteServer.TrackExportBegin += onRemoteTrackExportBegin;
            remoteServer.TrackExportComplete += onRemoteTrackExportComplete;
            remoteServer.IsSpeakingChanged += onRemoteIsSpeakingChanged;
            // Two of the handlers attach to the server's SettingsUpdater rather than to the server
            // itself.
            remoteServer.SettingsUpdater.ModifiedChanged += onSettingsModified;
            remoteServer.SettingsUpdater.HotKeysChanged += OnHotKeysChanged;
            remoteServer.ITunesAvailibilityChanged += onITunesAvailibilityChanged;
            remoteServer.MoveDialogToFront += onRemoteMoveDialogToFront;
            remoteServer.IsAutoAddFromClipboardEnabledChanged += onRemoteIsAutoAddFromClipboardEnabledChanged;
            remoteServer.PronUpdateStateChanged += onRemotePronUpdateStateChanged;
            remoteServer.StatusMessageAdded += onRemoteStatusMessgeAdded;
            remoteServer.ExecuteExplorerCommand += onRemoteExecuteExplorerCommand;
            remoteServer.ClipboardContentsChanged += onRemoteClipboardContentsChanged;
        }

        /// <summary>  
        /// this is a methods that starts the remote server process.
        /// this method will take some time to complete
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IText2GoServer tryStartRemoteServerProcess()
        {
            try
            {
                IText2GoServer retRemoteServer = null;
                // With a server AppDomain, the server type is created inside it by its full type
                // name and unwrapped. Otherwise activation goes through the well-known client type
                // registered in registerClientIpcChannel, which points it at the IPC endpoint.
                if (sServerAppDomain != null)
                {
                    String assemblyName = typeof(Text2GoServer).Assembly.FullName;
                    retRemoteServer = (IText2GoServer)sServerAppDomain.CreateInstanceAndUnwrap(assemblyName, "Text2GoServerLib.Text2GoServer");
                }
                else
                    retRemoteServer = Activator.CreateInstance<Text2GoServer>();

                // The id is recorded before subscribing so the RemoteServer getter, which compares
                // against it, treats this server as already known.
                sRemoteProcessId = retRemoteServer.ProcessId;
                if (sRemoteProcessId != 0) //is Text2GoServerLib
                {
                    RemoteServerProcessCreated(retRemoteServer);
                    return retRemoteServer;
                }
            }
            catch (RemotingException e)
            {
                // RemotingExceptions whose message mentions "http channel" are not logged; every
                // other exception is logged, and the method returns null.
                if (!e.Message.Contains("http channel"))
                    EventLogUtilities.logException(EventLogSource.Text2GoClient, e);
            }
            catch (Exception e)
            {
                EventLogUtilities.logException(EventLogSource.Text2GoClient, e);
            }

            return null;
        }

        private static bool sRegisteredWellKnownClientType = false;
        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent connects from different
        /// threads' instances register at most one channel. Returns true at once while a channel
        /// exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        private static bool registerClientIpcChannel()
        {
            if (sIpcClientChannel == null)
            {
                try
                {
                    BinaryServerFormatterSinkProvider srvrSinkProvider = new BinaryServerFormatterSinkProvider();
                    // Full type filtering lets this channel's server side deserialize the object
                    // references and delegates carried in calls the server makes back into this
                    // process.
                    srvrSinkProvider.TypeFilterLevel = TypeFilterLevel.Full;

                    IDictionary props = new Hashtable();
                    props["name"] = "Text2GoServerLib";
                    // A new GUID port name gives each registration its own pipe name, so
                    // registering again after unregisterChannel uses a different name from the
                    // previous channel.
                    props["portName"] = Guid.NewGuid().ToString();
                    // Only this user's processes may connect and hand in objects to deserialise.
                    props["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;

                    IpcChannel channel = new IpcChannel(props, null, srvrSinkProvider);
                    ChannelServices.RegisterChannel(channel, false);
                    // The well-known client type is registered only once per AppDomain; the flag
                    // is never reset, so later channel registrations reuse that mapping.
                    if (!sRegisteredWellKnownClientType)
                    {
                        RemotingConfiguration.RegisterWellKnownClientType(typeof(Text2GoServer), "ipc://" + Text2GoServerRegistration.PortName + "/Text2GoServer.rem");
                        sRegisteredWellKnownClientType = true;
                    }

                    sIpcClientChannel = channel;

                    return true;
                }
                catch (Exception e)
                {
                    // Any failure is shown in a message box and reported as false.
                    MessageBox.Show(e.Message);
                    return false;
                }
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void shutdownRemoteServerProcess(bool isRequiredFirst)
        {
            // Unsubscribing calls into the server; a RemotingException, meaning it can no longer
            // be reached, is ignored and the reference is cleared anyway.
            if (sRemoteServer != null)
            {
                try
                {
                    sRemoteServer.CurrentDocChanged -= onRemoteCurrentDocChanged;
                    sRemoteServer.CurrentVoiceChanged -= onRemoteCurrentVoiceChanged;
                    sRemoteServer.CurrentPlayListChanged -= onRemoteCurrentPlayListChanged;
                    sRemoteServer.PendingDocAdded -= onRemotePendingDocAdded;
                    sRemoteServer.EBookDocToEditAdded -= onRemoteEBookDocToEditAdded;
                    sRemoteServer.Text2AudioBegin -= onRemoteText2AudioBegin;
                    sRemoteServer.Text2AudioComplete -= onRemoteText2AudioComplete;
                    sRemoteServer.TrackExportBegin -= onRemoteTrackExportBegin;
                    sRemoteServer.TrackExportComplete -= onRemoteTrackExportComplete;
                    sRemoteServer.IsSpeakingChanged -= onRemoteIsSpeakingChanged;
                    sRemoteServer.SettingsUpdater.ModifiedChanged -= onSettingsModified;
                    sRemoteServer.SettingsUpdater.HotKeysChanged -= OnHotKeysChanged;
                    sRemoteServer.ITunesAvailibilityChanged -= onITunesAvailibilityChanged;
                    sRemoteServer.MoveDialogToFront -= onRemoteMoveDialogToFront;
                    sRemoteServer.IsAutoAddFromClipboardEnabledChanged -= onRemoteIsAutoAddFromClipboardEnabledChanged;
                    sRemoteServer.PronUpdateStateChanged -= onRemotePronUpdateStateChanged;
                    sRemoteServer.StatusMessageAdded -= onRemoteStatusMessgeAdded;
                    sRemoteServer.ExecuteExplorerCommand -= onRemoteExecuteExplorerCommand;
                    sRemoteServer.ClipboardContentsChanged -= onRemoteClipboardContentsChanged;
                    //unregister your channel when done or your app might not exit
                }
                catch (RemotingException) { }
                sRemoteServer = null;
            }
            // The channel step runs even when there was no server reference.
            unregisterChannel(isRequiredFirst);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        private static void unregisterChannel(bool isRequiredFirst)
        {
            // The shared channel is dropped when forced or when no per-thread instances remain.
            // Example: with two instances in the table, disposing one leaves a count of 1 and the
            // channel stays. The forced call from useDummyRemoteServer drops it for all instances
            // at once.
            if ((isRequiredFirst || mThreadClientMappings.Count == 0) && sIpcClientChannel != null)
            {
                ChannelServices.UnregisterChannel(sIpcClientChannel);
                sIpcClientChannel.StopListening(null); //Disconnect sink
                sIpcClientChannel = null;
                System.GC.Collect();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void notifyConnectionStateChanged()
        {
            // Relies on the window handle the constructor created; the event is raised
            // asynchronously on the control's thread.
            BeginInvoke(invokeInvokeEvent, RemoteServerConnectionStateChanged);
        }

        //This delegate is called by the remote object when it wants the client to popup its dialog
        //in front of all other windows, e.g. status tab gets spoken text has been processed and
        //calls back to the client.
        private MoveToFrontHandler invokeMoveToFront = null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void moveToFront(string dialogName)
        {
            // Ignored when no dialog is tracked or when the tracked one has a different name.
            if (mTextGoDialog != null && mCurrentDialogName == dialogName)
                mTextGoDialog.Activate();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void handleRemotingException()
        {
            // After the message, reading IsConnected goes through the RemoteServer getter, which
            // checks the connection and starts a reconnect if it is gone; the value itself is not
            // used.
            MessageBox.Show(@"The Text2Go desktop application crashed because of technical difficulties. Close the application and restart it again from Start | Programs | Text2Go", @"Text2Go - Remote Server Exception");
            bool isConnected = this.IsConnected;
        }

        /// <summary>
        /// Bound in the constructor to connectRemoteInitialize; BeginInvoke on it runs the connect
        /// on a pool thread, and EndInvoke in connectRemoteComplete collects its result.
        /// </summary>
        private ConnectRemoteHandler invokeConnectRemote = null;
        /// <summary>
        /// Bound in the constructor to invokeEvent and passed to Control.BeginInvoke together with
        /// the event to raise.
        /// </summary>
        private InvokeEventHandler invokeInvokeEvent = null;
    }
}
