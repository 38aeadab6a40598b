// Stand-in for iTunesLib (the iTunes application's COM interface): a plain library of tracks and playlists kept in a folder (<My Music>/iTunes: Library.xml and Media/), no player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;

namespace iTunesLib
{
    public enum ITSourceKind { ITSourceKindLibrary }

    public enum ITUserPlaylistSpecialKind { ITUserPlaylistSpecialKindNone, ITUserPlaylistSpecialKindFolder, ITUserPlaylistSpecialKindAudiobooks }

    public enum ITCOMDisabledReason { }

    public interface IITEncoder { string Format { get; } }

    public interface IITTrackCollection : IEnumerable
    {
        int Count { get; }
        IITTrack get_ItemByName(string name);
    }

    public interface IITTrack
    {
        int TrackDatabaseID { get; }
        string Name { get; set; }
        string Album { get; set; }
        string Artist { get; set; }
        string Genre { get; set; }
        int PlayedCount { get; }
        void AddArtworkFromFile(string filename);
        void Delete();
    }

    public interface IITFileOrCDTrack : IITTrack { string Location { get; } }

    public interface IITPlaylist
    {
        string Name { get; }
        IITTrackCollection Tracks { get; }
    }

    public interface IITUserPlaylist : IITPlaylist
    {
        ITUserPlaylistSpecialKind SpecialKind { get; }
        IITUserPlaylist Parent { get; }
        object CreatePlaylist(string name);
        void AddFile(string filename);
        void AddTrack(ref object track);
    }

    public interface IITSource
    {
        ITSourceKind Kind { get; }
        IEnumerable Playlists { get; }
    }

    /// <summary>A file conversion; it runs on a pool thread and adds its track unless stopped first.</summary>
    public class iTunesConvertOperationStatus
    {
        private bool inProgress = true, stopped;

        internal iTunesConvertOperationStatus(Func<IITTrack> convert)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                IITTrack track = convert();
                lock (this)
                {
                    if (stopped) track.Delete(); else ((List<IITTrack>)Tracks).Add(track);
                    inProgress = false;
                }
            });
        }

        public bool InProgress { get { lock (this) return inProgress; } }
        public IITTrackCollection Tracks { get; } = new iTunesAppClass.Tracks();

        public void StopConversion()
        {
            lock (this)
            {
                if (!inProgress)
                    throw new COMException("The conversion has already finished.");
                stopped = true;
            }
        }
    }

    /// <summary>The application: its library lives in a folder and is saved after every change.</summary>
    public class iTunesAppClass
    {
        public class TrackData { public int Id, PlayedCount; public string Name, Album, Artist, Genre, Location, Artwork; }
        public class PlaylistData { public int Id, ParentId; public string Name; public ITUserPlaylistSpecialKind Kind; public List<int> TrackIds = new List<int>(); }
        public class LibraryData { public int NextId = 1; public List<TrackData> Tracks = new List<TrackData>(); public List<PlaylistData> Playlists = new List<PlaylistData>(); }

        private class Encoder : IITEncoder { public string Format { get; set; } }

        private readonly string folder;
        private readonly LibraryData data;
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(LibraryData));

        /// <summary>
        /// Never raised in this stub; iTunes raises COMCallsDisabled and COMCallsEnabled around
        /// times it refuses COM calls, and Quitting when the application closes.
        /// </summary>
        public event Action<ITCOMDisabledReason> COMCallsDisabled;
        public event Action COMCallsEnabled;
        public event Action Quitting;

        public iTunesAppClass()
        {
            folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "iTunes");
            Directory.CreateDirectory(Path.Combine(folder, "Media"));
            string file = Path.Combine(folder, "Library.xml");
            if (File.Exists(file))
                using (Stream s = File.OpenRead(file))
                    data = (LibraryData)serializer.Deserialize(s);
            else
                data = new LibraryData();
            // Only an MP3 encoder is listed here, while iTunes lists each encoder it has
            // installed.
            Encoders = new List<IITEncoder> { new Encoder { Format = "MP3" } };
            CurrentEncoder = Encoders[0];
        }

        public List<IITEncoder> Encoders { get; private set; }
        public IITEncoder CurrentEncoder { get; set; }
        public IITPlaylist LibraryPlaylist { get { return new Playlist(this, null); } }
        public IEnumerable Sources { get { return new IITSource[] { new Source(this) }; } }

        public object CreateFolder(string name)
        {
            return AddPlaylist(name, ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindFolder, 0);
        }

        /// <summary>Copies the audio file into the library's media folder as a new track named after the file.</summary>
        public iTunesConvertOperationStatus ConvertFile(string filename)
        {
            // iTunes re-encodes the file with the current encoder; here the bytes are copied
            // unchanged, and only the new file's extension comes from the encoder's format.
            string format = CurrentEncoder.Format.ToLowerInvariant();
            return new iTunesConvertOperationStatus(() => AddTrack(filename, format));
        }

        private IITTrack AddTrack(string filename, string format)
        {
            lock (data)
            {
                TrackData track = new TrackData { Id = data.NextId++, Name = Path.GetFileNameWithoutExtension(filename) };
                track.Location = Path.Combine(Path.Combine(folder, "Media"), track.Id + "." + format);
                File.Copy(filename, track.Location, true);
                data.Tracks.Add(track);
                Save();
                return new Track(this, track);
            }
        }

        private void Save()
        {
            using (Stream s = File.Create(Path.Combine(folder, "Library.xml")))
                serializer.Serialize(s, data);
        }

        private IITUserPlaylist AddPlaylist(string name, ITUserPlaylistSpecialKind kind, int parentId)
        {
            lock (data)
            {
                PlaylistData p = new PlaylistData { Id = data.NextId++, Name = name, Kind = kind, ParentId = parentId };
                data.Playlists.Add(p);
                Save();
                return new Playlist(this, p);
            }
        }

        internal class Tracks : List<IITTrack>, IITTrackCollection
        {
            public IITTrack get_ItemByName(string name)
            {
                return Find(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }

        private class Source : IITSource
        {
            private readonly iTunesAppClass app;
            public Source(iTunesAppClass app) { this.app = app; }
            public ITSourceKind Kind { get { return ITSourceKind.ITSourceKindLibrary; } }
            public IEnumerable Playlists
            {
                get
                {
                    lock (app.data)
                        return app.data.Playlists.ConvertAll(p => (IITPlaylist)new Playlist(app, p));
                }
            }
        }

        private class Track : IITFileOrCDTrack
        {
            private readonly iTunesAppClass app;
            private readonly TrackData d;
            public Track(iTunesAppClass app, TrackData d) { this.app = app; this.d = d; }
            public int TrackDatabaseID { get { return d.Id; } }
            public string Name { get { return d.Name; } set { d.Name = value; app.Save(); } }
            public string Album { get { return d.Album; } set { d.Album = value; app.Save(); } }
            public string Artist { get { return d.Artist; } set { d.Artist = value; app.Save(); } }
            public string Genre { get { return d.Genre; } set { d.Genre = value; app.Save(); } }
            public int PlayedCount { get { return d.PlayedCount; } }
            public string Location { get { return d.Location; } }

            public void AddArtworkFromFile(string filename)
            {
                d.Artwork = Path.Combine(Path.Combine(app.folder, "Media"), d.Id + Path.GetExtension(filename));
                File.Copy(filename, d.Artwork, true);
                app.Save();
            }

            /// <summary>Removes the track from the library and every playlist; its file stays.</summary>
            public void Delete()
            {
                lock (app.data)
                {
                    app.data.Tracks.RemoveAll(t => t.Id == d.Id);
                    app.data.Playlists.ForEach(p => p.TrackIds.Remove(d.Id));
                    app.Save();
                }
            }
        }

        /// <summary>A user playlist or folder; with no data it is the library playlist of all tracks.</summary>
        private class Playlist : IITUserPlaylist
        {
            private readonly iTunesAppClass app;
            private readonly PlaylistData d;
            public Playlist(iTunesAppClass app, PlaylistData d) { this.app = app; this.d = d; }
            public string Name { get { return d != null ? d.Name : "Library"; } }
            public ITUserPlaylistSpecialKind SpecialKind { get { return d != null ? d.Kind : ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone; } }

            public IITUserPlaylist Parent
            {
                get
                {
                    PlaylistData parent = d == null ? null : app.data.Playlists.Find(p => p.Id == d.ParentId);
                    return parent != null ? new Playlist(app, parent) : null;
                }
            }

            public IITTrackCollection Tracks
            {
                get
                {
                    Tracks tracks = new Tracks();
                    lock (app.data)
                        foreach (TrackData t in app.data.Tracks)
                            if (d == null || d.TrackIds.Contains(t.Id))
                                tracks.Add(new Track(app, t));
                    return tracks;
                }
            }

            public object CreatePlaylist(string name)
            {
                return app.AddPlaylist(name, ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone, d.Id);
            }

            /// <summary>
            /// In iTunes, AddFile answers an operation status and may finish later; here the file
            /// is copied and added before the call returns.
            /// </summary>
            public void AddFile(string filename)
            {
                object track = app.AddTrack(filename, Path.GetExtension(filename).TrimStart('.'));
                AddTrack(ref track);
            }

            public void AddTrack(ref object track)
            {
                lock (app.data)
                {
                    d.TrackIds.Add(((IITTrack)track).TrackDatabaseID);
                    app.Save();
                }
            }
        }
    }
}
