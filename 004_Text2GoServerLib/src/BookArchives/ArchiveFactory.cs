/*
 * Chooses how to open a book file and, when an e-book archive fails to open, tries a recovery
 * path. The lower-cased path is compared against two suffixes from the string table to pick
 * EpubArchiveLoader, and any other path gets FileBookArchive. If the e-book loader throws, the
 * files its extraction directory holds are searched for the three accepted extensions, and they
 * are tried from largest to smallest. The first file that opens as a FileBookArchive is returned
 * in place of the failed archive. If no fallback works, the original exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Text2GoLib;
using BookContracts;
using EpubImport;
using M7E61K1t8ZGoRUeOEpm;

namespace BookArchives
{
    internal class ArchiveFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BookArchive OpenArchive(string path)
        {
            BookArchive archive = null;
            // The path is lower-cased so the suffix check ignores case.
            string lowerPath = path.ToLower();
            if (lowerPath.EndsWith(Strings.PayloadLoader.LoadDecryptedString(70460)) || lowerPath.EndsWith(Strings.PayloadLoader.LoadDecryptedString(70472)))
            {
                archive = new EpubArchiveLoader();
            }
            else
            {
                archive = new FileBookArchive();
            }
            if (archive != null)
            {
                try
                {
                    archive.Open(path);
                }
                catch (Exception)
                {
                    // Only the e-book loader has an extraction directory to fall back on, and a
                    // failed FileBookArchive goes straight to dispose and rethrow.
                    EpubArchiveLoader epubLoader = archive as EpubArchiveLoader;
                    if (epubLoader != null)
                    {
                        BookArchive fallback = OpenLargestExtractedFile(epubLoader);
                        if (fallback != null)
                        {
                            return fallback;
                        }
                    }
                    // A bare throw rethrows the original exception with its stack trace intact
                    // after the failed archive is released.
                    archive.Dispose();
                    throw;
                }
            }
            return archive;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static BookArchive OpenLargestExtractedFile(EpubArchiveLoader loader)
        {
            List<string> files = new List<string>();
            // Only the extraction directory itself is searched at first. Subdirectories one level
            // down are searched only when it holds no matching files.
            string[] filesInDirectory = FileUtilities.getFilesInDirectory(loader.ExtractDirectory, Strings.PayloadLoader.LoadDecryptedString(70482));
            if (filesInDirectory.Length == 0)
            {
                string[] directoriesInDirectory = FileUtilities.GetDirectoriesInDirectory(loader.ExtractDirectory, Strings.PayloadLoader.LoadDecryptedString(70492));
                foreach (string directory in directoriesInDirectory)
                {
                    string[] filesInSubdirectory = FileUtilities.getFilesInDirectory(directory, Strings.PayloadLoader.LoadDecryptedString(70498));
                    foreach (string str in filesInSubdirectory)
                    {
                        files.Add(Path.Combine(directory, str));
                    }
                }
            }
            else
            {
                files.AddRange(filesInDirectory);
            }
            List<string> candidates = new List<string>();
            foreach (string file in files)
            {
                string extension = Path.GetExtension(file).ToLower();
                // The test uses EndsWith on the lower-cased extension, so matching ignores case.
                if (extension.EndsWith(Strings.PayloadLoader.LoadDecryptedString(70508)) || extension.EndsWith(Strings.PayloadLoader.LoadDecryptedString(70518)) || extension.EndsWith(Strings.PayloadLoader.LoadDecryptedString(70528)))
                {
                    candidates.Add(file);
                }
            }
            while (candidates.Count > 0)
            {
                // Each pass picks the largest remaining candidate. Because the comparison is a
                // strict >, the earlier file in the list wins a tie.
                long largestSize = -1L;
                string largestFile = string.Empty;
                foreach (string candidate in candidates)
                {
                    FileInfo fileInfo = new FileInfo(candidate);
                    if (fileInfo.Length > largestSize)
                    {
                        largestFile = candidate;
                        largestSize = fileInfo.Length;
                    }
                }
                FileBookArchive fileArchive = new FileBookArchive();
                try
                {
                    // The file is removed before the open attempt, so a file that fails is never
                    // retried and the loop always ends. For sizes 10, 40 and 25, the files are
                    // tried in the order 40, 25, 10.
                    candidates.Remove(largestFile);
                    fileArchive.Open(largestFile);
                    return fileArchive;
                }
                catch (Exception)
                {
                    fileArchive.Dispose();
                }
            }
            // Null tells OpenArchive that no candidate could be opened, so the original error is
            // rethrown.
            return null;
        }
    }
}
