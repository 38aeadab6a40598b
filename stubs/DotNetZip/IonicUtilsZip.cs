// Stand-in for the old DotNetZip API (namespace Ionic.Utils.Zip: ZipFile, ZipEntry) that 004
// calls: it hands on to the DotNetZip package (namespace Ionic.Zip).
// AddFile only records the name, as the callers expect: a relative name is looked up in the
// current directory when Save runs, and stored in the archive under that same relative name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Ionic.Utils.Zip
{
    public class ZipEntry
    {
        private global::Ionic.Zip.ZipEntry entry;

        internal ZipEntry(global::Ionic.Zip.ZipEntry entry)
        {
            this.entry = entry;
        }

        public string FileName
        {
            get { return entry.FileName; }
        }
    }

    public class ZipFile : IEnumerable<ZipEntry>, IDisposable
    {
        private global::Ionic.Zip.ZipFile zip;
        private List<string> filesToAdd = new List<string>();

        /// <summary>
        /// Reads the archive when the file exists; otherwise Save creates it.
        /// </summary>
        public ZipFile(string fileName)
        {
            zip = File.Exists(fileName) ? global::Ionic.Zip.ZipFile.Read(fileName) : new global::Ionic.Zip.ZipFile(fileName);
        }

        public string Comment
        {
            get { return zip.Comment; }
            set { zip.Comment = value; }
        }

        public string TempFileFolder
        {
            set { zip.TempFileFolder = value; }
        }

        public void AddFile(string fileName)
        {
            filesToAdd.Add(fileName);
        }

        public void Extract(string fileName, string directoryName, bool wantOverwrite)
        {
            zip[fileName].Extract(directoryName, wantOverwrite
                ? global::Ionic.Zip.ExtractExistingFileAction.OverwriteSilently
                : global::Ionic.Zip.ExtractExistingFileAction.Throw);
        }

        public void Save()
        {
            foreach (string fileName in filesToAdd)
                zip.AddFile(Path.GetFullPath(fileName), Path.GetDirectoryName(fileName));
            filesToAdd.Clear();
            zip.Save();
        }

        public IEnumerator<ZipEntry> GetEnumerator()
        {
            foreach (global::Ionic.Zip.ZipEntry entry in zip)
                yield return new ZipEntry(entry);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            zip.Dispose();
        }
    }
}
