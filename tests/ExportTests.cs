/*
 * Checks what happens to a converted document's audio on export, using a fresh temporary directory
 * for each test that also serves as the music folder. Every test calls StartServer first, which
 * decides whether the iTunes registry key exists, routes MP3 output into the directory and saves
 * the settings it changes. Convert then queues text with artwork, converts it and polls until it
 * succeeds. The test then inspects files, tags or iTunes playlists. Dispose restores the saved
 * settings, deletes the queued documents, shuts the server down and removes the registry key and
 * the directory, so state shared through the server and registry does not leak between tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using iTunesLib;
using Microsoft.Win32;
using Text2GoLib;
using Text2GoServerLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Export after conversion: Text2GoServer hands the audio to the exporter prepareTrackExporter
    /// chose (MP3 playlist folders, or iTunes beside them when the registry reports it installed).
    /// </summary>
    [Collection("Text2GoServer")]
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// Written under HKLM only when a test asks for iTunes; Dispose deletes the whole tree
        /// either way.
        /// </summary>
        const string iTunesKey = @"SOFTWARE\Apple Computer, Inc.\iTunes";
        /// <summary>
        /// A new Guid per test instance keeps runs from sharing files; the "N" format gives 32 hex
        /// digits with no hyphens.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "exporttests-" + Guid.NewGuid().ToString("N"));
        Text2GoServer server;
        /// <summary>
        /// Every document Convert creates is kept here so Dispose can delete it from the server.
        /// </summary>
        readonly List<Text2GoDoc> docs = new List<Text2GoDoc>();
        /// <summary>
        /// These are captured by StartServer before it overrides them, and Dispose writes them
        /// back.
        /// </summary>
        PlayList oldPlayList;
        bool oldExplorer, oldSounds;

        public ExportTests()
        {
            Directory.CreateDirectory(dir);
            // The stand-in keeps its library under My Music, which Mono reads from XDG_MUSIC_DIR.
            Environment.SetEnvironmentVariable("XDG_MUSIC_DIR", dir);
        }

        /// <summary>
        /// The registry key is written before the server is constructed, so it already exists when
        /// the server starts.
        /// </summary>
        void StartServer(bool iTunesInstalled)
        {
            if (iTunesInstalled)
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(iTunesKey))
                    key.SetValue("Path", dir);
            server = new Text2GoServer();
            oldPlayList = server.CurrentPlayListName;
            oldExplorer = server.SettingsUpdater.DisplayMp3FilesInExplorer;
            oldSounds = server.SettingsUpdater.IsSoundEffectsEnabled;
            // Output goes under dir/mp3, and the first two tests look for files in
            // dir/mp3/<playlist name>.
            server.SettingsUpdater.MP3OutputFolder = Path.Combine(dir, "mp3");
            server.SettingsUpdater.DisplayMp3FilesInExplorer = false;
            server.SettingsUpdater.IsSoundEffectsEnabled = false;
            // The setters are followed by apply(), and Dispose repeats the same set-then-apply
            // pattern when restoring.
            server.SettingsUpdater.apply();
        }

        public void Dispose()
        {
            // server stays null when a test fails before StartServer; the registry and directory
            // cleanup below still runs.
            if (server != null)
            {
                server.CurrentPlayListName = oldPlayList;
                // The output folder is reset to empty rather than to a saved value, unlike the
                // other settings.
                server.SettingsUpdater.MP3OutputFolder = string.Empty;
                server.SettingsUpdater.DisplayMp3FilesInExplorer = oldExplorer;
                server.SettingsUpdater.IsSoundEffectsEnabled = oldSounds;
                server.SettingsUpdater.apply();
                server.deleteExistingDocs(docs);
                server.shutDown();
            }
            // Passing false means a test that never created the key does not throw here.
            Registry.LocalMachine.DeleteSubKeyTree(iTunesKey, false);
            Environment.SetEnvironmentVariable("XDG_MUSIC_DIR", null);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Collects text with artwork from a file into the playlist and converts it; returns the
        /// finished document.
        /// </summary>
        Text2GoDoc Convert(PlayList playList, params Text2GoDocChapter[] chapters)
        {
            // The playlist is chosen before the text is added, so the new document belongs to it.
            server.CurrentPlayListName = playList;
            string artwork = Path.Combine(dir, "cover.png");
            // A blank 32×32 PNG is overwritten on each call; the first test expects exactly one
            // embedded picture from it.
            using (Bitmap bitmap = new Bitmap(32, 32))
                bitmap.Save(artwork, ImageFormat.Png);
            // Six hex characters from a Guid make each title unique. The third argument, "Example
            // Site", is later read back as the MP3's album tag.
            server.addText("Export test " + Guid.NewGuid().ToString("N").Substring(0, 6) + ". The quick brown fox jumps over the lazy dog.", string.Empty, "Example Site");
            server.addArtworkFromFilename(artwork);
            Text2GoDoc doc = server.CurrentDoc;
            docs.Add(doc);
            // Chapters replace the document's own only when some are passed; otherwise the
            // document is left as addText built it.
            if (chapters.Length > 0)
                doc.Chapters = new List<Text2GoDocChapter>(chapters);
            server.convertCurrentDoc();
            // Documents left queued by earlier runs may be exported first.
            for (DateTime until = DateTime.Now.AddSeconds(120); doc.CurrentState != Text2GoDocState.ConvertedSuccessfully && DateTime.Now < until; )
                Thread.Sleep(200);
            // After a timeout the state differs, so this assertion fails and reports the state
            // actually reached.
            Assert.Equal(Text2GoDocState.ConvertedSuccessfully, doc.CurrentState);
            return doc;
        }

        [Fact]
        public void ConvertedDocumentEndsAsTaggedMp3InItsPlaylistFolder()
        {
            StartServer(false);
            Text2GoDoc doc = Convert(new PlayList("Road Trip", PlayListType.StandardPlayList));

            Assert.Equal(Path.Combine(dir, "mp3", "Road Trip"), Path.GetDirectoryName(doc.AudioMp3Filename));
            Assert.Equal(".mp3", Path.GetExtension(doc.AudioMp3Filename));
            // The "taglib/mp3" MIME type forces MP3 parsing. ReadStyle.Average also reads the
            // audio properties that Duration needs.
            using (TagLib.File file = TagLib.File.Create(doc.AudioMp3Filename, "taglib/mp3", TagLib.ReadStyle.Average))
            {
                Assert.Equal(doc.Title, file.Tag.Title);
                Assert.Equal("Example Site", file.Tag.Album);
                Assert.Single(file.Tag.Pictures);
                // Audio longer than one second shows that speech was encoded, not just a header.
                Assert.True(file.Properties.Duration > TimeSpan.FromSeconds(1));
            }
        }

        [Fact]
        public void PartsOfADeviceDocumentAreMovedAndTaggedByChapter()
        {
            StartServer(false);
            // A device playlist with two chapters is expected to produce one file per chapter in
            // its folder.
            Text2GoDoc doc = Convert(new PlayList("Player", PlayListType.LOCAL_DEVICE_TEXT2GO),
                new Text2GoDocChapter("1", "The first chapter is short.", "First"),
                new Text2GoDocChapter("2", "The second chapter is short too.", "Second"));

            string[] parts = Directory.GetFiles(Path.Combine(dir, "mp3", "Player"));
            // Sorting the paths gives a fixed order, so parts[1] is taken as the second chapter's
            // file.
            Array.Sort(parts);
            Assert.Equal(2, parts.Length);
            // ReadStyle.None is enough because only the title tag is checked; it should be the
            // chapter's third argument.
            using (TagLib.File file = TagLib.File.Create(parts[1], "taglib/mp3", TagLib.ReadStyle.None))
                Assert.Equal("Second", file.Tag.Title);
        }

        [Fact]
        public void WithITunesInstalledTheDocumentEndsAsTrackInItsPlaylist()
        {
            StartServer(true);
            Text2GoDoc doc = Convert(new PlayList("Commute", PlayListType.iTunesPlayList));

            List<string> tracks = new List<string>();
            // Walks every iTunes source and its user playlists, collecting track names only from
            // "Commute" when its parent folder is "Text2Go".
            foreach (IITSource source in new iTunesAppClass().Sources)
                foreach (IITUserPlaylist playlist in source.Playlists)
                    if (playlist.Name == "Commute" && playlist.Parent.Name == "Text2Go")
                        foreach (IITTrack track in playlist.Tracks)
                            tracks.Add(track.Name);
            // Exactly one track is expected, named after the document's Filename.
            Assert.Equal(new[] { doc.Filename }, tracks);
        }

        [Fact]
        public void CreatedPlayListsAreListed()
        {
            StartServer(true);
            // The first listing starts loading iTunes; until then it offers the device entry only.
            for (DateTime until = DateTime.Now.AddSeconds(30); server.Text2GoPlayListNames.Exists(p => p.Type == PlayListType.Device) && DateTime.Now < until; )
                Thread.Sleep(200);

            PlayList folder = server.createNewPlayList(new PlayList("Road/Trip", PlayListType.StandardPlayList));
            PlayList itunes = server.createNewPlayList(new PlayList("Commute", PlayListType.iTunesPlayList));

            // The slash in "Road/Trip" is dropped from the created list's name, giving "RoadTrip".
            Assert.Equal(new PlayList("RoadTrip", PlayListType.StandardPlayList), folder);
            Assert.Contains(folder, server.Text2GoPlayListNames);
            // Both the folder list and the iTunes list must appear in the server's listing.
            Assert.Contains(itunes, server.Text2GoPlayListNames);
        }
    }
}
