/*
 * Reads an XHTML or HTML file of a book (or a web page) with HtmlAgilityPack. The body's text is
 * cut into paragraphs at block elements and at elements that carry an id, so the loader can find
 * the anchors its table of contents points at; each paragraph is named after the id it starts at
 * (lower case) and ends with a line break. Scripts, styles and the head are left out. Images
 * become <img src="href"/> markup, with the href made relative to the book's base folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Text2GoServerLib;

namespace DocumentParser
{
    class XhtmlChapterSource : DocumentSource
    {
        private static readonly string[] BlockTags = { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6",
            "li", "ul", "ol", "dl", "dt", "dd", "blockquote", "pre", "table", "tr", "td", "th",
            "section", "article", "header", "footer", "aside", "nav", "figure", "figcaption", "hr", "body" };
        private static readonly string[] SkippedTags = { "head", "script", "style", "noscript" };
        private static readonly Regex Whitespace = new Regex(@"\s+");

        private string basePath;
        private string href;

        // State of the paragraph being built by GetChapters.
        private List<Text2GoDocChapter> paragraphs;
        private StringBuilder paragraph = new StringBuilder();
        private string paragraphName = string.Empty;
        private bool withImages;

        public XhtmlChapterSource(string basePath, string href)
        {
            this.basePath = basePath;
            this.href = href;
        }

        public string Pathname
        {
            get { return Path.Combine(basePath, href); }
        }

        public List<Text2GoDocChapter> GetChapters(bool withImages, bool wholeFile)
        {
            HtmlDocument doc = Load();
            this.withImages = withImages;
            paragraphs = new List<Text2GoDocChapter>();
            paragraph.Length = 0;
            paragraphName = string.Empty;

            HtmlNode body = doc.DocumentNode.SelectSingleNode("//body") ?? doc.DocumentNode;
            AddNode(body);
            FlushParagraph();

            if (!wholeFile)
                return paragraphs;

            StringBuilder all = new StringBuilder();
            foreach (Text2GoDocChapter p in paragraphs)
                all.Append(p.TextWithMarkup);
            List<Text2GoDocChapter> chapters = new List<Text2GoDocChapter>();
            chapters.Add(new Text2GoDocChapter(string.Empty, all.ToString()));
            return chapters;
        }

        public List<HtmlElement> FindMatchingHtmlTags(string tagName)
        {
            List<HtmlElement> elements = new List<HtmlElement>();
            foreach (HtmlNode node in Load().DocumentNode.Descendants(tagName.ToLower()))
            {
                HtmlElement element = new HtmlElement();
                foreach (HtmlAttribute attribute in node.Attributes)
                    element.Attributes[attribute.Name.ToLower()] = HtmlEntity.DeEntitize(attribute.Value);
                elements.Add(element);
            }
            return elements;
        }

        private HtmlDocument Load()
        {
            try
            {
                HtmlDocument doc = new HtmlDocument();
                doc.Load(Pathname, true);
                return doc;
            }
            catch (Exception ex)
            {
                throw new ChapterParseException(ex.Message, ex);
            }
        }

        private void AddNode(HtmlNode node)
        {
            if (node.NodeType == HtmlNodeType.Text)
            {
                paragraph.Append(Whitespace.Replace(HtmlEntity.DeEntitize(node.InnerText), " "));
                return;
            }
            if (node.NodeType != HtmlNodeType.Element && node.NodeType != HtmlNodeType.Document)
                return;

            string name = node.Name.ToLower();
            if (Array.IndexOf(SkippedTags, name) >= 0)
                return;

            bool block = Array.IndexOf(BlockTags, name) >= 0;
            string id = node.GetAttributeValue("id", null);
            if (id == null && name == "a")
                id = node.GetAttributeValue("name", null);

            if (block || !string.IsNullOrEmpty(id))
                FlushParagraph();
            if (!string.IsNullOrEmpty(id))
                paragraphName = id.ToLower();

            if (name == "br")
                paragraph.Append("\r\n");
            else if (name == "img" && withImages)
            {
                string src = ResolveImageHref(node.GetAttributeValue("src", string.Empty));
                if (src.Length > 0)
                    paragraph.Append("<img src=\"").Append(src).Append("\"/>");
            }

            foreach (HtmlNode child in node.ChildNodes)
                AddNode(child);

            if (block)
                FlushParagraph();
        }

        /// <summary>
        /// Ends the paragraph being built; an empty one is dropped and keeps its pending name.
        /// </summary>
        private void FlushParagraph()
        {
            string text = paragraph.ToString().Replace(" \r\n", "\r\n").Replace("\r\n ", "\r\n").Trim();
            paragraph.Length = 0;
            if (text.Length == 0)
                return;
            paragraphs.Add(new Text2GoDocChapter(paragraphName, text + "\r\n"));
            paragraphName = string.Empty;
        }

        /// <summary>
        /// Gives the image's path relative to the base folder with '/' separators, as the book's
        /// manifest names it; a link to another site gives an empty string.
        /// </summary>
        private string ResolveImageHref(string src)
        {
            src = HtmlEntity.DeEntitize(src).Trim();
            if (src.Length == 0 || src.Contains(":"))
                return string.Empty;
            Uri book = new Uri("http://book/");
            Uri image = new Uri(new Uri(book, href.Replace('\\', '/')), src);
            return Uri.UnescapeDataString(book.MakeRelativeUri(image).OriginalString);
        }
    }
}
