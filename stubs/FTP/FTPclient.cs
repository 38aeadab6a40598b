// Stand-in for FTP.FTPclient, the client of the FTP servers that hold the shared dictionaries:
// it works on a local folder instead, the one the environment variable T2G_FTP_FOLDER names, which
// is the home folder of whatever host and login the code gives. Without that setting every call
// fails as an unreachable server would. A missing remote file or folder gives the server's reply
// 550 (file unavailable).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;

namespace FTP
{
    public class FTPclient
    {
        public const string FolderVariable = "T2G_FTP_FOLDER";

        private string _hostname;
        private string _root;

        public FTPclient(string hostname, string username, string password)
        {
            _hostname = hostname;
            _root = Environment.GetEnvironmentVariable(FolderVariable);
        }

        public List<string> ListDirectory(string directory)
        {
            string local = LocalPath(directory);
            if (!Directory.Exists(local))
                throw Unavailable(directory);
            List<string> names = new List<string>();
            foreach (string entry in Directory.GetFileSystemEntries(local))
                names.Add(Path.GetFileName(entry));
            names.Sort(StringComparer.Ordinal);
            return names;
        }

        public bool Download(string sourceFilename, string localFilename, bool permitOverwrite)
        {
            string remote = LocalPath(sourceFilename);
            if (!File.Exists(remote))
                throw Unavailable(sourceFilename);
            File.Copy(remote, localFilename, permitOverwrite);
            return true;
        }

        public bool Upload(string localFilename, string targetFilename)
        {
            string remote = LocalPath(targetFilename);
            if (!Directory.Exists(Path.GetDirectoryName(remote)))
                throw Unavailable(targetFilename);
            File.Copy(localFilename, remote, true);
            return true;
        }

        public bool FtpFileExists(string filename)
        {
            return File.Exists(LocalPath(filename));
        }

        public bool FtpDelete(string filename)
        {
            string local = LocalPath(filename);
            if (!File.Exists(local))
                return false;
            File.Delete(local);
            return true;
        }

        public bool FtpCreateDirectory(string dirpath)
        {
            string local = LocalPath(dirpath);
            if (Directory.Exists(local))
                return false;
            Directory.CreateDirectory(local);
            return true;
        }

        public bool FtpDeleteDirectory(string dirpath)
        {
            string local = LocalPath(dirpath);
            if (!Directory.Exists(local))
                return false;
            Directory.Delete(local, true);
            return true;
        }

        /// <summary>
        /// Remote paths are relative to the home folder, whether or not they start with a slash,
        /// and may not leave it.
        /// </summary>
        private string LocalPath(string remotePath)
        {
            if (string.IsNullOrEmpty(_root))
                throw new WebException("No folder is set for the FTP server " + _hostname, WebExceptionStatus.ConnectFailure);
            string root = Path.GetFullPath(_root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string local = Path.GetFullPath(Path.Combine(root, remotePath.Replace('\\', '/').TrimStart('/')));
            if (!(local + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.Ordinal))
                throw Unavailable(remotePath);
            return local;
        }

        private WebException Unavailable(string remotePath)
        {
            Uri uri = new Uri("ftp://" + _hostname + "/" + remotePath.Replace('\\', '/').TrimStart('/'));
            const string status = "550 File unavailable";
            WebResponse response = null;
            ConstructorInfo ctor = typeof(FtpWebResponse).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null,
                new Type[] { typeof(Stream), typeof(long), typeof(Uri), typeof(FtpStatusCode), typeof(string), typeof(DateTime), typeof(string), typeof(string), typeof(string) }, null);
            if (ctor != null)
                response = (WebResponse)ctor.Invoke(new object[] { Stream.Null, 0L, uri, FtpStatusCode.ActionNotTakenFileUnavailable, status, DateTime.MinValue, null, null, null });
            return new WebException("The remote server returned an error: (550) File unavailable: " + uri.AbsolutePath, null, WebExceptionStatus.ProtocolError, response);
        }
    }
}
