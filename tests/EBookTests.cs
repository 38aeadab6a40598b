/*
 * Tests e-book import against a fresh Text2GoServer for each test. The constructor saves the
 * settings it will change, then points downloads, MP3 output and the speaker folder into a unique
 * temporary directory. Dispose cancels queued documents, restores the settings, shuts the server
 * down and deletes that directory. Every EBookDocToEditAdded event releases docsAdded once, and
 * each NextDoc call consumes one release, so documents are taken in arrival order. Serve starts an
 * HttpListener so that URLs can be loaded without leaving the machine.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Text2GoLib;
using Text2GoServerLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// E-book import: Text2GoServer.LoadFiles queues each path, opens it as a book and raises
    /// EBookDocToEditAdded with the new document at the head of CurrentEBookDoc.
    /// </summary>
    [Collection("Text2GoServer")]
    public class EBookTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's files apart from every other test's.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ebooktests-" + Guid.NewGuid().ToString("N"));
        readonly Text2GoServer server;
        /// <summary>
        /// Starts at zero, so a Wait succeeds only once the event has actually been raised.
        /// </summary>
        readonly SemaphoreSlim docsAdded = new SemaphoreSlim(0);
        HttpListener listener;
        string oldDownloadFolder;
        PreviewEBookMode oldPreview;
        bool oldExplorer, oldSounds, oldWebPageImage;

        public EBookTests()
        {
            Directory.CreateDirectory(dir);
            // Set before the server is created and cleared in Dispose.
            Environment.SetEnvironmentVariable("SPEECHLIB_SPEAKER_FOLDER", Path.Combine(dir, "speaker"));
            server = new Text2GoServer();
            oldDownloadFolder = server.SettingsUpdater.EBookDownloadFolder;
            oldPreview = server.SettingsUpdater.PreviewEBook;
            oldExplorer = server.SettingsUpdater.DisplayMp3FilesInExplorer;
            oldSounds = server.SettingsUpdater.IsSoundEffectsEnabled;
            oldWebPageImage = server.SettingsUpdater.UseWebPageImage;
            server.SettingsUpdater.EBookDownloadFolder = Path.Combine(dir, "downloads");
            server.SettingsUpdater.PreviewEBook = PreviewEBookMode.Always;
            server.SettingsUpdater.MP3OutputFolder = Path.Combine(dir, "mp3");
            server.SettingsUpdater.DisplayMp3FilesInExplorer = false;
            server.SettingsUpdater.IsSoundEffectsEnabled = false;
            // A web page capture starts a second Windows Forms thread, which Mono's X11 driver
            // lets steal events that a later dialog of this process waits for.
            server.SettingsUpdater.UseWebPageImage = false;
            server.SettingsUpdater.apply();
            // One release per added document lets several queued documents be awaited one at a
            // time.
            server.EBookDocToEditAdded += delegate { docsAdded.Release(); };
        }

        public void Dispose()
        {
            // Each cancel drops the head document. The loop repeats until no document is left
            // waiting for editing.
            while (server.CurrentEBookDoc != null)
                server.CancelCurrentEBookDoc();
            server.SettingsUpdater.EBookDownloadFolder = oldDownloadFolder;
            server.SettingsUpdater.PreviewEBook = oldPreview;
            server.SettingsUpdater.MP3OutputFolder = string.Empty;
            server.SettingsUpdater.DisplayMp3FilesInExplorer = oldExplorer;
            server.SettingsUpdater.IsSoundEffectsEnabled = oldSounds;
            server.SettingsUpdater.UseWebPageImage = oldWebPageImage;
            server.SettingsUpdater.apply();
            // The server is shut down before the listener closes and the directory is deleted.
            server.shutDown();
            if (listener != null)
                listener.Close();
            Environment.SetEnvironmentVariable("SPEECHLIB_SPEAKER_FOLDER", null);
            Directory.Delete(dir, true);
        }

        Text2GoDoc NextDoc()
        {
            // The assert fails the test if no document arrives within 30 seconds.
            Assert.True(docsAdded.Wait(TimeSpan.FromSeconds(30)), "EBookDocToEditAdded was not raised");
            return server.CurrentEBookDoc;
        }

        string WriteFile(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Serves page.html from 127.0.0.1 on a free port; any other path answers 404.
        /// </summary>
        string Serve(string html)
        {
            // Port 0 makes the system pick a free port. The probe is stopped to release it, and
            // then the HttpListener binds the same number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // The background thread does not keep the process alive. Closing the listener in
            // Dispose makes GetContext throw, which ends the loop through the empty catch.
            new Thread(delegate()
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // Only /page.html is answered with the page. Every other path gets 404,
                        // which is how the skip test gets its failed download.
                        if (context.Request.Url.AbsolutePath == "/page.html")
                        {
                            byte[] body = Encoding.UTF8.GetBytes(html);
                            context.Response.ContentType = "text/html";
                            context.Response.OutputStream.Write(body, 0, body.Length);
                        }
                        else
                            context.Response.StatusCode = 404;
                        // Closing the response sends it, whether it is the page or the 404.
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return "http://127.0.0.1:" + port + "/";
        }

        [Fact]
        public void EpubLoadsIntoDocumentWithChaptersInOrderAndTitle()
        {
            // The e-book loader is picked by a suffix from the hidden string table, which this
            // build answers with its placeholder.
            string epub = Path.Combine(dir, "book" + Strings.PayloadLoader.LoadDecryptedString(70460));
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("mimetype", "application/epub+zip");
                zip.AddEntry("META-INF/container.xml", "<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>");
                // The manifest lists c2 before c1, while the spine orders c1 then c2. The chapter
                // asserts therefore check that the spine's order wins.
                zip.AddEntry("OEBPS/content.opf", "<?xml version=\"1.0\"?><package xmlns=\"http://www.idpf.org/2007/opf\" version=\"2.0\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>The Two Rivers</dc:title><dc:creator>Ann Lake</dc:creator><dc:description>Where two rivers meet.</dc:description></metadata>"
                    + "<manifest><item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/><item id=\"c2\" href=\"text/two.xhtml\" media-type=\"application/xhtml+xml\"/><item id=\"c1\" href=\"text/one.xhtml\" media-type=\"application/xhtml+xml\"/></manifest>"
                    + "<spine toc=\"ncx\"><itemref idref=\"c1\"/><itemref idref=\"c2\"/></spine></package>");
                zip.AddEntry("OEBPS/toc.ncx", "<?xml version=\"1.0\"?><!DOCTYPE ncx PUBLIC \"-//NISO//DTD ncx 2005-1//EN\" \"http://www.daisy.org/z3986/2005/ncx-2005-1.dtd\"><ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\"><navMap>"
                    + "<navPoint id=\"n1\" playOrder=\"1\"><navLabel><text>First River</text></navLabel><content src=\"text/one.xhtml\"/></navPoint>"
                    + "<navPoint id=\"n2\" playOrder=\"2\"><navLabel><text>Second River</text></navLabel><content src=\"text/two.xhtml\"/></navPoint></navMap></ncx>");
                // Chapter titles come from the toc.ncx labels, not from h1 or the html title. The
                // &nbsp; must come out as a plain space.
                zip.AddEntry("OEBPS/text/one.xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>one</title></head><body><h1>Chapter One</h1><p>The water&nbsp;ran north.</p></body></html>");
                zip.AddEntry("OEBPS/text/two.xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\"><body><h1>Chapter Two</h1><p>The other ran south.</p></body></html>");
                zip.Save(epub);
            }

            server.LoadFiles(new string[] { epub });
            Text2GoDoc doc = NextDoc();

            Assert.Equal("The Two Rivers", doc.Title);
            Assert.Equal("Ann Lake", doc.Author);
            Assert.Equal(2, doc.ChapterCount);
            Assert.Equal("First River", doc.Chapters[0].Title);
            // The heading and the paragraph are joined by \r\n in the plain text.
            Assert.Equal("Chapter One\r\nThe water ran north.", doc.Chapters[0].PlainText);
            Assert.Equal("Second River", doc.Chapters[1].Title);
            Assert.Equal("Chapter Two\r\nThe other ran south.", doc.Chapters[1].PlainText);
        }

        [Fact]
        public void TextFileAndServedPageBecomeDocumentsWithTheirText()
        {
            // The text keeps its \n line ends, as the assert below checks.
            string text = WriteFile("notes.txt", "Bring the lantern.\nThe road is dark.\n");
            // The script's content is dropped from the served page's text, and the bold word joins
            // its sentence.
            string site = Serve("<html><head><title>Page</title><script>var hidden = 1;</script></head><body><p>Served <b>page</b> text.</p></body></html>");

            // Both items are queued in one call, and documents arrive in list order.
            server.LoadFiles(new string[] { text, site + "page.html" });

            Text2GoDoc first = NextDoc();
            Assert.Equal("Bring the lantern.\nThe road is dark.\n", first.Text);
            Assert.Equal(text, first.LocationUrl);

            // Converting the document turns it into audio and brings up the next one.
            SemaphoreSlim exported = new SemaphoreSlim(0);
            server.TrackExportComplete += delegate { exported.Release(); };
            server.ConvertCurrentEBookDoc();
            // Conversion can take up to 120 seconds. Only after it completes is the next queued
            // document brought up.
            Assert.True(exported.Wait(TimeSpan.FromSeconds(120)), "TrackExportComplete was not raised");
            Assert.Equal(Text2GoDocState.ConvertedSuccessfully, first.CurrentState);
            Assert.Contains(first, server.CompletedDocuments.getItems());

            Text2GoDoc second = NextDoc();
            Assert.Same(second, server.CurrentEBookDoc);
            Assert.Equal("Served page text.\r\n", second.Text);
            Assert.Equal(site + "page.html", second.LocationUrl);
            // A loaded URL is also saved as a file in the download folder, under the page's name.
            Assert.True(File.Exists(Path.Combine(dir, "downloads", "page.html")));
        }

        [Fact]
        public void MissingFileAndFailedDownloadAreSkippedWhileTheQueueGoesOn()
        {
            string missing = Path.Combine(dir, "missing.txt");
            string text = WriteFile("after.txt", "Still read.");
            string site = Serve("<p>unused</p>");
            // The log's current length is recorded so that only lines written by this test are
            // searched.
            long logLength = File.Exists(EventLogUtilities.LogFilename) ? new FileInfo(EventLogUtilities.LogFilename).Length : 0;

            // Of the three items, only the text file can produce a document. The missing file and
            // the 404 page are skipped.
            server.LoadFiles(new string[] { missing, site + "gone.html", text });

            Text2GoDoc doc = NextDoc();
            Assert.Equal("Still read.", doc.Text);
            // No second document may arrive within a second, since the failures must raise
            // nothing.
            Assert.False(docsAdded.Wait(TimeSpan.FromSeconds(1)));
            // The missing file is in the log, and the failed download is not left behind.
            using (FileStream log = new FileStream(EventLogUtilities.LogFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(log))
            {
                // Reading starts at the recorded length, which skips older log content.
                log.Seek(logLength, SeekOrigin.Begin);
                Assert.Contains(missing, reader.ReadToEnd());
            }
            // The failed download must leave no file behind in the download folder.
            Assert.False(File.Exists(Path.Combine(dir, "downloads", "gone.html")));
        }
    }
}
