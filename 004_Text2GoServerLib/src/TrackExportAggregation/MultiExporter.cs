/*
 * Presents a list of track exporters as a single exporter. Playlist listings merge every
 * exporter's playlists, with a separator entry between groups. State and availability queries go
 * to the current exporter. That is the one running an export if there is one; otherwise it is the
 * one chosen by the last setCurrentPlayList call, which starts as the first in the list.
 * exportTrack picks an exporter for the document's target playlist and makes it active. A
 * completion event from any inner exporter clears the active one and is raised again with this
 * object as sender, and so are availability changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Text2GoLib;
using Text2GoServerLib;

namespace TrackExportAggregation
{
    class MultiExporter : TrackExporterBase
    {
        private EventHandler _trackExportComplete;
        private EventHandler _exporterAvailabilityChanged;
        private List<TrackExporterBase> _exporters;
        /// <summary>
        /// Non-null only from exportTrack until completion or cancel; while set, it takes
        /// precedence over _selectedExporter.
        /// </summary>
        private TrackExporterBase _activeExporter;
        /// <summary>
        /// Fallback for state queries when nothing is exporting; replaced by setCurrentPlayList.
        /// </summary>
        private TrackExporterBase _selectedExporter;

        /// <summary>
        /// The list must hold at least one exporter, because the first one is read as the initial
        /// selection and as the fallback in pickExporter.
        /// </summary>
        internal MultiExporter(List<TrackExporterBase> exporters)
        {
            _exporters = exporters;
            _selectedExporter = _exporters[0];

            foreach (TrackExporterBase exporter in exporters)
            {
                exporter.TrackExportComplete += HandleTrackExportComplete;
                exporter.ExporterAvailibilityChanged += HandleAvailibilityChanged;
            }
        }

        #region TrackExporterBase Members

        /// <summary>
        /// Handlers are kept in a private delegate so the private handlers below can raise the
        /// event with this object as sender instead of the inner exporter.
        /// </summary>
        public event EventHandler TrackExportComplete
        {
            add
            {
                _trackExportComplete += value;
            }
            remove
            {
                _trackExportComplete -= value;
            }
        }

        public event EventHandler ExporterAvailibilityChanged
        {
            add
            {
                _exporterAvailabilityChanged += value;
            }
            remove
            {
                _exporterAvailabilityChanged -= value;
            }
        }

        /**
         * Returns the type of playlist supported by this exporter.
         */
        public PlayListType SupportedPlayListType
        {
            get
            {
                return 0;
            }
        }

        public bool IsImporting
        {
            get
            {
                return CurrentExporter.IsImporting;
            }
        }

        public bool IsAvailable
        {
            get
            {
                return CurrentExporter.IsAvailable;
            }
        }

        public bool IsAvailableImmediately
        {
            get
            {
                return CurrentExporter.IsAvailableImmediately;
            }
        }

        public string OperationDescription
        {
            get
            {
                return CurrentExporter.OperationDescription;
            }
        }

        public string TargetDeviceName
        {
            get
            {
                return CurrentExporter.TargetDeviceName;
            }
        }

        public TrackExporterState TrackExporterCurrentState
        {
            get
            {
                return CurrentExporter.TrackExporterCurrentState;
            }
        }

        public List<PlayList> Text2GoPlayListNames
        {
            get
            {
                // For each exporter that has playlists, a "--------" separator entry is added before
                // its group unless the list is still empty. For example, exporters with 2, 0 and 3
                // playlists give 2 + separator + 3 = 6 entries.
                List<PlayList> allPlaylists = new List<PlayList>();
                List<PlayList> exporterPlaylists;
                foreach (TrackExporterBase itexporter in _exporters)
                {
                    exporterPlaylists = itexporter.Text2GoPlayListNames;
                    if (exporterPlaylists.Count > 0)
                    {
                        if (allPlaylists.Count > 0)
                            allPlaylists.Add(new PlayList("--------", PlayListType.Text2GoSeparator));
                        allPlaylists.AddRange(exporterPlaylists);
                    }
                }
                return allPlaylists;
            }
        }

        public bool exportTrack(string filePath,
                                List<Int64> chapterPositions,
                                Text2GoDoc document)
        {
            // The exporter is made active before exporting, so that state queries during the
            // export reach it and listeners get an availability-changed notification.
            TrackExporterBase itexporter = pickExporter(document.TargetPlayList);

            setCurrentExporter(itexporter);

            return itexporter.exportTrack(filePath, chapterPositions, document);
        }

        public void addDelayedWebPageImageToTrack(Text2GoDoc document)
        {
            // Chooses by playlist type rather than by immediate availability, unlike exportTrack.
            TrackExporterBase itexporter = getExporterBySupportedPlayListType(document.TargetPlayList.Type);
            itexporter.addDelayedWebPageImageToTrack(document);
        }

        /**
         * Cancels the import operation.
         */
        public void cancel()
        {
            if (_activeExporter != null)
                _activeExporter.cancel();
            // Clearing the active exporter sends later state queries back to the selected one.
            setCurrentExporter(null);
        }

        public void setCurrentPlayList(PlayList playList)
        {
            _selectedExporter = pickExporter(playList);
        }

        /**
         * Creates a new Text2GoPlayList named in the pass in argument.
         */
        public PlayList createNewPlayList(PlayList playListName)
        {
            TrackExporterBase itexporter = getExporterBySupportedPlayListType(playListName.Type);
            return itexporter.createNewPlayList(playListName);
        }

        #endregion TrackExporterBase Members

        /**
         * Closes all external connections and shuts down any active exporter
         * processes, such as iTunes.
         */
        public void shutDown()
        {
            foreach (TrackExporterBase exporter in _exporters)
                exporter.shutDown();
        }

        #region Picking exporters

        /// <summary>
        /// With a single exporter it is returned without checks. Otherwise the first exporter that
        /// is immediately available and lists the playlist (by PlayList equality in Contains) wins,
        /// and the first exporter is the fallback.
        /// </summary>
        private TrackExporterBase pickExporter(PlayList playList)
        {
            if (_exporters.Count == 1)
                return _exporters[0];

            foreach (TrackExporterBase itexporter in _exporters)
                if (itexporter.IsAvailableImmediately && itexporter.Text2GoPlayListNames.Contains(playList))
                    return itexporter;

            return _exporters[0];
        }

        private TrackExporterBase getExporterBySupportedPlayListType(PlayListType targetPlayListType)
        {
            foreach (TrackExporterBase itexporter in _exporters)
                if (itexporter.SupportedPlayListType == targetPlayListType)
                    return itexporter;

            // Returns null when no exporter reports the requested type.
            return null;
        }

        private void setCurrentExporter(TrackExporterBase exporter)
        {
            // Returning on an unchanged value keeps repeated calls from raising extra availability
            // events.
            if (_activeExporter == exporter)
                return;

            _activeExporter = exporter;

            HandleAvailibilityChanged(this, EventArgs.Empty);
        }

        private void HandleAvailibilityChanged(object sender, EventArgs e)
        {
            EventHandler handler = _exporterAvailabilityChanged;
            if (handler != null)
                handler(this, e);
        }

        private void HandleTrackExportComplete(object sender, EventArgs e)
        {
            // The active exporter is cleared before listeners run, so their queries already see
            // the selected exporter again.
            setCurrentExporter(null);
            EventHandler handler = _trackExportComplete;
            if (handler != null)
                handler(this, e);
        }

        private TrackExporterBase CurrentExporter
        {
            get
            {
                if (_activeExporter == null)
                    return _selectedExporter;
                return _activeExporter;
            }
        }

        #endregion Picking exporters
    }
}
