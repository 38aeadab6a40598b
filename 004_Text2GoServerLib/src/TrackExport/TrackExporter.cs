/*
 * Moves a finished MP3, or the numbered part files it was split into, from its working location
 * into a playlist folder under the MP3 output folder. It then writes ID3v2 tags with title, album,
 * genre, artist, a link comment and artwork into each file. exportTrack records the file and
 * document, then runs importFile on a pool thread through a delegate. CompleteImport runs after
 * that to handle cancellation, sound and folder display, clear the shared state and raise
 * TrackExportComplete. IsImporting is true from exportTrack until CompleteImport empties the
 * stored path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Text;
using Text2GoLib;
using Text2GoServerLib;
using System.Drawing;
using IdSharp.Tagging.ID3v2;
using IdSharp.Tagging.ID3v2.Frames;

namespace TrackExport
{
	/**
	 * Exports MP3 files into playlist folders below the MP3 output folder.
     * The encoder may have sliced the file into multiple part files,
     * so every part is moved into place and tagged individually.
	 */
	internal class TrackExporter : TrackExporterBase
	{
		/// <summary>
		/// Backing delegates for the two events; the Synchronized accessors lock on this instance
		/// while adding or removing handlers.
		/// </summary>
		private EventHandler TrackExportCompleteEvent;
		private EventHandler ExporterAvailibilityChangedEvent;

		/// <summary>
		/// Path of the file being exported, empty when idle; IsImporting reads it and
		/// CompleteImport resets it.
		/// </summary>
		private string mp3FileLocation = string.Empty;
		/// <summary>
		/// The document being exported and the cancel request, both read by the worker and the
		/// callback and cleared in CompleteImport.
		/// </summary>
		private Text2GoDoc currentDoc = null;
		private bool isCanceled = false;
		/// <summary>
		/// Delegate over importFile, so the work can be started with BeginInvoke and its exceptions
		/// collected with EndInvoke.
		/// </summary>
		private ExportDelegate importer;

		private SoundEffectPlayer soundPlayer = new SoundEffectPlayer();


		internal TrackExporter()
		{
			importer = new ExportDelegate(importFile);
		}

		public event EventHandler TrackExportComplete
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { TrackExportCompleteEvent += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { TrackExportCompleteEvent -= value; }
		}

		public event EventHandler ExporterAvailibilityChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { ExporterAvailibilityChangedEvent += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { ExporterAvailibilityChangedEvent -= value; }
		}

		public PlayListType SupportedPlayListType
		{
			get { return PlayListType.StandardPlayList; }
		}

		//----------------------------------------------------------
		// Is a file currently being exported
		//----------------------------------------------------------
		public bool IsImporting
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			get { return !string.IsNullOrEmpty(mp3FileLocation); }
		}

		//----------------------------------------------------------
		// is the exporter available for use
		//----------------------------------------------------------
		public bool IsAvailable
		{
			get { return true; }
		}

		//----------------------------------------------------------
		// is the exporter available for use right away
		//----------------------------------------------------------
		public bool IsAvailableImmediately
		{
			get { return true; }
		}

		//----------------------------------------------------------
		// A short description of what we are doing
		//----------------------------------------------------------
		public string OperationDescription
		{
			get { return "Converting..."; }
		}

		public string TargetDeviceName
		{
			get { return "MP3 Files"; }
		}

		//----------------------------------------------------------
		// return the current state of the track exporter
		//----------------------------------------------------------
		public TrackExporterState TrackExporterCurrentState
		{
			get { return TrackExporterState.Initialized; }
		}

		//----------------------------------------------------------
		// Returns the Playlist Names
		//----------------------------------------------------------
		public List<PlayList> Text2GoPlayListNames
		{
			get
			{
				// Folder names come back as full paths, so only the last segment is used as the
				// playlist name.
				List<string> playListNames = GetPlayListsFromFileSystem();
				List<PlayList> pList = new List<PlayList>(playListNames.Count);
					foreach (string name in playListNames)
						pList.Add( new PlayList( Path.GetFileName(name ), PlayListType.StandardPlayList ));
				
				// The default playlist is always offered, even before its folder exists; Contains
				// uses PlayList's own equality to avoid listing it twice.
				PlayList defList = new PlayList( AppConfig.SettingsProvider.GetInstance().GetSettings().DefaultPlayListName, PlayListType.StandardPlayList );
				if (! pList.Contains( defList ))
					pList.Add( defList );
				
				// Sorting happens before the two action entries are added, so Create New Playlist
				// stays first and Delete Selected Playlist stays last.
				pList.Sort();
				pList.Insert(0, new PlayList("Create New Playlist", PlayListType.StandardPlayList | PlayListType.New));
				pList.Add(new PlayList("Delete Selected Playlist", PlayListType.TargetActionPlayList));
				return pList;
			}
		}

		//----------------------------------------------------------
		// nothing to shut down for the file system exporter
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void shutDown()
		{
		}

		//----------------------------------------------------------
		// move a file into the folder of the correct playlist name
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool exportTrack(string pathToMp3, List<long> chapterPositions, Text2GoDoc doc)
		{
			// State is set under the same lock the synchronized members use, and before the worker
			// starts.
			lock (this) {
				this.mp3FileLocation = pathToMp3;
				this.currentDoc = doc;
				this.isCanceled = false;
			}
			// Returns at once; the outcome is only reported through TrackExportComplete after
			// CompleteImport runs.
			importer.BeginInvoke(new AsyncCallback( this.CompleteImport ), null);
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void addDelayedWebPageImageToTrack( Text2GoDoc doc )
		{
			try {
				// Adds artwork to an already exported file by loading its existing tag, appending
				// the picture and saving; a missing file is skipped, and any failure is only
				// logged.
				if (!string.IsNullOrEmpty(doc.AudioMp3Filename) && File.Exists(doc.AudioMp3Filename)) {
					IID3v2 tag = new ID3v2( doc.AudioMp3Filename );
					setPictureInTag(tag, doc.ImageList.GetImageFullpath(doc.ArtworkFilename) );
                    tag.Save(doc.AudioMp3Filename);
					disposePictures(tag);
				}
			} catch (Exception ex) {
				EventLogUtilities.logException(EventLogSource.EvraVexEventLog, ex);
			}
		}

		//----------------------------------------------------------
		// Cancel the conversion that is happening.
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void cancel()
		{
			// Only sets the flag; importFile still runs to the end, and CompleteImport then
			// deletes the files it placed.
			if (! IsImporting) return;
			isCanceled = true;
		}

		//----------------------------------------------------------
		// sets the target playlist to be used when creating/copying
		// tracks
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void setCurrentPlayList( PlayList playList )
		{
			// do nothing - the target playlist is taken from the
			// document being exported
		}

		//----------------------------------------------------------
		// Create a new Playlist
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public PlayList createNewPlayList( PlayList newPlayList )
		{
			try {
				// The name is stripped of characters not allowed in file names, and the caller
				// gets that changed name back.
				newPlayList.Name = FileUtilities.RemoveIllegalCharsFromFilename(newPlayList.Name);
				// Creating the folder is what creates the playlist, since playlist names are read
				// from the folders.
				getPlayListFolder( newPlayList.Name );
				return newPlayList;
			} catch (Exception ex) {
				string msg = string.Format("Cannot create new playlist {0}, operation failed due to {1}", newPlayList.Name, ex.Message);
				MessageBox.Show(msg, "File Access Failure", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Null tells the caller the playlist was not created, after the user has seen the
				// error.
				return null;
			}
		}

		//----------------------------------------------------------
		// Import song to storage and update the song playlist with
		// the correct ID3v2 tags
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void importFile()
		{
			// Copy mp3 to target music playlist folder
			string playListFolder = getPlayListFolder( currentDoc.TargetPlayList.Name );
			// The document is pointed at the destination and saved before any file moves, so
			// CompleteImport can find the placed files under this name on cancel.
			currentDoc.AudioMp3Filename = Path.Combine( playListFolder, Path.ChangeExtension(Path.GetFileName(mp3FileLocation), ".mp3") );
			currentDoc.serializeHeader();

			// Holds a single entry when the encoder left one file, or else every part in sorted
			// order.
			List<string> parts = getPartFilenames(this.mp3FileLocation);

			int idx = 0;
			foreach (string src in parts) {
				string dst = Path.Combine( playListFolder, Path.ChangeExtension(Path.GetFileName(src), ".mp3") );
				// Copies and then deletes the source; the part index passed to updateTags picks
				// the chapter title and artwork.
				FileUtilities.copyFile( src, dst );
				FileUtilities.deleteFile( src );
				updateTags(dst, idx++);
			}
		}

		//----------------------------------------------------------
		// Given an actual filename, return it if it exists, else
		// the sorted part files that were created for it.  (helper).
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private List<string> getPartFilenames(string actual)
		{
			List<string> filenames = new List<string>();

			if (File.Exists( actual )) {
				filenames.Add( actual );
			} else {
				// e.g. for out/book.mp3, the folder out is searched for the parts book_ 1.mp3,
				// book_ 2.mp3, ... that the converter wrote; no match gives an empty list, so
				// nothing is moved or tagged.
				string[] parts = Directory.GetFiles(
					Path.GetDirectoryName(actual),
					Path.GetFileNameWithoutExtension(actual) + "_*" + Path.GetExtension(actual),
					SearchOption.TopDirectoryOnly
				);

				filenames.AddRange(parts);
				// The default string sort orders parts by name, and that order sets the chapter
				// index each part receives.
				filenames.Sort();
			}

			return filenames;
		}
		//----------------------------------------------------------
		// Sets the track titles using the passed in information
		// in the header
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void updateTags(string mp3filename, int chapterIndex)
		{
			try {
				// A new empty tag is built rather than loading the file's own, and it is saved to
				// the file at the end.
				IID3v2 tag = new ID3v2();

				string titleToOverride = this.currentDoc.Title;
				// Part 0 always uses the book title; later parts use their chapter title when it
				// is not empty, so chapter data is indexed by part number.
				if (chapterIndex > 0 && !string.IsNullOrEmpty(this.currentDoc.Chapters[chapterIndex].Title))
					titleToOverride = this.currentDoc.Chapters[chapterIndex].Title;
				tag.Title = titleToOverride;

				tag.Album = this.currentDoc.LocationName;
				tag.Genre = this.currentDoc.Genre;

				if (!string.IsNullOrEmpty(currentDoc.Author))
					tag.Artist = this.currentDoc.Author;

				if (!string.IsNullOrEmpty(this.currentDoc.LocationUrl))
					tag.PublisherUrl = this.currentDoc.LocationUrl;

				// The link is wrapped in a small HTML snippet and stored as a comment frame only
				// when a URL exists.
				StringBuilder comment = new StringBuilder();
				if (! string.IsNullOrEmpty(this.currentDoc.LocationUrl)) {
					comment.Append("<HTML><Body bgcolor=\"FFFFFF\"> Web link : \r\n<p><a href=\"");
					comment.Append(this.currentDoc.LocationUrl);
					comment.Append("\"></a></BODY></HTML>");

					IComments cmt = tag.CommentsList.AddNew();
					cmt.Value = comment.ToString();
				}

				string artwork = currentDoc.ImageList.GetImageFullpath(currentDoc.ArtworkFilename);
				// Book artwork is the default; a later part switches to its chapter image only
				// when that image resolves to a non-empty path.
				if (chapterIndex > 0 && !string.IsNullOrEmpty(currentDoc.Chapters[chapterIndex].ChapterImageUrl)) {
					string img = currentDoc.ImageList.GetImageFullpath(currentDoc.Chapters[chapterIndex].ChapterImageUrl);
					if (! string.IsNullOrEmpty(img))
						artwork = img;
				}
				setPictureInTag(tag, artwork);

				tag.Save(mp3filename);
				disposePictures(tag);
			} catch (Exception ex) {
				// Tagging errors are logged and swallowed, so the part stays in its playlist
				// folder even when tagging fails.
				EventLogUtilities.logException(EventLogSource.EvraVexEventLog, ex);
			}
		}

		//----------------------------------------------------------
		// Attaches the artwork image to the tag.   (helper).
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void setPictureInTag(IID3v2 tag, string artwork)
		{
			if (!string.IsNullOrEmpty(artwork)) {
				try {
					// The image is loaded from disk into a bitmap; an unreadable file is logged,
					// and the tag is left without a picture.
					Bitmap bitmap = new Bitmap( artwork );
					IAttachedPicture picture = tag.PictureList.AddNew();
					picture.TextEncoding = EncodingType.ISO88591;
					picture.Picture = bitmap;
				} catch (Exception ex) {
					EventLogUtilities.logException(EventLogSource.EvraVexEventLog, ex);
				}
			}
		}

		//----------------------------------------------------------
		// Releases the artwork images held by the tag.   (helper).
		//----------------------------------------------------------
		private static void disposePictures(IID3v2 tag)
		{
			foreach (IAttachedPicture picture in tag.PictureList)
				if (picture.Picture != null)
					picture.Picture.Dispose();
		}

		//----------------------------------------------------------
		// normalize and create a playlist folder
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string getPlayListFolder( string playlistName )
		{
			// The default playlist maps to the output folder itself, because combining the root
			// with an empty name returns the root.
			if (playlistName == AppConfig.SettingsProvider.GetInstance().GetSettings().DefaultPlayListName)
				playlistName = string.Empty; // Default playlist is the output folder itself

			string folder = Path.Combine(EvraVexMP3VMountPoint, playlistName);
			// Missing folders are created here, which is how createNewPlayList makes a playlist.
			if (! Directory.Exists(folder))
				Directory.CreateDirectory(folder);

			return folder;
		}

		//----------------------------------------------------------
		// callback for the track export event
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CompleteImport(IAsyncResult o)
		{
			try {
				// EndInvoke rethrows any exception from importFile, which sends it to the error
				// branch below.
				importer.EndInvoke(o);

				if (isCanceled) {
					isCanceled = false;
					// AudioMp3Filename now names the destination, so this removes the file or
					// parts already placed in the playlist folder.
					FileUtilities.deleteFiles(getPartFilenames(currentDoc.AudioMp3Filename));
				} else {
					Text2GoSettings settings = AppConfig.SettingsProvider.GetInstance().GetSettings();
					if (settings.IsSoundEffectsEnabled && !string.IsNullOrEmpty(settings.CompleteSoundFilename)) {
						soundPlayer.playSoundEffect(settings.CompleteSoundFilename);
					}
					if (settings.DisplayMp3FilesInExplorer) {
						// Opens Explorer on the playlist folder that holds the result.
						Process.Start("explorer.exe", Path.GetDirectoryName(currentDoc.AudioMp3Filename));
					}
				}
			} catch (Exception ex) {
				// Marks the book as failed and tells the user; the exception is not rethrown.
				currentDoc.CurrentState = Text2GoDocState.ErrorOccured;

				string dlgResp = string.Format("There was a problem creating your output files.  \n\nThe book {0} is unusable.  \n\nThe actual error message follows which may help you determine the problem as it relates to the book you are attempting to create.  Please correct the problem while I clean up and close the book.\n\n\n{1}\n", currentDoc.Title, ex.Message);

				MessageBox.Show(dlgResp, "File Access Failure", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// Reached on every path, so IsImporting turns false and listeners are notified even
			// after a cancel or an error.
			mp3FileLocation = string.Empty;
			currentDoc = null;
			delayedExportCompleteNotification();
		}

		//----------------------------------------------------------
		// Notify the world that the export is complete
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void delayedExportCompleteNotification()
		{
			// Raised synchronously on the thread that ran the completion callback.
			EventHandler handler = TrackExportCompleteEvent;
			if (null != handler)
				handler(this, EventArgs.Empty);
		}

		//----------------------------------------------------------
		// Given a filesystem path, return all of the playlist names
		//----------------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private List<string> GetPlayListsFromFileSystem()
		{
			try {
				// Returns the full paths of the immediate subfolders; any failure gives an empty
				// list.
				return new List<string>(Directory.GetDirectories(EvraVexMP3VMountPoint));
			} catch (Exception) {
				return new List<string>();
			}
		}

		//----------------------------------------------------------
		// the MP3 output folder, created if missing
		//----------------------------------------------------------
		private static string EvraVexMP3VMountPoint
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Uses the configured output folder when one is set, or else a default-named
				// folder under the user's Music folder, and creates it on each access if missing.
				string path = (!string.IsNullOrEmpty(AppConfig.SettingsProvider.GetInstance().GetSettings().Mp3OutputFolder) ?
					AppConfig.SettingsProvider.GetInstance().GetSettings().Mp3OutputFolder :
										Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), Text2GoServerLib.Properties.Settings.Default.DefaultOutputFolderName)
				);
				if (! Directory.Exists(path))
					Directory.CreateDirectory( path );
				
				return path;
			}
		}

		private delegate void ExportDelegate();
	}
}
