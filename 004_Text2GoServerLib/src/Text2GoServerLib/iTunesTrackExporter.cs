/*
 * Drives iTunes through its COM interface to place exported audio tracks in playlists kept inside
 * one library folder, add artwork to them, and delete played or cancelled tracks together with
 * their files. The iTunes application object is created once, asynchronously: the first
 * availability query starts the load and returns null, and the completion callback stores the
 * object and raises the availability event. Most members share that object and the export fields
 * under the instance monitor, since lock(this) and MethodImplOptions.Synchronized take the same
 * lock. An export records its file, document and chapter positions first, which makes IsImporting
 * true, and a five-second timer retries startExport while that holds. Queued artwork updates wait
 * until the exporter state is Ready.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Text2GoLib;
using iTunesLib;

namespace Text2GoServerLib
{
    /// <summary>
    /// Exports tracks to iTunes (Win)
    /// </summary>
    public partial class iTunesTrackExporter : TrackExporterBase
    {
        /// <summary>
        /// Set by the asynchronous load callback; null means not loaded, and the state property
        /// splits that case into loading, not available or failed.
        /// </summary>
        private iTunesAppClass iTunes = null;

        /// <summary>
        /// Set by the COM-disabled callback and cleared by the enabled one; while true,
        /// getiTunesApp returns null and the state reports Disabled.
        /// </summary>
        private bool iTunesDisabled = false;

        /// <summary>
        /// Prevents a second asynchronous load from starting while one runs; set under the lock in
        /// getiTunesApp and cleared in the completion callback.
        /// </summary>
        private bool iTunesLoading = false;

        private bool iTunesInitializeFailed = false;

        private EventHandler trackExportComplete;

        private EventHandler exporterAvailibilityChanged;

        /// <summary>
        /// A non-empty value marks an export in progress; IsImporting, the state property, cancel
        /// and the retry timer all depend on it.
        /// </summary>
        private string exportingAudioFilename = null;

        /// <summary>
        /// Documents waiting for artwork; kept until the exporter reaches Ready, then processed and
        /// cleared in one pass.
        /// </summary>
        private List<Text2GoDoc> trackDocsToUpdateLater = new List<Text2GoDoc>();

        private Text2GoDoc tempTrackDocToExport = null;

        private List<long> tempTrackChapterPositions = null;

        /// <summary>
        /// The conversion in progress, if any; cancel stops it, and getConvertedTrackFirstMp3 looks
        /// at its tracks first.
        /// </summary>
        private iTunesConvertOperationStatus convertOperation = null;

        /// <summary>
        /// Non-null only while ensureMp3Encoder has switched the iTunes encoder, so
        /// restoreOriginalEncoder knows whether anything must be put back.
        /// </summary>
        private IITEncoder originalEncoder = null;

        /// <summary>
        /// Fires after 5000 ms on a thread-pool thread; its handler stops it and reruns startExport
        /// if an export is still pending, giving one retry per start.
        /// </summary>
        private System.Timers.Timer updateTimer = new System.Timers.Timer(5000);

        /// <summary>
        /// Read only by the state property: with no application loaded, false means NotAvailable
        /// and true means FailedToLoad.
        /// </summary>
        private bool firstTimeCallbackCalled = true;

        /// <summary>
        /// Bound to loadiTunesApp in the constructor and run with BeginInvoke, so creating the
        /// iTunes application never blocks the caller.
        /// </summary>
        private ITunesAppFactory iTunesLoader;

        private delegate iTunesAppClass ITunesAppFactory();

        /// <summary>
        /// Creates a new iTunesTrackExporter instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public iTunesTrackExporter()
        {
            // Both are wired here so the timer handler and the load delegate exist before any
            // other member runs.
            updateTimer.Elapsed += new System.Timers.ElapsedEventHandler(updateTimer_Elapsed);
            iTunesLoader = new ITunesAppFactory(loadiTunesApp);
        }

        /// <summary>
        /// Subscribing and unsubscribing take the instance lock, serializing them with the other
        /// locked members; raising reads the field without it.
        /// </summary>
        public event EventHandler TrackExportComplete
        {
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            add
            {
                trackExportComplete += value;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            remove
            {
                trackExportComplete -= value;
            }
        }

        public event EventHandler ExporterAvailibilityChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            add
            {
                exporterAvailibilityChanged += value;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            remove
            {
                exporterAvailibilityChanged -= value;
            }
        }

        public PlayListType SupportedPlayListType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return PlayListType.iTunesPlayList;
            }
        }

        public bool IsImporting
        {
            // Taken under the instance lock, so it sees the filename consistently with
            // exportTrack, which sets it inside lock(this).
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            get
            {
                return string.IsNullOrEmpty(exportingAudioFilename) == false;
            }
        }

        public bool IsAvailable
        {
            // Not a pure read: calling it may start the background load, and it stays false until
            // the load callback has stored the application.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return getiTunesApp() != null; }
        }

        public bool IsAvailableImmediately
        {
            // Reads the field only, so unlike IsAvailable it never starts a load.
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            get { return iTunes != null; }
        }

        public string OperationDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "iTunes"; }
        }

        public string TargetDeviceName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "iTunes"; }
        }

        public TrackExporterState TrackExporterCurrentState
        {
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            get
            {
                // Loaded cases are checked in priority order: Disabled before Busy, Busy before
                // Ready.
                if (iTunes == null)
                {
                    if (iTunesLoading)
                        return TrackExporterState.Loading;
                    else if (firstTimeCallbackCalled == false)
                        return TrackExporterState.NotAvailable;
                    else
                        return TrackExporterState.FailedToLoad;
                }
                else
                {
                    if (iTunesDisabled)
                        return TrackExporterState.Disabled;
                    else if (IsImporting)
                        return TrackExporterState.Busy;
                    else
                        return TrackExporterState.Ready;
                }
            }
        }

        public List<PlayList> Text2GoPlayListNames
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<PlayList> playListNames = new List<PlayList>();

                // IsAvailable can start the load on its first call, so that call yields the device
                // placeholder list.
                if (IsAvailable)
                {
                    List<iTunesLib.IITUserPlaylist> playlists = getUserCreatedAndSmartPlayListsInUserFolder();
                    foreach (IITUserPlaylist playlist in playlists)
                    {
                        playListNames.Add(new PlayList(playlist.Name, PlayListType.iTunesPlayList));
                    }
                    // The configured default playlist is added when not already listed, by
                    // PlayList equality, so it is offered even before iTunes holds one of that
                    // name.
                    PlayList defaultPlayList = new PlayList(AppConfig.SettingsProvider.GetInstance().GetSettings().DefaultPlayListName,
                        PlayListType.iTunesPlayList);
                    if (!playListNames.Contains(defaultPlayList))
                        playListNames.Add(defaultPlayList);
                    // Sorting before the two command entries keeps Create first and Save last;
                    // with folder playlists B and A and default News, PlayList ordering by name
                    // gives Create, A, B, News, Save.
                    playListNames.Sort();
                    playListNames.Insert(0, new PlayList("PLAYLIST:Create",
                        PlayListType.iTunesPlayList | PlayListType.New));
                    // The Save entry alone carries the ASXViaiTunes type instead of iTunes.
                    playListNames.Add(new PlayList("PLAYLIST:Save",
                        PlayListType.ASXViaiTunes));
                }
                else
                {
                    // just add a dummy playlist that can be used to select the device
                    playListNames.Add(new PlayList("PLAYLIST:DeviceDefault",
                        PlayListType.Device));
                }

                return playListNames;
            }
        }

        #region TrackExporterBase Members

        /// <summary>
        /// Exports the specified file
        /// </summary>
        /// <param name="audioFilename">Filename of the audio file to export</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool exportTrack(string audioFilename, List<long> chapterPositions, Text2GoDoc docToExport)
        {
            // The three values are stored together under the lock, so IsImporting is true before
            // startExport or the retry timer looks at the export; the method returns true whatever
            // startExport does.
            lock (this)
            {
                exportingAudioFilename = audioFilename;
                tempTrackDocToExport = docToExport;
                tempTrackChapterPositions = chapterPositions;
            }

            startExport();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cancel()
        {
            // Nothing to cancel unless an export filename is set.
            if (IsImporting == false)
                return;

            bool cancelledConversion = false;
            List<int> conversionTrackIds = null;
            lock (this)
            {
                // A successful stop restores the saved encoder and leaves finishExport uncalled; a
                // COM failure falls through to cleanup instead.
                if (convertOperation != null)
                {
                    try
                    {
                        convertOperation.StopConversion();
                        restoreOriginalEncoder();
                        cancelledConversion = true;
                    }
                    catch (COMException)
                    {
                        try
                        {
                            // When the stop was refused and the conversion is no longer running,
                            // its output tracks are collected by database ID and removed, files
                            // included, through deleteTracks.
                            if (!convertOperation.InProgress && convertOperation.Tracks != null)
                            {
                                conversionTrackIds = new List<int>(convertOperation.Tracks.Count);
                                foreach (IITTrack convertTrack in convertOperation.Tracks)
                                {
                                    conversionTrackIds.Add(convertTrack.TrackDatabaseID);
                                }
                                if (conversionTrackIds.Count > 0)
                                    deleteTracks(conversionTrackIds);
                            }
                        }
                        catch (COMException)
                        {
                            // If even reading the operation fails, it is dropped so later calls do
                            // not touch it again.
                            convertOperation = null;
                        }
                    }
                }
            }

            // Runs after the lock is released whenever the conversion was not stopped cleanly,
            // including when there was no conversion at all.
            if (!cancelledConversion)
            {
                finishExport();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addDelayedWebPageImageToTrack(Text2GoDoc document)
        {
            // The document is queued first, so one added while iTunes is busy or not loaded is
            // kept for a later pass.
            trackDocsToUpdateLater.Add(document);
            updateDelayedWebPageImages();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setCurrentPlayList(PlayList currentPlayList)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlayList createNewPlayList(PlayList newPlayList)
        {
            // Only the Text2Go folder and the Audiobooks playlist are searched, so a same-named
            // playlist elsewhere does not count and a new one is made in the folder; null if
            // creation fails.
            iTunesLib.IITUserPlaylist playlist = getUserCreatedPlayListFromAllPlaylists(newPlayList.Name);
            if (playlist == null)
                playlist = createUserPlaylist(newPlayList.Name);
            if (playlist != null)
                return new PlayList(playlist.Name, PlayListType.iTunesPlayList);
            else
                return null; 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void shutDown()
        {
            releaseiTunes();
        }
        #endregion

        /// <summary>
        /// Holds the exact, case-sensitive name used to find or create the playlist folder.
        /// </summary>
        class iTunesPlayListStrings
        {
            /// <summary>This is the name of the folder that contains the playlists</summary>
            public const string FOLDER_NAME = "Text2Go";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ensureMp3Encoder()
        {
            // Requires the application to be loaded. If the current format differs from the first
            // loaded string, the current encoder is saved and the first encoder whose format
            // equals the second loaded string is made current; with no match the encoder stays but
            // is still saved.
            IITEncoder currentEncoder = iTunes.CurrentEncoder;
            if (currentEncoder.Format != Strings.PayloadLoader.LoadDecryptedString(92666))
            {
                // We're going to be changing the encoder so that we can
                // convert the CD Track to an MP3, need to save the
                // original encoder so we can restore things
                originalEncoder = currentEncoder;

                // get the MP3 encoder and set it
                foreach (IITEncoder encoder in iTunes.Encoders)
                {
                    if (encoder.Format == Strings.PayloadLoader.LoadDecryptedString(92676))
                    {
                        iTunes.CurrentEncoder = encoder;
                        break;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void restoreOriginalEncoder()
        {
            // Clearing the saved encoder after restoring it makes repeated calls harmless.
            if (originalEncoder != null)
            {
                iTunes.CurrentEncoder = originalEncoder;
                originalEncoder = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IITFileOrCDTrack getConvertedTrackFirstMp3(Text2GoDoc document)
        {
            // Two lookups, each swallowing its own exceptions: the first file-backed track of the
            // current conversion, otherwise a library track named exactly as the document's
            // Filename; null when both fail.
            try
            {
                if (convertOperation != null && convertOperation.Tracks != null)
                {
                    foreach (IITTrack track in convertOperation.Tracks)
                    {
                        IITFileOrCDTrack fileTrack = track as IITFileOrCDTrack;
                        if (fileTrack != null)
                            return fileTrack;
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                var playlist = iTunes.LibraryPlaylist;
                if(playlist != null)
                {
                    var track = playlist.Tracks.get_ItemByName(document.Filename) as IITFileOrCDTrack;
                    // The result of get_ItemByName is accepted only if its name matches the
                    // filename exactly.
                    if(track != null && track.Name == document.Filename)
                        return track;
                }
            }
            catch(Exception)
            {
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateAndMoveTrackIntoPlayList(Text2GoDoc docToExport)
        {
            // We are using the track database ID to uniquely identify the
            // track that we are working with, ideally we would just use
            // the track but when doing the AddTrack() call we get an
            // IITTrack object returned and for some reason it doesn't
            // match the IITFileOrCDTrack object we started with here :(
            //
            // So instead we are storing the TrackDatabaseID for the track
            // and then when we find it in the library playlist we can
            // access the track and finish things up.
            List<IITTrack> playlistTracks = getAllUserplaylistTracks();

            // Only tracks in the Text2Go folder playlists and the Audiobooks playlist are
            // searched, and only the first track with the stored database ID is finished.
            foreach (IITTrack track in playlistTracks)
            {
                if(track.TrackDatabaseID == docToExport.ITunesTrackDatabaseId)
                {
                    endWithiTunesTrack(track, docToExport);
                    break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool endWithiTunesTrack(IITTrack track, Text2GoDoc document)
        {
            // True only when the document names artwork and iTunes accepts the file; a failure is
            // logged to the event log and yields false, and no artwork also yields false.
            bool successfull;

            // Track details
            if (!string.IsNullOrEmpty(document.ArtworkFilename))
            {
                try
                {
                    // The artwork name is resolved to a full path through the document's image
                    // list before it reaches iTunes.
                    track.AddArtworkFromFile(document.ImageList.GetImageFullpath(document.ArtworkFilename));
                    successfull = true;
                }
                catch (Exception e)
                {
                    EventLogUtilities.logException(EventLogSource.AudioAndDataService, e);
                    successfull = false;
                }
            }
            else
            {
                successfull =false;
            }

            return successfull;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void raiseExportCompleteEvent()
        {
            // Handlers run synchronously on the calling thread.
            EventHandler handler = trackExportComplete;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping first makes each start a single retry; startExport runs only while an
            // export is still pending.
            updateTimer.Stop();
            if (IsImporting)
                startExport();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IITSource getLibrarySource()
        {
            return getSource(ITSourceKind.ITSourceKindLibrary);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IITSource getSource(ITSourceKind sourceKind)
        {
            try
            {
                // Returns the first source of the requested kind; a COM error while enumerating
                // counts as no match and yields null.
                foreach (IITSource source in iTunes.Sources)
                {
                    if (source.Kind == sourceKind)
                        return source;
                }
            }
            catch (COMException)
            {
            }
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addTrackToPlayList(IITTrack track, string playListName)
        {
            // The playlist is found in the Text2Go folder or created there; if both fail the track
            // is not added anywhere.
            iTunesLib.IITUserPlaylist playlist = getUserCreatedPlayListFromAllPlaylists(playListName);
            if (playlist == null)
                playlist = createUserPlaylist(playListName);
            if (playlist != null)
            {
                // For the Audiobooks playlist the track is removed from the library and its file
                // re-added through AddFile on that playlist; tracks with no file behind them are
                // skipped.
                if (playlist.SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindAudiobooks)
                {
                    /// Audiobooks playlist
                    IITFileOrCDTrack fileTrack = track as IITFileOrCDTrack;
                    if (fileTrack == null)
                    {
                        return;
                    }
                    string location = fileTrack.Location;
                    // Location is captured before Delete so the path is still at hand for AddFile.
                    fileTrack.Delete();
                    playlist.AddFile(location);
                }
                else
                {
                    /// Add it to the playlist using Add(Object Item), because I can't use AddTrack()...because
                    /// that takes an IITTrack object as a parameter and returns an IITTrack object. When I create
                    /// the parameter using track, it results in an error
                    /// HRESULT: 0x8002000E
                    /// Error Description: Type mismatch.
                    /// iTunesLib
                    /// 
                    /// However, tricking the function by creating an object that references the data in a type IITTrack
                    /// and pasing that in gets around the problem. Stupid RCW interop garbage :( (or I'm doing something
                    /// wrong, but I cannot figure it out).
                    object o = track;
                    // AddTrack takes its argument by reference as an object, hence the local
                    // variable.
                    playlist.AddTrack(ref o);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private iTunesLib.IITUserPlaylist createUserPlaylist(string playListName)
        {
            // Every new playlist goes inside a folder named Text2Go in the library source, reusing
            // an existing folder of that exact name and kind or creating one; null when there is
            // no library source, a cast fails or COM throws.
            iTunesLib.IITSource source = getLibrarySource();
            if (source != null)
            {
                try
                {
                    iTunesLib.IITUserPlaylist folder = null;
                    foreach (iTunesLib.IITPlaylist playlist in source.Playlists)
                    {
                        iTunesLib.IITUserPlaylist userPlaylist = playlist as iTunesLib.IITUserPlaylist;
                        if (userPlaylist != null)
                        {
                            if (userPlaylist.SpecialKind == iTunesLib.ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindFolder &&
                                userPlaylist.Name == iTunesPlayListStrings.FOLDER_NAME)
                            {
                                folder = userPlaylist;
                                break;
                            }
                        }
                    }
                    if (folder == null)
                    {
                        iTunesLib.IITPlaylist createFolderResult = (iTunesLib.IITPlaylist)iTunes.CreateFolder(iTunesPlayListStrings.FOLDER_NAME);
                        folder = createFolderResult as iTunesLib.IITUserPlaylist;
                    }
                    if (folder != null)
                    {
                        iTunesLib.IITPlaylist createResult = (iTunesLib.IITPlaylist)folder.CreatePlaylist(playListName);
                        return createResult as iTunesLib.IITUserPlaylist;
                    }
                }
                catch (COMException)
                {
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private iTunesLib.IITUserPlaylist getUserCreatedPlayListFromAllPlaylists(string playListName)
        {
            // Linear search by exact name; if two playlists share a name, the first one enumerated
            // wins.
            List<iTunesLib.IITUserPlaylist> playlists = getUserCreatedAndSmartPlayListsInUserFolder();
            foreach (iTunesLib.IITUserPlaylist playlist in playlists)
            {
                if (playlist.Name == playListName)
                    return playlist;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<iTunesLib.IITUserPlaylist> getUserCreatedAndSmartPlayListsInUserFolder()
        {
            List<iTunesLib.IITUserPlaylist> returnValue = new List<iTunesLib.IITUserPlaylist>();
            // Held for the whole scan, so it is serialized with loading, exporting and state
            // queries.
            lock(this)
            {
                iTunesLib.IITSource source = getLibrarySource();
                if (source != null)
                {
                    // seems that there are 2 default Folders that have the name of this text2go folder
                    // therefore we check first if the folder that directly contains this playlist is in fact this text2go one
                    foreach (iTunesLib.IITPlaylist playlist in source.Playlists)
                    {
                        iTunesLib.IITUserPlaylist userPlaylist = playlist as iTunesLib.IITUserPlaylist;
                        if (userPlaylist != null)
                        {
                            iTunesLib.IITUserPlaylist parent = userPlaylist.Parent;
                            // A playlist qualifies when its direct parent is a folder named
                            // Text2Go, or when it is the Audiobooks special playlist wherever it
                            // sits; playlists in deeper subfolders are excluded.
                            if ((parent != null &&
                                parent.SpecialKind == iTunesLib.ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindFolder &&
                                parent.Name == iTunesPlayListStrings.FOLDER_NAME) || 
                                userPlaylist.SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindAudiobooks)
                            {
                                returnValue.Add(userPlaylist);
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<iTunesLib.IITTrack> getAllUserplaylistTracks()
        {
            List<iTunesLib.IITTrack> tracks = new List<IITTrack>();
            List<iTunesLib.IITUserPlaylist> playlists = getUserCreatedAndSmartPlayListsInUserFolder();
            foreach (iTunesLib.IITUserPlaylist playlist in playlists)
            {
                // A track in several of these playlists is added once per playlist, so the list
                // can hold duplicates.
                foreach (iTunesLib.IITTrack track in playlist.Tracks)
                {
                    tracks.Add(track);
                }
            }
            return tracks;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void deleteTrackForPlayedAudioDeletion()
        {
            // Does nothing unless deleting played tracks is enabled in the settings.
            if (!AppConfig.SettingsProvider.GetInstance().GetSettings().IsDeletePlayedTracksEnabled)
                return;

            List<int> playedZeroTimesTrackIds = new List<int>();
            List<iTunesLib.IITTrack> tracks = getAllUserplaylistTracks();
            foreach (iTunesLib.IITTrack track in tracks)
            {
                // Collects every track played at least once; a track listed twice adds its ID
                // twice, which deleteTracks tolerates.
                if (track.PlayedCount >= 1)
                    playedZeroTimesTrackIds.Add(track.TrackDatabaseID);
            }

            if(playedZeroTimesTrackIds.Count > 0)
                deleteTracks(playedZeroTimesTrackIds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void deleteTracks(List<int> trackIdsToDelete)
        {
            List<IITTrack> tracksToDelete = new List<IITTrack>(trackIdsToDelete.Count);
            // The caller's list is modified: each found ID is removed so the library scan can stop
            // once every ID has been matched.
            var fullListOfTracksInLibrary = iTunes.LibraryPlaylist.Tracks;

            foreach (IITTrack track in fullListOfTracksInLibrary)
            {
                if (trackIdsToDelete.Contains(track.TrackDatabaseID))
                {
                    // List.Remove drops one occurrence, so IDs 7, 7, 9 leave a 7 behind after both
                    // tracks match; the scan then runs to the end, but each library track is still
                    // taken once.
                    trackIdsToDelete.Remove(track.TrackDatabaseID);
                    tracksToDelete.Add(track);
                    if (trackIdsToDelete.Count == 0)
                    {
                        break;
                    }
                }
            }
            // Deletion happens in a second pass, after enumeration of the library collection has
            // finished.
            foreach (IITTrack track in tracksToDelete)
            {
                IITFileOrCDTrack fileTrack = track as IITFileOrCDTrack;
                if (fileTrack != null)
                {
                    string location = fileTrack.Location;
                    if (!string.IsNullOrEmpty(location))
                    {
                        FileUtilities.deleteFile(location);

                        // delete the containing folders (up the chain) as well
                        for (string folder = Path.GetDirectoryName(location); !string.IsNullOrEmpty(folder); folder = Path.GetDirectoryName(folder))
                        {
                            if (!FileUtilities.deleteDirectory(folder))
                                break;
                        }
                    }
                }
                // The library entry is deleted for every matched track, including those without a
                // file.
                track.Delete();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private iTunesAppClass getiTunesApp()
        {
            // Returns null while disabled, after a failed initialization, while loading, and on
            // the call that starts the load; only a loaded, enabled application is returned.
            lock (this)
            {
                if (iTunesDisabled || iTunesInitializeFailed)
                    return null;
                if (iTunes == null && iTunesLoading == false)
                {
                    iTunesLoading = true;
                    // The load runs on a thread-pool thread, and iTunesDoneLoading receives its
                    // result.
                    iTunesLoader.BeginInvoke(iTunesDoneLoading, null);
                }
                else
                	return iTunes;
            }
            // Reached only when a load has just started; raised outside the lock so handlers can
            // query the state, which then reports Loading.
            raiseExporterAvailibilityChanged();
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void iTunesDoneLoading(IAsyncResult ar)
        {
            lock (this)
            {
            	try
                {
                    // The flag is cleared before EndInvoke, so a load that throws does not leave
                    // the exporter stuck in Loading; iTunes stays null and the next availability
                    // query starts another load.
                    iTunesLoading = false;
                    iTunes = iTunesLoader.EndInvoke(ar);
                }
                catch(Exception e)
                {
                    EventLogUtilities.logException(EventLogSource.AudioAndDataService, e);
            	}
            }
            // Raised after the lock is released, whether or not the load succeeded.
            raiseExporterAvailibilityChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void iTunesShuttingDown()
        {
            releaseiTunes();
            raiseExporterAvailibilityChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void iTunes_COMCallsDisabled(ITCOMDisabledReason reason)
        {
            // While set, getiTunesApp returns null and the state reports Disabled, until the
            // enabled callback clears it.
            iTunesDisabled = true;
            raiseExporterAvailibilityChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void iTunes_COMCallsEnabled()
        {
            iTunesDisabled = false;
            raiseExporterAvailibilityChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void raiseExporterAvailibilityChanged()
        {
            EventHandler handler = exporterAvailibilityChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateDelayedWebPageImages()
        {
            // Queued documents stay untouched until the exporter is loaded, enabled and idle.
            if (TrackExporterCurrentState != TrackExporterState.Ready)
                return;

            foreach (Text2GoDoc track in trackDocsToUpdateLater)
            {
                // Documents without an iTunes track database ID are skipped, and Clear drops them
                // along with the processed ones.
                if (track.ITunesTrackDatabaseId != 0)
                    updateAndMoveTrackIntoPlayList(track);
            }
            trackDocsToUpdateLater.Clear();
        }

    }

}
