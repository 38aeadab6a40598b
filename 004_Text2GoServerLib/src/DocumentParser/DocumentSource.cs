/*
 * A source of document text: a file that yields its content as a list of chapters. An e-book's
 * XHTML and XML parts and a plain text file are read through it.
 */
using System.Collections.Generic;
using Text2GoServerLib;

namespace DocumentParser
{
    interface DocumentSource
    {
        /// <summary>
        /// withImages keeps the images as markup in the text; wholeFile gives the file as one
        /// chapter instead of one entry per paragraph, named after the anchor it starts at.
        /// </summary>
        List<Text2GoDocChapter> GetChapters(bool withImages, bool wholeFile);
    }
}
