/*
 * Holds a document's text pieces and its chapters, in public lists that start out empty.
 */
using System;
using System.Collections.Generic;
using Text2GoLib;

namespace Text2GoServerLib
{
    public class Text2GoDocData
    {
        public List<String> TextList = new List<string>();
        public List<Text2GoDocChapter> Chapters = new List<Text2GoDocChapter>();
    }
}
