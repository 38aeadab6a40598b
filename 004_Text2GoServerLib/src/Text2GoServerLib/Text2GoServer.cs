/*
 * Coordinates text-to-speech jobs. Text added from the clipboard or web pages builds one current
 * document, and e-book files are queued, downloaded, opened and either previewed or queued at
 * once. Converting a document moves its files into the app data folder and adds it to the pending
 * list. beginNextConversion then handles one document at a time, first rendering its text to a
 * wave file and then handing that file to the track exporter; each completion handler restarts the
 * queue. Finished documents move to the user data folder and into the completed or failed list,
 * and a background load also fills those lists from earlier runs. Most members lock the server
 * instance, frontends learn of changes through events raised by the fire helpers, and a trial
 * licence check gates conversion and can disable the server for good.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Windows.Forms;
using Text2GoLib;
using System.Globalization;
using Text2GoServerLib.TextTransform;
using Text2GoServerLib.TextTransform.Sharing;
using Licensing;
using TrackExport;
using TrackExportAggregation;
using BookArchives;
using Text2GoServerLib.Properties;

namespace Text2GoServerLib 
{
	/// <summary>
	/// Provides UI independent logic for server-type interaction with Text2Go
	/// </summary>
	public class Text2GoServer : ServerObject, IText2GoServer
	{
        /// <summary>
        /// Loads previously completed and failed documents in the background.
        /// </summary>
        private delegate void DocumentLoadHandler();
        
        /// <summary>
        /// Cached id of the running process. Zero marks it as not read yet, so the ProcessId getter
        /// asks the system only on first use and returns the stored value afterwards.
        /// </summary>
        private int mProcessId;

        /// <summary>
        /// The document the user is building from added text. It is null when nothing has been
        /// added since the last clear or conversion. Always replace it through the CurrentDoc
        /// setter so that listeners receive CurrentDocChanged.
        /// </summary>
        private Text2GoDoc mCurrentDoc;
		/// <summary>
		/// The single document being converted or exported. While it is non-null,
		/// beginNextConversion starts nothing, so only one document runs at a time. It is set in
		/// beginNextConversion and cleared by destroyConversionContext or by the converter
		/// completion handler.
		/// </summary>
		private Text2GoDoc mProcessingDoc;
		/// <summary>
		/// Clipboard behaviour flags held only in memory and not saved to settings. Each setter
		/// raises the auto-add change event only when the stored value really changes.
		/// </summary>
		private bool mShouldAutoAddFromClipboard;
		private bool mShouldAutoSpeakFromClipboard;

		/// <summary>
		/// Backing delegates for the public events. The add and remove accessors change them under
		/// the instance lock, and the fire helpers copy them before passing them on.
		/// removeEventHandlersForTarget strips a departing subscriber from each of them.
		/// </summary>
		private EventHandler mCurrentDocChanged;
		private EventHandler mCurrentVoiceChanged;
		private EventHandler mPlayListChanged;
		private EventHandler mDocAdded;
		private EventHandler mEBookDocToEdit;
		private EventHandler mText2AudioBegin;
		private EventHandler mText2AudioComplete;
		private EventHandler mTrackExportBegin;
		private EventHandler mTrackExportComplete;
		private EventHandler mIsSpeakingChanged;
		private EventHandler mITunesAvailabilityChanged;
		private MoveDialogToFrontHandler mMoveDialogToFront;
		private EventHandler mIsAutoAddFromClipboardEnabledChanged;
		private EventHandler mPronUpdateStateChanged;
		private EventHandler mStatusMessageAdded;
		private Text2GoLib.ExplorerCommandHandler mExplorerCommand;
		private EventHandler mClipboardContentsChanged;

        /// <summary>
        /// Filled lazily from ImageGrabber.Instance by the WebImageGrabber property. That property
        /// also subscribes onImageCaptured, and it does so only the first time the reference is
        /// taken.
        /// </summary>
        private ImageGrabber mImageGrabber;
		/// <summary>
		/// The active exporter, chosen and replaced by prepareTrackExporter. It stays null when the
		/// constructor skips setup because a speech engine did not initialise.
		/// </summary>
		private TrackExporterBase mTrackExporter;
		/// <summary>
		/// Set by cancel. The converter or exporter completion handler that runs next reads it,
		/// concludes the processing document as canceled and resets the flag to false, so it
		/// affects only one completion.
		/// </summary>
		private Boolean mShouldCancelProcessing;
		/// <summary>
		/// Local copy of artwork that was added while no current document existed. addText attaches
		/// it to the next new document and then clears it. Null or empty means no artwork is
		/// waiting.
		/// </summary>
		private String mLastImageFilename;	

		/// <summary>
		/// Set once the trial period has run out without a license.
		/// </summary>
		private bool mLicenseForceExpired;

		/// <summary>
		/// Runs initCollections. beginDocumentLoad starts it asynchronously and
		/// onBeginDocumentLoadEnd completes the call.
		/// </summary>
		private DocumentLoadHandler mDocumentLoader;

		/// <summary>
		/// Pending jobs in queue order. A document stays here from initiateConversion through
		/// rendering and export until it is concluded into the completed or failed list.
		/// </summary>
		private AsyncListModel<Text2GoDoc> mConversionList = new AsyncListModel<Text2GoDoc>();
		private AsyncListModel<Text2GoDoc> mCompletedList = new AsyncListModel<Text2GoDoc>();
		/// <summary>
		/// Ensures the background document load starts at most once. The object is also the lock
		/// that makes the check and set in beginDocumentLoad atomic.
		/// </summary>
		private LockableBool mDocumentLoadStarted = new LockableBool();
		private AsyncListModel<Text2GoDoc> mFailedList = new AsyncListModel<Text2GoDoc>();
		/// <summary>
		/// Status messages in arrival order. AddStatusMessage appends and
		/// RemoveCurrentStatusMessage drops index zero, so the oldest message is always the current
		/// one.
		/// </summary>
		private List<StatusMessage> mStatusMessages = new List<StatusMessage>();

		/// <summary>
		/// Shared with every LanguageTransforms instance. Its forced voice changes are turned into
		/// CurrentVoiceChanged events.
		/// </summary>
		private Text2GoSettingsUpdater mSettingsUpdater = new Text2GoSettingsUpdater();

		/// <summary>
		/// Renders documents to audio files. Its begin, progress and complete events drive the
		/// conversion pipeline, and its PercentComplete feeds the status text.
		/// </summary>
		private Text2AudioFile mTextFileConverter = new Text2AudioFile();
		/// <summary>
		/// Reads text aloud directly. Its playback events only surface to frontends as
		/// IsSpeakingChanged.
		/// </summary>
		private Text2Speech mTextToSpeech = new Text2Speech();
		/// <summary>
		/// Names of dialogs that are currently open, kept by openDialog and closeDialog. openDialog
		/// checks for a name before adding it, so no name is ever listed twice.
		/// </summary>
		private List<string> mOpenDialogs = new List<string>();

		/// <summary>
		/// Indexes LanguageTransforms objects by neutral voice culture name (always lower case)
		/// </summary>
		private Dictionary<string, LanguageTransforms> mLanguageTransforms = new Dictionary<string, LanguageTransforms>();
		
		/// <summary>
		/// Answers every licence question here: whether a licence is installed, the remaining and
		/// used trial days, and installing or resetting a licence.
		/// </summary>
		private LicenseValidator mLicenseManager = new LicenseValidator();
		/// <summary>
		/// E-book jobs in arrival order. Only the head is ever downloading; an entry is removed
		/// once its download is concluded.
		/// </summary>
		private List<EBookDownloader> mEBookDownloads = new List<EBookDownloader>();
		/// <summary>
		/// E-book documents waiting for preview or conversion. Entry i here and entry i of
		/// mEBookArchives always belong to the same book, and RemoveAndProcessCurrentEBookDoc
		/// removes index zero from both lists together.
		/// </summary>
		private List<Text2GoDoc> mEBookDocs = new List<Text2GoDoc>();
		private List<BookContracts.BookArchive> mEBookArchives = new List<BookContracts.BookArchive>();

		/// <summary>
		/// Creates a new Text2Go server.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining | 
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public Text2GoServer()
		{
            // Everything below is skipped when either speech engine failed to initialise. The
            // server then has no exporter, no document loader and no pending documents. Being
            // Synchronized, the constructor holds the instance lock throughout.
            if (IsText2SpeechAvailable)
            {
                // Called for its side effect only. An expired trial sets mLicenseForceExpired,
                // which Status and IsInTrialPeriod report; construction continues either way.
                ensureLicensed();

                mDocumentLoader = new DocumentLoadHandler(initCollections);

                mSettingsUpdater.SetSettings(Settings);

                // A voice change made by the settings updater outside the settings dialogs is
                // passed on to frontends as CurrentVoiceChanged.
                mSettingsUpdater.VoiceChanged += new EventHandler(onSettingsUpdaterForcedVoiceChange);

                // Every settings save re-runs prepareTrackExporter, so changing the MP3 output
                // setting swaps the exporter without a restart.
                Settings.SettingsSaving += new System.Configuration.SettingsSavingEventHandler(onSettingsSaving);

                // The exporter must exist before loadPendingDocuments runs below, because
                // beginNextConversion queries it.
                prepareTrackExporter();

                // With no saved voice, the first installed voice becomes current. The setter
                // validates the name, saves the settings and may announce the voice aloud. With no
                // voices installed the name stays empty.
                if (String.IsNullOrEmpty(CurrentVoiceName))
                {
                    List<string> voiceNames = VoiceNames;
                    if (voiceNames.Count > 0)
                        CurrentVoiceName = voiceNames[0];
                }

                // Converter events drive the pipeline: begin and complete are forwarded, and
                // completion also concludes the document and starts the next one.
                mTextFileConverter.Text2AudioBegin += new EventHandler(onText2AudioBegin);
                mTextFileConverter.Text2AudioComplete += new EventHandler(onText2AudioComplete);
                mTextFileConverter.Text2AudioProgressChanged += new EventHandler(onText2AudioProgressChanged);

                // All four playback events map to one handler, because frontends only need to
                // re-read IsSpeaking and IsPaused.
                mTextToSpeech.Text2AudioBegin += new EventHandler(onText2AudioPlaybackEvent);
                mTextToSpeech.Text2AudioPause += new EventHandler(onText2AudioPlaybackEvent);
                mTextToSpeech.Text2AudioResume += new EventHandler(onText2AudioPlaybackEvent);
                mTextToSpeech.Text2AudioComplete += new EventHandler(onText2AudioPlaybackEvent);

                // Leftover temp files are removed before the interrupted documents are reloaded
                // and restarted.
                clearTempDirectory();

                // Reloads the current and pending documents left by an earlier run and immediately
                // starts the next conversion.
                loadPendingDocuments();		
            }
		}

        public int ProcessId
        {
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Cached since this is expected to be called a lot.
                if (mProcessId == 0)
                    mProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
                return mProcessId;
            }
        }

        /// <summary>
        /// Gets whether or not TTS is available.
        /// 
        /// </summary>
        public bool IsText2SpeechAvailable
        {
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // True only when both the file converter and the live reader initialised. The
                // constructor relies on this to decide whether to set anything up.
                return mTextFileConverter.WasInitialiseSuccessful &&
                    mTextToSpeech.WasInitialiseSuccessful;
            }
        }

	
        /// <summary>
        /// Gets or sets the Text2GoDoc object which represents the current document that is being read to 
        /// by the server.
        /// 
        /// The use of language is a little confusing here: the Text2GoDoc object is used to represent a
        /// Document in the traditional sense of the word, however, Current Document in this case refers
        /// to the document that contains all of the text the user has added since the last clear command,
        /// and hence, this object may often be in the middle of actively being created.
        /// </summary>
        public Text2GoDoc CurrentDoc
        {
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get { return mCurrentDoc; }

            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // Events fire only when the reference really changes, so assigning the same
                // document again raises nothing.
                if (mCurrentDoc != value)
                {
                    mCurrentDoc = value;
                    fireCurrentDocChanged();
                }
            }
        }
        
        /// <summary>
        /// Gets whether or not there is something in the currently in the Text to Speech box
        /// waiting to be converted.
        /// 
        /// Does not indicate whether or not there is actually text present ( or speech audio available)
        /// </summary>
        public bool IsCurrentDocPresent
        {
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get { return mCurrentDoc != null; }
        }

        /// <summary>
        /// Gets whether or not there is something in the currently in the Text to Speech box
        /// waiting to be converted and that the text is ready to be converted (the URL has been
        /// downloaded, parsed if necesary, etc).
        /// </summary>
        public bool CanCurrentDocBeConverted
        {
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get { return (mCurrentDoc != null && mCurrentDoc.IsValid); }
        }
        
        /// <summary>
		/// Gets the currently processing document.
		/// </summary>

        public Text2GoDoc ProcessingDocument
    	{
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get { return mProcessingDoc; }
		}

		/// <summary>
		/// Gets whether or not a document is currently being converted.
		/// </summary>

		public bool IsProcessing
        {
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get { return mProcessingDoc != null; }
		}

	    /// <summary>
		/// Gets the state of the document that is currently being processed.
		/// </summary>
		
		public Text2GoDocState ProcessingDocumentState
    	{
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // With nothing processing this reports NonProcessed instead of failing on a null
                // document.
                if (mProcessingDoc == null)
                    return Text2GoDocState.NonProcessed;

                return mProcessingDoc.CurrentState;
            }
		}
    	
      
        /// <summary>
        /// Returns a status object indicating the current status of the server
        /// </summary>
        public Text2GoStatus Status
        {
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Checks are made in priority order: expired trial, an active render or export, a
                // busy e-book download, a pronunciation resource update, and then the exporter's
                // own state. The first check that applies decides the result.
                Text2GoStatus status = new Text2GoStatus();

		        if (mLicenseForceExpired)
                {
                    status.State = Text2GoState.Disabled;
                    status.DetailedDescription = String.Format(
                        Resources.TEXT_TO_SPEECH_IS_DISABLED_YOUR_TRIAL_PERIOD_HAS_EXPIRED_0,
                        Text2GoUrls.getFriendlyUrl(Text2GoUrls.PIPELINE_PURCHASE_TEXT2GO));
                    return status;
                }
                else if (IsProcessing == true)
                {
                    // Only the two in-progress states report here. A processing document in any
                    // other state falls through to the checks below.
                    Text2GoDocState state = ProcessingDocumentState;
                    if (state == Text2GoDocState.TextToWaveConversionInProgress ||
                        state == Text2GoDocState.WaveToItunesConversionInProgress)
                    {
                        if (state == Text2GoDocState.TextToWaveConversionInProgress)
                        {
                            status.State = Text2GoState.ConvertingText;
                            status.DetailedDescription =
                                String.Format(Resources.CONVERTING_TEXT_TO_SPEECH_D_COMPLETE, mTextFileConverter.PercentComplete);
                        }
                        else
                        {
                            status.State = Text2GoState.ConvertingAudio;
                            status.DetailedDescription =
                                String.Format(Resources.ADDING_AUDIO_TO_ITUNES_0_COMPLETE, mTrackExporter.OperationDescription);
                        }

                        // The document title is appended directly after the formatted progress
                        // text.
                        status.DetailedDescription += mProcessingDoc.Title;

                        // Example: with three pending documents, one of them processing, the
                        // more-pending format is appended with 2.
                        if (PendingDocuments.Count > 1)
                            status.DetailedDescription += String.Format(Resources._0_MORE_PENDING, (mConversionList.Count - 1));

                        return status;
                    }
                }

                // Only the head of the queue can be busy, because checkForEBooks starts one
                // download at a time.
                if (mEBookDownloads.Count > 0 && mEBookDownloads[0].IsBusy())
                {
                    status.State = Text2GoState.ExtractingEBook;
                    status.DetailedDescription = mEBookDownloads[0].GetOperationDescription();
                    return status;
                }

                // The first language whose download manager is active decides the result.
                // Downloading maps to DownloadingRes and every other active state to PreparingRes.
                foreach (KeyValuePair<string, LanguageTransforms> entry in mLanguageTransforms)
                {
                    if (entry.Value.DownloadManager.State != PronUpdateManagerState.Inactive)
                    {
                        DownloadManager manager = entry.Value.DownloadManager;

                        status.State = (manager.State == PronUpdateManagerState.Downloading) ? 
                            Text2GoState.DownloadingRes : Text2GoState.PreparingRes;

                        status.DetailedDescription = manager.ProgressDescription;
                        return status;
                    }
                }

                // The state defaults to Idle. Disabled switches it to ExportDisabled and Error to
                // None, while the remaining exporter states only choose the description.
                TrackExporterState iTunesState = ITunesCurrentState;
                status.State = Text2GoState.Idle;

                if (iTunesState == TrackExporterState.Disabled)
                {
                    status.State = Text2GoState.ExportDisabled;
                    status.DetailedDescription = Resources.TEXT_TO_SPEECH_IS_DISABLED_PLEASE_OPEN_THE_SETTINGS_DIALOG_TO_ENABLE_IT;
                }
                else if (iTunesState == TrackExporterState.Ready)
                {
                    status.DetailedDescription = Resources.READY_TO_CONVERT_TEXT_TO_AUDIO_FOR_USE_IN_ITUNES;
                }
                else if (iTunesState == TrackExporterState.Loading ||
                    iTunesState == TrackExporterState.NotAvailable)
                {
                    status.DetailedDescription = Resources.PLEASE_WAIT_WHILE_SCANNING_FOR_ONLINE_DEVICES_THIS_MAY_TAKE_A_FEW_SECONDS;
                }
                else if (iTunesState == TrackExporterState.NotInstalled)
                {
                    status.DetailedDescription = Resources.WARNING_THIS_COMPUTER_DOES_NOT_APPEAR_TO_HAVE_ITUNES_INSTALLED_YOU_CAN_USE_THE_SAVE_AS_WAV_COMMAND_INTERNAL_ONLY_PROTO;
                }
                else if (iTunesState == TrackExporterState.Error)
                {
                    status.State = Text2GoState.None;
                }

                return status;
            }
		}

		/// <summary>
		/// Returns true if the server is currently reading aloud text
		/// </summary>
		public bool IsSpeaking
        {
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mTextToSpeech.IsSpeaking; }
		}
		
		/// <summary>
		/// Returns true if the server is currently reading aloud text but the operation is
		/// paused.
		/// </summary>
		public bool IsPaused
        {
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mTextToSpeech.IsPaused; }
		}

		/// <summary>
		/// Returns a list of strings containing all of the voice names available for use.
		/// </summary>
		public List<string> VoiceNames
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
				 )]
            get
            {
                // Comes straight from the live reader; CurrentVoiceName accepts only names in this
                // list.
                return mTextToSpeech.VoiceNames;
            }
			 
        }

		/// <summary>
		/// Returns a list of strings containing all of the friendly voice names available for use.
		///
		/// this property will never return a null list, but it is possible this list may be empty
		/// </summary>
		public List<string> FriendlyVoiceNames
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
				 )]
            get
            {
                return mTextToSpeech.FriendlyVoiceNames;
            }
			 
        }

        public List<VoiceSettings> VoiceSettingsList
        {
            // Locks the instance but returns the settings list itself, so callers that edit it
            // change the shared settings.
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
                 )]
            get { return Settings.VoiceSettingsList; }
        }
		
		/// <summary>
		/// Gets or sets the name of the current TTS voice in use. You can use the VoiceNames
		/// property to get a list of voices that are available. Names that are not in that
		/// list are ignored.
		/// </summary>
		public string CurrentVoiceName
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
            get { return Settings.CurrentVoiceName; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
            set
            {
                // The call is ignored when the name equals the saved one or is not an installed
                // voice, so the settings never hold an unknown voice.
                if (value != Settings.CurrentVoiceName)
                {
                    List<string> voiceNames = VoiceNames;
                    if (voiceNames.IndexOf(value) != -1)
                    {
                        // The name is stored in both the settings object and the settings updater,
                        // and then persisted.
                        Settings.CurrentVoiceName = value;
                        SettingsUpdater.CurrentVoiceName = value;
                        Settings.Save();

                        // The announcement is skipped while text is being read aloud, because
                        // speakText would cancel that speech first. It also needs the
                        // speak-on-voice-change setting.
                        if (!mTextToSpeech.IsSpeaking && Settings.IsSpeakOnVoiceChangeEnabled)
                        {
                            string speakTextIfAvailableFormat = Resources.VOICE_CHANGED_DEFAULT_0;
                            // Voice attributes supply the culture used to find a language-specific
                            // announcement. Without attributes the default format is used.
                            VoiceAttributes attributes = mTextToSpeech.getAttributesForVoice(value);
                            
                            if (attributes != null)
                            {
                                // Looks for an announcement format for the voice culture, falling
                                // back to its neutral parent. If none exists the default format
                                // stays in use.
                                string voiceSpecificDesc = getInvariantCommonCultureResourceString(
                                    Resources.VOICE_CHANGED_TO_0, attributes.VoiceCulture);

                                if (!String.IsNullOrEmpty(voiceSpecificDesc))
                                    speakTextIfAvailableFormat = voiceSpecificDesc;
                            }

                            // The format receives the friendly voice name. No location URL is
                            // passed, so cleanup runs without source context.
                            speakText(
                                String.Format(speakTextIfAvailableFormat,
                                    mTextToSpeech.getFriendlyVoiceName(value)),
                                null
                                );
                        }

                        // Fires only after a name was accepted and saved, so rejected names raise
                        // nothing.
                        fireCurrentVoiceChanged();
                    }
                }
            }
		}


        /// <summary>
        /// Returns the text that is in the current document. Useful for saving to disk, etc
        /// </summary>
        public string CurrentDocumentText
        {
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
            get
            {
                // Returns an empty string rather than null when no document exists, so callers can
                // use the result directly.
                if (mCurrentDoc == null)
                    return String.Empty;

                return mCurrentDoc.Text;
            }
        }


        /// <summary>
        /// Finds the last text that was added to the current document. 
        /// </summary>
        public string CurrentDocumentLastTextAdded
        {
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
            get
            {
                // Likewise returns an empty string with no current document.
                if (mCurrentDoc == null)
                    return String.Empty;

                return mCurrentDoc.LastTextAdded;
            }
        }


		/// <summary>
		/// Gets or sets a playlist name that all converted text will go to
		/// </summary>
		public PlayList CurrentPlayListName
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			get
			{
				// A new PlayList is built from settings on every read, so changing the returned
				// object does not change the setting.
				return new PlayList(Settings.CurrentPlayList, Settings.CurrentPlayListType);
			}
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			set
			{
				// Only a change of name or type saves the settings, tells the exporter and raises
				// the event.
				if (value.Name != Settings.CurrentPlayList ||
					value.Type != Settings.CurrentPlayListType)
				{
					Settings.CurrentPlayList = value.Name;
					Settings.CurrentPlayListType = value.Type;
					Settings.Save();

					// The exporter learns the playlist here and again whenever
					// prepareTrackExporter creates a new exporter.
					mTrackExporter.setCurrentPlayList(value);
					
					firePlayListChanged();
				}
			}
		}


		/// <summary>
		/// Returns a list of PlayList objects representing the
		/// current set of Text2Go playlists available.
		/// </summary>

		public List<PlayList> Text2GoPlayListNames
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			get { return mTrackExporter.Text2GoPlayListNames; }
		}

	    
		/// <summary>
		/// Returns the status of the iTunes interface.
		/// </summary>

        public TrackExporterState ITunesCurrentState
    	{
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mTrackExporter.TrackExporterCurrentState; }
		}

		/// <summary>
		/// Provides access to the settings updater object, which can be used to
		/// interface with Text2Go settings.
		/// </summary>

        public Text2GoSettingsUpdater SettingsUpdater
    	{
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mSettingsUpdater; }
		}

		/// <summary>
		/// Provides direct access to the objects used internally by the server to store
		/// pending, successfully completed, and failed Text2GoDoc objects. Use with CAUTION!
		/// </summary>
		public AsyncListModel<Text2GoDoc> PendingDocuments
		{
			// Synchronized only for the read of the field; the list itself is returned and can be
			// changed by callers.
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			get { return mConversionList; }
		}

		public AsyncListModel<Text2GoDoc> CompletedDocuments
    	{
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mCompletedList; }
		}

		/// <summary>
		/// Always returns null.
		/// </summary>
		public Text2GoDoc MostRecentCompletedDocument
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return null; }
		}


		public AsyncListModel<Text2GoDoc> FailedDocuments
    	{
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mFailedList; }
		}

	
		/// <summary>
		/// Gets the license state of the server
		/// </summary>
		public Text2GoLicenseState LicenseState
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return mLicenseManager.GetLicenseState(); }
		}

		/// <summary>
		/// Gets whether or not the trial voice can be downloaded: the trial is active,
		/// the user is interested in it and it is not yet installed.
		///  </summary>
		public bool CanTrialVoiceBeDownloaded
    	{
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // False outside the trial or when the user declined the voice. Otherwise it is
                // true only while the trial voice is not yet installed.
                if (IsInTrialPeriod && Settings.IsUserInterestedInTrialVoice)
                    return !TrialVoiceManager.IsTrialVoiceInstalled;

                return false;
            }
		}

		/// <summary>
		/// Gets the number of days left in which the trial discount applies.
		///  </summary>
		public int DiscountDaysRemaining
    	{
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Example: after 4 trial days this returns 6 − 4 = 2; after 8 days Math.Max clamps
                // the result to 0.
                const int INITIAL_DISCOUNT_DAYS = 6;

                if (this.IsInTrialPeriod == false || Settings.IsUserInterestedInDiscount == false)
                    return 0;

                // The days counted are the trial days used so far, not the days remaining.
                return Math.Max(0, INITIAL_DISCOUNT_DAYS -
                    mLicenseManager.GetTrialDaysUsed());
            }
		}

     
        /// <summary>
        /// Returns the name of device that this file is going to get sent to
        ///  when it is converted are exported. If this device doesnt exist,
        /// or hasn't been discovered yet, this function will simply return
        /// an empty string instead.
        /// </summary>
		public string TargetDeviceName
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return mTrackExporter.TargetDeviceName;
			}


		}

		/// <summary>
		/// Returns whether or not text should be added to the TTS box
		/// when it is detected in the clipboard.
		/// </summary>
		public bool IsAutoAddFromClipboardEnabled
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			get	{ return mShouldAutoAddFromClipboard; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			set
			{
                // Only a real change of value stores it and raises the event.
                if (mShouldAutoAddFromClipboard != value)
                {
                    mShouldAutoAddFromClipboard = value;
                    fireIsAutoAddFromClipboardEnabledChanged();
                }
			}
		}

		/// <summary>
		/// Returns whether or not available text should  be automatically spoken after it has been
		/// converted.
		/// </summary>
		public bool IsAutoSpeakFromClipboardEnabled
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			get	{ return mShouldAutoSpeakFromClipboard; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			set
			{
                // Raises the same auto-add change event as IsAutoAddFromClipboardEnabled; there is
                // no separate event for auto-speak.
                if (mShouldAutoSpeakFromClipboard != value)
                {
                    mShouldAutoSpeakFromClipboard = value;
                    fireIsAutoAddFromClipboardEnabledChanged();
                }
			}
		}
		
		public bool IsInTrialPeriod
		{
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
				// Once the trial is forced expired this is false even without a licence, so the
				// trial voice and discount features turn off.
				return !IsLicensed && !mLicenseForceExpired;
            }
		}

        /// <summary>
        /// Returns a reference to the most recent Text2GoDoc object from the list of 
        /// EBook ready docs that need to be edited and/or confirmed
        /// </summary>
		public Text2GoDoc CurrentEBookDoc
    	{
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get 
			{
				// The head of mEBookDocs is the document shown for editing, and the one
				// RemoveAndProcessCurrentEBookDoc acts on.
				if ( mEBookDocs.Count > 0 )
					return mEBookDocs[0];
				return null;
			}
		}

		/// <summary>
		/// Returns all of the messages currently in the status
		/// message lists
		/// </summary>
		public List<StatusMessage> StatusMessages
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
				 )]
			get	{ return mStatusMessages; }
		}

		/// <summary>
		/// Gets fired whenever the UI frontends should refresh since the "current" doc has changed
		/// and needs displayed. In other words, whenever a new Text2GoDoc object
		/// that contains unread text is available.
		/// </summary>
		public event EventHandler CurrentDocChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mCurrentDocChanged += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mCurrentDocChanged -= value; }
		}

		/// <summary>
		/// Gets fired whenever the UI frontends should refresh since the current voice has changed.
		/// </summary>
		public event EventHandler CurrentVoiceChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mCurrentVoiceChanged += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mCurrentVoiceChanged -= value; }
		}

		/// <summary>
		/// Gets fired whenever the UI frontends should refresh since the current playlist has changed.
		/// </summary>
		public event EventHandler CurrentPlayListChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mPlayListChanged += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mPlayListChanged -= value; }
		}

		public event EventHandler PendingDocAdded
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add { mDocAdded += value; }

			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove { mDocAdded -= value; }
		}
	
		public event EventHandler EBookDocToEditAdded
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add { mEBookDocToEdit += value; }

			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove { mEBookDocToEdit -= value; }
		}
		
		public event EventHandler Text2AudioBegin
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mText2AudioBegin += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mText2AudioBegin -= value; }
		}

		public event EventHandler Text2AudioComplete
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mText2AudioComplete += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mText2AudioComplete -= value; }
		}
		
		public event EventHandler TrackExportBegin
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mTrackExportBegin += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mTrackExportBegin -= value; }
		}

		public event EventHandler TrackExportComplete
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mTrackExportComplete += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mTrackExportComplete -= value; }
		}

		public event EventHandler IsSpeakingChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mIsSpeakingChanged += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mIsSpeakingChanged -= value; }
		}

		public event EventHandler ITunesAvailibilityChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mITunesAvailabilityChanged += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mITunesAvailabilityChanged -= value; }
		}
		
		public event MoveDialogToFrontHandler MoveDialogToFront
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mMoveDialogToFront += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mMoveDialogToFront -= value; }
		}
		
		public event EventHandler IsAutoAddFromClipboardEnabledChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mIsAutoAddFromClipboardEnabledChanged += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mIsAutoAddFromClipboardEnabledChanged -= value; }
		}

		public event EventHandler PronUpdateStateChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mPronUpdateStateChanged += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mPronUpdateStateChanged -= value; }
		}

		public event EventHandler StatusMessageAdded
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add { mStatusMessageAdded += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove { mStatusMessageAdded -= value; }
		}

		public event Text2GoLib.ExplorerCommandHandler ExecuteExplorerCommand
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mExplorerCommand += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mExplorerCommand -= value; }
		}

		public event EventHandler ClipboardContentsChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			add	{ mClipboardContentsChanged += value; }
			
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
				 )]
			remove	{ mClipboardContentsChanged -= value; }
		}

		/// <summary>
		/// Adds text to the current document, creating the document if necessary.
		/// </summary>
		/// <param name="textToAdd"></param>
		/// <param name="locationUrl"></param>
		/// <param name="locationName"></param>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
        public bool addText(String textToAdd, String locationUrl, String locationName)
		{
			// CurrentDoc is read once. A new document is built only when none exists, and it
			// becomes current only if text was actually appended.
			Text2GoDoc doc = CurrentDoc;

			if (doc == null)
			{
				doc = new Text2GoDoc();
				// Ids come from a registry counter that keeps rising across runs. That is why
				// sorting by id restores queue order on restart.
				doc.Id = assignNewDocumentId();
				doc.LocationUrl = locationUrl;
				doc.LocationName = locationName;
				// The genre is taken from settings when the document is created; later genre
				// changes do not reach existing documents.
				doc.Genre = Settings.GenreName;

				// Artwork supplied before any text is attached here to the first document, and the
				// waiting copy is then cleared.
				if (!String.IsNullOrEmpty(mLastImageFilename))
				{
					addArtworkImage(doc, mLastImageFilename);
					clearPreviousImage();
				}

				// A web page capture is requested only when no artwork was attached, the document
				// has a source URL and the setting allows it. onImageCaptured later finds the
				// document by its id.
				if ( String.IsNullOrEmpty(doc.ArtworkFilename) && 
					 !String.IsNullOrEmpty(doc.LocationUrl) &&
					 Settings.UseWebPageImage == true )
				{
					WebImageGrabber.addWebPageToCapture(doc.Id, doc.LocationUrl,
						Settings.ArtworkWidth, Settings.ArtworkHeight);
				}
			}
			
			// If nothing is appended, a newly built document is dropped and CurrentDoc stays
			// unchanged.
			bool textAppended = doc.addText(textToAdd);

			if ( textAppended )
			{
                // apply any applicable rules
                TextImportRuleManager.Instance.processRules(RuleStage.PLAIN_TEXT_CONVERSION, doc);

				// saves the header info also, since this may have changed the anchor pos
				doc.serializeAll();

				// fires a changed message if we've already been working
				// on a doc, or assigns the new doc otherwise.
				if (CurrentDoc == null)
					CurrentDoc = doc;
				else
					fireCurrentDocChanged();
			}
			
			return textAppended;
		}

		/// <summary>
		/// Downloads an image and uses it as the artwork of the current document, or of the
		/// next document if there is none yet. Errors are ignored.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void addArtworkFromUrl(string imageUrl)
		{
			try
			{
				// Any artwork still waiting is discarded first, so only the most recent image is
				// kept.
				clearPreviousImage();

				// The image is saved under the fixed artwork name in the user app data folder. Its
				// extension comes from the URL after characters that are illegal in file names are
				// removed.
				string localProtoPath = Path.Combine(FileUtilities.UserAppDataPath,
					Path.ChangeExtension(Resources.ARTWORK_PROTO_FILENAME,
					FileUtilities.RemoveIllegalCharsFromFilename(Path.GetExtension(imageUrl))));

				WebRequest imageReq = WebRequest.Create(imageUrl);

				// Leaves quietly when no request could be created; the method never reports
				// failure to its caller.
				if (imageReq == null)
					return;

				// Copies in 32 KB chunks until Read returns zero. The using blocks close the
				// response stream and the file even when the copy throws.
				using (BinaryReader sourceReader = new BinaryReader(imageReq.GetResponse().GetResponseStream()))
				{
					using (FileStream destStream = File.Create(localProtoPath, 32768))
					{
						byte[] imageBits = new byte[32768];

						while (true)
						{
							int bytesRead = sourceReader.Read(imageBits, 0, imageBits.Length);
							if (bytesRead <= 0)
								break;
							destStream.Write(imageBits, 0, bytesRead);
						}
					}
				}

				// The image is kept for the next document. If a current document exists it is
				// attached now and the waiting copy is cleared.
				mLastImageFilename = localProtoPath;

				if (CurrentDoc != null)
				{
					addArtworkImage(CurrentDoc, mLastImageFilename);
					clearPreviousImage();
				}
			}
			catch {}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void addArtworkFromFilename(string srcImageFilename)
		{
			try
			{
				// Same flow as addArtworkFromUrl, except that the image is copied from a local
				// file and an earlier copy is overwritten. Any exception is swallowed.
				clearPreviousImage();

				string localProtoPath = Path.Combine(FileUtilities.UserAppDataPath,
					Path.ChangeExtension(Resources.ARTWORK_PROTO_FILENAME,
					FileUtilities.RemoveIllegalCharsFromFilename(Path.GetExtension(srcImageFilename))));

				File.Copy(srcImageFilename, localProtoPath, true);

				mLastImageFilename = localProtoPath;

				if (CurrentDoc != null)
				{
					addArtworkImage(CurrentDoc, mLastImageFilename);
					clearPreviousImage();
				}
			}
			catch {}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void clearLastText()
		{
			// Does nothing when there is no current document.
			if (CurrentDoc == null)
				return;

			CurrentDoc.clearLastText();

			// Removing the last text may leave the document empty. In that case the whole document
			// is cleared and its files are deleted.
			if (CurrentDoc.IsEmpty)
			{
				clear();
			}
			else
			{
				// saves the header info also, since this may have changed the anchor pos
				CurrentDoc.serializeData();

				// Only a document that still has text raises CurrentDocChanged here; clear raises
				// it through the setter otherwise.
				fireCurrentDocChanged();
			}
		}

		/// <summary>
		/// Clears the current docment
		/// </summary>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
        public void clear()
		{
			// Deletes the document's files, drops any waiting artwork and sets CurrentDoc to null,
			// which raises CurrentDocChanged. With no current document nothing happens.
			if (CurrentDoc != null)
			{
				CurrentDoc.deleteFromDisk(true);
				clearPreviousImage();
				CurrentDoc = null;
			}
		}

		/// <summary>
		/// Converts the current document to speech and adds it to the pending conversion
		/// list.
		/// </summary>
		
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void convertCurrentDoc()
		{
			// Null when there is no current document or the licence check fails; in either case
			// nothing is queued.
			Text2GoDoc oldDoc = getCurrentDocumentForConversion();
            if (oldDoc == null)
                return;
            
			initiateConversion(oldDoc);
			// Waiting artwork is discarded, so it cannot attach to the next document the user
			// starts.
			clearPreviousImage();
			
			// the document now belongs to the pending list. by assigning CurrentDoc
			// to null, it will not be clear()'ed later. CurrentDoc
			// will eventually be set to a new valid document when the user
			// adds more text.
			CurrentDoc = null;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public bool convertExistingDoc(Text2GoDoc docToConvert)
		{
			// cannot call deserializeAll() on a Text2GoDoc that is being reconverted, because the
			// anchors have already been changed.
			if (!docToConvert.deserializeData() || !docToConvert.IsValid)
				return false;

			// Also checks the licence, takes the document out of the completed or failed list and
			// resets it to NonProcessed. A null result means one of those steps refused.
			docToConvert = getExistingDocument(docToConvert);
			if (docToConvert == null)
				return false;

			// Queued like a new document, keeping any voice and playlist it already had.
			initiateConversion(docToConvert);
			return true;
		}
	
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
        public void recallExistingDoc(Text2GoDoc docToRecall)
		{
			// The recalled document replaces the current one after clear has deleted the old
			// current document from disk.
			docToRecall = getExistingDocument(docToRecall);
			if (docToRecall == null)
				return;

			clear();
			CurrentDoc = docToRecall;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void deleteExistingDocs(List<Text2GoDoc> docsToDelete)
		{
			// Documents are split by state: successfully converted ones leave the completed list,
			// and every other state leaves the failed list.
			List<Text2GoDoc> oldCompleteDocs = new List<Text2GoDoc>();
			List<Text2GoDoc> oldErrorDocs = new List<Text2GoDoc>();

			foreach (Text2GoDoc doc in docsToDelete)
			{
				if (doc.CurrentState == Text2GoDocState.ConvertedSuccessfully)
					oldCompleteDocs.Add(doc);
				else
					oldErrorDocs.Add(doc);

				doc.deleteFromDisk(false);
			}

			// Each list is changed once with the whole batch, and only when it has something to
			// remove.
			if (oldCompleteDocs.Count > 0)
				mCompletedList.RemoveRange(oldCompleteDocs);
			if (oldErrorDocs.Count > 0)
				mFailedList.RemoveRange(oldErrorDocs);
		}

		/// <summary>
		/// Cancels the currently active conversion / export process
		/// </summary>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void cancel()
		{
			// Only one stage can be active at a time. The flag lets the matching completion
			// handler mark the document canceled instead of failed or ready. If neither stage is
			// busy nothing happens.
			if (mTextFileConverter.IsSpeaking)
			{
				mShouldCancelProcessing = true;
				mTextFileConverter.cancel();
			}
			else if (mTrackExporter.IsImporting)
			{
				mShouldCancelProcessing = true;
				mTrackExporter.cancel();
			}
		}

		/// <summary>
		/// Speaks the requested text with the current voice.
		/// </summary>
		/// <param name="textToSpeak"></param>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void speakText(String textToSpeak, string locationUrl)
		{
			// Uses the current voice settings and always runs the text cleanup.
			speakText(CurrentVoiceSettings, locationUrl, textToSpeak, true);
		}

		/// <summary>
		/// Speaks the requested text, cancelling any ongoing speech first.
		/// This function allows you to override the current voice setting. Can cleanup the text first.
		/// </summary>
		/// <param name="textToSpeak"></param>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void speakText(VoiceSettings voiceSettings, string locationUrl, string textToSpeak,bool cleanupTextFirst)
		{
			// Ongoing speech is stopped first, so a new request always replaces the old one.
			cancelSpeaking();

			if (cleanupTextFirst == true)
			{
				// Cleanup rules come from the language of the requested voice, not the current
				// voice. Without transforms the text is spoken unchanged.
				LanguageTransforms langTransforms = GetLanguageTransformsForVoice(voiceSettings.Name);

				if (langTransforms != null)
					textToSpeak = langTransforms.PerformTextCleanup(voiceSettings.Name, locationUrl, textToSpeak, true);
      	        
				mTextToSpeech.speak(voiceSettings, textToSpeak, String.Empty);
			} 
			else
				mTextToSpeech.speak(voiceSettings, textToSpeak, String.Empty);
		}

		
		/// <summary>
		/// Forcibly cancels any ongoing TTS speech.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void cancelSpeaking()
		{
			// Cancels only when speaking, so calling it while idle does nothing.
			if (mTextToSpeech.IsSpeaking)
				mTextToSpeech.cancel();
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void PauseSpeaking()
		{
			mTextToSpeech.Pause();
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			)]
		public void ResumeSpeaking()
		{
			mTextToSpeech.Resume();
		}

		/// <summary>
		/// Returns the settings class for a given voice.
		/// </summary>
		/// <param name="voiceName"></param>
        [System.Runtime.CompilerServices.MethodImpl(
             System.Runtime.CompilerServices.MethodImplOptions.NoInlining
             )]
        public VoiceSettings getSettingsForVoice(string voiceName)
        {
            // Returns the saved settings for the voice, or fresh default settings when none are
            // saved. The fresh object is not added to the list, so changes to it are not stored.
            List<VoiceSettings> voiceSettingsList = Settings.VoiceSettingsList;
            foreach (VoiceSettings settings in voiceSettingsList)
                if (settings.Name == voiceName)
                    return settings;
            return new VoiceSettings(voiceName);
        }

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		public VoiceAttributes getAttributesForVoice(string voiceName)
		{
			return mTextToSpeech.getAttributesForVoice(voiceName);
		}

		/// <summary>
		/// Saves the header for a document to disk. Call after updating anchor pos and
		/// any other params.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		public void updateDocument(Text2GoDoc document, UpdateDocumentComponents what)
		{
			// The image list is saved whichever component is requested.
			document.SaveImageList();
			
			// AllComponents writes both header and body; HeaderComponent or BodyComponent writes
			// only one part.
			if ( what == UpdateDocumentComponents.AllComponents ||
				 what == UpdateDocumentComponents.HeaderComponent )
				document.serializeHeader();
			
			if ( what == UpdateDocumentComponents.AllComponents ||
				 what == UpdateDocumentComponents.BodyComponent )
				document.serializeData();
			
			// The current document and the current e-book document notify through
			// CurrentDocChanged. Any other document notifies the list matching its state, and
			// in-progress states go to the pending list.
			if ( document == CurrentDoc || document == CurrentEBookDoc)
				fireCurrentDocChanged();
			else
			{
				if (document.CurrentState == Text2GoDocState.ConvertedSuccessfully)
					mCompletedList.NotifyItemChanged(document);
				else if ( document.CurrentState == Text2GoDocState.ConversionCanceled ||
							document.CurrentState == Text2GoDocState.ConversionFailed )
					mFailedList.NotifyItemChanged(document);
				else
					mConversionList.NotifyItemChanged(document);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		public void shutDown()
		{
			// Order matters: downloads are cancelled before their e-book documents are deleted,
			// and the exporter is shut down before the application exits.
			cancelAllEBookDownloads();
			mTrackExporter.shutDown();
			deleteAllEBooksFromDisk();
			Application.Exit();
		}

		/// <summary>
		/// Starts loading the previously completed and failed documents in the
		/// background. Only the first call has an effect.
		/// </summary>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		public void beginDocumentLoad()
		{
			// The check and the set happen under one lock, so two callers cannot both start the
			// load.
			lock (mDocumentLoadStarted)
			{
				if (mDocumentLoadStarted.IsTrue)
					return;
				mDocumentLoadStarted.IsTrue = true;
			}
			// BeginInvoke runs initCollections on a thread-pool thread. The callback ends the call
			// and logs any exception.
			mDocumentLoader.BeginInvoke(
				new AsyncCallback(onBeginDocumentLoadEnd), null
				);
		}

		/// <summary>
		/// Determines whether the dialog named dialogName is open already, moving its
		/// window to the foreground if it is, or registering it if it is not.
		/// </summary>
		/// <returns> If open returns false, otherwise registers the dialog and returns true.
		/// </returns>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		public bool openDialog(string dialogName)
		{
			// A second request for an open dialog brings that dialog to the front and returns
			// false, so the caller does not open another.
			if (mOpenDialogs.Contains(dialogName))
			{
				fireMoveDialogToFront(dialogName);
				return false;
			}
			else
			{
				mOpenDialogs.Add(dialogName);
				return true;
			}
		}

		/// <summary>
		/// Unregisters a dialog once it's been closed.
		/// </summary>
		/// <param name="dialogName"></param>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		public void closeDialog(string dialogName)
		{
			// Removing a name that is not listed does nothing.
			mOpenDialogs.Remove(dialogName);
		}

		/// <summary>
		/// Creates a new playlist and returns details on the newly created playlist.
		/// </summary>
		/// <param name="newPlayList"></param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		public PlayList createNewPlayList(PlayList newPlayList)
		{
			return mTrackExporter.createNewPlayList(newPlayList);
		}
		
		/// <summary>
		/// Returns a LanguageTransforms object with the text cleanup rules and filters
		/// for the language of a given voice.
		/// </summary>

		/// <param name="voiceName">The name of the voice to return transformation rules for
		/// </param>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LanguageTransforms GetLanguageTransformsForVoice(String voiceName)
        {
            // Keys are lower-case neutral culture names. Voices without attributes or without a
            // neutral culture use the English default. Example: an en-GB voice maps to key en and
            // shares transforms with every English voice.
            string neutralCultureString = @"en"; // default to english

            VoiceAttributes attributes = getAttributesForVoice(voiceName);
            if (attributes != null)
            {
                CultureInfo neutralCulture = attributes.NeutralVoiceCulture;
                if (neutralCulture != null)
                    neutralCultureString = neutralCulture.Name.ToLower();
            }

            LanguageTransforms langTransforms;
            
            // Created once per language. The server and path come from machine registry values and
            // fall back to defaults under the common app data folder.
            if (!mLanguageTransforms.TryGetValue(neutralCultureString, out langTransforms))
            {
                // look up download path
                string webServer = RegistryUtilities.getText2GoLocalMachineRegistryString(
                    ApplicationInterface.PRON_UPDATE_WEB_SERVER_KEY);
                
                if (String.IsNullOrEmpty(webServer))
                    webServer = Path.Combine(
                        FileUtilities.CommonAppDataPath, Resources.PRON_UPDATE_DEFAULT_WEB_SERVER);

                string webDownloadPath = RegistryUtilities.getText2GoLocalMachineRegistryString(
                    ApplicationInterface.PRON_UPDATE_WEB_PATH_KEY);

                if (String.IsNullOrEmpty(webDownloadPath))
                    webDownloadPath = Path.Combine(
                        FileUtilities.CommonAppDataPath, Resources.PRON_UPDATE_DEFAULT_WEB_PATH);

                // The text file converter is passed in along with the shared settings updater.
                langTransforms = new LanguageTransforms(
                    mSettingsUpdater, webServer, webDownloadPath,
                    neutralCultureString, mTextFileConverter);

                // Download state changes are forwarded as PronUpdateStateChanged, and Status
                // reports the first manager that is active.
                langTransforms.DownloadManager.UpdateStateChanged +=
                    new EventHandler(onTransformDownloadManagerStateChanged);

                mLanguageTransforms[neutralCultureString] = langTransforms;
            }
            
            return langTransforms;
        }

        /// <summary>
        /// Used to register and validate Text2Go license keys.
        /// </summary>
        /// <param name="licenseKey">The license key to validate.</param>
        /// <returns>True if the license key was accepted, false otherwise.</returns>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
        public bool RegisterLicense(string licenseKey)
        {
            // Only installs a licence. A forced expiry flag already set in this run stays set even
            // if the key is accepted.
            return mLicenseManager.TryInstallLicense(licenseKey);
        }

		/// <summary>
		/// Registers an Ivona voice license with the local machine.
		/// </summary>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		public bool RegisterIvonaVoiceLicense(string licenseKey)
		{
			return RegistryUtilities.RegisterIvonaVoiceLicense(licenseKey);
		}


        /// <summary>
        /// Used to reset the license state primarily for debugging purposes.
        /// </summary>
        /// <param name="resetTrial">If true, resets the trial.</param>
        /// <param name="clearLicense">If true, clears any registered license.</param>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
        public void ResetLicense(bool resetTrial, bool clearLicense)
        {
            mLicenseManager.ResetLicense(resetTrial, clearLicense);
        }

        /// <summary>
        /// Sends a skip message to the underlying TTS engine.
        /// </summary>
        /// <param name="direction">Direction to skip in.</param>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void Skip(SkipDirection direction)
		{
			// Passed straight to the live reader; file conversion is not affected.
			mTextToSpeech.Skip(direction);
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void LoadFiles(string[] filenames)
		{
			// Each file becomes a queued download. A file whose downloader cannot be created is
			// logged and skipped, and the rest are still queued.
			foreach (string filename in filenames)
			{
				try
				{
					mEBookDownloads.Add(new EBookDownloader(
						filename, Settings.EBookDownloadFolder));
				}
				catch (Exception ex)
				{
					EventLogUtilities.logException(EventLogSource.TEXT2GOSERVER, ex);
				}
			}
			// Starts the head of the queue unless a download is already running.
			checkForEBooks();
		}


		/// <summary>
		/// Called to process the current EBook doc. This doc would be the
		/// one causing the display of the UI.
		/// </summary>
	
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void ConvertCurrentEBookDoc()
		{
			// Queues the head of the e-book list for conversion, disposing its archive.
			RemoveAndProcessCurrentEBookDoc(true);
		}

		/// <summary>
		/// Called to discard the current EBook doc. This doc would be the
		/// one causing the display of the UI.
		/// </summary>
	
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void CancelCurrentEBookDoc()
		{
			// Discards the head of the e-book list, deleting its files.
			RemoveAndProcessCurrentEBookDoc(false);
		}

		/// <summary>
		/// Adds an error message to the status message list.
		/// </summary>
		/// <param name="message">Message to show.</param>

		[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddErrorStatusMessage(string message)
		{
			// The title is always the shared error title.
			AddStatusMessage(Resources.ERROR_TITLE, message, ToolTipIcon.Error);
		}

		/// <summary>
		/// Adds a status message to the end of the
		/// status message list.
		/// </summary>
		/// <param name="message">Message to show.</param>
		/// <param name="icon">Icon to show with the message.</param>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void AddStatusMessage(string title, string message, ToolTipIcon icon)
		{
			// Messages are appended at the end, while RemoveCurrentStatusMessage takes from the
			// front, so they are shown oldest first.
			mStatusMessages.Add(new StatusMessage(title, message, icon));
			fireStatusMessageAdded();
		}

		/// <summary>
		/// Removes the currently active status message from the status message
		/// list.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void RemoveCurrentStatusMessage()
		{
			// Calling it with an empty list does nothing.
			if (mStatusMessages.Count > 0)
				mStatusMessages.RemoveAt(0);
		}

		/// <summary>
		/// Causes a command to Text2GoExplorer to be broadcast to all
		/// subscribers.
		/// </summary>
		/// <param name="command">Command to send</param>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void SendExplorerCommand(ExplorerCommand command)
		{
			// The delegate is copied before firing, so subscriptions added or removed afterwards
			// do not change this broadcast.
			if (mExplorerCommand != null)
			{
				Text2GoLib.ExplorerCommandHandler h = mExplorerCommand;
				fireAsyncEvent(h, new object[] { this, 
					new ExplorerCommandEventArgs(command) });
			}
		}

		/// <summary>
		/// Notifies listeners that the clipboard contents have changed.
		/// </summary>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		public void NotifyClipboardContentsChanged()
		{
			fireClipboardContentsChanged();
		}

        // *** Private Methods Below ***

        /// <summary>
        /// Determines whether a license has been installed.
        /// </summary>
        private bool IsLicensed
        {
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mLicenseManager.HasLicense(); }
        }

		/// <summary>
		/// Builds the local path the user has data saved to on the current platform.
		/// </summary>
		private static string UserDataPath
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
				 )]
			get
			{
				// The folder is created on demand each time the path is read, so callers can write
				// to it without checking.
				string applicationDataPath =
					Path.Combine(FileUtilities.UserAppDataPath, Resources.USER_DATA_FOLDER);

				if (!Directory.Exists(applicationDataPath))
					Directory.CreateDirectory(applicationDataPath);

				return applicationDataPath;
			}
		}

		/// <summary>
		/// Returns the image grabber, registering for its capture events on first use.
		/// </summary>
		private ImageGrabber WebImageGrabber
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
				 )]
			get
			{
				// The subscription is added only when the grabber reference is first taken, so
				// captures are never handled twice.
				if (mImageGrabber == null)
				{
					mImageGrabber = ImageGrabber.Instance;
					mImageGrabber.ImageCaptureComplete +=
						new ImageGrabber.ImageCaptureCompleteEventHandler(onImageCaptured);
				}
				return mImageGrabber;
			}
		}

		/// <summary>
		/// Gets the global application settings.
		/// </summary>
		private static Text2GoSettings Settings
		{
			// Read through the settings provider on every access rather than cached, so every
			// caller sees the same settings object it supplies.
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
				 )]
			get { return AppConfig.SettingsProvider.GetInstance().GetSettings(); }
		}

		/// <summary>
		/// Gets the settings of the current voice.
		/// </summary>
		private VoiceSettings CurrentVoiceSettings
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
				 )]
			get { return getSettingsForVoice(CurrentVoiceName); }
		}

        /// <summary>
        /// Generates the next unique document id and stores it in the registry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
             System.Runtime.CompilerServices.MethodImplOptions.NoInlining
             )]
        private static int assignNewDocumentId()
        {
            // The per-user counter is preferred. When it is zero, the machine-wide base seeds it.
            // Example: a user value of 0 and a machine base of 1000 give id 1001, which is stored
            // for the user so that the next call returns 1002.
            int docId = RegistryUtilities.getText2GoCurrentUserRegistryInt(Resources.DOCUMENT_ID_STR, 0);
            
            if (docId == 0)
                docId = RegistryUtilities.getText2GoLocalMachineRegistryInt(Resources.DOCUMENT_ID_BASE_STR, 0);
        
            docId++;

            RegistryUtilities.setText2GoCurrentUserRegistryInt(Resources.DOCUMENT_ID_STR, docId);

            return docId;
        }

		/// <summary>
		/// Cleans up anything registered on this object
		/// </summary>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		protected override void removeEventHandlersForTarget(object target)
		{
			// removeTargetEventHandler takes a ref EventHandler, so the MoveDialogToFront
			// delegate, which has another type, is handled separately below.
			removeTargetEventHandler(ref mCurrentDocChanged, target);
			removeTargetEventHandler(ref mCurrentVoiceChanged, target);
			removeTargetEventHandler(ref mPlayListChanged, target);
			removeTargetEventHandler(ref mDocAdded, target);
			removeTargetEventHandler(ref mEBookDocToEdit, target);
			removeTargetEventHandler(ref mText2AudioBegin, target);
			removeTargetEventHandler(ref mText2AudioComplete, target);
			removeTargetEventHandler(ref mTrackExportBegin, target);
			removeTargetEventHandler(ref mTrackExportComplete, target);
			removeTargetEventHandler(ref mIsSpeakingChanged, target);
			removeTargetEventHandler(ref mITunesAvailabilityChanged, target);
			removeTargetEventHandler(ref mIsAutoAddFromClipboardEnabledChanged, target);
			removeTargetEventHandler(ref mPronUpdateStateChanged, target);
			removeTargetEventHandler(ref mStatusMessageAdded, target);
			removeTargetEventHandler(ref mClipboardContentsChanged, target);

			if (mExplorerCommand != null)
				foreach (Delegate explorerHandler in mExplorerCommand.GetInvocationList())
					if (explorerHandler.Target == target)
						mExplorerCommand -= (Text2GoLib.ExplorerCommandHandler)explorerHandler;

			if (mMoveDialogToFront == null)
				return;

			// Every handler whose target is the departing object is removed. Subtracting inside
			// the loop works because the invocation list array was taken beforehand.
			Delegate[] handlers = mMoveDialogToFront.GetInvocationList();
			foreach (Delegate handler in handlers)
				if (handler.Target == target)
					mMoveDialogToFront -= (MoveDialogToFrontHandler)handler;
		}

		/// <summary>
		/// Loads the completed and failed docs inside of the user data directory
		/// that are not listed yet.
		/// </summary>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void initCollections()
		{
			// Ids already listed are gathered first, so documents concluded during this session
			// are not loaded twice.
			List<Text2GoDoc> completedDocs = mCompletedList.getItems();
			List<Text2GoDoc> failedDocs = mFailedList.getItems();

			List<int> oldCompletedIds = new List<int>(
				completedDocs.Count + failedDocs.Count);

			foreach (Text2GoDoc doc in completedDocs)
				oldCompletedIds.Add(doc.Id);

			foreach (Text2GoDoc doc in failedDocs)
				oldCompletedIds.Add(doc.Id);
			
			// Documents are handed over in batches of 20, so the lists fill gradually. Example: 45
			// completed headers give two adds of 20 during the scan and the remaining 5 after it.
			const int MAX_ITEMS = 20;
			
			List<Text2GoDoc> docList = new List<Text2GoDoc>(MAX_ITEMS);
			List<Text2GoDoc> errorDocs = new List<Text2GoDoc>(MAX_ITEMS);

			// Only each document's header is read here. Its data is read later on demand, for
			// example by getExistingDocument.
			string[] headerFiles = Directory.GetFiles(
                UserDataPath, Resources.DOCUMENT_HEADER_PATTERN, SearchOption.TopDirectoryOnly);
			
			foreach (string filename in headerFiles)
			{
				Text2GoDoc doc = new Text2GoDoc();
				// The header file name without its extension is the document's base pathname.
				string pathname = Path.ChangeExtension(filename, null);
				doc.DocumentPathname = pathname;

				if (doc.deserializeHeader() &&
					oldCompletedIds.Contains(doc.Id) == false)
				{
					// Failed and canceled documents go to the failed list; every other state
					// counts as completed.
					if (doc.CurrentState == Text2GoDocState.ConversionFailed ||
						doc.CurrentState == Text2GoDocState.ConversionCanceled)
					{
						errorDocs.Add(doc);

						if (errorDocs.Count == MAX_ITEMS)
						{
							mFailedList.AddRange(errorDocs);
							errorDocs.Clear();
						}
					}
					else
					{
						docList.Add(doc);

						if (docList.Count == MAX_ITEMS)
						{
							mCompletedList.AddRange(docList);
							docList.Clear();
						}
					}
				}
			}

			// Whatever is left below a full batch is added after the scan.
			mFailedList.AddRange(errorDocs);
			mCompletedList.AddRange(docList);
		}

		/// <summary>
		/// Loads the current and pending docs left in the application data directory
		/// and resumes their conversion.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void loadPendingDocuments()
		{
			// Pending headers are read from the app data folder, where initiateConversion puts
			// documents, not from the user data folder that holds concluded ones.
			string[] headerFiles = Directory.GetFiles(
				FileUtilities.UserAppDataPath, Resources.PENDING_DOCUMENT_HEADER_PATTERN, SearchOption.TopDirectoryOnly);

			foreach (string filename in headerFiles)
			{
				Text2GoDoc doc = new Text2GoDoc();
				string pathname = Path.ChangeExtension(filename, null);
				// The comparison is made before the pathname is assigned. A fresh Text2GoDoc's
				// starting pathname matches only the file holding the current document, which is
				// restored as CurrentDoc instead of being queued.
				bool isCurrentDoc = doc.DocumentPathname == pathname;
				doc.DocumentPathname = pathname;

				// Header and data are both read. A document whose files cannot be read is skipped
				// and its files stay on disk.
				if (doc.deserializeAll())
				{
					if (isCurrentDoc)
					{
						// The restored current document goes back to NonProcessed, so it can be
						// converted again later.
						doc.CurrentState = Text2GoDocState.NonProcessed;
						CurrentDoc = doc;
					}
					else
					{
						// restart whatever was interrupted
						if (doc.CurrentState == Text2GoDocState.TextToWaveConversionInProgress)
							doc.CurrentState = Text2GoDocState.NonProcessed;
						else if (doc.CurrentState == Text2GoDocState.WaveToItunesConversionInProgress)
							doc.CurrentState = Text2GoDocState.ReadyForConversion;

						// Documents that had already been canceled or failed are concluded
						// straight into the failed list instead of being queued.
						if (doc.CurrentState == Text2GoDocState.ConversionCanceled ||
							doc.CurrentState == Text2GoDocState.ConversionFailed)
							concludeDocAsyncListState(doc, doc.CurrentState);
						else
							mConversionList.Add(doc);
					}
				}
			}

			// Sorted by id so the oldest job is converted first, since ids only ever increase.
			mConversionList.Sort(new Comparison<Text2GoDoc>(compareDocumentIds));
			beginNextConversion();
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private static int compareDocumentIds(Text2GoDoc first, Text2GoDoc second)
		{
			// Orders documents by ascending id, returning −1, 0 or 1.
			if (first.Id == second.Id)
				return 0;
			if (first.Id < second.Id)
				return -1;
			return 1;
		}

		/// <summary>
		/// Completes the asynchronous document load, logging any error.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void onBeginDocumentLoadEnd(IAsyncResult result)
		{
			try
			{
				// EndInvoke rethrows any exception from initCollections. It is logged so the
				// background failure is not lost.
				mDocumentLoader.EndInvoke(result);
			}
			catch (Exception ex)
			{
				EventLogUtilities.logException(EventLogSource.TEXT2GOSERVER, ex);
			}
		}

		/// <summary>
		/// Starts exporting or converting the next pending document, unless a
		/// document is being processed already. Exports take priority.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void beginNextConversion()
		{
			// One document at a time: nothing starts while mProcessingDoc is set.
			if (IsProcessing == true)
				return;

			// Both passes below work on the list returned here.
			List<Text2GoDoc> pendingItems = mConversionList.getItems();

			// First pass: documents whose audio is finished are exported when the exporter is
			// available. Exports therefore go ahead of rendering new text.
			foreach (Text2GoDoc pendingDoc in pendingItems)
			{
				if (pendingDoc.CurrentState == Text2GoDocState.ReadyForConversion && mTrackExporter.IsAvailable)
				{
					mProcessingDoc = pendingDoc;
					try
					{
						// If the export cannot start, the document is concluded as failed,
						// mProcessingDoc is cleared, and the loop goes on to look for another
						// document.
						beginItunesConversion();
						return;
					}
					catch (Exception ex)
					{
						EventLogUtilities.logException(EventLogSource.TEXT2GOSERVER, ex);
						concludeDocState(Text2GoDocState.ConversionFailed);
					}
				}
			}
			
			// Second pass: the first NonProcessed document is rendered to audio. Documents that
			// are no longer valid are removed from the queue and deleted instead.
			foreach (Text2GoDoc pendingDoc in pendingItems)
			{
				if (pendingDoc.CurrentState == Text2GoDocState.NonProcessed)
				{
					if (!pendingDoc.IsValid)
					{
						destroyConversionContext(pendingDoc);
						pendingDoc.deleteFromDisk(true);
					}
					else
					{
						mProcessingDoc = pendingDoc;
						try
						{
							// Returns right after starting, leaving mProcessingDoc set until the
							// converter reports completion.
							beginTTSConversion();
							return;
						}
						catch (Exception ex)
						{
							EventLogUtilities.logException(EventLogSource.TEXT2GOSERVER, ex);
							concludeDocState(Text2GoDocState.ConversionFailed);
						}
					}
				}
			}
		}

		/// <summary>
		/// Generates a WAV file out of the text of the document that is being processed.
		/// </summary>

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			)]
		private void beginTTSConversion()
		{
			Text2GoDoc doc = ProcessingDocument;

			// The state change is published before rendering starts, so list views show progress.
			doc.CurrentState = Text2GoDocState.TextToWaveConversionInProgress;
			mConversionList.NotifyItemChanged(doc);

			// A document without a voice uses the current voice at conversion time.
			if (doc.Voice == null)
				doc.Voice = CurrentVoiceSettings;
			
			LanguageTransforms langTransforms =
				GetLanguageTransformsForVoice(doc.Voice.Name);
						
			// Each chapter becomes its own entry so that chapter boundaries are kept; without
			// chapters the whole text is a single entry. Each entry is cleaned by the voice's
			// language transforms when they exist, then passed through the pre-convert rules.
			List<string> ttsText = new List<string>();

			// If we have chapters in the Text2GoDoc object, we'll need to pass them
			// individually to the TTS Engine to maintain the specified chapter layout.

			if (doc.ChapterCount > 0)
			{
				foreach (Text2GoDocChapter chapter in doc.Chapters)
				{
					ttsText.Add(TextImportRuleManager.Instance.processPreConvertRules(
						langTransforms != null ?
						langTransforms.PerformTextCleanup(doc.Voice.Name,
						doc.LocationUrl, chapter.PlainText, true) : chapter.PlainText));
				}
			}
			else
				ttsText.Add(TextImportRuleManager.Instance.processPreConvertRules(
					langTransforms != null ?
					langTransforms.PerformTextCleanup(doc.Voice.Name,
					doc.LocationUrl, doc.Text, true) : doc.Text));
			
            // True only when a target playlist exists and its type is the local device type. The
            // value is passed to the converter.
            bool isLocalDevice = (doc.TargetPlayList != null && (doc.TargetPlayList.Type == PlayListType.LOCAL_DEVICE_TEXT2GO));

            // Rendering runs on the converter. onText2AudioComplete continues the pipeline once it
            // finishes.
            mTextFileConverter.speak(
				doc.Voice, ttsText,
				doc.AudioWaveFilename,
				isLocalDevice);
		}

		/// <summary>
		/// Called when text has started converting to speech.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void onText2AudioBegin(object sender, EventArgs e)
		{
			// Frontends learn through this event that rendering has started.
			fireText2GoAudioBegin();
		}
		
		/// <summary>
		/// Called when the TTS converter reports progress.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void onText2AudioProgressChanged(object sender, EventArgs e)
		{
			// Progress is reported through PronUpdateStateChanged, the same event used for
			// resource downloads and e-book downloads.
			fireSpeedPitchManagerStateChanged();
		}

		/// <summary>
		/// Callback executed when the converter completes.
		/// Marks the doc ready for export if successful.
		/// </summary>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void onText2AudioComplete(object sender, EventArgs e)
		{
			// A pending cancel takes precedence over the result. Success leaves the document
			// queued as ReadyForConversion, and failure concludes it.
			Text2GoDoc doc = ProcessingDocument;
			
			if (mShouldCancelProcessing)
			{
				mShouldCancelProcessing = false;
				concludeDocState(Text2GoDocState.ConversionCanceled);
			}
			else if (mTextFileConverter.ConversionResult)
			{
				doc.CurrentState = Text2GoDocState.ReadyForConversion;
				mConversionList.NotifyItemChanged(doc);
			}
			else
			{
				concludeDocState(Text2GoDocState.ConversionFailed);
			}

			fireText2GoAudioComplete();
			// The slot is cleared before beginNextConversion runs, so its first pass can pick up
			// this same document for export.
			mProcessingDoc = null;
			beginNextConversion();
		}

		/// <summary>
		/// Called when the spoken playback begins, pauses, resumes or completes.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void onText2AudioPlaybackEvent(object sender, EventArgs e)
		{
			// Frontends re-read IsSpeaking and IsPaused when this fires.
			fireIsSpeakingChanged();
		}
		
		/// <summary>
		/// Starts exporting the text as an iTunes channel
		/// </summary>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void beginItunesConversion()
		{
			Text2GoDoc doc = ProcessingDocument;

			// The state is published before the export starts, so list views show progress.
			doc.CurrentState = Text2GoDocState.WaveToItunesConversionInProgress;
			mConversionList.NotifyItemChanged(doc);

			// Chapter positions come from the file converter's most recent rendering.
			mTrackExporter.exportTrack(
				doc.AudioWaveFilename, mTextFileConverter.ChapterPositions, doc);
        
			fireTrackExportBegin();
		}

		/// <summary>
		/// Called when an export completes.
		/// </summary>
		
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void onItunesComplete(object sender, EventArgs e)
		{            
            // A pending cancel concludes the document as canceled, and only that case resets the
            // flag.
            if (mShouldCancelProcessing)
			{
				mShouldCancelProcessing = false;
				concludeDocState(Text2GoDocState.ConversionCanceled);
			}
			else
			{
				// The document counts as exported only if it is still in the export in-progress
				// state. Any other state means the export did not finish, and the document is
				// concluded as failed.
				Text2GoDoc doc = ProcessingDocument;
				destroyConversionContext(doc);
				concludeDocAsyncListState(doc,
					doc.CurrentState == Text2GoDocState.WaveToItunesConversionInProgress ?
					Text2GoDocState.ConvertedSuccessfully : Text2GoDocState.ConversionFailed);
			}

			// Raised whatever the outcome, before the queue moves on.
			fireTrackExportComplete();
			beginNextConversion();
		}

		/// <summary>
		/// Removes the current doc from the conversion list and sets the doc
		/// to the given state. Moves the doc to the complete or failed list
		/// depending on the state parameter.
		/// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
             System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
             System.Runtime.CompilerServices.MethodImplOptions.Synchronized
             )]
        private void concludeDocState(Text2GoDocState state)
		{
			// Does nothing when no document is processing. Otherwise any pending web page capture
			// is cancelled for documents with a source URL, because the document is leaving the
			// queue.
			Text2GoDoc doc = ProcessingDocument;
			
            if (doc != null)
			{
				destroyConversionContext(doc);

				if (!String.IsNullOrEmpty(doc.LocationUrl))
					WebImageGrabber.cancelWebPageCapture(doc.Id);

				concludeDocAsyncListState(doc, state);
			}
		}

		/// <summary>
		/// Removes a doc from the conversion list and clears the processing doc.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void destroyConversionContext(Text2GoDoc doc)
		{
			// Clears the processing slot whichever document is passed in.
			mConversionList.Remove(doc);
			mProcessingDoc = null;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void onItunesAvailabilityChanged(object sender, EventArgs e)
		{
            // Frontends are told first; queued exports are restarted only below.
            fireItunesAvailabilityChanged();

            // Once the exporter is immediately available, queued documents with finished audio can
            // start exporting.
            if (mTrackExporter.IsAvailableImmediately)
                beginNextConversion();

		}
		
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireMoveDialogToFront(string dialogName)
		{
			// Each fire helper copies the delegate and passes it to fireAsyncEvent with this
			// server as sender. Nothing is raised when there are no subscribers.
			if (mMoveDialogToFront != null)
			{
				MoveDialogToFrontHandler h = mMoveDialogToFront;
				fireAsyncEvent(h, new object[] { this, 
					new MoveDialogToFrontEventArgs(dialogName) });
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireCurrentVoiceChanged()
		{
			// Same pattern for CurrentVoiceChanged.
			if (mCurrentVoiceChanged != null)
			{
				EventHandler h = mCurrentVoiceChanged;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireCurrentDocChanged()
		{
			// Same pattern for CurrentDocChanged.
			if (mCurrentDocChanged != null)
			{
				EventHandler h = mCurrentDocChanged;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireText2GoAudioComplete()
		{
			if (mText2AudioComplete != null)
			{
				EventHandler h = mText2AudioComplete;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void firePlayListChanged()
		{
			if (mPlayListChanged != null)
			{
				EventHandler h = mPlayListChanged;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void firePendingDocAdded()
		{
			if (mDocAdded != null)
			{
				EventHandler h = mDocAdded;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireEBookDocAdded()
		{
			if (mEBookDocToEdit != null)
			{
				EventHandler h = mEBookDocToEdit;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireText2GoAudioBegin()
		{
			if (mText2AudioBegin != null)
			{
				EventHandler h = mText2AudioBegin;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireTrackExportComplete()
		{
			if (mTrackExportComplete != null)
			{
				EventHandler h = mTrackExportComplete;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireTrackExportBegin()
		{
			if (mTrackExportBegin != null)
			{
				EventHandler h = mTrackExportBegin;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireIsSpeakingChanged()
		{
			if (mIsSpeakingChanged != null)
			{
				EventHandler h = mIsSpeakingChanged;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireStatusMessageAdded()
		{
			if (mStatusMessageAdded != null)
			{
				EventHandler h = mStatusMessageAdded;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireItunesAvailabilityChanged()
		{
			if (mITunesAvailabilityChanged != null)
			{
				EventHandler h = mITunesAvailabilityChanged;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireIsAutoAddFromClipboardEnabledChanged()
		{
			if (mIsAutoAddFromClipboardEnabledChanged != null)
			{
				EventHandler h = mIsAutoAddFromClipboardEnabledChanged;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireSpeedPitchManagerStateChanged()
		{
			// Raises PronUpdateStateChanged. Converter progress, pronunciation download state and
			// e-book download progress all share this event.
			if (mPronUpdateStateChanged != null)
			{
				EventHandler h = mPronUpdateStateChanged;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining |
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized
			 )]
		private void fireClipboardContentsChanged()
		{
			if (mClipboardContentsChanged != null)
			{
				EventHandler h = mClipboardContentsChanged;
				fireAsyncEvent(h, new object[] { this, EventArgs.Empty });
			}
		}

		/// <summary>
		/// Called to move a doc to the user data directory and place it in the complete or fail
		/// list.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void concludeDocAsyncListState(Text2GoDoc doc, Text2GoDocState state)
		{
			// The intermediate audio file is removed before the document moves, whatever its final
			// state.
			FileUtilities.deleteFile(doc.AudioWaveFilename);

			doc.CurrentState = state;
			// The document moves from the app data folder to the user data folder, where
			// initCollections finds it on the next load. Its header is rewritten with the final
			// state.
			doc.rename(Path.Combine(UserDataPath, doc.Filename));
			doc.serializeHeader();

			if (doc.CurrentState == Text2GoDocState.ConversionCanceled ||
				doc.CurrentState == Text2GoDocState.ConversionFailed)
			{
				// Only failures add an error message; cancellations go to the failed list
				// silently.
				if (doc.CurrentState == Text2GoDocState.ConversionFailed)
					AddErrorStatusMessage(String.Format(Resources.EXPORT_FAILED_0, doc.Title));

				mFailedList.Add(doc);
			}
			else
			{
				mCompletedList.Add(doc);
			}
		}

		/// <summary>
		/// Removes all files matching the temp file pattern from the application data directory.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void clearTempDirectory()
		{
			// Only the top level of the app data folder is searched; nothing is deleted when no
			// file matches.
			string[] tempFiles = Directory.GetFiles(
				FileUtilities.UserAppDataPath, Resources.TEMP_FILE_PATTERN, SearchOption.TopDirectoryOnly);

			if (tempFiles.Length > 0)
			{
				List<string> filesToDelete = new List<string>(tempFiles);
				FileUtilities.deleteFiles(filesToDelete);
			}
		}

		/// <summary>
		/// Adds a document to the pending conversion list and starts converting if idle.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void initiateConversion(Text2GoDoc doc)
		{
			// Voice and playlist are fixed when the job is queued, so later changes to the current
			// voice or playlist do not affect it.
			if (doc.Voice == null)
				doc.Voice = CurrentVoiceSettings;

			if (doc.IsTargetPlayListEmpty)
				doc.TargetPlayList = CurrentPlayListName;

			// Moving the files into the app data folder lets loadPendingDocuments find the job
			// again after a restart.
			doc.rename(Path.Combine(FileUtilities.UserAppDataPath, doc.Filename));
			doc.serializeHeader();

			// The job is queued at the end and announced, then started at once if nothing else is
			// processing.
			PendingDocuments.Add(doc);
			firePendingDocAdded();
			beginNextConversion();
		}

		/// <summary>
		/// Takes a completed or failed document out of its list so it can be converted again.
		/// </summary>
		/// <returns>The document, or null if unlicensed or the data cannot be read.</returns>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private Text2GoDoc getExistingDocument(Text2GoDoc doc)
		{
			// An expired trial returns null here, so documents are not converted again without a
			// licence.
			if (!ensureLicensed())
				return null;

			if (!doc.deserializeData())
				return null;

			// The list is chosen by state, matching the split in deleteExistingDocs.
			if (doc.CurrentState == Text2GoDocState.ConvertedSuccessfully)
				mCompletedList.Remove(doc);
			else
				mFailedList.Remove(doc);

			// Reset so beginNextConversion treats it as new text. The stored track id is zeroed
			// because the document will be exported again.
			doc.CurrentState = Text2GoDocState.NonProcessed;
			doc.ITunesTrackDatabaseId = 0;
			return doc;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void onTransformDownloadManagerStateChanged(object sender, EventArgs e)
		{
			fireSpeedPitchManagerStateChanged();
		}

		/// <summary>
		/// Starts downloading the next EBook in the queue, or opens it right away
		/// if it is already present.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void checkForEBooks()
		{
			// Returns when the queue is empty or the head is still downloading.
			if (mEBookDownloads.Count == 0 || mEBookDownloads[0].IsBusy())
				return;

			EBookDownloader downloader = mEBookDownloads[0];

			// A file that is already local is opened right away. Concluding it calls back into
			// this method, so consecutive local files are opened one after another.
			if (downloader.IsDownloaded())
			{
				concludeEBookDownload(downloader, true);
				return;
			}

			// Handlers are attached only to a downloader that really downloads;
			// onEBookDownloadCompleted detaches them.
			downloader.DownloadCompleted += new System.ComponentModel.AsyncCompletedEventHandler(onEBookDownloadCompleted);
			downloader.DownloadProgressChanged += new DownloadProgressChangedEventHandler(onEBookDownloadProgressChanged);
			downloader.BeginDownload();
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void onEBookDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			fireSpeedPitchManagerStateChanged();
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void onEBookDownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			// The loop stops right after concluding, because concludeEBookDownload removes the
			// entry from the list being enumerated and continuing would throw.
			foreach (EBookDownloader downloader in mEBookDownloads)
			{
				if (downloader.IsSender(sender))
				{
					downloader.DownloadCompleted -= new System.ComponentModel.AsyncCompletedEventHandler(onEBookDownloadCompleted);
					downloader.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(onEBookDownloadProgressChanged);
					fireSpeedPitchManagerStateChanged();

					// Success requires no error and no cancellation. Otherwise the partial
					// download is deleted.
					bool succeeded = e.Error == null && !e.Cancelled;
					concludeEBookDownload(downloader, succeeded);
					break;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void concludeEBookDownload(EBookDownloader downloader, bool succeeded)
		{
			// The entry is removed before opening, so checkForEBooks can start the next queued
			// file once this one is handled.
			mEBookDownloads.Remove(downloader);

			if (succeeded)
				openEBook(downloader);
			else
				downloader.DeleteDownload();

			checkForEBooks();
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void cancelAllEBookDownloads()
		{
			foreach (EBookDownloader downloader in mEBookDownloads)
			{
				if (downloader.IsBusy())
				{
					// Completion is unsubscribed before cancelling, so the cancellation does not
					// conclude the download or start the next one.
					downloader.DownloadCompleted -= new System.ComponentModel.AsyncCompletedEventHandler(onEBookDownloadCompleted);
					downloader.CancelDownload();
				}
			}

			// Downloads that were not busy are dropped without being cancelled.
			mEBookDownloads.Clear();
		}

		/// <summary>
		/// Opens a downloaded EBook and creates a document for it, which is either
		/// shown for editing or queued for conversion depending on the preview setting.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void openEBook(EBookDownloader downloader)
		{
			BookContracts.BookArchive archive = null;
			try
			{
				// A null archive means the file could not be opened as a book; a message is added
				// and no document is created.
				archive = ArchiveFactory.OpenArchive(downloader.GetLocalFilename());

				if (archive == null)
				{
					AddErrorStatusMessage(String.Format(Resources.UNABLE_TO_OPEN_EBOOK_0, downloader.GetLocalFilename()));
					return;
				}

				Text2GoDoc doc = new Text2GoDoc();
				// The new id also names the document's files and keys any later web page capture.
				doc.Id = assignNewDocumentId();
				// Keeps the directory of the default pathname and replaces the file name with the
				// e-book name pattern for this id.
				doc.DocumentPathname = Path.Combine(
					Path.GetDirectoryName(doc.DocumentPathname),
					String.Format(Resources.EBOOK_DOCUMENT_NAME_0, doc.Id));
				doc.LocationUrl = downloader.GetSourceUrl();
				doc.LocationName = archive.Title;
				doc.Genre = Resources.EBOOK_GENRE;
				doc.Author = archive.Author;
				doc.Title = archive.Title;
				doc.Chapters = Text2GoDocChapter.CopyChapterList(archive.Chapters);
				doc.ImageList = new EBook.ImageEntryList(archive.ImageList);
				// When the archive has a cover image, the first image entry's href becomes the
				// artwork.
				doc.ArtworkFilename = archive.CoverImage != null ? archive.ImageList.ImageList[0].Href : String.Empty;
				// Everything is written to disk before the image list is unloaded below.
				doc.serializeAll();

				// Without artwork, the archive's cover page is captured as an image when the
				// setting allows. A page that is not HTML is first copied to a file with the HTML
				// copy extension, and that copy is used if copying succeeded.
				if (String.IsNullOrEmpty(doc.ArtworkFilename) && Settings.UseWebPageImage)
				{
					string coverPageUrl = archive.CoverPageUrl;

					if (!String.IsNullOrEmpty(coverPageUrl))
					{
						if (!coverPageUrl.ToLower().EndsWith(Resources.HTM_EXTENSION) &&
							!coverPageUrl.ToLower().EndsWith(Resources.HTML_EXTENSION))
						{
							string htmlCopy = Path.ChangeExtension(coverPageUrl, Resources.HTML_COPY_EXTENSION);
							if (FileUtilities.copyFile(coverPageUrl, htmlCopy))
								coverPageUrl = htmlCopy;
						}

						WebImageGrabber.addWebPageToCapture(doc.Id, coverPageUrl,
							Settings.ArtworkWidth, Settings.ArtworkHeight);
					}
				}

				doc.ImageList.UnloadImages();

				// The document and its archive are added together, keeping the two lists
				// index-aligned.
				mEBookDocs.Add(doc);
				mEBookArchives.Add(archive);
				archive = null;

				// hasChapters needs more than one chapter; a single chapter counts as none.
				bool hasChapters = doc.ChapterCount > 1;
				bool hasArtwork = !String.IsNullOrEmpty(doc.ArtworkFilename);

				// && binds before ||, so the preview opens when the mode is Always, or there are
				// not several chapters and the mode is not Never, or artwork is missing and the
				// mode is WhenIncomplete. Example: WhenIncomplete with five chapters and no
				// artwork previews; Never with one chapter and artwork queues at once.
				if (Settings.PreviewEBook == PreviewEBookMode.Always ||
					(!hasChapters && Settings.PreviewEBook != PreviewEBookMode.Never ||
					 !hasArtwork && Settings.PreviewEBook == PreviewEBookMode.WhenIncomplete))
				{
					fireEBookDocAdded();
				}
				else
				{
					// Without a preview the document is saved, and the head of the e-book list is
					// queued for conversion.
					updateDocument(doc, UpdateDocumentComponents.AllComponents);
					RemoveAndProcessCurrentEBookDoc(true);
				}
			}
			catch (Exception ex)
			{
				// Any failure while building the document becomes an error status message naming
				// the source and the exception text.
				AddErrorStatusMessage(String.Format(Resources.EBOOK_LOAD_FAILED_0_1, downloader.GetSourceUrl(), ex.Message));
				if (archive != null)
					archive.Dispose();
			}
		}

		/// <summary>
		/// Removes the current EBook doc and either queues it for conversion or deletes it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		public void RemoveAndProcessCurrentEBookDoc(bool process)
		{
			// Does nothing when no e-book document is waiting.
			if (mEBookDocs.Count == 0)
				return;

			// The archive is disposed whether the document is converted or discarded.
			BookContracts.BookArchive archive = mEBookArchives[0];
			mEBookArchives.RemoveAt(0);
			archive.Dispose();

			Text2GoDoc doc = mEBookDocs[0];
			mEBookDocs.RemoveAt(0);

			if (process)
			{
				// Converting hands the document's files to the pending queue.
				initiateConversion(doc);
				return;
			}

			// Discarding deletes the document's files.
			doc.deleteFromDisk(true);
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			 )]
		private void deleteAllEBooksFromDisk()
		{
			// Discards every e-book document still waiting for preview, deleting its files.
			while (CurrentEBookDoc != null)
				RemoveAndProcessCurrentEBookDoc(false);
		}

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void onImageCaptured(object sender, ImageCaptureCompleteEventArgs e)
		{
			// The image is fetched from the shared instance by document id. If no file exists the
			// capture is ignored.
			string capturedImageFile = ImageGrabber.Instance.getImageForWebPage(e.DocumentId);
			if (String.IsNullOrEmpty(capturedImageFile))
				return;

			// lookup the doc..
			Text2GoDoc doc = null;
			
			// Lookup order: current document, then current e-book document, then the pending,
			// completed and failed lists by id.
			if (CurrentDoc != null && CurrentDoc.Id == e.DocumentId)
				doc = CurrentDoc;
			else if (CurrentEBookDoc != null && CurrentEBookDoc.Id == e.DocumentId)
				doc = CurrentEBookDoc;
			else
			{
				doc = getDocumentById(mConversionList.getItems(), e.DocumentId);
				if (doc == null)
					doc = getDocumentById(mCompletedList.getItems(), e.DocumentId);
				if (doc == null)
					doc = getDocumentById(mFailedList.getItems(), e.DocumentId);
			}

			// Captures for unknown documents, or for documents that already have artwork, are
			// deleted so they do not pile up.
			if (doc == null || !String.IsNullOrEmpty(doc.ArtworkFilename))
			{
				FileUtilities.deleteFile(capturedImageFile);
				return;
			}

			string destinationImage;

			// Completed documents already live in the user data folder, so the image is moved next
			// to them. If the move fails the original path is kept.
			if (doc.CurrentState == Text2GoDocState.ConvertedSuccessfully)
			{
				destinationImage = Path.Combine(
					Path.GetDirectoryName(doc.DocumentPathname),
					Path.GetFileName(capturedImageFile));

				if (FileUtilities.moveFile(capturedImageFile, destinationImage))
					capturedImageFile = destinationImage;
			}

            string filename = Path.GetFileName(capturedImageFile);
            doc.ImageList.AddImageEntry(new EBook.ImageEntry(filename, capturedImageFile));
			doc.ArtworkFilename = filename;
			// Only the header is saved, and the owning list or frontend is notified through
			// updateDocument.
			updateDocument(doc, UpdateDocumentComponents.HeaderComponent);

			// Set the track thumbnail if this doc is already
			// converted and exported
			if (doc.CurrentState == Text2GoDocState.ConvertedSuccessfully)
				mTrackExporter.addDelayedWebPageImageToTrack(doc);

		}
		
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static Text2GoDoc getDocumentById(List<Text2GoDoc> docList, int docId)
		{
			// Linear search returning the first match, or null when no document has the id.
			foreach (Text2GoDoc doc in docList)
				if (doc.Id == docId)
					return doc;

			return null;
		}

		/// <summary>
		/// Resets mLastImageFilename to an empty string, and
		/// deletes the image from the hard disk if it is
		/// in the local application data directory. This is
		/// to prevent excessive clutter over time.
		/// </summary>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void clearPreviousImage()
		{
			// Acts only when an image is waiting. It then deletes every file in the app data
			// folder that matches the artwork name.
			if (!String.IsNullOrEmpty(mLastImageFilename))
			{
				mLastImageFilename = null;
				FileUtilities.deleteFilesInDirectory(
					FileUtilities.UserAppDataPath, Resources.ARTWORK_PROTO_FILENAME);
			}
		}

		/// <summary>
		/// Adds an artwork image to a Text2GoDoc document. Should be called when
		/// artwork downloads are complete.
		/// </summary>
		/// <param name="doc">Text2GoDoc to add this artwork image to</param>
		/// <param name="localArtworkImageFilename">The local filename of the downloaded image</param>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void addArtworkImage(Text2GoDoc doc, string localArtworkImageFilename)
		{
            // The image list entry keeps the full local path, while ArtworkFilename holds only the
            // file name. The header is saved and listeners are notified through updateDocument.
            string filename = Path.GetFileName(localArtworkImageFilename);
            doc.ImageList.AddImageEntry(new EBook.ImageEntry(filename, localArtworkImageFilename));
			doc.ArtworkFilename = filename;
            updateDocument(doc, UpdateDocumentComponents.HeaderComponent);

        }

		/// <summary>
		/// Grabs the current document for conversion, provided the trial or license allows it.
		/// </summary>
        /// <returns>A reference to the current document, or null if there is none or conversion is not allowed.</returns>
        [System.Runtime.CompilerServices.MethodImpl(
             System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Text2GoDoc getCurrentDocumentForConversion()
		{
			// The document is read before the licence check, which may set the forced expiry flag.
			Text2GoDoc oldDoc = CurrentDoc;

			if (!ensureLicensed())
				return null;

			return oldDoc;
		}

		/// <summary>
		/// Returns true if licensed or the trial has days left; otherwise marks the
		/// trial as expired and returns false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ensureLicensed()
		{
			// A licence passes immediately. Without one, zero or fewer remaining trial days set
			// the expiry flag; nothing in this class ever clears that flag.
			if (IsLicensed)
				return true;

			if (mLicenseManager.GetRemainingTrialDays() <= 0)
			{
				mLicenseForceExpired = true;
				return false;
			}

			return true;
		}

		/// <summary>
		/// (Re) Creates and initializes the track expoter object appropriately given the current
		/// operating system and runtime settings
		/// </summary>

		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void prepareTrackExporter()
		{
			// An existing exporter is kept when its type already matches the wanted configuration,
			// so saving unrelated settings does not rebuild it.
			if (mTrackExporter != null)
			{
				if (RegistryUtilities.IsItunesInstalled == true)
				{
					if (mSettingsUpdater.IsMP3OutputEnabled == true)
					{
						if (mTrackExporter is MultiExporter)
							return;
					}
					else if (mTrackExporter is iTunesTrackExporter)
						return;
				}
				else if (mTrackExporter is TrackExporter)
					return;
                    
				// Handlers are detached from the exporter being replaced, so it can no longer
				// drive the pipeline; an export still running on it keeps its completion handler,
				// so it concludes the processing document and the queue goes on with the new one.
				if (!mTrackExporter.IsImporting)
					mTrackExporter.TrackExportComplete -= new EventHandler(onItunesComplete);
				mTrackExporter.ExporterAvailibilityChanged -= new EventHandler(onItunesAvailabilityChanged);
			}

			// With the music app installed and MP3 output on, a MultiExporter wrapping an
			// iTunesTrackExporter and a TrackExporter is used. With the app installed and MP3 off,
			// an iTunesTrackExporter alone is used, and without the app a TrackExporter.
			if (RegistryUtilities.IsItunesInstalled)
			{
				if (mSettingsUpdater.IsMP3OutputEnabled)
				{
					List<TrackExporterBase> trackEx = new List<TrackExporterBase>(2);
					trackEx.Add(new iTunesTrackExporter());
					trackEx.Add(new TrackExporter());
					mTrackExporter = new MultiExporter(trackEx);
				}
				else
					mTrackExporter = new iTunesTrackExporter();
			}
			else
				mTrackExporter = new TrackExporter();
				
			// The new exporter receives the current playlist before its handlers are attached.
			mTrackExporter.setCurrentPlayList(CurrentPlayListName);

			mTrackExporter.TrackExportComplete += new EventHandler(onItunesComplete);
			mTrackExporter.ExporterAvailibilityChanged += new EventHandler(onItunesAvailabilityChanged);
		}

        /// <summary>
        /// Called when the settings updater has changed the voice
        /// outside of the normal settings dialog classes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Runtime.CompilerServices.MethodImpl(
             System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void onSettingsUpdaterForcedVoiceChange(object sender, EventArgs e)
		{
			// Lets frontends refresh the same way as after a voice change made through
			// CurrentVoiceName.
			fireCurrentVoiceChanged();
		}

		/// <summary>
		/// Called when the global app settings are about to be saved.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void onSettingsSaving(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Runs before the settings are written, so the exporter reflects the new MP3 and
			// install state.
			prepareTrackExporter();
		}

		/// <summary>
		/// Looks up a culture specific resource string, falling back to the parent
		/// neutral culture when there is none for the specific culture.
		/// </summary>
		/// <param name="resFormatStr">Format of the resource name, taking the culture name.</param>
        [System.Runtime.CompilerServices.MethodImpl(
             System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string getInvariantCommonCultureResourceString(string resFormatStr, CultureInfo culture)
		{
			// Builds a resource key from the format and the lower-case culture name, then replaces
			// every hyphen in the key with an underscore. Example: culture en-US gives en-us
			// inside the key, which becomes en_us; if no string exists, the neutral parent en is
			// tried next, and the walk ends once no neutral parent remains.
			while (culture != null)
			{
				string resString = String.Format(resFormatStr, culture.Name.ToLower());
				resString = resString.Replace('-', '_');

				string str = Text2GoServerLib.Properties.Resources.ResourceManager.GetString(resString);                
				if (!String.IsNullOrEmpty(str))
					return str;

				if (culture.Parent != null && culture.Parent.IsNeutralCulture)
					culture = culture.Parent;
				else
					culture = null;
			}

			// Null when no culture in the chain has the string; the caller then keeps its default
			// format.
			return null;
		}
	}
}
