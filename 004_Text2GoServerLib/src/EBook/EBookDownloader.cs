/*
 * One entry of the server's e-book queue. A local file (a path or a file: URL) passes through:
 * it counts as downloaded at once, and a missing one makes the constructor throw. An http, https
 * or ftp URL is downloaded with a WebClient into the download folder, under the last segment of
 * its path (index.html for a site's root) made unique there. The completion and progress events
 * are the WebClient's own, so their sender is the WebClient; IsSender tells which entry raised
 * them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Text2GoLib;

namespace Text2GoServerLib
{
    class EBookDownloader
    {
        private string sourceUrl;
        private string localFilename;
        private WebClient webClient;
        private bool downloaded;
        private int progressPercentage;

        public EBookDownloader(string source, string downloadFolder)
        {
            sourceUrl = source;
            Uri uri;
            if (Uri.TryCreate(source, UriKind.Absolute, out uri) && !uri.IsFile)
            {
                if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeFtp)
                    throw new NotSupportedException(string.Format("Cannot download '{0}'.", source));
                string name = FileUtilities.RemoveIllegalCharsFromFilename(Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath)));
                Directory.CreateDirectory(downloadFolder);
                localFilename = FileUtilities.GetUniqueFilename(Path.Combine(downloadFolder, name.Length > 0 ? name : "index.html"));
                webClient = new WebClient();
                webClient.DownloadFileCompleted += delegate(object sender, AsyncCompletedEventArgs e) { downloaded = e.Error == null && !e.Cancelled; };
                webClient.DownloadProgressChanged += delegate(object sender, DownloadProgressChangedEventArgs e) { progressPercentage = e.ProgressPercentage; };
            }
            else
            {
                localFilename = uri != null ? uri.LocalPath : Path.GetFullPath(source);
                if (!File.Exists(localFilename))
                    throw new FileNotFoundException(string.Format("Cannot find '{0}'.", source), localFilename);
                downloaded = true;
            }
        }

        public event AsyncCompletedEventHandler DownloadCompleted
        {
            add { if (webClient != null) webClient.DownloadFileCompleted += value; }
            remove { if (webClient != null) webClient.DownloadFileCompleted -= value; }
        }

        public event DownloadProgressChangedEventHandler DownloadProgressChanged
        {
            add { if (webClient != null) webClient.DownloadProgressChanged += value; }
            remove { if (webClient != null) webClient.DownloadProgressChanged -= value; }
        }

        public bool IsBusy()
        {
            return webClient != null && webClient.IsBusy;
        }

        public bool IsDownloaded()
        {
            return downloaded;
        }

        public bool IsSender(object sender)
        {
            return sender != null && sender == webClient;
        }

        public void BeginDownload()
        {
            progressPercentage = 0;
            webClient.DownloadFileAsync(new Uri(sourceUrl), localFilename);
        }

        public void CancelDownload()
        {
            if (webClient != null)
                webClient.CancelAsync();
        }

        /// <summary>
        /// Deletes what was downloaded; a local file that only passed through is left alone.
        /// </summary>
        public void DeleteDownload()
        {
            if (webClient != null)
            {
                FileUtilities.deleteFile(localFilename);
                downloaded = false;
            }
        }

        public string GetLocalFilename()
        {
            return localFilename;
        }

        public string GetSourceUrl()
        {
            return sourceUrl;
        }

        public string GetOperationDescription()
        {
            return string.Format("Downloading {0} ({1}%)", sourceUrl, progressPercentage);
        }
    }
}
