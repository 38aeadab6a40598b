/*
 * The other half of iTunesTrackExporter: loading and releasing the iTunes application, and the
 * export itself. startExport has iTunes convert the exported audio file into an MP3 track, and,
 * once the conversion has finished, names the track after the document, puts it into the
 * document's playlist with its artwork and calls finishExport, which clears the export and tells
 * the listeners. While iTunes is not loaded or the conversion still runs, the update timer calls
 * startExport again.
 */
using System;
using System.Runtime.InteropServices;
using Text2GoLib;
using iTunesLib;

namespace Text2GoServerLib
{
    public partial class iTunesTrackExporter
    {
        private iTunesAppClass loadiTunesApp()
        {
            iTunesAppClass app;
            try
            {
                app = new iTunesAppClass();
            }
            catch (Exception)
            {
                iTunesInitializeFailed = true;
                throw;
            }
            app.COMCallsDisabled += iTunes_COMCallsDisabled;
            app.COMCallsEnabled += iTunes_COMCallsEnabled;
            app.Quitting += iTunesShuttingDown;
            return app;
        }

        private void releaseiTunes()
        {
            lock (this)
            {
                updateTimer.Stop();
                if (iTunes == null)
                    return;
                iTunes.COMCallsDisabled -= iTunes_COMCallsDisabled;
                iTunes.COMCallsEnabled -= iTunes_COMCallsEnabled;
                iTunes.Quitting -= iTunesShuttingDown;
                iTunes = null;
                originalEncoder = null;
                convertOperation = null;
            }
        }

        private void startExport()
        {
            // Asked outside the lock: starting the load raises the availability event.
            bool loaded = getiTunesApp() != null;
            lock (this)
            {
                if (!IsImporting)
                    return;
                try
                {
                    if (loaded && convertOperation == null)
                    {
                        deleteTrackForPlayedAudioDeletion();
                        ensureMp3Encoder();
                        convertOperation = iTunes.ConvertFile(exportingAudioFilename);
                    }
                    if (!loaded || convertOperation.InProgress)
                    {
                        updateTimer.Start();
                        return;
                    }
                    restoreOriginalEncoder();

                    IITFileOrCDTrack track = getConvertedTrackFirstMp3(tempTrackDocToExport);
                    if (track == null)
                        tempTrackDocToExport.CurrentState = Text2GoDocState.ErrorOccured;
                    else
                    {
                        track.Name = tempTrackDocToExport.Filename;
                        track.Album = tempTrackDocToExport.LocationName;
                        track.Artist = tempTrackDocToExport.Author;
                        track.Genre = tempTrackDocToExport.Genre;
                        tempTrackDocToExport.ITunesTrackDatabaseId = track.TrackDatabaseID;
                        addTrackToPlayList(track, tempTrackDocToExport.TargetPlayList.Name);
                        updateAndMoveTrackIntoPlayList(tempTrackDocToExport);
                    }
                }
                catch (COMException e)
                {
                    EventLogUtilities.logException(EventLogSource.AudioAndDataService, e);
                    restoreOriginalEncoder();
                    tempTrackDocToExport.CurrentState = Text2GoDocState.ErrorOccured;
                }
            }
            finishExport();
        }

        private void finishExport()
        {
            lock (this)
            {
                updateTimer.Stop();
                if (iTunes != null)
                    restoreOriginalEncoder();
                convertOperation = null;
                exportingAudioFilename = null;
                tempTrackDocToExport = null;
                tempTrackChapterPositions = null;
            }
            raiseExportCompleteEvent();
            // Artwork queued during the export can now reach its track.
            updateDelayedWebPageImages();
        }
    }
}
