/*
 * Supplies the built-in regular expressions offered for splitting text into chapters, each paired
 * with a display name and a description. A lazily created shared list holds them in a fixed order.
 * The constructor is public, so separate instances with their own copies can also be made.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Text2GoLib
{
    public class ChapterSplitRegEx
    {
        public ChapterSplitRegEx( string name, string description, Regex regularExpresson )
        {
            _name = name;
            _description = description;
            _regEx = regularExpresson;
        }

        public string Name { get { return _name; } }
        public string Description { get { return _description; } }
        public Regex RegularExpression { get { return _regEx; } }

        string _name;
        string _description;
        Regex _regEx;
    }

    public class ChapterSplitRegExList
    {
        public static ChapterSplitRegExList Instance
        {
            get 
            {
                if (_chapterSplitRegExList == null)
                    _chapterSplitRegExList = new ChapterSplitRegExList();
                return _chapterSplitRegExList; 
            }
        }
        public ChapterSplitRegExList()
        {
            // Matches a bracketed time tag whose prefix is t or T plus one or two digits, or
            // time:. Start and end times follow as minute, second and frame groups. The chapter
            // name comes later on the same line, in brackets, taken lazily up to the first ].
            _splitRegExList.Add(new ChapterSplitRegEx(
                "MelteVio",
                "Tag using format indentifier for MelteVio Tags: [TIME:START:END] [<chapter name>] ",
                new Regex(@"(\[(t[0-9]{1,2}:|T[0-9]{1,2}:|time:)(?<StartMM>\d{1,2}):(?<StartSS>\d{2}):(?<StartFF>\d{2}):(?<EndMM>\d{1,2}):(?<EndSS>\d{2}):(?<EndFF>\d{2})\])((.)*?)\[+(?<NAME>(.+?))\].*", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled )
                ));

            // Needs CHAPTER, an optional space, exactly three digits, and a separator of :, | or
            // -. The name must run to a carriage return, so a line ending in a bare line feed does
            // not match.
            _splitRegExList.Add(new ChapterSplitRegEx(
                "Brightwater Show",
                "Brightwater format: \"CHAPTER\" <XXX> {: | -} <chapter name>",
                new Regex(@"CHAPTER(\s?)(?<CHAPTER_NUMBER>(\d{3}))((\s?)[:|-](\s?))((?<NAME>(.+))\r)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled)
                ));
        }
        public List<ChapterSplitRegEx> RegExList
        {
            get { return _splitRegExList; }
        }

        static ChapterSplitRegExList _chapterSplitRegExList;
        List<ChapterSplitRegEx> _splitRegExList = new List<ChapterSplitRegEx>();
    }
}
