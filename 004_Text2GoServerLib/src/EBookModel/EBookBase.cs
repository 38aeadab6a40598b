/*
 * Base class for e-book importers. Open calls a fixed chain of hooks that subclasses fill in: load
 * content, find a cover, extract chapters, then populate images. Between and after those steps it
 * gives untitled chapters a title from their text and, as a last resort, searches for a missing
 * cover. Subclasses fill the shared chapter and image lists. They can use SplitChapters and
 * MergeShortChapters to build chapters from plain text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using EBook;

using Text2GoLib;
using Text2GoServerLib;
using BookContracts;

namespace EBookModel
{
    abstract class EBookBase : IDisposable, BookArchive
    {
        protected string bookTitle;
        protected string bookAuthor;
        protected string filePath;
        /// <summary>
        /// Chapters returns this same list, not a copy, so callers see and can change the live
        /// chapters.
        /// </summary>
        protected List<Text2GoDocChapter> chapterList = new List<Text2GoDocChapter>();
        protected ImageEntryList imageList = new ImageEntryList();

        protected abstract void ExtractChapters();
        protected abstract void ExtractCoverImage();

        public string Title
        {
            get { return bookTitle; }
            set { bookTitle = value; }
        }

        public string Author
        {
            get { return bookAuthor; }
            set { bookAuthor = value; }
        }

        public Image CoverImage
        {
            get
            {
                // The first image in the list is treated as the cover; an empty list gives null.
                if (imageList.ImageList.Count <= 0)
                    return null;
                return imageList.ImageList[0].ImageInstance;
            }
        }

        public virtual string CoverPageUrl
        {
            // Defaults to the opened file's path; subclasses may override.
            get { return filePath; }
        }

        public List<Text2GoDocChapter> Chapters
        {
            get { return chapterList; }
        }

        public ImageEntryList ImageList
        {
            get { return imageList; }
        }

        /// <summary>
        /// Order matters: titles are filled only after ExtractChapters has built the list. The
        /// cover fallback runs only after both ExtractCoverImage and PopulateImageList have had a
        /// chance to add an image.
        /// </summary>
        public void Open(string path)
        {
            filePath = path;
            LoadContent();
            ExtractCoverImage();
            ExtractChapters();
            SetMissingChapterTitles();
            PopulateImageList();

            if (CoverImage == null)
                FindMissingCoverImage();
        }

        /// <summary>
        /// The virtual Dispose(bool) does nothing here; subclasses holding resources override it.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposed)
        {
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void PopulateImageList()
        {
        }

        protected virtual void FindMissingCoverImage()
        {
        }

        /// <summary>
        /// Tries each regex of the shared list in order and keeps the first split that yields more
        /// than one piece. If none does, the whole text becomes one chapter. Titles are left empty
        /// for SetMissingChapterTitles to fill.
        /// </summary>
        protected List<Text2GoDocChapter> SplitChapters(string fullText)
        {
            List<Text2GoDocChapter> chapterList = new List<Text2GoDocChapter>();

            // Try the different regexes until we find one that works
            foreach (ChapterSplitRegEx regexItem in ChapterSplitRegExList.Instance.RegExList)
            {
                List<string> chapters = StringUtilities.SplitChaptersByRegEx(fullText, regexItem.RegularExpression);
                if (chapters.Count > 1)
                {
                    foreach (string chapter in chapters)
                        chapterList.Add(new Text2GoDocChapter(string.Empty, chapter));
                    break;
                }
            }

            if (chapterList.Count == 0)
                chapterList.Add(new Text2GoDocChapter(string.Empty, fullText));

            return chapterList;
        }

        protected List<Text2GoDocChapter> MergeShortChapters(List<Text2GoDocChapter> chapters)
        {
            // Too many chapters could mean these were not generated from chapter headings
            // Merge chapters with fewer than ten lines into the following chapter

            System.Text.StringBuilder mergedChapterContent = new System.Text.StringBuilder();
            List<Text2GoDocChapter> mergedChapterList = new List<Text2GoDocChapter>();

            string mergedChapterSubTitle = string.Empty;

            foreach (Text2GoDocChapter chapter in chapters)
            {
                // Splitting with a limit of 10 and dropping empty entries gives exactly 10 pieces
                // only when the text has at least 10 non-empty lines, so a chapter counts as long
                // at 10 or more.
                string[] lines = chapter.TextWithMarkup.Split(new char[] { '\n' },
                    10, StringSplitOptions.RemoveEmptyEntries);

                // Example: A (3 lines), B (4), C (20), D (2) yield A+B+C titled with A's title,
                // then D titled with D's title. A long chapter's own title is lost when short
                // chapters precede it.
                if (lines.Length == 10)
                {
                    if (mergedChapterContent.Length == 0)
                        mergedChapterList.Add(new Text2GoDocChapter(chapter));
                    else
                    {
                        mergedChapterContent.Append(chapter.TextWithMarkup);
                        Text2GoDocChapter mergedChapter = new Text2GoDocChapter(string.Empty,
                            mergedChapterContent.ToString());
                        mergedChapter.Title = mergedChapterSubTitle;
                        mergedChapterList.Add(mergedChapter);
                    }
                    // Clears the buffer so the next short chapter starts a new run.
                    mergedChapterContent.Length = 0;
                }
                else
                {
                    if (mergedChapterContent.Length == 0)
                        mergedChapterSubTitle = chapter.Title;
                    mergedChapterContent.Append(chapter.TextWithMarkup);
                }
            }

            // Short chapters left at the end with no long chapter after them become one final
            // chapter.
            if (mergedChapterContent.Length > 0)
            {
                Text2GoDocChapter mergedChapter = new Text2GoDocChapter(string.Empty,
                    mergedChapterContent.ToString());
                mergedChapter.Title = mergedChapterSubTitle;
                mergedChapterList.Add(mergedChapter);
            }

            return mergedChapterList;
        }

        private void SetMissingChapterTitles()
        {
            // Fills a title from each chapter's text only where none was set, including chapters
            // created untitled by SplitChapters.
            foreach (Text2GoDocChapter chapter in chapterList)
                if (string.IsNullOrEmpty(chapter.Title))
                    chapter.SetTitleFromContents();
        }
    }
}
