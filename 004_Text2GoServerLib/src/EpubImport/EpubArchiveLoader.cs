using System.Collections.Generic;
using DocumentParser;
using Ionic.Utils.Zip;
using System;
using System.IO;
using Errors;
using Text2GoLib;
using System.Xml;
using EBookModel;
using Text2GoServerLib;
using System.Text;
using EBook;
using Strings;

namespace EpubImport
{
    /// <summary>
    /// EPub2 standard compliant parser
    /// </summary>
    /// Change Log: (4/16/10) Fixed a bug the opf has a media type attribute that uses an upper case letter
    /// (7/12/08) Fixed a bug when the opf file had the media type attribute that was not set properly. It used to expect application/xhtml+xml
    ///           explicity, but the attribute could be different. For now we expect any media type that contains xhtml in it.
    ///           EPUB 2 standart quotes that media attribute shoulbe be "application/xhtml+xml", but video tutorials, uncompleted implementations,
    ///           and misunderstanding of the standard usually result in the books that have the manifest media type attribute not set correctly. 
    internal class EpubArchiveLoader : EBookBase
    {
        #region Private Members
        List<string> _extractedFilePaths = new List<string>();
        Dictionary<string, ManifestItem> _manifestItemsById = new Dictionary<string, ManifestItem>();
        List<ManifestItem> _spineItems = new List<ManifestItem>();
        List<NavPoint> _tocItems = new List<NavPoint>();

        string _extractionFolder;
        string _ebookBasePath;
        bool disposedValue;
        ManifestItem _tocItemForMetadata;
        ManifestItem _spineItemForCover;
        #endregion

        ~EpubArchiveLoader()
        {
            Dispose(false);
        }

        #region Public Members
        /// <summary>
        /// Gets or sets the cover page URL.
        /// </summary>
        /// <value>
        /// The cover page URL.
        /// </value>
        public override string CoverPageUrl
        {
            get
            {
                foreach (ManifestItem item in _spineItems)
                {
                    if (_tocItems.Count > 0 && _tocItems[0].FilePart != item.Href)
                        continue;

                    // First item semts to be a cover page - try it first
                    if (item.MediaType.ToLower().Contains("cover") ||
                         item.Href.ToLower().Contains("cover"))
                        return Path.Combine(_ebookBasePath, item.Href);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the folder the ebook was extracted to.
        /// </summary>
        public string ExtractDirectory
        {
            get { return _extractionFolder; }
        }
        #endregion

        #region Protected Members

        /// <summary>
        /// Populates the image list.
        /// </summary>
        protected override void PopulateImageList()
        {
            // First make sure we put all images in the spine
            if (chapterList != null)
            {
                foreach (Text2GoDocChapter chapter in chapterList)
                {
                    if (chapter.ImageUrls != null)
                    {
                        foreach (string img in chapter.ImageUrls)
                        {
                            // First set the abosulte image paths after extraction
                            ImageEntry ie = new ImageEntry(img, Path.Combine(_ebookBasePath, img));
                            if (!imageList.ImageList.Contains(ie))
                                imageList.ImageList.Add(ie);
                        }
                    }
                }
            }

            // Now add the rest - it should not hurt to add the image twice
            // if by some chance it made it in the spine AND manifest
            foreach (KeyValuePair<string, ManifestItem> idItemPair in _manifestItemsById)
            {
                if (idItemPair.Value.MediaType.ToLower().StartsWith("image"))
                {
                    ImageEntry ie = new ImageEntry(idItemPair.Value.Href, Path.Combine(_ebookBasePath, idItemPair.Value.Href));
                    if (!imageList.ImageList.Contains(ie))
                        imageList.ImageList.Add(ie);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    imageList.Dispose();
                }

                DeleteEbookExtractedFiles();
            }
            disposedValue = true;
        }

        protected override void LoadContent()
        {
            // Unzip and save all the files locally
            ExtractEbook(filePath);

            // Read metadata, manifest, spine and guide
            ParseContainer();

            // This pieces together manifest info from OPF and spine info from NCXs
            ParseNcxFile();
        }

        private List<KeyValuePair<ManifestItem, List<Text2GoDocChapter>>> GetEbookContents(List<ManifestItem> manifestList,
            ref List<string> parsingIssues)
        {
            List<KeyValuePair<ManifestItem, List<Text2GoDocChapter>>> listToRet = new List<KeyValuePair<ManifestItem, List<Text2GoDocChapter>>>();
            
            foreach (ManifestItem item in manifestList)
            {
                DocumentSource parser = null;

                try
                {
                    if (item.MediaType.ToLower().Contains("xhtml") ||
                        item.Href.ToLower().EndsWith(".htm") ||
                        item.Href.ToLower().EndsWith(".html"))
                        parser = new XhtmlChapterSource(_ebookBasePath, item.Href);
                    else if (item.MediaType.ToLower().Contains("xml"))
                    {
                        parser = new OtherChapterSource(_ebookBasePath, item.Href);
                    }

                    if (parser != null)
                        listToRet.Add(new KeyValuePair<ManifestItem, List<Text2GoDocChapter>>(item,
                            parser.GetChapters(true, false)));
                }
                catch (ChapterParseException ex)
                {
                    parsingIssues.Add(
                        string.Format("Error parsing '{0}' section: {1}", item.Href, ex.Message));
                }
            }
            return listToRet;

        }

        protected override void ExtractChapters()
        {
            chapterList.Clear();

            List<string> parsingIssues = new List<string>();

            List<KeyValuePair<ManifestItem, List<Text2GoDocChapter>>> listToRet = GetEbookContents(_spineItems, ref parsingIssues);

            // If the spine items gave nothing - try to find any item in the manifest
            // that could potential map to a chapter
            // this should only happen with poorly formatted ebooks!
            if (listToRet.Count == 0)
            {
                List<ManifestItem> remItems = new List<ManifestItem>(_manifestItemsById.Count);
                foreach (KeyValuePair<string, ManifestItem> item in _manifestItemsById)
                    remItems.Add(item.Value);

                listToRet = GetEbookContents(remItems, ref parsingIssues);
            }

            if (!MatchupChapters(listToRet))
            {
                // No chapters - so just add all the chapter content
                foreach (KeyValuePair<ManifestItem, List<Text2GoDocChapter>> itemListPair in listToRet)
                {
                    foreach (Text2GoDocChapter t in itemListPair.Value)
                        chapterList.Add(t);
                }
            }
        }

        /// <summary>
        /// Extracts the cover image.
        /// </summary>
        protected override void ExtractCoverImage()
        {
            // Get cover page url
            try
            {
                ManifestItem startItem = _spineItemForCover == null ? _spineItems[0] : _spineItemForCover;
                // Identify an element that is a common cover images element
                if (startItem.MediaType.StartsWith("image/", StringComparison.InvariantCultureIgnoreCase))
                {
                   ImageEntry im = new ImageEntry(startItem.Href, Path.Combine(_ebookBasePath, startItem.Href));
                   if (im.LoadImage() != null)
                   {
                       imageList.ImageList.Add(im);
                       return;
                   }
                }

                XhtmlChapterSource parser = new XhtmlChapterSource(_ebookBasePath, startItem.Href);
                List<HtmlElement> elementList = parser.FindMatchingHtmlTags("img");
                string src;
                string dir;
                ImageEntry img;
                foreach (HtmlElement element in elementList)
                {
                    if (element.Attributes.TryGetValue("src", out src))
                    {
                        if (!Path.IsPathRooted(src))
                        {
                            // If the path is relative - get the absolute path
                            dir = Path.GetDirectoryName(startItem.Href);
                            if (!string.IsNullOrEmpty(dir))
                                src = Path.Combine(dir, src);
                        }
                        // An image found - it semes to be a decent cover image
                        img = new ImageEntry(src, Path.Combine(_ebookBasePath, src));
                        img.LoadImage();
                        if (img.ImageInstance != null && img.ImageInstance.Width > 100 && img.ImageInstance.Height > 100)
                        {
                            imageList.ImageList.Add(img);
                            return;
                        }
                        img.UnloadImage();
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogUtilities.logException(EventLogSource.Client, ex);
            }
        }

        /// <summary>
        /// In the cases where EPUB does not have CoverPage or even when it does the 
        /// extracted first image is not cover, one last effort is made to find 
        /// and image that resembles cover (as a path).
        /// </summary>
        protected override void FindMissingCoverImage()
        {
            foreach (ImageEntry ie  in ImageList.ImageList)
            {
                if (ie.Href.ToLower().Contains("cover"))
                {
                    ie.LoadImage();
                    if (ie.ImageInstance != null && ie.ImageInstance.Width > 100 && ie.ImageInstance.Height > 100)
                    {
                        imageList.ImageList.Remove(ie);
                        imageList.ImageList.Insert(0, ie);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Splits the extracted content into chapters according to the table of contents.
        /// </summary>
        /// <param name="ebookContents"></param>
        /// <returns>false if the content could not be matched to the table of contents</returns>
        private bool MatchupChapters(List<KeyValuePair<ManifestItem, List<Text2GoDocChapter>>> ebookContents)
        {
            if (_tocItems.Count == 0)
                return false;

            int i = 0;
            NavPoint currentTocItem = _tocItems[i];
            int j = 0;
            // find current item
            for (; j < ebookContents.Count; j++)
            {
                if (ebookContents[j].Key.Href == currentTocItem.FilePart)
                {
                    break;
                }
            }
            if (j == ebookContents.Count)
            {
                return false;
            }

            StringBuilder sb = new StringBuilder();
            bool found = false;
            bool synch = false;
            string chapterName = string.Empty;

            // Go thought the html pieces - and CHUNK them up
            for (; j < ebookContents.Count; j++)
            {
                int currParagraph = 0;
                List<Text2GoDocChapter> paragraphs = ebookContents[j].Value;
                synch = i < _tocItems.Count && (ebookContents[j].Key.Href == _tocItems[i].FilePart);

                // If we are still matching TOC to paragraphs
                // go paragraph by paragraph untill we find the match to toc object
                while (synch && currParagraph < paragraphs.Count)
                {
                    string anchorId = _tocItems[i].Fragment;
                    if (!string.IsNullOrEmpty(anchorId) && anchorId == paragraphs[currParagraph].Name)
                    {
                        // We've found the right place to insert a chunk - flush the sb and put it into chapterList
                        found = true;
                        string cont = sb.ToString().Trim();
                        if (cont.Length > 0)
                            chapterList.Add(new Text2GoDocChapter(string.Empty, cont, chapterName));

                        chapterName = _tocItems[i].Label;
                        sb.Length = 0;
                        i++;
                        synch = i < _tocItems.Count && (ebookContents[j].Key.Href == _tocItems[i].FilePart);
                    }

                    // The following code appends text to the sb - so make it as quick as possible
                    sb.Append(paragraphs[currParagraph].TextWithMarkup);
                    currParagraph++;
                }

                // If no match was found while scrolling thourh paragraphs
                while (currParagraph < paragraphs.Count)
                {
                    sb.Append(paragraphs[currParagraph].TextWithMarkup);
                    currParagraph++;
                }

                // if match was not found for this section - we are out of paragraphs
                // in this sectio () and NO matches were found for it, so just stick it all
                // in the last chunk and continue to the next section (we will not break from
                // the loop as we want to append all the data we've found to the identified chunk
                if (!found)
                {
                    string cont = sb.ToString().Trim();
                    if (cont.Length > 0)
                        chapterList.Add(new Text2GoDocChapter(string.Empty, cont, synch ? _tocItems[i].Label: string.Empty));
                    sb.Length = 0;
                    
                    // if we are in sync - move to the next TOC item
                    if (synch)
                        i++;
                }
            }

            // add the last item!
            string c = sb.ToString().Trim();
            if (c.Length > 0)
                chapterList.Add(new Text2GoDocChapter(string.Empty, c, synch ? _tocItems[i].Label : string.Empty));

            return true;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// The method will extract given ebook into a temporary folder
        /// </summary>
        /// <param name="ebookPath"></param>
        private void ExtractEbook(string ebookPath)
        {
            _extractedFilePaths.Clear();
            using (ZipFile ze = new ZipFile(ebookPath))
            {
                _extractionFolder = Path.Combine(Path.GetTempPath(), string.Format("ebook_parse_{0}", Guid.NewGuid().ToString()));
                DeleteEbookExtractedFiles();

                Directory.CreateDirectory(_extractionFolder);

                foreach(ZipEntry e in ze)
                {
                    string targetPath = Path.Combine(_extractionFolder, e.FileName);
                    if (!IsPathInsideFolder(_extractionFolder, targetPath))
                        continue;

                    _extractedFilePaths.Add(targetPath);
                    ze.Extract(e.FileName, _extractionFolder, true);
                }
            }
        }

        private static bool IsPathInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void DeleteEbookExtractedFiles()
        {
            if (!string.IsNullOrEmpty(_extractionFolder) && Directory.Exists(_extractionFolder))
            {
                try
                {
                    Directory.Delete(_extractionFolder, true);
                }
                catch (IOException) { }
            }
        }

        private void ParseContainer()
        {
            string container = GetExtractedFilePathForExtension("container.xml");
            if (string.IsNullOrEmpty(container))
                throw new ProcessingException(string.Format("Could not find the 'container.xml'. The file {0} might be a damaged epub file.", filePath));

            // container.xml names the package (OPF) file that holds the metadata, manifest, spine and guide
            using (XmlReader reader = XmlReaderFactory.CreateForLocalFile(container))
                if (reader.ReadToFollowing("rootfile") && reader.MoveToAttribute("full-path"))
                    container = Path.Combine(_extractionFolder, reader.Value);

            _ebookBasePath = Path.GetDirectoryName(container);

            using (XmlReader reader = XmlReaderFactory.CreateForLocalFile(container))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name.ToLower())
                        {
                            case "metadata":
                                ParseMetadataTag(reader);
                                break;
                            case "manifest":
                                ParseManifestTag(reader);
                                break;
                            case "spine":
                                ParseSpineTag(reader);
                                break;
                            case "guide":
                                ParseGuide(reader);
                                break;
                            default:
                                // Do nothing
                                break;
                        }
                    }
                }
            }
        }

        private void ParseMetadataTag(XmlReader reader)
        {
            string anyTitle = null;
            while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || reader.Name.ToLower() != "metadata"))
            {
                if (reader.IsStartElement())
                {
                    switch (reader.Name.ToLower())
                    {
                        case "dc:title":
                            bookTitle = reader.ReadString();
                            break;
                        case "dc:creator":
                            bool valid = false;

                            if (reader.HasAttributes)
                            {
                                while (reader.MoveToNextAttribute())
                                    if (reader.Name.ToLower() == "id" && reader.Value.ToLower().StartsWith("publisher"))
                                    {
                                        valid = true;
                                        break;
                                    }
                                reader.MoveToElement();
                            }
                            anyTitle = reader.ReadString();

                            if (valid)
                                bookAuthor = anyTitle;
                
                            break;
                        default:
                            break;

                    }
                }
            }

            if (string.IsNullOrEmpty(bookAuthor) && !string.IsNullOrEmpty(anyTitle))
                bookAuthor = anyTitle;
        }

        private void ParseManifestTag(XmlReader reader)
        {
            while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || reader.Name.ToLower() != "manifest"))
            {
                if (reader.IsStartElement() && reader.Name.ToLower() == "item" && reader.HasAttributes)
                {
                    string id = null;
                    string href = null;
                    string type = null;
                    while (reader.MoveToNextAttribute())
                    {
                        switch (reader.Name.ToLower())
                        {
                            case "id":
                                id = reader.Value;
                                break;
                            case "href":
                                href = reader.Value;
                                break;
                            case "media-type":
                                type = reader.Value;
                                break;
                            default:
                                break;
                        }
                    }
                    reader.MoveToElement();

                    if (string.IsNullOrEmpty(id))
                        id = href;

                    if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(href) && !string.IsNullOrEmpty(type))
                        _manifestItemsById.Add(id, new ManifestItem(href, type));
                }
            }
        }

        private void ParseSpineTag(XmlReader reader)
        {
            // Read the attribute that points to NCX file
            if (reader.HasAttributes && reader.MoveToAttribute("toc"))
            {
                _tocItemForMetadata = FindManifestEntryById(reader.Value);
                reader.MoveToElement();
            }

            while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || reader.Name.ToLower() != "spine"))
            {
                if (reader.IsStartElement() && reader.Name.ToLower() == "itemref" && reader.HasAttributes)
                {
                    bool isLinear = true;
                    string idref = null;
                    while (reader.MoveToNextAttribute())
                    {
                        switch (reader.Name.ToLower())
                        {
                            case "idref":
                                idref = reader.Value;
                                break;
                            case "linear":
                                isLinear = reader.Value.ToLower() != "no";
                                break;
                            default:
                                break;
                        }
                    }

                    // Only add it to the spine list if it is linear
                    if (isLinear && !string.IsNullOrEmpty(idref))
                    {
                        ManifestItem item = FindManifestEntryById(idref);
                        if (item != null)
                            _spineItems.Add(item);
                    }
                    reader.MoveToElement();
                }
            }

            if (_spineItems.Count == 0)
                throw new ProcessingException(string.Format("Could not obtain the spine information from '{0}'.", filePath));
        }

        private void ParseGuide(XmlReader reader)
        {
            while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || reader.Name.ToLower() != "guide"))
            {
                if (reader.IsStartElement() && reader.Name.ToLower() == "reference" && reader.HasAttributes && reader.MoveToAttribute("title"))
                {
                    if (reader.Value.ToLower() == PayloadLoader.LoadDecryptedString(15408) && reader.MoveToAttribute("href"))
                        _spineItemForCover = FindManifestEntryByHref(reader.Value);
                    reader.MoveToElement();
                }
            }
        }

        private ManifestItem FindManifestEntryById(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                ManifestItem toRet = null;
                if (_manifestItemsById.TryGetValue(id, out toRet))
                    return toRet;
            }

            return null;
        }

        private ManifestItem FindManifestEntryByHref(string href)
        {
            foreach (KeyValuePair<string, ManifestItem> soItem in _manifestItemsById)
            {
                if (soItem.Value.Href == href)
                    return soItem.Value;
            }

            return null;
        }

        private string GetExtractedFilePathForExtension(string ending)
        {
            foreach (string path in _extractedFilePaths)
            {
                if (path.EndsWith(ending))
                    return path;
            }
            return null;
        }


        private void ParseNcxFile()
        {
            string ncx = null;
            if (_tocItemForMetadata != null)
                ncx = Path.Combine(_ebookBasePath, _tocItemForMetadata.Href);
            else
                ncx = GetExtractedFilePathForExtension(".ncx");

            if (ncx == null)
                return;

            using (XmlReader reader = XmlReaderFactory.CreateForLocalFile(ncx))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement() && reader.Name.ToLower() == "navmap") 
                        ParseNavMap(reader);
                }
            }
        }

        private void ParseNavMap(XmlReader reader)
        {
            // The NCX file contains refrences to the chapter in a form convinient for us
            //
            // names are in the 'navLabel' tag with the value in the 'text' tag
            // Links to preoper files (i.e. anchors to chapterList)
            // are stored in 'navPoint' and 'content' in the 'src' attribute, for example
            // <navPoint id="from1pageToc" playOrder="1">
            //  <navLabel>
            //   <text>LOVE SONGS</text>
            //  </navLabel>
            //  <content src="9781906132929_ch1.html" />
            // </navPoint>
            _tocItems.Clear();
            while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || reader.Name.ToLower() != "navmap"))
            {
                if (reader.IsStartElement() && reader.Name.ToLower() == "navpoint" && reader.HasAttributes && reader.MoveToAttribute("playOrder"))
                {
                    int playOrderNumber = Convert.ToInt32(reader.Value);
                    string labelName = string.Empty;
                    reader.MoveToElement();

                    while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || (reader.Name.ToLower() != "navmap" && reader.Name.ToLower() != "navpoint")))
                    {
                        if (reader.IsStartElement() && reader.Name.ToLower() == "text")
                            labelName = reader.ReadString();

                        if (reader.IsStartElement() && reader.Name.ToLower() == "content" && reader.HasAttributes &&
                            reader.MoveToAttribute("src"))
                        {
                            string reference = reader.Value;
                            _tocItems.Add(new NavPoint(playOrderNumber, reference, labelName));
                            reader.MoveToElement();
                            break;
                        }
                    }
                }
            }
            // Sort the list accoring tot he play order
            _tocItems.Sort(CompareTocItems);
        }

        private int CompareTocItems(NavPoint i1, NavPoint i2)
        {
            return i1.Order - i2.Order;
        }

        #endregion

        #region Private classes
        private class ManifestItem
        {
            string _href;
            string _mediaType;

            /// <summary>
            /// This is an item listed in the manifest
            /// </summary>
            /// <param name="href"></param>
            /// <param name="mediaType"></param>
            public ManifestItem(string href, string mediaType)
            {
                _href = href;
                _mediaType = mediaType;
            }

            public string Href
            {
                get { return _href; }
            }

            public string MediaType
            {
                get { return _mediaType; }
            }
        }

        private class NavPoint
        {
            int _order;
            string _source;
            string _label;


            /// <summary>
            /// This is an object pointed to by ncx file
            /// </summary>
            /// <param name="order"></param>
            /// <param name="source"></param>
            /// <param name="label"></param>
            public NavPoint(int order, string source, string label)
            {
                _order = order;
                _source = source;
                _label = label;
            }
            public int Order
            {
                get { return _order; }
            }

            public string Source
            {
                get { return _source; }
            }

            public string Label
            {
                get { return _label; }
            }

            public string FilePart
            {
                get
                {
                    int index = _source.LastIndexOf('#');
                    if (index != -1)
                        return _source.Substring(0, index);
                    return _source;
                }
            }

            public string Fragment
            {
                get
                {
                    int index = _source.LastIndexOf('#');
                    if (index != -1)
                        return _source.Substring(index + 1).ToLower();
                    return string.Empty;
                }
            }
        }
        #endregion
    }


}
