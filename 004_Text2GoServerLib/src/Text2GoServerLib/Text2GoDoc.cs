/*
 * Holds one captured document in memory and on disk. Its content is either a list of plain-text
 * fragments or a set of chapters, and a header carries the title, author, voice, playlist, artwork
 * and image list. addText appends fragments, rejects repeats and input in chapter mode, and then
 * derives a title and author from the joined text. The Text property caches either the joined
 * fragments or the current chapter until a change marks the cache stale. Header and data are
 * written as two separate XML files whose paths, like those of the images, artwork and audio, are
 * derived from DocumentPathname, so rename must move them together. deserializeHeader must run
 * before deserializeData, which only reads when a header load or unloadData has flagged the data
 * as pending.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;

using System.Web;
using System.Xml;
using System.Xml.Serialization;

using Text2GoLib;
using System.Windows.Forms;

// Text2Go Document Class
//
// This class contains the main data about a Text2Go document.  Each Text2Go document
// will have its own local app directory created for it.  Each of the files for each
// document will be stored in that directory.
//
// The "Voice" for a document is stored with each document so the user can change
// the voice for a doc and not affect other documents.

namespace Text2GoServerLib
{
    /// <summary>
    /// Being a MarshalByRefObject, one instance is reached by reference from other application
    /// domains. Each property below forwards either to the header object, which serializeHeader
    /// saves, or to the data object, which serializeData saves.
    /// </summary>
    public class Text2GoDoc : MarshalByRefObject
    {
        #region Communication between Client and Server

        /// <summary>
        /// Forwarded to the header, so the state is saved and restored with the header file rather
        /// than the data file.
        /// </summary>
        public Text2GoDocState CurrentState
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentHeader.CurrentState; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_DocumentHeader.CurrentState = value; }
        }

        /// <summary>
        /// True only when the current text has more than 6 characters; reading it goes through
        /// Text, so the cached text may be rebuilt first.
        /// </summary>
        public bool IsValid
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (!IsEmpty && Text.Length > 6); }
        }

        public bool IsEmpty
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return string.IsNullOrEmpty(Text); }
        }

        public string LocationUrl
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentHeader.LocationUrl; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_DocumentHeader.LocationUrl = value; }
        }
        public string LocationName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentHeader.LocationName; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_DocumentHeader.LocationName = value; }
        }
        /// <summary>
        /// Also true when no playlist is attached at all, so callers need not null-check
        /// TargetPlayList first.
        /// </summary>
        public bool IsTargetPlayListEmpty
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (TargetPlayList == null || TargetPlayList.IsEmpty); }
        }
        /// <summary>
        /// Set by deserializeHeader and unloadData and cleared by a successful deserializeData;
        /// while it is true, the in-memory data may not match the loaded header.
        /// </summary>
        public bool DoesDataNeedToBeLoaded
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DoesDataNeedToBeLoaded; }
        }
        public PlayList TargetPlayList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentHeader.TargetPlayList; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_DocumentHeader.TargetPlayList = value; }
        }
        public string Genre
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentHeader.Genre; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_DocumentHeader.Genre = value; }
        }
        public EBook.ImageEntryList ImageList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentHeader.ImageList; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                // The previous list is disposed before the new one is stored, so no caller should
                // keep using a list taken from the getter after it has been replaced.
                if (m_DocumentHeader.ImageList != null)
                {
                    m_DocumentHeader.ImageList.Dispose();
                    m_DocumentHeader.ImageList = null;
                }

                m_DocumentHeader.ImageList = value; 
            }
        }
        public List<Text2GoDocChapter> Chapters
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentData.Chapters; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set 
            {
                // Assigning chapters first resets the plain text to a single empty fragment, then
                // marks the cache stale so the next Text read shows the current chapter instead.
                Text = string.Empty;
                m_DocumentData.Chapters = value;
                m_DoesCachedTextNeedRefreshing = true;
            }
        }
        public int ChapterCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { if (m_DocumentData.Chapters != null) return m_DocumentData.Chapters.Count; return 0; }
        }
        public int CurrentChapter
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_CurrentChapter; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (value != m_CurrentChapter)
                {
                    // Clamped into the valid chapter range: with 5 chapters a value of 9 becomes 4
                    // and -3 becomes 0. With no chapters, ChapterCount - 1 is -1, so the result is
                    // always 0.
                    m_CurrentChapter = Math.Max(0, Math.Min(value, ChapterCount - 1));
                    m_DoesCachedTextNeedRefreshing = true;
                }
            }
        }
        public string Text
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The text is rebuilt only after something has marked it stale; otherwise the
                // cached string is returned as is.
                if (m_DoesCachedTextNeedRefreshing)
                {
                    StringBuilder sb = new StringBuilder();
                    // In chapter mode only the current chapter's plain text is returned, not the
                    // whole book. Otherwise every fragment is joined with a CR LF after each, so
                    // the fragments "a" and "b" give "a\r\nb\r\n".
                    if (m_DocumentData.Chapters.Count > 0)
                    {
                        if (CurrentChapter >= 0 && CurrentChapter < m_DocumentData.Chapters.Count)
                            sb.Append(m_DocumentData.Chapters[CurrentChapter].PlainText);
                    }
                    else
                    {
                        foreach (string s in m_DocumentData.TextList)
                        {
                            sb.Append(s);
                            sb.Append("\r\n");
                        }
                    }
                    m_DocumentText = sb.ToString();
                    m_DoesCachedTextNeedRefreshing = false;
                }
                return m_DocumentText;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Setting Text replaces all fragments with this one and fills the cache directly,
                // so no rebuild happens on the next read.
                m_DocumentData.TextList.Clear();
                m_DocumentData.TextList.Add(value);
                m_DocumentText = value;
                m_DoesCachedTextNeedRefreshing = false;
        }
        }
        public string LastTextAdded
        {
            // Reads the last stored fragment, which can differ from m_LastTextAdded after
            // replaceText or clearLastText; the result is an empty string when there are no
            // fragments.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { if (m_DocumentData.TextList.Count > 0) return m_DocumentData.TextList[m_DocumentData.TextList.Count - 1];
                    return string.Empty;
            }
        }
        public string Filename
        {
            // A title-based name capped at 120 characters, including the _Id suffix; see
            // GetSafeFilename.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetSafeFilename(120); }
        }
        public VoiceSettings Voice
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentHeader.Voice; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_DocumentHeader.Voice = value; }
        }
        public int Id
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentHeader.Id; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_DocumentHeader.Id = value; }
        }
        /// <summary>
        /// Held only on this object, in neither the header nor the data, so neither serializer
        /// saves it.
        /// </summary>
        public int ITunesTrackDatabaseId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_ITunesTrackDatabaseId; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_ITunesTrackDatabaseId = value; }
        }
        public string Title
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentHeader.Title; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_DocumentHeader.Title = value; }
        }
        public string AudioWaveFilename
        {
            // Derived from the document path on every read, so it follows a rename automatically.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return System.IO.Path.ChangeExtension(DocumentPathname, ".WAV"); }
        }
        public string AudioMp3Filename
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentHeader.AudioMp3Filename; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_DocumentHeader.AudioMp3Filename = value; }
        }
        public string ArtworkFilename
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentHeader.ArtworkFilename; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_DocumentHeader.ArtworkFilename = value; }
        }
        public string DocumentPathname
        {
            // The base for the header, data, WAV, image and artwork file names. Setting it
            // directly, rather than through rename, leaves the existing files under their old
            // names.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentPathname; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_DocumentPathname = value; }
        }
        public string Author
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentHeader.Author; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_DocumentHeader.Author = value; }
        }
        public int TextListCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_DocumentData.TextList.Count; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        {
            // return null so this instance lives forever (as required by the .Net Networking)
            return null;
        }

        #endregion

        #region Document Data Setting

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool addText(string textToAdd)
        {
            // Only spaces and tabs are trimmed, so line breaks at either end are kept and count in
            // the duplicate check.
            textToAdd = textToAdd.Trim(new char[] { ' ', '\t' });
            if (textToAdd.Length == 0)
                return false;

            // ignore the same text being added twice in a row
            if (!string.IsNullOrEmpty(m_LastTextAdded) && m_LastTextAdded == textToAdd)
                return false;

            // dont add any more text when in chapter mode
            if (ChapterCount > 0)
                return false;

            // Recorded so the next call can reject an identical fragment. Only the immediately
            // preceding fragment is compared, so "A", "B", "A" are all stored.
            m_LastTextAdded = textToAdd;

            m_DocumentData.TextList.Add(textToAdd);
            m_DoesCachedTextNeedRefreshing = true;

            // Title and author are recomputed from the whole joined text after every successful
            // add, so they can improve as more text arrives; each keeps its value once it is good
            // enough.
            GetCorrectTitle();
            GetCorrectAuthor();

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void clearLastText()
        {
            // Expects at least one fragment, because RemoveAt throws ArgumentOutOfRangeException
            // on an empty list. Clearing m_LastTextAdded lets the same text be added again right
            // away.
            m_DocumentData.TextList.RemoveAt(m_DocumentData.TextList.Count - 1);
            m_LastTextAdded = string.Empty;
            m_DoesCachedTextNeedRefreshing = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void replaceText(int textListIndex, string text)
        {
            // The index must be below TextListCount. Unlike addText, this neither trims the text
            // nor updates the title and author.
            m_DocumentData.TextList[textListIndex] = text;
            m_DoesCachedTextNeedRefreshing = true;
        }
        #endregion

        // Serialize/Deserialize Header & Data
        #region Serialize/Deserialize functions

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void serializeAll()
        {
            // Header and data go to two separate files. Each write reports its own error in a
            // message box, and the other write still runs.
            serializeHeader();
            serializeData();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void serializeHeader()
        {
            try
            {
                // Errors are shown to the user rather than thrown, so a failed save returns
                // normally to the caller.
                XmlSerializer serializer = new XmlSerializer(typeof(Text2GoDocHeader));

                using (TextWriter textWriter = new StreamWriter(DocumentHeaderPathname))
                {
                    string title = Title;
                    string author = Author;
                    serializer.Serialize(textWriter, m_DocumentHeader);
                    textWriter.Close();
                }
             }
            catch (Exception Exc)
            {
                MessageBox.Show(Exc.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool deserializeAll()
        {
            // Data is read only when the header loaded, because deserializeHeader is what flags
            // the data as pending.
            if (deserializeHeader())
                return deserializeData();

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool deserializeHeader()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Text2GoDocHeader));
                Text2GoDocHeader docHeader;
                using (TextReader textReader = new StreamReader(DocumentHeaderPathname))
                {
                    docHeader = serializer.Deserialize(textReader) as Text2GoDocHeader;
                    textReader.Close();
                }

                if (docHeader != null)
                {
                    // attach targetPlayList
                    if(docHeader.TargetPlayList == null && !string.IsNullOrEmpty(docHeader.PlayList))
                        docHeader.TargetPlayList = new PlayList(docHeader.PlayList, PlayListType.iTunesPlayList);

                    // The whole header object is replaced, so header values set in memory before
                    // the load are discarded. Setting the flag makes the following deserializeData
                    // actually read the data file.
                    m_DocumentHeader = docHeader;
                    m_DoesDataNeedToBeLoaded = true;

                    return true;
                }
            }
            catch (Exception Exc)
            {
                // The document name shown here is the header path without its extension.
                MessageBox.Show("Error reading document '" + Path.GetFileNameWithoutExtension(DocumentHeaderPathname) + "': " + Exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void serializeData()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Text2GoDocData));
                using (TextWriter textWriter = new StreamWriter(DocumentDataPathname))
                {
                    serializer.Serialize(textWriter, m_DocumentData);

                    textWriter.Close();
                }
            }
            catch (Exception Exc)
            {
                MessageBox.Show(Exc.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool deserializeData()
        {
            // Returns true without touching the disk when nothing is pending, so a second call, or
            // a call on a new document, does nothing.
            if (!m_DoesDataNeedToBeLoaded)
                return true;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Text2GoDocData));
                using (XmlTextReader textReader = new XmlTextReader(DocumentDataPathname))
                {
                    // With DTD processing prohibited, a data file that contains a DTD makes
                    // Deserialize throw; the catch below handles it and the method returns false.
                    textReader.DtdProcessing = DtdProcessing.Prohibit;

                    m_DocumentData = serializer.Deserialize(textReader) as Text2GoDocData;
                    textReader.Close();
                }

                // Cleared only after a successful read, so a failed load leaves the flag set and
                // the next call tries again.
                m_DoesDataNeedToBeLoaded = false;

                return true;
            }
            catch (Exception Exc)
            {
                MessageBox.Show(Exc.Message);
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void unloadData()
        {
            // Drops the chapters and fragments from memory. Text, Chapters and addText all use
            // them, so deserializeData must run again before any of these is used.
            m_DocumentData = null;
            m_DoesDataNeedToBeLoaded = true;
        }

        #endregion

        #region Delete/Rename

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void deleteFromDisk(bool deletePermanently)
        {
            // Header, data and image files are collected first and removed in one call, so the
            // recycle-bin choice applies to all of them alike.
            List<string> filesToDelete = new List<string>(3);

            string filename = DocumentHeaderPathname;
            if (!string.IsNullOrEmpty(filename))
                filesToDelete.Add(filename);

            filename = DocumentDataPathname;
            if (!string.IsNullOrEmpty(filename))
                filesToDelete.Add(filename);

            // delete all attached images
            foreach (EBook.ImageEntry im in ImageList.ImageList)
            {
                filename = im.Fullpath;
                // Each image is unloaded before its path is queued. Images in a folder other than
                // the document's are only dropped from the list, and their files stay on disk.
                im.UnloadImage();

                if (EntryBelongsToDocument(filename))
                    filesToDelete.Add(filename);
            }
            // The list is emptied in memory only; the header is not saved here.
            ImageList.Clear();

            if (filesToDelete.Count > 0)
            {
                // deletePermanently chooses between removing the files outright and moving them to
                // the recycle bin.
                if (deletePermanently)
                    FileUtilities.deleteFiles(filesToDelete);
                else
                    FileUtilities.moveFilesToRecycleBin(filesToDelete);
            }
        }

        // rename this document, including all it's attached images and rich data, etc.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void rename(string newPathname)
        {
            // A document that has never had a path has nothing on disk yet, so only the path is
            // set.
            if (string.IsNullOrEmpty(DocumentPathname))
            {
                DocumentPathname = newPathname;
                return;
            }

            #region Rename images
            string filename;
            foreach (EBook.ImageEntry entry in ImageList.ImageList)
                if (EntryBelongsToDocument(entry.Fullpath))
                {
                    // Each image in the document's folder gets the new base name: a new path of
                    // D:\Docs\Book_7.xml and image id 3 give D:\Docs\Book_7_3.JPG. Entries already
                    // at that name are left alone.
                    filename = GetImageNewName(newPathname, entry.Id);
                    if (filename != entry.Fullpath)
                        entry.RenameImageFile(filename);
                }
            #endregion

            // The old header and data paths are derived from DocumentPathname, so they must be
            // captured before it changes; otherwise both sides of each move would use the new
            // name.
            string oldHeaderPathname = DocumentHeaderPathname;
            string oldDataPathname = DocumentDataPathname;

            DocumentPathname = newPathname;

            FileUtilities.moveFile(oldHeaderPathname, DocumentHeaderPathname);
            FileUtilities.moveFile(oldDataPathname, DocumentDataPathname);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void renameArtwork(string srcArtworkFilename)
        {
            // The artwork takes the document's base name and the source file's extension, so
            // document D:\Docs\Book_7.xml and source cover.png give D:\Docs\Book_7.png. A base
            // name longer than 56 characters is replaced by a title-based one.
            string newArtworkFilename = GetSafeFilenameAndPath(System.IO.Path.GetExtension(srcArtworkFilename));

            // check to see if we're already using this file as our artwork
            if (newArtworkFilename == srcArtworkFilename)
                return;

            // check to see if we can move this file into the local app directory
            if (FileUtilities.moveFile(srcArtworkFilename, newArtworkFilename))
                ArtworkFilename = newArtworkFilename;
        }

        #endregion

        #region Image Utilities
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SaveImageList()
        {
            // First pass: drops every entry whose Href is neither the artwork nor any chapter's
            // image URL, and deletes its file when that file lives in the document's folder.
            List<string> filesToRemove = new List<string>();

            for (int i = 0; i < ImageList.Count; i++)
            {
                EBook.ImageEntry imageEntry = ImageList.ImageList[i];
                if (!UrlIsValidForImages(imageEntry.Href))
                {
                    // The index steps back after a removal, so the entry that shifts into slot i
                    // is checked next.
                    ImageList.RemoveImageEntryAt(i--);
                    if (EntryBelongsToDocument(imageEntry.Fullpath))
                        filesToRemove.Add(imageEntry.Fullpath);
                }
            }

            if (filesToRemove.Count > 0)
                FileUtilities.deleteFiles(filesToRemove);
            // The maximum artwork size comes from the application settings, and every kept image
            // is fitted to it in the second pass.
            int MaxWidth = AppConfig.SettingsProvider.GetInstance().GetSettings().ArtworkWidth;
            int MaxHeight = AppConfig.SettingsProvider.GetInstance().GetSettings().ArtworkHeight;

            Image img;
            bool entryBelongsToDocument;
            bool sizeNeedsChanging;
            string existingPath;

            foreach (EBook.ImageEntry entry in ImageList.ImageList)
            {
                if (entry.ImageInstance == null)
                    entry.LoadImage();

                img = entry.ImageInstance;
                if (img != null)
                {
                    entryBelongsToDocument = EntryBelongsToDocument(entry.Fullpath);
                    // An image is rescaled when either side is larger than the bounds, or when
                    // both sides are smaller. With bounds of 300x300, images of 400x200 and
                    // 200x200 are rescaled, but 300x200 is kept as is.
                    sizeNeedsChanging = ((img.Width > MaxWidth || img.Height > MaxHeight)
                                            || (img.Width < MaxWidth && img.Height < MaxHeight));
                    // The old path is kept so its file can be deleted once the image is saved
                    // under its document-based name. The ending check in the condition below is
                    // case sensitive, so a .jpg file is saved again as .JPG.
                    existingPath = entry.Fullpath;

                    // if this image entry doesn't belong to the current document, or if it's not resized, then resize and save it to the document path first
                    if (!entryBelongsToDocument || !System.IO.Path.GetFileName(existingPath).StartsWith(System.IO.Path.GetFileName(DocumentPathname)) || 
                        !existingPath.EndsWith("JPG") || sizeNeedsChanging)
                    {
                        // resize the image
                        if (sizeNeedsChanging)
                        {
                            // The scaled result replaces the entry's image after the old instance
                            // is unloaded, so the JPG saved next uses the scaled image.
                            img = ImageGrabber.ScaleImage(img, MaxWidth, MaxHeight);
                            entry.UnloadImage();
                            entry.ImageInstance = img;
                        }

                        // save this image to the current document path
                        if (img != null)
                            entry.SaveImageAsJPG(GetImageNewName(DocumentPathname, entry.Id));

                        // delete the old file
                        if (entryBelongsToDocument && existingPath != entry.Fullpath)
                        {
                            // The old file is deleted only when it lies in the document's folder
                            // and the entry's path now differs from it; the image is unloaded
                            // first.
                            entry.UnloadImage();
                            FileUtilities.deleteFile(existingPath);
                        }
                    }
                }
            }
        }
        #endregion

        #region Private member functions

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetImageNewName(string docPathname, int id)
        {
            string folder = System.IO.Path.GetDirectoryName(docPathname);
            string name = System.IO.Path.GetFileNameWithoutExtension(docPathname);

            // An image name is the document's base name, an underscore and the image id, with a
            // JPG extension, in the document's folder.
            return System.IO.Path.Combine(folder, string.Format("{0}_{1}.JPG", name, id));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool EntryBelongsToDocument(string imgFilename)
        {
            // Ownership is judged by folder alone: any file in the same directory as the document
            // counts as its own, whatever its name. The comparison is an exact string match, so a
            // difference in case makes the folders count as different.
            return (System.IO.Path.GetDirectoryName(imgFilename) == System.IO.Path.GetDirectoryName(DocumentPathname));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool UrlIsValidForImages(string href)
        {
            // An image is kept when its Href exactly equals the artwork file name or any chapter's
            // image URL.
            if (ArtworkFilename == href)
                return true;

            foreach (Text2GoDocChapter chapter in this.Chapters)
                if (chapter.ChapterImageUrl == href)
                    return true;

            return false;

        }

        private string DocumentHeaderPathname
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return System.IO.Path.ChangeExtension(DocumentPathname, Strings.PayloadLoader.LoadDecryptedString(90958)); }
        }

        private string DocumentDataPathname
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return System.IO.Path.ChangeExtension(DocumentPathname, Strings.PayloadLoader.LoadDecryptedString(90974)); }
        }

        #endregion

        #region Helper functions

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string CreateDisplayTitle(string text, int minLength)
        {
            // Splits at the first period or line feed into at most two parts, dropping empty
            // parts.
            string[] textTemp = text.Split(new char[] { '.', '\n' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string title;
            if (textTemp.Length > 0 && textTemp[0].Length > minLength)
                title = textTemp[0];
            else
                title = text.Substring(0, Math.Min(text.Length, 120));
            title = StringUtilities.getWholeWordString(title, 60);
            title = StringUtilities.removeLinefeedsAndExtraWhitespace(title);


            // When the text has an author line, the title is cut at its first "__COPY", which is
            // matched case-insensitively by searching an upper-cased copy.
            string author = GetAuthorFromContent(text);
            if (!string.IsNullOrEmpty(author))
            {
                string upTitle = title.ToUpper();
                int idx = upTitle.IndexOf("__COPY");
                if (idx != -1)
                    title = StringUtilities.removeLinefeedsAndExtraWhitespace(title.Substring(0, idx));
            }

            // Returns null rather than a short title, so callers can retry with a lower minimum.
            if (title.Length < minLength)
                return null;
            return title;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetAuthorFromContent(string text)
        {
            // Splits into at most six parts at line feeds, and the sixth part keeps all the
            // remaining text, so a marker anywhere after the fifth line can still match there.
            // Matching is case-insensitive because each part is upper-cased before the search.
            string[] lines = text.Split(new char[] { '\n' }, 6, StringSplitOptions.RemoveEmptyEntries);

            foreach (string line in lines)
            {
                string upLine = line.ToUpper();
                int idx = upLine.IndexOf("BY:");
                if (idx != -1)
                {
                    string str = line.Substring(idx + 3);
                    // Carriage returns are trimmed because the split was made only at line feeds,
                    // which leaves the \r of each CR LF line end.
                    str = str.Trim(new char[] { ' ', '\t', '\r' });
                    string[] names = str.Split(new char[] { ' ', '\t' }, 4, StringSplitOptions.RemoveEmptyEntries);

                    // A split limit of 4 leaves any extra words in a fourth part, so a name of
                    // four or more words is rejected and the search moves on to the next line. One
                    // to three words are joined with single spaces.
                    if (names.GetLength(0) >= 1 && names.GetLength(0) <= 3)
                    {
                        StringBuilder sb = new StringBuilder();
                        for (int j = 0; j < Math.Min(3, names.GetLength(0)); j++)
                        {
                            sb.Append(names[j]);
                            sb.Append(' ');
                        }
                        return sb.ToString().Trim();
                    }
                }
            }

            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetSafeFilename(int maxLength)
        {
            // The _Id suffix is always kept whole, and the title is cut to make room for it. For
            // example, Id 42 gives _42, so with maxLength 120 at most 117 title characters remain,
            // for at most 120 characters in total. A period in the title becomes an underscore,
            // because the header, data and audio paths replace everything after the last period.
            string midFix = string.Format("_{0}", Id);

            string title = Text2GoLib.FileUtilities.RemoveIllegalCharsFromFilename(Title).Replace('.', '_');

            return title.Substring(0, Math.Min(title.Length, maxLength - midFix.Length)) + midFix;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetSafeFilenameAndPath(string extension)
        {
            string oldName = System.IO.Path.GetFileNameWithoutExtension(DocumentPathname);
            // A base name longer than 56 characters is replaced by a 56-character title-based
            // name; a shorter one is reused unchanged.
            if (oldName.Length > 56)
                oldName = GetSafeFilename(56);

            string path = System.IO.Path.GetDirectoryName(DocumentPathname);
            string name = System.IO.Path.ChangeExtension(oldName, extension);

            return System.IO.Path.Combine(path, name);
        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetCorrectTitle()
        {
            // keep the current title if it is already a good one
            if (!string.IsNullOrEmpty(m_DocumentHeader.Title) && m_DocumentHeader.Title.Length >= 20
                && m_DocumentHeader.Title != Id.ToString())
                return;

            // First tries for a title of at least 20 characters, then accepts 6, and finally falls
            // back to the Id. The check above treats the Id as not good enough, so a later add
            // tries again.
            m_DocumentHeader.Title = CreateDisplayTitle(Text, 20);
            if (string.IsNullOrEmpty(m_DocumentHeader.Title))
            {
                m_DocumentHeader.Title = CreateDisplayTitle(Text, 6);
                if (string.IsNullOrEmpty(m_DocumentHeader.Title))
                    m_DocumentHeader.Title = Id.ToString(); // not a good title, so just use the ID#
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetCorrectAuthor()
        {
            // Filled only while it is empty. GetAuthorFromContent returns null when no line
            // qualifies, which leaves the author empty so the next addText tries again.
            if (string.IsNullOrEmpty(Author))
            {
                // if the author hasn't yet been defined, then go look for the best possible name
                Author = GetAuthorFromContent(Text);
            }
        }


        // Attached Document Data
        private string m_DocumentText;                            // this refreshed when ever the data needs it via Text property

        /// <summary>
        /// The default path until another is assigned. Because it is not empty, rename treats the
        /// document as one that already exists on disk. It lies in the app data folder, where
        /// the server looks for the current document again at its next start.
        /// </summary>
        private string m_DocumentPathname = Path.Combine(FileUtilities.UserAppDataPath, "tmp");
        private Text2GoDocHeader m_DocumentHeader = new Text2GoDocHeader();
        private Text2GoDocData m_DocumentData = new Text2GoDocData();
        /// <summary>
        /// False for a new document because its in-memory data is already current; only
        /// deserializeHeader and unloadData set it.
        /// </summary>
        private bool m_DoesDataNeedToBeLoaded = false;

        /// <summary>
        /// Starts true so that the first Text read builds the cache from the data.
        /// </summary>
        private bool m_DoesCachedTextNeedRefreshing = true;
        /// <summary>
        /// A zero-based index into Chapters, kept in range by the CurrentChapter setter.
        /// </summary>
        private int m_CurrentChapter;

        private int m_ITunesTrackDatabaseId;

        /// <summary>
        /// Used only by addText to reject a repeat of the immediately preceding fragment.
        /// </summary>
        private string m_LastTextAdded = string.Empty;
    }
}
