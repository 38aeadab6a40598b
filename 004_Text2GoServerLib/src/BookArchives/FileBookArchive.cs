/*
 * Opens a file that is not an e-book archive (a web page or a plain text file) as a book of one
 * document: an .htm, .html or .xhtml file is read as HTML, anything else as text. The book is
 * named after the file, its text is split into chapters where chapter headings are found, and it
 * has no images.
 */
using System.IO;
using System.Text;
using DocumentParser;
using EBookModel;
using Text2GoServerLib;
using TextDocuments;

namespace M7E61K1t8ZGoRUeOEpm
{
    class FileBookArchive : EBookBase
    {
        protected override void LoadContent()
        {
            bookTitle = Path.GetFileNameWithoutExtension(filePath);
        }

        protected override void ExtractCoverImage()
        {
        }

        protected override void ExtractChapters()
        {
            string extension = Path.GetExtension(filePath).ToLower();
            DocumentSource source;
            if (extension == ".htm" || extension == ".html" || extension == ".xhtml")
                source = new XhtmlChapterSource(Path.GetDirectoryName(filePath), Path.GetFileName(filePath));
            else
                source = new TextFileSource(filePath);

            StringBuilder text = new StringBuilder();
            foreach (Text2GoDocChapter chapter in source.GetChapters(false, true))
                text.Append(chapter.TextWithMarkup);
            chapterList.AddRange(MergeShortChapters(SplitChapters(text.ToString())));
        }
    }
}
