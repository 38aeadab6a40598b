/*
 * A book opened from a file: its title, author, chapters, images and cover. EBookBase implements
 * it for every kind of book the server opens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using EBook;
using Text2GoServerLib;

namespace BookContracts
{
    interface BookArchive : IDisposable
    {
        string Title { get; }
        string Author { get; }
        Image CoverImage { get; }
        string CoverPageUrl { get; }
        List<Text2GoDocChapter> Chapters { get; }
        ImageEntryList ImageList { get; }
        void Open(string path);
    }
}
