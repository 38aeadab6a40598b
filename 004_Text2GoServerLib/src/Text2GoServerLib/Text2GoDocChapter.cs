/*
 * One chapter of a document: a name (the anchor id a parsed paragraph came from), a title and
 * its text. The text may carry image markup, <img src="href"/> with the image's href inside the
 * book; PlainText is the text with that markup taken out, and ImageUrls lists the hrefs in order.
 * Name, Title and TextWithMarkup are what Text2GoDocData saves as XML.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Text2GoServerLib
{
    public class Text2GoDocChapter
    {
        private static readonly Regex ImageMarkup = new Regex("<img src=\"([^\"]*)\"/>");
        private const int MaxTitleLength = 64;

        private string name = string.Empty;
        private string title = string.Empty;
        private string textWithMarkup = string.Empty;

        public Text2GoDocChapter()
        {
        }

        public Text2GoDocChapter(string name, string textWithMarkup)
        {
            this.name = name;
            this.textWithMarkup = textWithMarkup;
        }

        public Text2GoDocChapter(string name, string text, string title)
            : this(name, text)
        {
            this.title = title;
        }

        public Text2GoDocChapter(Text2GoDocChapter other)
            : this(other.Name, other.TextWithMarkup, other.Title)
        {
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string TextWithMarkup
        {
            get { return textWithMarkup; }
            set { textWithMarkup = value; }
        }

        [XmlIgnore]
        public string PlainText
        {
            get { return ImageMarkup.Replace(textWithMarkup ?? string.Empty, string.Empty); }
        }

        [XmlIgnore]
        public List<string> ImageUrls
        {
            get
            {
                List<string> urls = new List<string>();
                foreach (Match m in ImageMarkup.Matches(textWithMarkup ?? string.Empty))
                    urls.Add(m.Groups[1].Value);
                return urls;
            }
        }

        /// <summary>
        /// The chapter's first image, or an empty string when it has none.
        /// </summary>
        [XmlIgnore]
        public string ChapterImageUrl
        {
            get
            {
                List<string> urls = ImageUrls;
                return urls.Count > 0 ? urls[0] : string.Empty;
            }
        }

        /// <summary>
        /// Takes the first non-empty line of the plain text as the title, cut at a word break when
        /// it is longer than 64 characters.
        /// </summary>
        public void SetTitleFromContents()
        {
            foreach (string line in PlainText.Split('\n'))
            {
                string t = line.Trim();
                if (t.Length == 0)
                    continue;
                if (t.Length > MaxTitleLength)
                {
                    int cut = t.LastIndexOf(' ', MaxTitleLength);
                    t = t.Substring(0, cut > 0 ? cut : MaxTitleLength);
                }
                title = t;
                return;
            }
        }

        public static List<Text2GoDocChapter> CopyChapterList(List<Text2GoDocChapter> chapters)
        {
            List<Text2GoDocChapter> copy = new List<Text2GoDocChapter>(chapters.Count);
            foreach (Text2GoDocChapter chapter in chapters)
                copy.Add(new Text2GoDocChapter(chapter));
            return copy;
        }
    }
}
