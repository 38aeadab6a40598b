/*
 * Keeps an editable copy of every preference held by a Text2GoSettings target, so a settings
 * screen can change values without touching the stored ones until it commits. SetSettings attaches
 * the target and calls revert to fill the copy. Each property setter then stores the new value and
 * sets IsModified when it differs from the target, which fires ModifiedChanged once per change of
 * state. apply writes the copy back, calls Save and clears the flag, firing VoiceChanged and
 * HotKeysChanged only when those values actually changed; revert reloads the copy from the target.
 * Per-voice settings live in a list that keeps only non-default entries.
 */
using System;
using System.Collections.Generic;
using Text2GoLib;

namespace Text2GoServerLib
{
	/// <summary>
	/// Derives from ServerObject for fireAsyncEvent and removeTargetEventHandler, which the private
	/// notify methods and the connection-cut override rely on.
	/// </summary>
	public class Text2GoSettingsUpdater : ServerObject
	{
		#region Events
		/// <summary>
		/// Event handler for the IsModified event
		/// </summary>
		public event EventHandler ModifiedChanged;
				
		/// <summary>
		/// Event handler for the VoiceName event
		/// </summary>
		public event EventHandler VoiceChanged;

		/// <summary>
		/// Event handler for the hotkeys changed event
		/// </summary>
		public event EventHandler HotKeysChanged;
		#endregion

		#region Member Variables

		// flag indicating whether the current settings provided by the target differ 
		// from the values here
		private bool _isModified = false;
		/// <summary>
		/// The fields from here to _chapterSplitWordCount are the pending values. revert copies
		/// each one from _settings and apply copies each one back, so a new preference needs a
		/// field, a property, and a line in both methods.
		/// </summary>
		private string _currentVoiceName;
		private bool _speakOnVoiceChange;
		private bool _useWebPageImage;
		private int _artworkWidth;
		private int _artworkHeight;
		private string _defaultPlayListName;
		private string _genreName;
		private bool _deletePlayedTracks;
		private bool _isUserInterestedInTrialVoice;
		private bool _isUserInterestedInDiscount;
		private string _mp3OutputFolder;
		private uint _mp3AudioQuality;
		private bool _displayMp3FilesInExplorer;
		private bool _toolbarButtonsIconsOnly;
		private bool _isSoundEffectsEnabled;
		private string _successSoundFilename;
		private string _failureSoundFilename;
		private string _completeSoundFilename;
		private bool _isMp3OutputEnabled;
		private int _interwordPause;
		private bool _checkPronBeforeConvert;
		private bool _receivePronUpdates;
		private PronUpdateFrequency _checkForPronUpdates;
		private bool _sharePronUpdates;
		private bool _hasUserBeenAskedToSharePronUpdates;
		private string _pronUpdateEmailAddress;
		private string _pronUpdateId;
		private string _httpServerAddress;
		private bool _httpServerShowWin2000Error;
		private List<AppCommandHotKey> _hotKeyList;
		/// <summary>
		/// Not copied by apply or revert and never touches IsModified; its setter only fires
		/// HotKeysChanged.
		/// </summary>
		private bool _isHotKeyListDisabled;
		/// <summary>
		/// Starts as an empty list rather than null, and apply and revert leave it untouched, so it
		/// stays outside the commit and revert cycle.
		/// </summary>
		private List<AppCommandHotKey> _hotKeysFailedDuringLoad = new List<AppCommandHotKey>();
		private string _eBookDownloadFolder;
		private PreviewEBookMode _previewEBook;
		private int _chapterSplitWordCount;


		/// <summary>
		/// Null until SetSettings runs. Every setter, apply and revert dereference it, so using
		/// them before the updater is connected throws NullReferenceException.
		/// </summary>
		private Text2GoSettings _settings;
		/// <summary>
		/// Holds only voices whose settings differ from the defaults; getSettingsForVoice supplies
		/// defaults for every other name.
		/// </summary>
		private List<VoiceSettings> _voiceSettingsList;
		

		#endregion

		/// <summary>
		/// ctor.  The properties are set to match the target once it is connected
		/// </summary>
		public Text2GoSettingsUpdater( ) 
		{
		}


		#region Public Methods

		/// <summary>
		/// Used by the server to connect this updater to a Text2GoSettings target.
		/// </summary>
		/// <param name="settings">The global settings object</param>
		internal void SetSettings( Text2GoSettings settings )
		{
			// Assigned first because revert reads every value from it.
			_settings = settings;
			// Loads all pending values and clears IsModified, which fires ModifiedChanged only if
			// the flag was already set.
			revert();
		}
		#endregion


		#region Public Properties

		/// <summary>
		/// Returns true if any of the properties are modified.  (i.e. setter called,
		/// different from the target value, and save() has not yet been called.
		/// </summary>
		public bool IsModified
		{
			get { return _isModified; }
			set 
			{
				// The guard makes ModifiedChanged fire once per change of state. For example,
				// three edits in a row raise it only on the first edit, and a later apply raises
				// it once more when the flag returns to false.
				if( _isModified != value )
				{
					_isModified = value;
					notifySettingsModified( );
				}
			}
		}

		/// <summary>
		/// The current TTS voice to use
		/// </summary>
		public string CurrentVoiceName
		{
			get { return _currentVoiceName; }
			set 
			{ 
				_currentVoiceName = value;
				// Every setter below follows the same pattern. The value is stored even when it
				// equals the target's, and the flag is only ever set here, never cleared, so only
				// apply or revert returns IsModified to false.
				if( _currentVoiceName != _settings.CurrentVoiceName )
					IsModified = true;
			}
		}


		/// <summary>
		/// True to speak "Voice Changed" when changing the voice,
		/// false otherwise
		/// </summary>
		public bool IsSpeakOnVoiceChangeEnabled
		{
			get { return _speakOnVoiceChange; }
			set 
			{ 
				_speakOnVoiceChange = value;
				if( _speakOnVoiceChange != _settings.IsSpeakOnVoiceChangeEnabled  )
					IsModified = true;
			}
		}


		/// <summary>
		/// Whether to use display web page images 
		/// </summary>
		public bool UseWebPageImage
		{
			get { return _useWebPageImage; }
			set 
			{ 
				_useWebPageImage = value;
				if( _useWebPageImage != _settings.UseWebPageImage  )
					IsModified = true;
			}
		}


		/// <summary>
		/// The width of the artwork
		/// </summary>
		public int ArtworkWidth
		{
			get { return _artworkWidth; }
			set 
			{ 
				_artworkWidth = value;
				// With a stored width of 300, setting 400 sets the flag. Setting 300 again
				// afterwards leaves it set, because nothing in the setter clears it.
				if( _artworkWidth != _settings.ArtworkWidth  )
					IsModified = true;
			}
		}
		

		/// <summary>
		/// The Height of the artwork
		/// </summary>
		public int ArtworkHeight
		{
			get { return _artworkHeight; }
			set 
			{ 
				_artworkHeight = value;
				if( _artworkHeight != _settings.ArtworkHeight  )
					IsModified = true;
			}
		}


		/// <summary>
		/// The default iTunes play list name
		/// </summary>
		public string DefaultPlayListName
		{
			get { return _defaultPlayListName; }
			set 
			{ 
				_defaultPlayListName = value;
				if( _defaultPlayListName != _settings.DefaultPlayListName  )
					IsModified = true;
			}
		}


		/// <summary>
		/// The name to use as the iTunes Genre
		/// </summary>
		public string GenreName
		{
			get { return _genreName; }
			set 
			{ 
				_genreName = value;
				if( _genreName != _settings.GenreName  )
					IsModified = true;
			}
		}


		/// <summary>
		/// Whether MP3 file output is enabled
		/// </summary>
		public bool IsMP3OutputEnabled
		{
			get { return _isMp3OutputEnabled; }
			set 
			{ 
				_isMp3OutputEnabled = value;
				if( _isMp3OutputEnabled != _settings.IsMP3OutputEnabled  )
					IsModified = true;
			}
		}


		/// <summary>
		/// The folder to write MP3 files to
		/// </summary>
		public string MP3OutputFolder
		{
			get { return _mp3OutputFolder; }
			set 
			{ 
				_mp3OutputFolder = value;
				if( _mp3OutputFolder != _settings.Mp3OutputFolder  )
					IsModified = true;
			}
		}
		

		/// <summary>
		/// The MP3 Bit Rate to use for MP3 output
		/// </summary>
		public uint MP3AudioQuality
		{
			get { return _mp3AudioQuality; }
			set 
			{ 
				_mp3AudioQuality = value;
				if( _mp3AudioQuality != _settings.MP3AudioQuality  )
					IsModified = true;
			}
		}		


		/// <summary>
		/// Whether to explore to the folder after creating an MP# file on the disk
		/// </summary>
		public bool DisplayMp3FilesInExplorer
		{
			get { return _displayMp3FilesInExplorer; }
			set 
			{ 
				_displayMp3FilesInExplorer = value;
				if( _displayMp3FilesInExplorer != _settings.DisplayMp3FilesInExplorer  )
					IsModified = true;
			}
		}


		/// <summary>
		/// Whether to remove the iTunes track after getting the file out of iTunes
		/// </summary>
		public bool IsDeletePlayedTracksEnabled
		{
			get { return _deletePlayedTracks; }
			set 
			{ 
				_deletePlayedTracks = value;
				if( _deletePlayedTracks != _settings.IsDeletePlayedTracksEnabled  )
					IsModified = true;
			}
		}
		

		/// <summary>
		/// Used by the simple gui to indicate whether to display a simpler 
		/// "want ads" instead of empty space on the main dialog
		/// </summary>
		public bool IsUserInterestedInTrialVoice
		{
			get { return _isUserInterestedInTrialVoice; }
			set 
			{ 
				_isUserInterestedInTrialVoice = value;
				if( _isUserInterestedInTrialVoice != _settings.IsUserInterestedInTrialVoice  )
					IsModified = true;
			}
		}


		/// <summary>
		/// Used by the simple gui to indicate whether to display a simpler 
		/// "want ads" instead of empty space on the main dialog
		/// </summary>
		public bool IsUserInterestedInDiscount
		{
			get { return _isUserInterestedInDiscount; }
			set 
			{ 
				_isUserInterestedInDiscount = value;
				if( _isUserInterestedInDiscount != _settings.IsUserInterestedInDiscount  )
					IsModified = true;
			}
		}


		/// <summary>
		/// Setting for the simple gui to choose between icons only or icons and text
		/// </summary>
		public bool ToolbarButtonsIconsOnly
		{
			get { return _toolbarButtonsIconsOnly; }
			set 
			{ 
				_toolbarButtonsIconsOnly = value;

				if( _toolbarButtonsIconsOnly != _settings.ToolbarButtonsIconsOnly  )
					IsModified = true;
			}
		}


		/// <summary>
		/// Determines whether to play sound files on command completion
		/// </summary>
		public bool IsSoundEffectsEnabled
		{
			get { return _isSoundEffectsEnabled; }
			set 
			{ 
				_isSoundEffectsEnabled = value;

				if( _isSoundEffectsEnabled != _settings.IsSoundEffectsEnabled  )
					IsModified = true;
			}
		}


		/// <summary>
		/// The sound file to play on command success
		/// </summary>
		public string SuccessSoundFilename
		{
			get { return _successSoundFilename; }
			set 
			{ 
				_successSoundFilename = value;

				if( _successSoundFilename != _settings.SuccessSoundFilename  )
					IsModified = true;
			}
		}


		/// <summary>
		/// The sound file to play on command failure
		/// </summary>
		public string FailureSoundFilename
		{
			get { return _failureSoundFilename; }
			set 
			{ 
				_failureSoundFilename = value;

				if( _failureSoundFilename != _settings.FailureSoundFilename  )
					IsModified = true;
			}
		}


		/// <summary>
		/// The sound file to play on command completion.
		/// </summary>
		public string CompleteSoundFilename
		{
			get { return _completeSoundFilename; }
			set 
			{ 
				_completeSoundFilename = value;

				if( _completeSoundFilename != _settings.CompleteSoundFilename  )
					IsModified = true;
			}
		}


		/// <summary>
		/// Adds this number to the SAPI4 pause between each word in order to slow down
		/// the discussion slightly.
		/// </summary>
		public int InterwordPause
		{
			get { return _interwordPause; }
			set 
			{ 
				_interwordPause = value;

				if( _interwordPause != _settings.InterwordPause  )
					IsModified = true;
			}
		}


		/// <summary>
		/// Whether to check the pronunciation DB before doing a convert to audio
		/// </summary>
		public bool CheckPronBeforeConvert
		{
			get { return _checkPronBeforeConvert; }
			set 
			{ 
				_checkPronBeforeConvert = value;

				if( _checkPronBeforeConvert != _settings.CheckPronBeforeConvert  )
					IsModified = true;
			}
		}


		/// <summary>
		/// Whether to receive pronunciation updates
		/// </summary>
		public bool ReceivePronUpdates
		{
			get { return _receivePronUpdates; }
			set 
			{ 
				_receivePronUpdates = value;

				if( _receivePronUpdates != _settings.ReceivePronUpdates  )
					IsModified = true;
			}
		}


		/// <summary>
		/// Frequency when check server for new pronunciations
		/// </summary>
		public PronUpdateFrequency CheckForPronUpdates
		{
			get { return _checkForPronUpdates; }
			set 
			{ 
				_checkForPronUpdates = value;

				if( _checkForPronUpdates != _settings.CheckForPronUpdates )
					IsModified = true;
			}
		}


		/// <summary>
		/// Whether to send updates to other users
		/// </summary>
		public bool SharePronUpdates
		{
			get { return _sharePronUpdates; }
			set 
			{ 
				_sharePronUpdates = value;

				if( _sharePronUpdates != _settings.SharePronUpdates )
					IsModified = true;
			}
		}


		/// <summary>
		/// Whether the user has been prompted for info sharing permission
		/// </summary>
		public bool HasUserBeenAskedToSharePronUpdates
		{
			get { return _hasUserBeenAskedToSharePronUpdates; }
			set 
			{ 
				_hasUserBeenAskedToSharePronUpdates = value;

				if( _hasUserBeenAskedToSharePronUpdates != _settings.HasUserBeenAskedToSharePronUpdates )
					IsModified = true;
			}
		}


		/// <summary>
		/// Email address of who to send updates regarding pronunciation 
		/// </summary>
		public string PronUpdateEmailAddress
		{
			get { return _pronUpdateEmailAddress; }
			set 
			{ 
				_pronUpdateEmailAddress = value;

				if( _pronUpdateEmailAddress != _settings.PronUpdateEmailAddress  )
					IsModified = true;
			}
		}


		/// <summary>
		/// Identifier for sending updated pronunciations
		/// </summary>
		public string PronUpdateId
		{
			get { return _pronUpdateId; }
			set 
			{ 
				_pronUpdateId = value;

				if( _pronUpdateId != _settings.PronUpdateId  )
					IsModified = true;
			}
		}

		/// <summary>
		/// The current HTTP server address to read text
		/// </summary>
		public string HttpServerAddress
		{
			get { return _httpServerAddress; }
			set 
			{ 
				_httpServerAddress = value;

				if( _httpServerAddress != _settings.HttpServerAddress )
					IsModified = true;
			}
		}

		/// <summary>
		/// Whether to display an error on Win2000 if port is unreserved
		/// </summary>
		public bool HttpServerShowWin2000Error
		{
			get { return _httpServerShowWin2000Error; }
			set 
			{ 
				_httpServerShowWin2000Error = value;

				if( _httpServerShowWin2000Error != _settings.HttpServerShowWin2000Error )
					IsModified = true;
			}
		}



		/// <summary>
		/// The list of hotkeys.  Must get a new set if a single key is changed.
		/// </summary>
		public List<AppCommandHotKey> HotKeyList
		{
			get { return _hotKeyList; }
			set 
			{ 
				// only if we have something different
				if( !AppCommandHotKey.IsHotKeyListEqual( _hotKeyList, value ) )
				{
					// Reached only when IsHotKeyListEqual reports a difference from the pending
					// list, not from the target's list as the other setters use. Handing in the
					// same keys again therefore neither replaces the list nor sets IsModified.
					_hotKeyList = value;
					IsModified = true;
				}
			}
		}
		

		/// <summary>
		/// Returns the hotkeys that failed to load from the registry
		/// </summary>
		public List<AppCommandHotKey> FailedHotKeyList
		{
			get { return _hotKeysFailedDuringLoad; }
			// A plain assignment, with no change tracking and no event.
			set { _hotKeysFailedDuringLoad = value; }
		}
		
		
		/// <summary>
		/// Disables the hotkey registration
		/// </summary>
		public bool IsHotKeyListDisabled
		{
			get { return _isHotKeyListDisabled; }
			set 
			{ 
				_isHotKeyListDisabled = value;
				// Fires HotKeysChanged on every assignment, even of the same value, and leaves
				// IsModified alone, so subscribers hear of it at once instead of waiting for
				// apply.
				notifySettingsHotKeyListChanged();
			}
		}
		

		/// <summary>
		/// The folder to store downloaded ebooks
		/// </summary>
		public string EBookDownloadFolder
		{
			get { return _eBookDownloadFolder; }
			set 
			{ 
				_eBookDownloadFolder = value;

				if( _eBookDownloadFolder != _settings.EBookDownloadFolder  )
					IsModified = true;
			}
		}
		

		/// <summary>
		/// How to preview ebooks
		/// </summary>
		public PreviewEBookMode PreviewEBook
		{
			get { return _previewEBook; }
			set 
			{ 
				_previewEBook = value;

				if( _previewEBook != _settings.PreviewEBook )
					IsModified = true;
			}
		}
		

		/// <summary>
		/// The Chapter Splitting word count to use
		/// </summary>
		public int ChapterSplitWordCount
		{
			get { return _chapterSplitWordCount; }
			set 
			{ 
				_chapterSplitWordCount = value;

				if( _chapterSplitWordCount != _settings.ChapterSplitWordCount  )
					IsModified = true;
			}
		}

		#endregion

		/// <summary>
		/// Gets the settings for the specified voiceName
		/// </summary>
		/// <param name="voiceName">voice name to get settings for</param>
		/// <returns>the voicesettings.  New default settings if not found</returns>
		public VoiceSettings getSettingsForVoice( string voiceName )
		{
			// iterate to see if it's already there
			foreach( VoiceSettings voiceSettings in _voiceSettingsList )
				if( voiceSettings.Name == voiceName )
					return voiceSettings;

			// else create a default
			return new VoiceSettings( voiceName );
		}
		

		/// <summary>
		/// Adds the specified voiceSettings into our internal list
		/// </summary>
		/// <param name="voiceSettings"></param>
		public void setSettingsForVoice( VoiceSettings voiceSettings )
		{
			// if the new settings are same for this voice, then do nothing and exit
			VoiceSettings existingSettings = getSettingsForVoice( voiceSettings.Name );
			// For an unknown name, getSettingsForVoice returns a fresh default object that is
			// never added to the list. Passing default settings for a voice with nothing stored
			// therefore ends here as a no-op whenever isEqual reports the two as equal.
			if( existingSettings.isEqual( voiceSettings ) )
			{
				return;
			}
			else
			{
				// Drops any stored entry for this name first, so the list keeps at most one entry
				// per voice. When the new settings are default, this removal alone returns the
				// voice to defaults; a stored custom entry replaced by defaults leaves the list
				// one entry shorter.
				removeVoiceSettings( voiceSettings.Name );
				// don't store defaults.  Just use the default mechanism on get.
				if( !voiceSettings.IsDefault )
					_voiceSettingsList.Add( voiceSettings );
				
				// Set whether the entry was added or only removed, because either way the list now
				// differs from what the target held.
				IsModified = true;
			}
		}

		/// <summary>
		/// Removes at most the first entry whose Name matches voiceName, and does nothing if none
		/// match.
		/// </summary>
		private void removeVoiceSettings( string voiceName )
		{
			foreach( VoiceSettings voiceSettings in _voiceSettingsList )
			{
				if( voiceSettings.Name == voiceName )
				{
					// The break right after Remove is required, because continuing a foreach over
					// a List that changed during enumeration throws InvalidOperationException.
					_voiceSettingsList.Remove( voiceSettings );
					break;
				}
			}
		}
			

		#region Public Utility methods, mainly for GUI
		/// <summary>
		/// Commits the current settings to the target
		/// </summary>
		public void apply( )
		{
			// only set the voice when it changed, because subscribers are notified of the change
			if( _settings.CurrentVoiceName != _currentVoiceName )
			{
				_settings.CurrentVoiceName = _currentVoiceName;
				// The notification goes out before Save below, so it has already been sent if Save
				// throws.
				notifyVoiceNameChanged();
			}

			// From here on, values are copied unconditionally, whether or not they changed.
			_settings.IsSpeakOnVoiceChangeEnabled = _speakOnVoiceChange;
			_settings.UseWebPageImage = _useWebPageImage;
			_settings.ArtworkWidth = _artworkWidth;
			_settings.ArtworkHeight = _artworkHeight;
			_settings.DefaultPlayListName = _defaultPlayListName;
			_settings.GenreName = _genreName;

			_settings.IsDeletePlayedTracksEnabled = _deletePlayedTracks;
			// Hands the pending voice list to the target; as setSettingsForVoice arranges, it
			// contains only non-default voices.
			_settings.VoiceSettingsList = _voiceSettingsList;

			_settings.IsUserInterestedInTrialVoice = _isUserInterestedInTrialVoice;
			_settings.IsUserInterestedInDiscount = _isUserInterestedInDiscount;
			_settings.Mp3OutputFolder = _mp3OutputFolder;
			_settings.MP3AudioQuality = _mp3AudioQuality;
			_settings.DisplayMp3FilesInExplorer = _displayMp3FilesInExplorer;
			_settings.ToolbarButtonsIconsOnly = _toolbarButtonsIconsOnly;
			
			_settings.IsSoundEffectsEnabled = _isSoundEffectsEnabled;
			_settings.SuccessSoundFilename = _successSoundFilename;
			_settings.FailureSoundFilename = _failureSoundFilename;
			_settings.CompleteSoundFilename = _completeSoundFilename;

			_settings.IsMP3OutputEnabled = _isMp3OutputEnabled;
			_settings.InterwordPause = _interwordPause;

			_settings.CheckPronBeforeConvert = _checkPronBeforeConvert;
			_settings.ReceivePronUpdates = _receivePronUpdates;

			_settings.CheckForPronUpdates = _checkForPronUpdates;
			_settings.SharePronUpdates = _sharePronUpdates;
			_settings.HasUserBeenAskedToSharePronUpdates = _hasUserBeenAskedToSharePronUpdates;
			_settings.PronUpdateEmailAddress = _pronUpdateEmailAddress;
			_settings.PronUpdateId = _pronUpdateId;

			_settings.HttpServerAddress = _httpServerAddress;
			_settings.HttpServerShowWin2000Error = _httpServerShowWin2000Error;

			_settings.EBookDownloadFolder = _eBookDownloadFolder;
			_settings.PreviewEBook = _previewEBook;
			_settings.ChapterSplitWordCount = _chapterSplitWordCount;

			// Like the voice, hotkeys are written and announced only when IsHotKeyListEqual
			// reports a difference from the target's list.
			if( ! AppCommandHotKey.IsHotKeyListEqual( _settings.HotKeyList, this._hotKeyList ) )
			{
				_settings.HotKeyList = _hotKeyList;
				notifySettingsHotKeyListChanged();
			}

			// Runs only after every value is copied, so Save sees the complete set.
			_settings.Save();
			// Cleared last, and fires ModifiedChanged only if the flag had been set. Applying with
			// no edits raises no event but still writes and saves every value.
			IsModified = false;
		}
		
		/// <summary>
		/// Reverts to the latest settings in the target
		/// </summary>
		public void revert( )
		{
			// Reads every value back from the target and discards pending edits. VoiceChanged and
			// HotKeysChanged are not fired, because the target itself does not change.
			_currentVoiceName = _settings.CurrentVoiceName;
			_speakOnVoiceChange = _settings.IsSpeakOnVoiceChangeEnabled;
			_useWebPageImage = _settings.UseWebPageImage;
			_artworkWidth = _settings.ArtworkWidth;
			_artworkHeight = _settings.ArtworkHeight;
			_defaultPlayListName = _settings.DefaultPlayListName;
			_genreName = _settings.GenreName;
			_deletePlayedTracks = _settings.IsDeletePlayedTracksEnabled;
			_voiceSettingsList = _settings.VoiceSettingsList;
			_isUserInterestedInTrialVoice = _settings.IsUserInterestedInTrialVoice;
			_isUserInterestedInDiscount = _settings.IsUserInterestedInDiscount;
			_mp3OutputFolder = _settings.Mp3OutputFolder;
			_mp3AudioQuality = _settings.MP3AudioQuality;
			_displayMp3FilesInExplorer = _settings.DisplayMp3FilesInExplorer;
			_toolbarButtonsIconsOnly = _settings.ToolbarButtonsIconsOnly;
			
			_isSoundEffectsEnabled = _settings.IsSoundEffectsEnabled;
			_successSoundFilename = _settings.SuccessSoundFilename;
			_failureSoundFilename = _settings.FailureSoundFilename;
			_completeSoundFilename = _settings.CompleteSoundFilename;

			_isMp3OutputEnabled = _settings.IsMP3OutputEnabled;
			_interwordPause = _settings.InterwordPause;
			_checkPronBeforeConvert = _settings.CheckPronBeforeConvert;
			_receivePronUpdates = _settings.ReceivePronUpdates;
			_checkForPronUpdates = _settings.CheckForPronUpdates;
			_sharePronUpdates = _settings.SharePronUpdates;
			_hasUserBeenAskedToSharePronUpdates = _settings.HasUserBeenAskedToSharePronUpdates;
			_pronUpdateEmailAddress = _settings.PronUpdateEmailAddress;
			_pronUpdateId = _settings.PronUpdateId;

			_httpServerAddress = _settings.HttpServerAddress;
			_httpServerShowWin2000Error = _settings.HttpServerShowWin2000Error;

			// Assigned to the field directly rather than through HotKeyList, which skips the
			// equality check and leaves the flag alone.
			_hotKeyList = _settings.HotKeyList;

			_eBookDownloadFolder = _settings.EBookDownloadFolder;
			_previewEBook = _settings.PreviewEBook;
			_chapterSplitWordCount = _settings.ChapterSplitWordCount;

			// Cleared only after every field is reloaded, so ModifiedChanged subscribers read the
			// reverted values.
			IsModified = false;
		}
	

		#endregion

	


		#region Overridden Methods from ServerObject

		/// <summary>
		/// Called on connection cut to remove any event subscribers
		/// </summary>
		/// <param name="target"></param>
		protected override void removeEventHandlersForTarget(object target)
		{
			// Any event added to the class needs a matching call here, or handlers belonging to a
			// cut connection stay attached.
			removeTargetEventHandler( ref ModifiedChanged, target );
			removeTargetEventHandler( ref VoiceChanged, target );
			removeTargetEventHandler( ref HotKeysChanged, target );
		}
		
		#endregion

		#region Private methods

		private void notifySettingsModified( )
		{
			// No subscribers means no call at all.
			if( ModifiedChanged != null )
				fireAsyncEvent( ModifiedChanged, this, EventArgs.Empty );
		}



		/// <summary>
		/// Raised only from apply, after the target's voice name has been updated.
		/// </summary>
		private void notifyVoiceNameChanged( )
		{
			if( VoiceChanged != null )
				fireAsyncEvent( VoiceChanged, this, EventArgs.Empty );
		}

		/// <summary>
		/// Notify any subscribers that our hotkey list has changed
		/// </summary>
		private void notifySettingsHotKeyListChanged( )
		{
			// Called from apply only when the committed list differs, and from
			// IsHotKeyListDisabled on every assignment.
			if( HotKeysChanged != null )
				fireAsyncEvent( HotKeysChanged, this, EventArgs.Empty );
		}

		#endregion
	}
}
