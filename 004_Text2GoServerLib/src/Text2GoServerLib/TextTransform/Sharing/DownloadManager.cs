/*
 * Exchanges pronunciation data for one language with a remote FTP server. A download step fetches
 * an update manifest and any newer dictionary, cleanup-rule or correct-word files it lists, then
 * reloads them. An upload step zips local change logs and sends them up. A one-shot timer drives
 * each run through _doTimerEvent, which moves State from Idle to Downloading, optionally to
 * Uploading, and back to Idle, then saves the run time and rearms the timer. Transfer progress
 * lives in the shared byte counters, and every state or progress change raises UpdateStateChanged.
 * Outcomes are kept in LastResult and LastError rather than thrown to callers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;

using Ionic.Utils.Zip;

using Text2GoLib;

namespace Text2GoServerLib.TextTransform.Sharing {
	/// <summary>
	/// Deriving from MarshalByRefObject lets callers in another application domain or process use
	/// this instance by reference; InitializeLifetimeService returning null keeps it from being
	/// collected by the lease system.
	/// </summary>
	public class DownloadManager : MarshalByRefObject {
		/// <summary>
		/// Only in Idle may a run start or the timer be rescheduled; every other state means a run
		/// is in progress.
		/// </summary>
		private PronUpdateManagerState _state = PronUpdateManagerState.Idle;
		private Exception _lastError;
		private string _lastResult;
		private event EventHandler _updateStateChanged;
		private Text2GoSettingsUpdater _settingsUpdater;
		private LanguageTransforms _languageTransforms;
		private System.Threading.Timer _timer;
		private TimerCallback _timerCallback;
		/// <summary>
		/// Both counters are reset at the start of each download and each upload, so Progress
		/// restarts from 0 for each phase.
		/// </summary>
		private long _bytesToTransfer;
		private long _totalBytesTransferred;
		/// <summary>
		/// Set by UpdateImmediately so a run downloads even when receiving updates is switched off;
		/// cleared after every run.
		/// </summary>
		private bool _forceDownload;

		public DownloadManager( Text2GoSettingsUpdater settingsUpdater, LanguageTransforms languageTransforms ){
			_settingsUpdater = settingsUpdater;
			_languageTransforms = languageTransforms;
			_timerCallback = new TimerCallback( this._timerEvent );
			// Any settings change reschedules the timer, so a new frequency or a toggled
			// receive/share option takes effect without a restart.
			_settingsUpdater.ModifiedChanged += new EventHandler( _settingsSaved );
			_initializeUpdateTimer();
		}

		private void _downloadPronunciationUpdates(){
			String nameOfLanguage = _languageTransforms.LanguageId;
			String loadPathname = _languageTransforms.PronDictionaryLibraries.GetLoadPathname();
			// The manifest is stored beside the dictionaries and deleted after the try/catch,
			// whether or not the run succeeded.
			String pronUpdateManifestPathname = Path.Combine( loadPathname, "pronupdate.clmanifest" );
			String pronUpdateEntryPathname = null;
			String pronUpdateExtractedPathname = null;
			_totalBytesTransferred = 0;
			_bytesToTransfer = 0;
			bool dictionaryUpdated = false;
			bool textCleanupRulesUpdated = false;
			bool correctWordListUpdated = false;
			_lastResult = string.Empty;

			try {
				FTP.FTPclient ftpClient = new FTP.FTPclient( "ftp.example", "update-user", "<FTP_PASSWORD>" );
				ftpClient.Download( Path.Combine( nameOfLanguage, Path.GetFileName( pronUpdateManifestPathname ) ), pronUpdateManifestPathname, true );
				UpdateManifest manifest = _deserializeUpdateManifest( pronUpdateManifestPathname );
				// The total covers every entry, including ones that are later skipped; skipped
				// entries still add their size below, so progress ends at 100%.
				foreach( UpdateEntry entry in manifest.Entries )
					_bytesToTransfer += entry.FileSize;
			
				foreach( UpdateEntry entry in manifest.Entries ){
					switch( entry.Type ){
						case EntryType.Dictionary:
						case EntryType.TextCleanupLibrary:{
							TextTransformLibrary tCollections = null;
							if( entry.Type == EntryType.Dictionary )
								 tCollections = _languageTransforms.PronDictionaryLibraries;
							else
								tCollections = _languageTransforms.TextCleanupRuleLibraries;

							// A result of -1 means no local collection has this id. Its version
							// then counts as 1.0, so an entry at "1.2" is downloaded but one at
							// "1.0" is not.
							int collectionIndex = tCollections.getTransformCollectionIndexById( entry.Id );
							Version updateVersion = new Version( entry.UpdateVersion );
							string tCollectionVersion = collectionIndex == -1 ? null : tCollections.TransformCollections[collectionIndex].Version;
							Version collectionVersion = new Version( string.IsNullOrEmpty( tCollectionVersion ) ? "1.0" : tCollectionVersion );
							if( updateVersion > collectionVersion ){
								// Rejects manifest file names that resolve outside the library
								// folder. The InvalidDataException ends the run through the
								// general catch.
								pronUpdateEntryPathname = _combineWithinFolder( tCollections.GetLoadPathname(), entry.Filename );
								ftpClient.Download( Path.Combine( nameOfLanguage, Path.GetFileName( entry.Filename ) ), pronUpdateEntryPathname, true );
								// Passing null strips the last extension, so "x.dic.zip" extracts
								// to "x.dic"; the archive must contain an entry with that name.
								pronUpdateExtractedPathname = Path.ChangeExtension( pronUpdateEntryPathname, null );
								extractPronunciationUpdateFile( pronUpdateEntryPathname, pronUpdateExtractedPathname );
								if( entry.Type == EntryType.Dictionary ) // pronunciation dictionary
									dictionaryUpdated = true;
								else
									textCleanupRulesUpdated = true;
							}
						}
						break; 

						case EntryType.CorrectWordList:{
							pronUpdateEntryPathname = _combineWithinFolder( loadPathname, entry.Filename );
							pronUpdateExtractedPathname = Path.ChangeExtension( pronUpdateEntryPathname, null );
							FileInfo extractInfo = new FileInfo( pronUpdateExtractedPathname );
							// A missing file is treated as DateTime's minimum, so any dated entry
							// is downloaded.
							DateTime lastWriteTime = !extractInfo.Exists ? new DateTime() : extractInfo.LastWriteTime;
							if( entry.LastUpdate > lastWriteTime ){
								// Loading the old list first makes the count taken before the
								// final reload reflect the existing words, not zero.
								if( _languageTransforms.PronunciationServer.TotalCorrectWordCount == 0 )
									_languageTransforms.PronunciationServer.LoadCorrectWordList();
								ftpClient.Download( Path.Combine( nameOfLanguage, Path.GetFileName( entry.Filename ) ), pronUpdateEntryPathname, true );
								extractPronunciationUpdateFile( pronUpdateEntryPathname, pronUpdateExtractedPathname );
								// Stamping the file with the server's date means the comparison
								// above stays false until the server publishes a later date.
								extractInfo.LastWriteTime = entry.LastUpdate;
								correctWordListUpdated = true;
							}
						}
						break;
					}
					// Advances progress and notifies listeners once per manifest entry, whether or
					// not it was downloaded.
					_totalBytesTransferred += entry.FileSize;
					_fireStateChanged();
				}

				string resultMsg = string.Empty;
				if( dictionaryUpdated ){
					// New items are counted as the difference around the reload. For example, 1000
					// before and 1012 after reports "12 new dictionary entries were added"; a
					// difference of zero or less adds no message.
					int dictionaryEntryCount = _languageTransforms.PronDictionaryLibraries.TotalEntryCount;
					_languageTransforms.PronDictionaryLibraries.RemoveDuplicateUserEntries();
					_languageTransforms.PronDictionaryLibraries.Load();
					int dictionaryEntriesAdded = _languageTransforms.PronDictionaryLibraries.TotalEntryCount - dictionaryEntryCount;
					if( dictionaryEntriesAdded > 0 )
						resultMsg = string.Format( "{0} new dictionary {1}", dictionaryEntriesAdded, dictionaryEntriesAdded > 1 ? "entries were added" : "entry was added" );
				}
				if( textCleanupRulesUpdated ){
					int cleanupCount = _languageTransforms.TextCleanupRuleLibraries.TotalEntryCount;
					_languageTransforms.TextCleanupRuleLibraries.RemoveDuplicateUserEntries();
					_languageTransforms.TextCleanupRuleLibraries.Load();
					int cleanupRulesAdded = _languageTransforms.TextCleanupRuleLibraries.TotalEntryCount - cleanupCount;
					if( cleanupRulesAdded > 0 ){
						if( !string.IsNullOrEmpty( resultMsg ) )
							resultMsg += "\n";
						resultMsg += string.Format( "{0} new cleanup {1} {2} added", cleanupRulesAdded, cleanupRulesAdded > 1 ? "rules were" : "rule was" );
					}
				}
				if( correctWordListUpdated ){
					int correctWordCount = _languageTransforms.PronunciationServer.TotalCorrectWordCount;
					_languageTransforms.PronunciationServer.LoadCorrectWordList();
					int correctWordsAdded = _languageTransforms.PronunciationServer.TotalCorrectWordCount - correctWordCount;
					if( correctWordsAdded > 0 ){
						if( !string.IsNullOrEmpty( resultMsg ) )
							resultMsg += "\n";
						resultMsg += string.Format( "{0} correct {1} {2} added", correctWordsAdded, correctWordsAdded > 1 ? "words were" : "word was" );
					}
				}
				// The three messages are joined by newlines in dictionary, cleanup, correct-word
				// order; if all are empty, no updates are reported.
				if( !string.IsNullOrEmpty( resultMsg ) )
					_lastResult = string.Format( "New team or public updates have been applied to your database!\n\n{0}", resultMsg );
				else
					_lastResult = "No new updates were found";
			}
			catch( System.Net.WebException ex ){
				System.Net.FtpWebResponse response = ex.Response as System.Net.FtpWebResponse;
				// An FTP "file unavailable" reply for the manifest itself means the server has
				// nothing for this language. That case is reported as no updates rather than an
				// error; any other web failure is stored.
				if( ex.Status == System.Net.WebExceptionStatus.ProtocolError && response != null && response.StatusCode == System.Net.FtpStatusCode.ActionNotTakenFileUnavailable && response.ResponseUri.AbsolutePath.Contains( Path.GetFileName( pronUpdateManifestPathname ) ) )
					_lastResult = "No new updates were found";
				else
				_lastError = ex;
			}
			catch( Exception ex ){
				// A stored error also stops the upload phase in _doTimerEvent.
				_lastError = ex;
			}
			FileUtilities.deleteFile( pronUpdateManifestPathname );
		}

		/// <summary>
		/// Both paths are made absolute before comparing. The folder gets a trailing separator so a
		/// sibling such as "data2" does not match "data". An empty folder means the current
		/// directory. For example, "..\\x.zip" resolves outside the folder and throws. The
		/// unnormalized combined path is returned.
		/// </summary>
		private static string _combineWithinFolder( string folderPathname, string relativePathname ){
			string combinedPathname = Path.Combine( folderPathname, relativePathname );
			string fullFolder = Path.GetFullPath( string.IsNullOrEmpty( folderPathname ) ? "." : folderPathname ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
			string fullPathname = Path.GetFullPath( combinedPathname );
			if( !fullPathname.StartsWith( fullFolder, StringComparison.OrdinalIgnoreCase ) )
				throw new InvalidDataException( string.Format( "Update file name '{0}' is not within the folder '{1}'", relativePathname, folderPathname ) );
			return combinedPathname;
		}

		/// <summary>
		/// Any existing target is first renamed with a "+" suffix. If extraction fails, that backup
		/// is restored and the exception rethrown, leaving the downloaded zip in place. On success
		/// the backup goes to the recycle bin and the zip is deleted.
		/// </summary>
		private void extractPronunciationUpdateFile( string pronUpdatePathname, string pronUpdateExtractedPathname ){		
			string tempBackupPathname = null;
			if( File.Exists( pronUpdateExtractedPathname ) ){
				tempBackupPathname = pronUpdateExtractedPathname + "+";
				// Clears a leftover backup from an earlier run, because File.Move fails when its
				// destination already exists.
				FileUtilities.deleteFile( tempBackupPathname );
				File.Move( pronUpdateExtractedPathname, tempBackupPathname );
			}
			try	{
				using( ZipFile zipFile = new ZipFile( pronUpdatePathname ) ){
					// Extracts only the entry whose name matches the target file name, into the
					// target's folder, overwriting any file there.
					zipFile.Extract( Path.GetFileName( pronUpdateExtractedPathname ), Path.GetDirectoryName( pronUpdateExtractedPathname ), true );
				}
			}
			catch( Exception ex ){
				// roll back temp file on exception
				if( !string.IsNullOrEmpty( tempBackupPathname ) ){
					FileUtilities.deleteFile( pronUpdateExtractedPathname );
					File.Move( tempBackupPathname, pronUpdateExtractedPathname );
				}
				throw ex;
			}
			if( !string.IsNullOrEmpty( tempBackupPathname ) ){
				List<string> pathnames = new List<string>( 1 );
				pathnames.Add( tempBackupPathname );
				FileUtilities.moveFilesToRecycleBin( pathnames );
			}
			FileUtilities.deleteFile( pronUpdatePathname );
		}
		
		private UpdateManifest _deserializeUpdateManifest( string serializationFilePathname ){
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer( typeof( UpdateManifest ) );
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader( serializationFilePathname );
			try
			{
				// With no resolver, external DTDs or entities referenced by the manifest are not
				// fetched during deserialization.
				reader.XmlResolver = null;
				return serializer.Deserialize(reader) as UpdateManifest;
			}
			finally
			{
				// Closing in finally releases the file even when deserialization throws, so the
				// manifest can still be deleted afterwards.
				reader.Close();
			}
		}

		public PronUpdateManagerState State {
			get { return _state; }
			set {
				// Listeners are notified only on a real change, so setting the same state twice
				// raises no event.
				if( _state != value ){
					_state = value;
					_fireStateChanged();
				}
			}
		}

		public string ProgressDescription {
			get { 
				// Any non-Idle state other than Downloading is shown as uploading, for example
				// "downloading... 45%".
				return _state == PronUpdateManagerState.Idle ? 
					string.Empty : 
					string.Format( "{0}... {1}%", _state == PronUpdateManagerState.Downloading ? "downloading" : "uploading", Progress );
			}
		}
 
		public int Progress {
			get { 
				// The multiplication happens in long before dividing to keep integer precision: 3
				// of 8 bytes gives 300 / 8 = 37. A zero total reports 0 instead of dividing by
				// zero.
				return _bytesToTransfer == 0 ? 0 : (int)( 100L * _totalBytesTransferred / _bytesToTransfer );
			}
		}

		public Exception LastError {
			get { return _lastError; }
		}

		public string LastResult {
			get { return _lastResult; }
		}

		public event EventHandler UpdateStateChanged {
			// Synchronized accessors lock on the instance, the same monitor used by lock(this) and
			// the other Synchronized methods.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				_updateStateChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				_updateStateChanged -= value;
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void UpdateImmediately(){
			// A request made during a run is ignored and not queued.
			if( _state != PronUpdateManagerState.Idle )
				return;
			_forceDownload = true;
			_stopUpdateTimer();
			// A zero due time makes the timer callback run almost at once on a thread-pool thread.
			_startUpdateTimer( new TimeSpan() );
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public override object InitializeLifetimeService(){
		  // return null to make this MarshalByRefObject live forever...
			return null;
		}

		[MethodImpl( MethodImplOptions.NoInlining|MethodImplOptions.Synchronized )]
		private void _initializeUpdateTimer(){
			// Rescheduling during a run is skipped; _doTimerEvent calls this again after returning
			// to Idle.
			if( _state != PronUpdateManagerState.Idle )
				return;
			_stopUpdateTimer();
			// With both receiving and sharing off, no timer remains, so only UpdateImmediately can
			// start a run.
			if( !_settingsUpdater.ReceivePronUpdates && !_settingsUpdater.SharePronUpdates )
				return;
			
			DateTime lastPronUpdate = _languageTransforms.PronDictionarySettings.LastUpdate;
			TimeSpan waitTimeSpan;
			switch( _settingsUpdater.CheckForPronUpdates ){
				case PronUpdateFrequency.twice_a_day: waitTimeSpan = new TimeSpan( 12, 0, 0 ); break;
				case PronUpdateFrequency.once_a_day:  waitTimeSpan = new TimeSpan( 24, 0, 0 ); break;
				// Seven days.
				case PronUpdateFrequency.once_a_week: waitTimeSpan = new TimeSpan( 7, 0, 0,0 ); break;
				// Three days and twelve hours, about twice a week.
				case PronUpdateFrequency.twice_a_week: waitTimeSpan = new TimeSpan( 3, 12, 0,0 ); break;
				case PronUpdateFrequency.monthly:     waitTimeSpan = new TimeSpan( 30, 0, 0,0 ); break;
				default:                            waitTimeSpan = new TimeSpan( 24, 0, 0 ); break;
			}
			// With once_a_day, a last update at 08:00 and the time now 20:00, the wait is 12
			// hours. An overdue run gets a zero wait and starts at once.
			TimeSpan dueTimeSpan = DateTime.Now < ( lastPronUpdate + waitTimeSpan ) ? lastPronUpdate + waitTimeSpan - DateTime.Now : new TimeSpan(); 
			_startUpdateTimer( dueTimeSpan );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _stopUpdateTimer(){
			if( _timer != null ){
				// -1 milliseconds is the infinite timeout, which disables the timer before it is
				// disposed.
				TimeSpan stopTimerSetting = new TimeSpan( 0, 0, 0, 0, -1 );
				_timer.Change( stopTimerSetting, stopTimerSetting );
				_timer.Dispose();
				_timer = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _startUpdateTimer( TimeSpan dueTime )
		{
			// An infinite period makes the timer fire once; _doTimerEvent rearms it after each
			// run.
			_timer = new Timer( _timerCallback, null, dueTime, new TimeSpan( 0, 0, 0, 0, -1 ) );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _settingsSaved( object sender, EventArgs e ){
			_initializeUpdateTimer();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _timerEvent( object stateInfo ){
			_doTimerEvent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _doTimerEvent(){
			// The check and the change of state happen under one lock, so two callbacks cannot
			// both start a run. The transfers run outside the lock, so UpdateImmediately and
			// settings changes do not block on a long transfer.
			lock( this ){
				if( _state != PronUpdateManagerState.Idle )
					return;
				State = PronUpdateManagerState.Downloading;
				_lastError = null;
			}
			if( _settingsUpdater.ReceivePronUpdates || _forceDownload )
				_downloadPronunciationUpdates();
			// Local changes are uploaded only if the download did not fail. The upload does not
			// depend on the receive setting.
			if( _lastError == null && _settingsUpdater.SharePronUpdates ){
				lock( this ){
					State = PronUpdateManagerState.Uploading;
				}
				_uploadPronunciationUpdates();
			}
			_forceDownload = false;
			// The time is recorded even after a failure, so the next scheduled attempt waits a
			// full interval.
			_languageTransforms.PronDictionarySettings.LastUpdate = DateTime.Now;
			_languageTransforms.PronDictionarySettings.IsModified = true;
			_languageTransforms.SaveSettings();
			lock( this ){
				// The return to Idle must come first; otherwise the following
				// _initializeUpdateTimer would return without rearming.
				State = PronUpdateManagerState.Idle;
			}
			_initializeUpdateTimer();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _fireStateChanged(){
			EventHandler handler = _updateStateChanged;
			if( handler != null )
				handler( this, EventArgs.Empty );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _uploadPronunciationUpdates(){
			string nameOfLanguage = _languageTransforms.LanguageId;
			string loadPathname = _languageTransforms.PronDictionaryLibraries.GetLoadPathname();
			string pronUpdatePathname = Path.Combine( loadPathname, "pronupdate.zip" );
			_totalBytesTransferred = 0;
			_bytesToTransfer = 0;

			try	{
				// False means there are no change files; the counters stay at zero and nothing is
				// sent.
				if( !_buildUpdateArchive( pronUpdatePathname ) )
					return; // no changes to upload

				FileInfo archiveProperties = new FileInfo( pronUpdatePathname );
				_bytesToTransfer = archiveProperties.Length;

				// The id is created once and saved in the settings, so every later upload from
				// these settings carries the same id.
				string updateId = _settingsUpdater.PronUpdateId;
				if( string.IsNullOrEmpty( updateId ) ){
					updateId = System.Guid.NewGuid().ToString();
					_settingsUpdater.PronUpdateId = updateId;
					_settingsUpdater.apply();
				}

				FTP.FTPclient ftpClient = new FTP.FTPclient( "ftp.example", "update-user", "<FTP_PASSWORD>" );
				ftpClient.FtpCreateDirectory( nameOfLanguage );
				int idCounter = 1;
				// Names follow unconfirmed_<id>_1.pronupdate; the counter rises to _2, _3 and so
				// on while a name is already taken.
				string remotePronUpdatePathname = Path.Combine( nameOfLanguage, string.Format( "unconfirmed_{0}_{1}.pronupdate", updateId, idCounter ) );
				while( ftpClient.FtpFileExists( remotePronUpdatePathname ) )
					// avoid overwriting a file already on the server
					remotePronUpdatePathname = Path.Combine( nameOfLanguage, string.Format( "unconfirmed_{0}_{1}.pronupdate", updateId, ++idCounter ) );
				ftpClient.Upload( pronUpdatePathname, remotePronUpdatePathname );

				FileUtilities.deleteFile( pronUpdatePathname );
				_totalBytesTransferred = _bytesToTransfer;
				_fireStateChanged();

				// The local change logs are cleared only after a successful upload, so a failed
				// upload keeps them for the next run.
				_languageTransforms.PronDictionaryLibraries.ClearChangedEntries();
				_languageTransforms.TextCleanupRuleLibraries.ClearRuleChangeLog();
			}
			catch( Exception ex ){
				_lastError = ex;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool _buildUpdateArchive( string updatePathname ){
			string currentDirectory = null;
			bool uploadRequired = false;

			try {
				currentDirectory = Directory.GetCurrentDirectory();
				if( File.Exists( updatePathname ) ) // delete existing archive
					FileUtilities.deleteFile( updatePathname );

				using( ZipFile zipFile = new ZipFile( updatePathname ) ){
					string tempPath = Path.GetTempPath();
					zipFile.TempFileFolder = tempPath;
					List<string> tempPathnames = new List<string>();

					PronDictionaryLibrary dictionaryLibrary = _languageTransforms.PronDictionaryLibraries;
					if( File.Exists( dictionaryLibrary.GetChangeLogPathname() ) ){
						string dictionaryChangeLogFilename = Path.GetFileName( dictionaryLibrary.GetChangeLogPathname() );
						string tempDictionaryChangesPathname = Path.Combine( tempPath, dictionaryChangeLogFilename );
						tempPathnames.Add( tempDictionaryChangesPathname );
						zipFile.AddFile( dictionaryChangeLogFilename );
						FileUtilities.copyFile( dictionaryLibrary.GetChangeLogPathname(), tempDictionaryChangesPathname );
					}

					PronServer pronServer = _languageTransforms.PronunciationServer;
					if( !RegistryUtilities.IsSuperUser && File.Exists( pronServer.GetCorrectWordChangeListPathname() ) ){
						string correctWordFilename = Path.GetFileName( pronServer.GetCorrectWordChangeListPathname() );
						string tempCorrectWordPathname = Path.Combine( tempPath, correctWordFilename );
						tempPathnames.Add( tempCorrectWordPathname );
						zipFile.AddFile( correctWordFilename );
						FileUtilities.copyFile( pronServer.GetCorrectWordChangeListPathname(), tempCorrectWordPathname );
					}

					TextCleanupRuleLibrary cleanuplibrary = _languageTransforms.TextCleanupRuleLibraries;
					string cleanupPathname = cleanuplibrary.SaveChangedRulesToFile();
					if( !string.IsNullOrEmpty( cleanupPathname ) && File.Exists( cleanupPathname ) ){
						string cleanupFilename = Path.GetFileName( cleanupPathname );
						string tempCleanupPathname = Path.Combine( tempPath, cleanupFilename );
						tempPathnames.Add( tempCleanupPathname );
						zipFile.AddFile( cleanupFilename );
						// The saved rules already lie in the temp folder: Mono empties a file copied onto itself.
						if( cleanupPathname != tempCleanupPathname )
							FileUtilities.copyFile( cleanupPathname, tempCleanupPathname );
					}

					// The update email address is carried in the zip comment instead of in a file.
					if( !string.IsNullOrEmpty( _settingsUpdater.PronUpdateEmailAddress ) )
						zipFile.Comment = _settingsUpdater.PronUpdateEmailAddress;

					uploadRequired = tempPathnames.Count > 0; // avoids an exception for empty zip archives
					if( uploadRequired ){
						Directory.SetCurrentDirectory( tempPath );										
						zipFile.Save();
						FileUtilities.deleteFiles( tempPathnames );
					}
				}
			}
			finally {
				// On any path that writes no archive, including an exception, a partial archive is
				// removed and the original working directory is restored.
				if( !uploadRequired && File.Exists( updatePathname ) )
					FileUtilities.deleteFile( updatePathname );
				if( !string.IsNullOrEmpty( currentDirectory ) )
					Directory.SetCurrentDirectory( currentDirectory );
			}

			return uploadRequired;
		}
	}
}
