/*
 * Document source for a plain text file. The whole file is read into memory in the constructor, so
 * any read error is thrown from there.
 */
using System.Collections.Generic;
using System.IO;
using DocumentParser;
using Text2GoServerLib;

namespace TextDocuments
{
    class TextFileSource : DocumentSource
    {
        private string pathname;
        private string text;

        public TextFileSource(string path)
        {
            this.pathname = path;
            this.text = File.ReadAllText(path);
        }

        public string Pathname
        {
            get { return this.pathname; }
        }

        /// <summary>
        /// Ignores both options and always returns a new list holding a single chapter built from
        /// an empty string and the full text.
        /// </summary>
        public List<Text2GoDocChapter> GetChapters(bool withImages, bool wholeFile)
        {
            List<Text2GoDocChapter> chapters = new List<Text2GoDocChapter>();
            chapters.Add(new Text2GoDocChapter(string.Empty, this.text));
            return chapters;
        }
    }
}
