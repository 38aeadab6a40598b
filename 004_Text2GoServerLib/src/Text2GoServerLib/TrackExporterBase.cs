/*
 * The exporter contract the server drives (TrackExporter, iTunesTrackExporter, MultiExporter) and
 * the states an exporter reports. The server's Status and the client read the state.
 */
using System;
using System.Collections.Generic;
using Text2GoLib;

namespace Text2GoServerLib
{
    public interface TrackExporterBase
    {
        event EventHandler TrackExportComplete;
        event EventHandler ExporterAvailibilityChanged;
        PlayListType SupportedPlayListType { get; }
        bool IsImporting { get; }
        bool IsAvailable { get; }
        bool IsAvailableImmediately { get; }
        string OperationDescription { get; }
        string TargetDeviceName { get; }
        TrackExporterState TrackExporterCurrentState { get; }
        List<PlayList> Text2GoPlayListNames { get; }
        bool exportTrack(string audioFilename, List<long> chapterPositions, Text2GoDoc doc);
        void addDelayedWebPageImageToTrack(Text2GoDoc doc);
        void cancel();
        void setCurrentPlayList(PlayList playList);
        PlayList createNewPlayList(PlayList newPlayList);
        void shutDown();
    }

    public enum TrackExporterState
    {
        Busy, Disabled, Error, FailedToLoad, Initialized, Loading, NotAvailable, NotInstalled,
        Ready, IDLE
    }
}
