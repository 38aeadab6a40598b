/*
 * Pulls contributor archives for one language from an FTP folder, merges their pronunciation
 * dictionary, correct-word and cleanup-rule change files into the local shared user collections,
 * and also merges a local dictionary change log. DownloadAndMerge loads the contributor registry
 * into m_contributors. It then calls ftpDownladAndMergeEntry once per remote file, which
 * downloads, extracts and routes each archive entry to a merge helper. Those helpers raise the
 * *Updated flags, and afterwards the flagged libraries are saved and reloaded through
 * refreshTransformCollection. The registry is saved and the remote files are deleted last, so a
 * run that throws part way leaves them on the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

namespace Text2GoServerLib.TextTransform.Sharing
{
   public class AdminDownloadAndMergeManager
   {
      /// <summary>
      /// Contributor registry, loaded at the start of DownloadAndMerge and read and extended by
      /// ftpDownladAndMergeEntry; it is null until DownloadAndMerge has run.
      /// </summary>
      Contributors m_contributors;
      /// <summary>
      /// Set by the merge helpers when a collection changed; the public methods read them after
      /// merging to decide which libraries to save and reload.
      /// </summary>
      bool DictionaryUpdated;
      bool NewDictSource;
      bool CleanupUpdated;
      bool PronServerUpdated;


      public void DownloadAndMerge(LanguageTransforms languageTransforms)
      {

         // The remote folder is per language; every file listed there is treated as one
         // contributor archive.
         string ftpRoot = "/passolo90/upload/" + languageTransforms.LanguageId;

         FTP.FTPclient ftp = new FTP.FTPclient("ftp.sharing.example", "ftp-user", "<FTP_PASSWORD>");
         List<string> fileList = ftp.ListDirectory(ftpRoot);
         // A listing with no names, or with a single empty name, means there is nothing to
         // process, so no registry is loaded and nothing is deleted.
         if (fileList.Count == 0 || fileList.Count == 1 && string.IsNullOrEmpty(fileList[0]))
            return;


         string libFolder = languageTransforms.PronDictionaryLibraries.GetLoadPathname();
         string sharedFolder = Path.Combine(libFolder, "Shared");
         string langFolder = Path.Combine(sharedFolder, languageTransforms.LanguageId);
         string contributorsPathname = Path.Combine(sharedFolder, "Contributors.xml");
         if (File.Exists(contributorsPathname))
            m_contributors = Contributors.Load(contributorsPathname);
         else
            m_contributors = new Contributors();

         // Each run extracts into a fresh folder named year-month-day-N (four, two and two
         // digits); N starts at 1 and counts up past any folder that already exists, so earlier
         // runs on the same day are kept.
         int retryCount = 1;
         DateTime now = DateTime.Now;
         string todaysFingerprint = string.Format("{0:D4}-{1:D2}-{2:D2}", now.Year, now.Month, now.Day);
         string localFolder = Path.Combine(langFolder, string.Format("{0}-{1}", todaysFingerprint, retryCount));
         while (Directory.Exists(localFolder))
         {
            retryCount++;
            localFolder = Path.Combine(langFolder, string.Format("{0}-{1}", todaysFingerprint, retryCount));
         }

         foreach (string entry in fileList)
         {
            ftpDownladAndMergeEntry(ftp, Path.Combine(ftpRoot, entry), Path.Combine(localFolder, entry), languageTransforms);
         }

         // The shared dictionary is refreshed once after all archives are merged rather than once
         // per archive, because a refresh saves and reloads the whole library.
         string sharedUserDictionaryId;
         if (DictionaryUpdated)
         {
            sharedUserDictionaryId = languageTransforms.PronDictionarySettings.SharedUserDictionaryId;
            refreshTransformCollection(languageTransforms.PronDictionaryLibraries, sharedUserDictionaryId);
         }

         if (PronServerUpdated)
            languageTransforms.PronunciationServer.LoadCorrectWordList();


         string sharedUserTextRuleId;
         if (CleanupUpdated)
         {
            sharedUserTextRuleId = languageTransforms.TextRuleLibrarySettings.SharedUserRuleId;
            refreshTransformCollection(languageTransforms.TextCleanupRuleLibraries, sharedUserTextRuleId);
         }


         // The registry is saved before the remote deletes, so new contributors, counts and status
         // changes from the prompts are kept.
         m_contributors.Save(contributorsPathname);

         // Every listed remote file is deleted, including those skipped for a banned contributor
         // or an empty fingerprint.
         foreach (string entry in fileList)
         {
            ftp.FtpDelete(Path.Combine(ftpRoot, entry));
         }


      }


      /// <summary>
      /// Merges the edited shared user dictionary entries back into the orginal dictionaries.
      /// </summary>
      public void MergeLocalDictionaryChanges(LanguageTransforms languageTransforms, string changeLogFilename)
      {
         languageTransforms.PronDictionaryLibraries.GetLoadPathname();

         // Both flags are cleared so that only changes from this change log trigger the refreshes
         // below.
         DictionaryUpdated = false;
         NewDictSource = false;
         // No contributor is passed, so no counts are recorded; true lets Change entries also be
         // applied to floating user collections.
         mergeLocalDictionaryChanges(languageTransforms, null, changeLogFilename, true);

         if (DictionaryUpdated)
         {
            string sharedUserDictionaryId = languageTransforms.PronDictionarySettings.SharedUserDictionaryId;
            refreshTransformCollection(languageTransforms.PronDictionaryLibraries, sharedUserDictionaryId);
         }

         // Floating collections edited by the merge were already saved; refreshing each one dedups
         // and reloads the library so the edits are picked up.
         if (NewDictSource)
         {
            List<TextTransformCollection> floatingUserCollections = languageTransforms.PronDictionaryLibraries.GetTransformCollectionsByAuthor(true);
            foreach (PronDictionary floatingUserCollection in floatingUserCollections)
               refreshTransformCollection(languageTransforms.PronDictionaryLibraries, floatingUserCollection.Id);
         }
      }

      /// <summary>
      /// Marks the collection modified and writes it to disk before RemoveDuplicateUserEntries and
      /// Load, because Load rereads collections from disk and would otherwise discard the in-memory
      /// merge.
      /// </summary>
      void refreshTransformCollection(TextTransformLibrary library, string collectionId)
      {
         TextTransformCollection sharedUserCollection = library.EnsureSharedUserCollectionExists(collectionId);
         sharedUserCollection.IsModified = true;
         library.saveTransformCollection(sharedUserCollection, library.GetTransformCollectionPathname(sharedUserCollection));
         library.RemoveDuplicateUserEntries();
         library.Load();
      }

      /// <summary>
      /// Handles one remote archive: it resolves the contributor from the file name, downloads and
      /// extracts the archive, optionally shows files for manual review, and merges each recognised
      /// change file. It ends by asking whether to ban or trust the contributor.
      /// </summary>
      void ftpDownladAndMergeEntry(FTP.FTPclient ftp, string remoteFile, string localZipFile, LanguageTransforms languageTransforms)
      {
         if (!Directory.Exists(Path.GetDirectoryName(localZipFile)))
            Directory.CreateDirectory(Path.GetDirectoryName(localZipFile));

         // The extension is stripped twice, so a remote name like "x.y.zip" yields the fingerprint
         // "x", which is used as the contributor Id.
         string fingerprint = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(remoteFile));
         if (string.IsNullOrEmpty(fingerprint))
            return;

         // Get the contributors entry.
         Contributor contributor = m_contributors.GetContributorById(fingerprint);
         // Unknown fingerprints are registered with default status, which leads to the review and
         // trust prompts below.
         if (contributor == null)
         {
            contributor = new Contributor();
            contributor.Id = fingerprint;
            m_contributors.ContributorList.Add(contributor);
         }

         // If the contributor is banned, don't backup the zip folder, don't do anything with it.
         if (contributor.Status == ContributorStatus.Banned)
            return;

         ftp.Download(remoteFile, localZipFile, false);


         PronDictionaryLibrary pronLibrary = languageTransforms.PronDictionaryLibraries;
         // Only the file names of the local change-log paths are kept; they are compared with zip
         // entry names to decide which merge helper handles each entry.
         string dictionaryChangelogFilename = Path.GetFileName(pronLibrary.GetChangeLogPathname());

         PronServer processor = languageTransforms.PronunciationServer;
         string contributionsChangelogfilename = Path.GetFileName(processor.GetCorrectWordChangeListPathname());

         // The cleanup change file name is whatever file name the library would give a collection
         // named "Temp".
         string cleanupChangelogFilename = Path.GetFileName(languageTransforms.TextCleanupRuleLibraries.GetTransformCollectionPathname(new TextCleanupRules() { Name = "Temp" }));

         bool reviewedFileWasEdited = false;
         string destinationFolder = Path.GetDirectoryName(localZipFile);
         using (Ionic.Utils.Zip.ZipFile zipFile = new Ionic.Utils.Zip.ZipFile(localZipFile))
         {
            // The archive comment is stored as the contributor's e-mail address and shown in the
            // prompts.
            contributor.EmailAddress = zipFile.Comment;

            foreach (Ionic.Utils.Zip.ZipEntry zipEntry in zipFile)
            {
               string fileListFileName = Path.Combine(destinationFolder, zipEntry.FileName);
               // Entries whose combined path resolves outside the extraction folder are neither
               // extracted nor merged.
               if (!isInsideFolder(destinationFolder, fileListFileName))
                  continue;

               zipFile.Extract(zipEntry.FileName, destinationFolder, true);


               // Files from a contributor with no status yet, and every cleanup change file, are
               // opened in Notepad. The run blocks until Notepad closes, and the merge below then
               // reads the file as it was left.
               if (contributor.Status == ContributorStatus.Undifined || zipEntry.FileName == cleanupChangelogFilename)
               {
                  FileInfo fileInfo = new FileInfo(fileListFileName);
                  DateTime lastWriteTime = fileInfo.LastWriteTime;
                  using (Process port = System.Diagnostics.Process.Start("notepad.exe", fileListFileName))
                     port.WaitForExit();

                  // The cached FileInfo must be refreshed, otherwise LastWriteTime would still
                  // show the value read before Notepad ran.
                  fileInfo.Refresh();
                  if (fileInfo.LastWriteTime > lastWriteTime)
                     reviewedFileWasEdited = true;
               }

               // Load combine this list with the main pronLibrary.
               if (zipEntry.FileName == dictionaryChangelogFilename)
                  mergeLocalDictionaryChanges(languageTransforms, contributor, fileListFileName, false);
               else if (zipEntry.FileName == contributionsChangelogfilename)
                  mergeLocalCorrectWordFile(languageTransforms, contributor, fileListFileName);
               else if (zipEntry.FileName == cleanupChangelogFilename)
                  mergeCleanupRules(languageTransforms, contributor, fileListFileName);
            }
         }


         // Answering OK bans the contributor; since the status is then no longer undefined, the
         // trust prompt below is skipped.
         if (reviewedFileWasEdited)
            if (MessageBox.Show(string.Format("Error!  Found trivially different dictionary 'FileList.xml' from {0} ({1}).  Should we try to update the archive?",
               !string.IsNullOrEmpty(contributor.EmailAddress) ? contributor.EmailAddress : "Null E-mail!", contributor.Id),
               Application.ProductName,
               MessageBoxButtons.OKCancel,
               MessageBoxIcon.Question) == DialogResult.OK)
               contributor.Status = ContributorStatus.Banned;


         if (contributor.Status == ContributorStatus.Undifined)
            if (MessageBox.Show(string.Format("At least one Dictionary was found from {0} ({1}).  Add contributor to trusted contributor list?",
               !string.IsNullOrEmpty(contributor.EmailAddress) ? contributor.EmailAddress : "Null E-mail!", contributor.Id),
               Application.ProductName,
               MessageBoxButtons.OKCancel,
               MessageBoxIcon.Question) == DialogResult.OK)
               contributor.Status = ContributorStatus.Trusted;
      }

      /// <summary>
      /// Both paths are made absolute and the folder gets exactly one trailing separator, so
      /// "C:\a\b" does not count as inside "C:\a\bc". The comparison ignores case.
      /// </summary>
      private static bool isInsideFolder(string folder, string pathname)
      {
         string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
         string fullPath = Path.GetFullPath(pathname);
         return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
      }

      void mergeLocalCorrectWordFile(LanguageTransforms languageTransforms, Contributor contributor, string localCorrectWordChangeListFilename)
      {
         PronServer processor = languageTransforms.PronunciationServer;
         // The contributor count grows by the number of words actually added, and the server
         // reload is only flagged when that number is above zero.
         int mergeCount = processor.AddContributionsToSharedCorrectWordList(localCorrectWordChangeListFilename);
         contributor.CorrectWordCount += mergeCount;
         if (mergeCount > 0)
            PronServerUpdated = true;
      }

      void mergeLocalDictionaryChanges(LanguageTransforms languageTransforms, Contributor contributor, string localEntryChangeLogFilename, bool sharedUserMerge)
      {
         PronDictionaryLibrary pronLibrary = languageTransforms.PronDictionaryLibraries;
         PronEntryChangeLog changeLog = pronLibrary.LoadEntryChangeLog(localEntryChangeLogFilename);

         // A change log that cannot be loaded is ignored without touching counts or flags.
         if (changeLog == null)
            return;

         string sharedUserDictionaryId = languageTransforms.PronDictionarySettings.SharedUserDictionaryId;
         // A missing shared dictionary Id is created once and saved to settings, so later merges
         // and refreshes use the same collection.
         if (string.IsNullOrEmpty(sharedUserDictionaryId))
         {
            sharedUserDictionaryId = Guid.NewGuid().ToString();
            languageTransforms.PronDictionarySettings.SharedUserDictionaryId = sharedUserDictionaryId;
            languageTransforms.SaveSettings();
         }
         PronDictionary sharedUserCollection = (PronDictionary)pronLibrary.EnsureSharedUserCollectionExists(sharedUserDictionaryId);

         List<TextTransformCollection> floatingUserCollections = pronLibrary.GetTransformCollectionsByAuthor(true);


         int i;
         foreach (PronEntryChange entryChange in changeLog.Entries)
         {
            switch (entryChange.ChangeType)
            {
               case PronEntryChangeType.Add:
                  // An added entry is dropped when any floating user collection already holds an
                  // equivalent one; otherwise it goes into the shared collection.
                  bool isRedundant = false;
                  foreach (PronDictionary floatingUserCollection in floatingUserCollections)
                     if (floatingUserCollection.FindEquivalentEntry(entryChange.NewEntry) != -1)
                     {
                        isRedundant = true;
                        break;
                     }


                  if (!isRedundant)
                  {
                     entryChange.NewEntry.ParentCollection = sharedUserCollection;
                     sharedUserCollection.Entries.Add(entryChange.NewEntry);
                     DictionaryUpdated = true;
                  }
                  break;

               case PronEntryChangeType.Change:
                  // We are only interested in changes from the current user profile.  Anything in a otherwise in a floating
                  // user collection is a duplication since we have already applied the database change.
                  i = sharedUserCollection.FindEquivalentEntry(entryChange.OldEntry);
                  if (i != -1)
                  {
                     // The old entry is removed and the new one is appended, so a changed entry
                     // moves to the end of the collection.
                     sharedUserCollection.Entries.RemoveAt(i);
                     entryChange.NewEntry.ParentCollection = sharedUserCollection;
                     sharedUserCollection.Entries.Add(entryChange.NewEntry);
                     DictionaryUpdated = true;
                  }
                  else if (sharedUserMerge)
                  {
                     // Only the first floating collection holding the old entry is changed,
                     // because the loop breaks after the first match.
                     foreach (PronDictionary floatingUserCollection in floatingUserCollections)
                     {
                        i = floatingUserCollection.FindEquivalentEntry(entryChange.OldEntry);
                        if (i != -1)
                        {
                           floatingUserCollection.Entries.RemoveAt(i);
                           entryChange.NewEntry.ParentCollection = floatingUserCollection;
                           floatingUserCollection.Entries.Add(entryChange.NewEntry);
                           // Saved now, as a refresh of any collection reloads them all from disk.
                           pronLibrary.saveTransformCollection(floatingUserCollection, pronLibrary.GetTransformCollectionPathname(floatingUserCollection));

                           NewDictSource = true;   // This flags us to merge floating entries.
                           break;
                        }
                     }
                  }
                  break;

               case PronEntryChangeType.Remove:
                  // Removals apply only to the shared collection and never to floating ones.
                  i = sharedUserCollection.FindEquivalentEntry(entryChange.OldEntry);
                  if (i != -1)
                  {
                     sharedUserCollection.Entries.RemoveAt(i);
                     DictionaryUpdated = true;
                  }

                  // If it's not present we don't really care.
                  break;
            }
         }

         // The count grows by every change in the log, including additions dropped as redundant
         // and changes or removals that found no entry.
         if (contributor != null)
            contributor.PronEntryCount += changeLog.Entries.Count;
      }


      void mergeCleanupRules(LanguageTransforms languageTransforms, Contributor contributor, string cleanupRulesFilename)
      {
         TextCleanupRuleLibrary cleanupRulesLibrary = languageTransforms.TextCleanupRuleLibraries;
         TextCleanupRules tempCollection = (TextCleanupRules)cleanupRulesLibrary.loadTransformCollection(cleanupRulesFilename);
         // An empty rule file returns before the counts or the update flag are touched.
         if (tempCollection.Entries.Count == 0)
            return;

         string sharedUserRuleId = languageTransforms.TextRuleLibrarySettings.SharedUserRuleId;
         // As with the dictionary, a missing shared rule Id is generated once and saved to
         // settings.
         if (string.IsNullOrEmpty(sharedUserRuleId))
         {
            sharedUserRuleId = Guid.NewGuid().ToString();
            languageTransforms.TextRuleLibrarySettings.SharedUserRuleId = sharedUserRuleId;
            languageTransforms.SaveSettings();
         }
         TextCleanupRules sharedUserCollection = (TextCleanupRules)cleanupRulesLibrary.EnsureSharedUserCollectionExists(sharedUserRuleId);
         foreach (TextCleanupRule rule in tempCollection.Entries)
         {
            TextCleanupRule sourceRule = sharedUserCollection.FindTextCleanupRuleById(rule.Id);
            if (sourceRule != null)
            {
               // The index is taken before removal so the replacement rule is inserted at the
               // original position. It keeps the existing author and gets an incremented version.
               int index = sharedUserCollection.Entries.IndexOf(sourceRule);
               sharedUserCollection.RemoveRule(sourceRule);

               rule.Author = sourceRule.Author;
               rule.LastUpdate = DateTime.Now;
               rule.IncrementVersion();

               sharedUserCollection.InsertRule(index, rule);
            }
            else
            {
               // A rule with an unknown Id is added at the end, with a version built from the
               // current date.
               rule.Version = Helper_String.BuildDate(DateTime.Now);
               rule.LastUpdate = DateTime.Now;
               sharedUserCollection.AddRule(rule);
            }
         }

         // The contributor is never null here, because this method is only called from
         // ftpDownladAndMergeEntry with a registered contributor.
         contributor.CleanupRuleCount += tempCollection.Entries.Count;

         CleanupUpdated = true;
      }
   }
}
