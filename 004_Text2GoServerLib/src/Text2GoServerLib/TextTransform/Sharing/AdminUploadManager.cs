/*
 * Packages one language's shared data for download. Each existing word list and each authored
 * transform collection is zipped beside its source file and gets an entry in an update manifest.
 * UploadAll runs the steps in a fixed order and throws a general exception at the first one that
 * reports failure. The upload then replaces the language's remote folder, sends each zip and the
 * manifest, and deletes the local copies.
 */
namespace Text2GoServerLib.TextTransform.Sharing
{
    using FTP;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;
    using Text2GoLib;
    using Strings;

    public class AdminUploadManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AdminUploadManager()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UploadAll(LanguageTransforms languageTransforms)
        {
            UpdateManifest u = new UpdateManifest();
            u.LanguageId = languageTransforms.LanguageId;
            // The manifest path lies in the pronunciation library's load folder under a loaded
            // file name; the same path is uploaded and deleted later.
            string pathname = Path.Combine(languageTransforms.PronDictionaryLibraries.GetLoadPathname(), PayloadLoader.LoadDecryptedString(55994));
            // The chain short-circuits: once a step returns false, no later step runs and nothing
            // is uploaded.
            if ((((!AddCorrectWordList(u, languageTransforms.PronunciationServer.GetCorrectWordListPathname()) || !AddCorrectWordList(u, languageTransforms.PronunciationServer.GetSharedCorrectWordListPathname())) || (!AddTransformCollections(u, languageTransforms.PronDictionaryLibraries.GetTransformCollectionsByAuthor(true)) || !AddTransformCollections(u, languageTransforms.TextCleanupRuleLibraries.GetTransformCollectionsByAuthor(true)))) || !SaveManifest(u, pathname)) || !UploadFiles(u, pathname))
            {
                throw new Exception(PayloadLoader.LoadDecryptedString(56042));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UploadFiles(UpdateManifest u, string path)
        {
            string localPath = null;
            FTPclient ftpClient = new FTPclient(PayloadLoader.LoadDecryptedString(56118), PayloadLoader.LoadDecryptedString(56164), PayloadLoader.LoadDecryptedString(56186));
            string userName = u.LanguageId;
            // Deleting and recreating the folder named by the language id means files from an
            // earlier upload that are no longer listed do not remain.
            ftpClient.FtpDeleteDirectory(userName);
            ftpClient.FtpCreateDirectory(userName);
            foreach (UpdateEntry entry in u.Entries)
            {
                localPath = entry.Filename;
                // Entry names are cut to bare file names before the manifest is saved again below.
                // The uploaded manifest therefore names files beside it rather than local paths.
                entry.Filename = Path.GetFileName(entry.Filename);
                ftpClient.Upload(localPath, Path.Combine(userName, entry.Filename));
                FileUtilities.deleteFile(localPath);
            }
            SaveManifest(u, path);
            ftpClient.Upload(path, Path.Combine(userName, Path.GetFileName(path)));
            FileUtilities.deleteFile(path);
            // Never returns false; only an exception ends it early.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveManifest(UpdateManifest u, string path)
        {
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            XmlSerializer serializer = new XmlSerializer(typeof(UpdateManifest));
            // StreamWriter overwrites an existing manifest, so the save after the upload loop
            // replaces the first version.
            using (TextWriter writer = new StreamWriter(path))
            {
                serializer.Serialize(writer, u);
                writer.Close();
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddCorrectWordList(UpdateManifest u, string path)
        {
            // A missing word list is not an error; it adds no entry and lets the upload continue.
            if (!File.Exists(path))
            {
                return true;
            }
            bool created = CreateZipFile(path);
            if (created)
            {
                UpdateEntry entry = new UpdateEntry();
                entry.Filename = Zip(path);
                // Size and time come from the source file, not from the zip named in Filename.
                FileInfo info = new FileInfo(path);
                entry.FileSize = info.Length;
                entry.Type = EntryType.CorrectWordList;
                entry.Operation = EntryOperation.Update;
                entry.LastUpdate = info.LastWriteTime;
                u.Entries.Add(entry);
            }
            return created;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddTransformCollections(UpdateManifest u, List<TextTransformCollection> collections)
        {
            bool success = true;
            foreach (TextTransformCollection collection in collections)
            {
                string path = collection.Library.GetTransformCollectionPathname(collection);
                // A failed zip skips only this collection; the rest are still added, but the false
                // result makes UploadAll throw afterwards.
                if (!CreateZipFile(path))
                {
                    success = false;
                    continue;
                }
                UpdateEntry entry = new UpdateEntry();
                entry.Filename = Zip(path);
                FileInfo info = new FileInfo(path);
                entry.FileSize = info.Length;
                entry.Type = ((collection is PronDictionary) ? EntryType.PronDictionary : EntryType.TextCleanupRules);
                entry.Operation = EntryOperation.Update;
                entry.Id = collection.Id;
                entry.LastUpdate = collection.LastUpdate;
                // A collection with no version gets a loaded default version string.
                entry.UpdateVersion = !string.IsNullOrEmpty(collection.Version) ? collection.Version : PayloadLoader.LoadDecryptedString(56214);
                u.Entries.Add(entry);
            }
            return success;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateZipFile(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            string currentDirectory = null;
            string zipPathname = Zip(path);
            currentDirectory = Directory.GetCurrentDirectory();
            // Any earlier zip is deleted first so its old entries are not carried into the new
            // archive.
            FileUtilities.deleteFile(zipPathname);
            using (Ionic.Utils.Zip.ZipFile zip = new Ionic.Utils.Zip.ZipFile(zipPathname))
            {
                zip.TempFileFolder = Path.GetTempPath();
                // Changing to the source folder and adding by bare name stores the entry without a
                // folder path. The previous directory is restored after saving.
                try
                {
                    Directory.SetCurrentDirectory(Path.GetDirectoryName(path));
                    zip.AddFile(Path.GetFileName(path));
                    zip.Save();
                }
                finally
                {
                    if (!string.IsNullOrEmpty(currentDirectory))
                    {
                        Directory.SetCurrentDirectory(currentDirectory);
                    }
                }
            }
            // Once the source exists this stays true; only a missing source yields false.
            return true;
        }

        /// <summary>
        /// The zip path sits in the source folder with a loaded suffix appended to the full file
        /// name, so words.txt becomes words.txt followed by that suffix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Zip(string path) => 
            Path.Combine(Path.GetDirectoryName(path), Path.GetFileName(path) + PayloadLoader.LoadDecryptedString(56224));
    }
}
