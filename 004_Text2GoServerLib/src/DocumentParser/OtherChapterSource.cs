/*
 * Reads a book part that is XML but not XHTML: each run of text becomes a paragraph, named after
 * the id of the nearest element above it that has one (lower case).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Text2GoServerLib;

namespace DocumentParser
{
    class OtherChapterSource : DocumentSource
    {
        private string basePath;
        private string href;

        public OtherChapterSource(string basePath, string href)
        {
            this.basePath = basePath;
            this.href = href;
        }

        public string Pathname
        {
            get { return Path.Combine(basePath, href); }
        }

        /// <summary>
        /// An XML part holds no images, so withImages changes nothing.
        /// </summary>
        public List<Text2GoDocChapter> GetChapters(bool withImages, bool wholeFile)
        {
            List<Text2GoDocChapter> paragraphs = new List<Text2GoDocChapter>();
            StringBuilder all = new StringBuilder();
            string name = string.Empty;
            try
            {
                using (XmlReader reader = XmlReaderFactory.CreateForLocalFile(Pathname))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.GetAttribute("id") != null)
                            name = reader.GetAttribute("id").ToLower();
                        else if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA)
                        {
                            string text = reader.Value.Trim();
                            if (text.Length == 0)
                                continue;
                            paragraphs.Add(new Text2GoDocChapter(name, text + "\r\n"));
                            all.Append(text).Append("\r\n");
                            name = string.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ChapterParseException(ex.Message, ex);
            }

            if (!wholeFile)
                return paragraphs;
            List<Text2GoDocChapter> chapters = new List<Text2GoDocChapter>();
            chapters.Add(new Text2GoDocChapter(string.Empty, all.ToString()));
            return chapters;
        }
    }
}
