/*
 * Implements the server interface without any live state. Every getter returns a constant, a newly
 * built object, or one of three document lists created once per instance. Every command method
 * does nothing or returns false or null. Because no call changes anything, members can be called
 * in any order and repeatedly with identical results. The three document lists are the only
 * fields. All other collection and settings getters allocate afresh on each read, so edits a
 * caller makes to a returned object are never seen by later reads. Every member carries
 * NoInlining, so the JIT keeps each accessor and method as a separate call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using Text2GoServerLib;
using Text2GoLib;
using System.Runtime.CompilerServices;

namespace QuadaRen
{
    class NullText2GoServer : IText2GoServer
    {
        /// <summary>
        /// These three lists are created with the instance and returned by the matching getters, so
        /// every caller shares the same list objects. No member of this class adds to or clears
        /// them.
        /// </summary>
        private AsyncListModel<Text2GoDoc> pendingDocuments = new AsyncListModel<Text2GoDoc>();
        private AsyncListModel<Text2GoDoc> completedDocuments = new AsyncListModel<Text2GoDoc>();
        private AsyncListModel<Text2GoDoc> failedDocuments = new AsyncListModel<Text2GoDoc>();

        #region Remote members

        /// <summary>
        /// The process id is the constant zero, and no process lookup is done.
        /// </summary>
        public int ProcessId { [MethodImpl(MethodImplOptions.NoInlining)] get { return 0; } }
        public bool IsText2SpeechAvailable { [MethodImpl(MethodImplOptions.NoInlining)] get { return true; } }
        /// <summary>
        /// No current document exists, so this returns null. The presence and convertibility checks
        /// below both report false, which keeps the three properties consistent with each other.
        /// </summary>
        public Text2GoDoc CurrentDoc { [MethodImpl(MethodImplOptions.NoInlining)] get { return null; } }
        public bool IsCurrentDocPresent { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }
        public bool CanCurrentDocBeConverted { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }
        /// <summary>
        /// Returns the same field instance on every read, unlike the voice, playlist and message
        /// getters further down, which allocate a new list each time.
        /// </summary>
        public AsyncListModel<Text2GoDoc> PendingDocuments { [MethodImpl(MethodImplOptions.NoInlining)] get { return pendingDocuments; } }
        public AsyncListModel<Text2GoDoc> CompletedDocuments { [MethodImpl(MethodImplOptions.NoInlining)] get { return completedDocuments; } }
        public AsyncListModel<Text2GoDoc> FailedDocuments { [MethodImpl(MethodImplOptions.NoInlining)] get { return failedDocuments; } }
        public bool IsProcessing { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }
        /// <summary>
        /// The state is fixed at NonProcessed whatever IsProcessing says, and IsProcessing is always
        /// false here.
        /// </summary>
        public Text2GoDocState ProcessingDocumentState { [MethodImpl(MethodImplOptions.NoInlining)] get { return Text2GoDocState.NonProcessed; } }
        /// <summary>
        /// Builds a fresh status object on each read: the state is Idle and the description is
        /// looked up from the string resources by a fixed key. Two reads therefore never return the
        /// same instance.
        /// </summary>
        public Text2GoStatus Status { [MethodImpl(MethodImplOptions.NoInlining)]
            get 
            {
                Text2GoStatus status = new Text2GoStatus();
                status.State = Text2GoState.Idle;
                status.DetailedDescription = StringResources.Get(10164);
                return status;
            } 
        }
        public bool IsSpeaking { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }
        public bool IsPaused { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }
        /// <summary>
        /// Both text properties return empty strings rather than null, so callers can measure or
        /// concatenate the text without a null check.
        /// </summary>
        public string CurrentDocumentText { [MethodImpl(MethodImplOptions.NoInlining)] get { return String.Empty; } }
        public string CurrentDocumentLastTextAdded { [MethodImpl(MethodImplOptions.NoInlining)] get { return String.Empty; } }
        /// <summary>
        /// A new updater is constructed on every read, so no two reads share one.
        /// </summary>
        public Text2GoSettingsUpdater SettingsUpdater { [MethodImpl(MethodImplOptions.NoInlining)] get { return new Text2GoSettingsUpdater(); } }
        /// <summary>
        /// Both voice name lists are new and empty on each read. A voice picker filled from them
        /// has no entries, and adding to a returned list does not change the next read.
        /// </summary>
        public List<string> VoiceNames { [MethodImpl(MethodImplOptions.NoInlining)] get { return new List<string>(); } }
        public List<string> FriendlyVoiceNames { [MethodImpl(MethodImplOptions.NoInlining)] get { return new List<string>(); } }
        public VoiceSettings CurrentVoiceSettings { [MethodImpl(MethodImplOptions.NoInlining)] get { return new VoiceSettings(); } }
        /// <summary>
        /// The setter discards its value, so after any assignment the getter still returns an empty
        /// string.
        /// </summary>
        public string CurrentVoiceName 
        { 
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get 
            { 
                return String.Empty; 
            }
            [MethodImpl(MethodImplOptions.NoInlining)] 
            set 
            {
            }
        }
        /// <summary>
        /// This returns null rather than an empty list, unlike the other list getters, so code
        /// iterating it must test for null first.
        /// </summary>
        public List<VoiceSettings> VoiceSettingsList { [MethodImpl(MethodImplOptions.NoInlining)] get { return null; } }
        /// <summary>
        /// The getter returns a new default PlayList on every read, and the setter ignores the
        /// assigned value.
        /// </summary>
        public PlayList CurrentPlayListName 
        { 
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get 
            { 
                return new PlayList();
            }
            [MethodImpl(MethodImplOptions.NoInlining)] 
            set 
            {
            }
        }
        /// <summary>
        /// Returns a new empty list each time, so no playlist names are ever offered.
        /// </summary>
        public List<PlayList> Text2GoPlayListNames { [MethodImpl(MethodImplOptions.NoInlining)] get { return new List<PlayList>(); } }
        public TrackExporterState ITunesCurrentState { [MethodImpl(MethodImplOptions.NoInlining)] get { return TrackExporterState.IDLE; } }
        /// <summary>
        /// The license state is constructed on each read from fixed arguments: true, 30 and an
        /// empty SortedList. Nothing in this class alters it.
        /// </summary>
        public Text2GoLicenseState LicenseState { [MethodImpl(MethodImplOptions.NoInlining)] get { return new Text2GoLicenseState(true, 30, new SortedList()); } }
        public bool CanTrialVoiceBeDownloaded { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }
        /// <summary>
        /// The trial flag and the discount day count are fixed at false and zero.
        /// </summary>
        public bool IsInTrialPeriod { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }
        public int DiscountDaysRemaining { [MethodImpl(MethodImplOptions.NoInlining)] get { return 0; } }
        public string TargetDeviceName { [MethodImpl(MethodImplOptions.NoInlining)] get { return String.Empty; } }
        /// <summary>
        /// The setter ignores its value, so turning clipboard auto-add on has no effect and the
        /// getter keeps returning false.
        /// </summary>
        public bool IsAutoAddFromClipboardEnabled 
        { 
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get 
            { 
                return false; 
            }
            [MethodImpl(MethodImplOptions.NoInlining)] 
            set 
            {
            }
        }
        /// <summary>
        /// Same pattern as auto-add: the assignment is dropped and the getter stays false.
        /// </summary>
        public bool IsAutoSpeakFromClipboardEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return false;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
        public Text2GoDoc CurrentEBookDoc { [MethodImpl(MethodImplOptions.NoInlining)] get { return null; } }
        public List<StatusMessage> StatusMessages { [MethodImpl(MethodImplOptions.NoInlining)] get { return new List<StatusMessage>(); } }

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
        public event MoveDialogToFrontHandler MoveDialogToFront;
        public event EventHandler IsAutoAddFromClipboardEnabledChanged;
        public event EventHandler PronUpdateStateChanged;
        public event EventHandler StatusMessageAdded;
        public event ExplorerCommandHandler ExecuteExplorerCommand;
        public event EventHandler ClipboardContentsChanged;

        /// <summary>
        /// Always returns false and stores nothing, so callers checking the result treat the text
        /// as not added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool addText(string textToAdd, string locationUrl, string locationName)
        {
            return false;
        }

        /// <summary>
        /// Like the other void commands here, this returns immediately and leaves the document
        /// lists and current document untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void clearLastText()
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void clear()
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void convertCurrentDoc()
        {   
        }

        /// <summary>
        /// Returns false for any document, including null, without reading or moving the document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool convertExistingDoc(Text2GoDoc doc)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void recallExistingDoc(Text2GoDoc doc)
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void deleteExistingDocs(List<Text2GoDoc> docsToDelete)
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cancel()
        {   
        }

        /// <summary>
        /// Both speakText overloads return at once. No speech starts, so IsSpeaking and IsPaused
        /// stay false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void speakText(string textToSpeak, string locationUrl)
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void speakText(VoiceSettings voiceSettings, string locationUrl, string textToSpeak, bool cleanupTextFirst)
        {   
        }

        /// <summary>
        /// Pause, resume and cancel have nothing to act on and return immediately.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PauseSpeaking()
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResumeSpeaking()
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cancelSpeaking()
        {   
        }

        /// <summary>
        /// One of the few members that uses its argument: it builds a new VoiceSettings carrying
        /// the requested name. Any name yields a result, even though VoiceNames is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VoiceSettings getSettingsForVoice(string voiceName)
        {
            return new VoiceSettings(voiceName);
        }

        /// <summary>
        /// Likewise builds new VoiceAttributes from whatever name is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VoiceAttributes getAttributesForVoice(string voiceName)
        {
            return new VoiceAttributes(voiceName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateDocument(Text2GoDoc doc, UpdateDocumentComponents components)
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addArtworkFromUrl(string imageUrl)
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addArtworkFromFilename(string imgFilename)
        {   
        }

        /// <summary>
        /// Does nothing, so the object stays fully usable after shutDown and every getter keeps its
        /// usual value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void shutDown()
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void beginDocumentLoad()
        {   
        }

        /// <summary>
        /// Returns false for every dialog name; closeDialog below is a no-op.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool openDialog(string dialogName)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void closeDialog(string dialogName)
        {   
        }

        /// <summary>
        /// Returns null rather than echoing the passed playlist, so callers must handle a null
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlayList createNewPlayList(PlayList newPlayList)
        {
            return null;
        }

        /// <summary>
        /// Returns null for every voice name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Text2GoServerLib.TextTransform.LanguageTransforms GetLanguageTransformsForVoice(string voiceName)
        {
            return null;
        }

        /// <summary>
        /// Both registration methods reject every key by returning false, and LicenseState is
        /// unaffected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterLicense(string key)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterIvonaVoiceLicense(string key)
        {
            return false;
        }

        /// <summary>
        /// Both flags are ignored, and the license state reads the same before and after the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetLicense(bool text1, bool text2)
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Skip(SkipDirection direction)
        {   
        }

        /// <summary>
        /// The filenames are never read, so null or empty arrays are accepted the same way as real
        /// paths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadFiles(string[] filenames)
        {   
        }        

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertCurrentEBookDoc()
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelCurrentEBookDoc()
        {   
        }

        /// <summary>
        /// Does nothing; StatusMessages is a new empty list on every read anyway.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCurrentStatusMessage()
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendExplorerCommand(ExplorerCommand command)
        {   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyClipboardContentsChanged()
        {   
        }

        #endregion //Remote members
    }
}
