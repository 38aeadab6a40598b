/*
 * Exercises the Text2GoLib helpers: registry-backed integer settings, usage totals, file naming,
 * copy, move and delete helpers, the sorted and filtered list models with their change events, the
 * selection model, and the chapter-split regular expressions. Three small nested classes drive the
 * list models. ByLength and LengthOnly act as sort predicates, and StartsWith acts as a filter.
 * Each of them raises its changed event so that a model holding it re-sorts or re-filters. Each
 * test builds its own model objects, but the registry, the statistics and the temp folder belong
 * to the process and the machine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Text2GoLib;
using Text2GoLib.Models;
using Xunit;

// The tests share the process's registry, settings, clipboard monitor and remoting channels: they
// run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class Text2GoLibTests
    {
        /// <summary>
        /// Orders by length and breaks ties ordinally, so two distinct strings never compare equal.
        /// For example, "a" against "bb" gives 1 - 2 = -1, so "a" comes first, and Descending
        /// negates that result.
        /// </summary>
        class ByLength : ISortPredicate<string>
        {
            public event EventHandler SortPredicateChanged;
            public bool Descending;
            public int Compare(string a, string b) { int c = a.Length != b.Length ? a.Length - b.Length : string.CompareOrdinal(a, b); return Descending ? -c : c; }
            /// <summary>
            /// Raising SortPredicateChanged is what makes a model holding this predicate re-sort,
            /// as the reversed order asserted after Flip shows.
            /// </summary>
            public void Flip() { Descending = !Descending; SortPredicateChanged?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Equal-length strings compare as 0, so "ab" and "cd" tie, and the sort position alone
        /// cannot tell them apart.
        /// </summary>
        class LengthOnly : ISortPredicate<string>
        {
            public event EventHandler SortPredicateChanged;
            public int Compare(string a, string b) { return a.Length - b.Length; }
        }

        /// <summary>
        /// Set raises FilterChanged, which makes a FilteredListModel re-run the filter over its
        /// source.
        /// </summary>
        class StartsWith : IFilter<string>
        {
            public event EventHandler FilterChanged;
            public string Prefix = "";
            /// <summary>
            /// The default empty Prefix lets every string through, because each string starts with
            /// "".
            /// </summary>
            public bool isItemValid(string item) { return item.StartsWith(Prefix); }
            public void Set(string prefix) { Prefix = prefix; FilterChanged?.Invoke(this, EventArgs.Empty); }
        }

        [Fact]
        public void RegistrySettingsRoundTrip()
        {
            // A fresh name means no value from an earlier run exists, so the first read must fall
            // back to the default.
            string name = "TestValue" + Guid.NewGuid().ToString("N");
            Assert.Equal(7, RegistryUtilities.getText2GoCurrentUserRegistryInt(name, 7));
            Assert.True(RegistryUtilities.setText2GoCurrentUserRegistryInt(name, 42));
            Assert.Equal(42, RegistryUtilities.getText2GoCurrentUserRegistryInt(name, 7));
        }

        [Fact]
        public void UsageStatsCountTracksAndLength()
        {
            // These totals already hold whatever earlier calls added, so the asserts check the
            // change rather than absolute values.
            int tracks = Text2GoStats.TotalConvertedTracks;
            int seconds = Text2GoStats.TotalTrackLengthInSeconds;
            // 3725 seconds is 1 hour, 2 minutes and 5 seconds, and only the "seconds" ending of
            // the formatted text is checked.
            Text2GoStats.addTrack(3725);
            Assert.Equal(tracks + 1, Text2GoStats.TotalConvertedTracks);
            Assert.Equal(seconds + 3725, Text2GoStats.TotalTrackLengthInSeconds);
            Assert.EndsWith("seconds", Text2GoStats.TotalTrackLength);
        }

        [Fact]
        public void FileHelpersNameCopyMoveAndDelete()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string report = Path.Combine(dir, "report.txt");
            // No file with this name exists yet, so the name comes back unchanged.
            Assert.Equal(report, FileUtilities.GetUniqueFilename(report));
            File.WriteAllText(report, "x");
            File.WriteAllText(Path.Combine(dir, "report (2).txt"), "y");
            // report.txt and report (2).txt both exist, and numbering starts at 2, so the first
            // free name is report (3).txt.
            Assert.Equal(Path.Combine(dir, "report (3).txt"), FileUtilities.GetUniqueFilename(report));
            // The expected name shows 7 padded to three places, which is the digit count of the
            // maximum, 120.
            Assert.Equal(Path.Combine(dir, "book_  7.mp3"), FileUtilities.GetNumberedFilename(Path.Combine(dir, "book.mp3"), 7, 120));
            Assert.Equal("ab.txt", FileUtilities.RemoveIllegalCharsFromFilename("a/b.txt"));

            string copy = Path.Combine(dir, "copy.txt");
            Assert.True(FileUtilities.copyFile(report, copy));
            // The move replaces the existing report (2).txt, which then holds the "x" copied from
            // report.txt.
            Assert.True(FileUtilities.moveFile(copy, Path.Combine(dir, "report (2).txt")));
            Assert.False(File.Exists(copy));
            Assert.Equal("x", File.ReadAllText(Path.Combine(dir, "report (2).txt")));
            // Only report.txt and report (2).txt are left, because copy.txt was moved away.
            Assert.Equal(2, FileUtilities.getFilesInDirectory(dir, "*.txt").Length);
            // A name with a dot of its own keeps it, and a move that fails keeps the file it would replace.
            string dotted = Path.Combine(dir, "index.en.txt");
            File.WriteAllText(dotted, "z");
            Assert.Equal(Path.Combine(dir, "index.en (2).txt"), FileUtilities.GetUniqueFilename(dotted));
            // copy.txt no longer exists, so the move fails before it touches the target.
            Assert.False(FileUtilities.moveFile(copy, dotted));
            Assert.Equal("z", File.ReadAllText(dotted));
            Assert.True(FileUtilities.deleteFilesInDirectory(dir, "*.txt"));
            Assert.Empty(FileUtilities.getFilesInDirectory(dir, "*.txt"));
            // Both the source and the target are gone by now, so this move fails as well.
            Assert.False(FileUtilities.moveFile(copy, report));
            Assert.True(FileUtilities.deleteDirectory(dir));
        }

        [Fact]
        public void SortedModelKeepsOrderAndReportsChanges()
        {
            var model = new SortedListModel<string>();
            var sort = new ByLength();
            model.SortPredicate = sort;
            var inserted = new List<int>();
            var removed = new List<int>();
            // Each event carries the indices it touched, so AddRange of three items adds three
            // entries here.
            model.ItemsInserted += (s, e) => inserted.AddRange(e.Indices);
            model.ItemsRemoved += (s, e) => removed.AddRange(e.Indices);
            model.AddRange(new[] { "ccc", "a", "bb" });
            Assert.Equal(new[] { "a", "bb", "ccc" }, model.ToArray());
            Assert.Equal(3, inserted.Count);
            sort.Flip();
            Assert.Equal(new[] { "ccc", "bb", "a" }, model.ToArray());
            removed.Clear();
            // The indices refer to the current descending order, in which 0 is "ccc" and 2 is "a".
            model.RemoveRange(new[] { 0, 2 });
            Assert.Equal(new[] { "bb" }, model.ToArray());
            Assert.Equal(2, removed.Count);
            // Indices given in any order remove the items at those positions.
            model.AddRange(new[] { "a", "ccc" });
            // After the add, the order is "ccc", "bb", "a", so indices 2 and 0 name "a" and "ccc",
            // whatever order they are listed in.
            model.RemoveRange(new[] { 2, 0 });
            Assert.Equal(new[] { "bb" }, model.ToArray());

            // Among items that sort alike, the very item asked for is removed and found.
            var alike = new SortedListModel<string>();
            alike.SortPredicate = new LengthOnly();
            alike.AddRange(new[] { "ab", "cd" });
            // "cd" ties with "ab" under LengthOnly, so the removal has to match the item itself
            // and not only its sorted slot.
            alike.Remove("cd");
            Assert.Equal(new[] { "ab" }, alike.ToArray());
            // "xy" ties with "ab" in length but is not present, so Contains must not answer from
            // the comparison alone.
            Assert.False(alike.Contains("xy"));
        }

        [Fact]
        public void FilteredModelFollowsSourceAndFilter()
        {
            var source = new SortedListModel<string>();
            source.SortPredicate = new ByLength();
            var view = new FilteredListModel<string>(source);
            var filter = new StartsWith { Prefix = "a" };
            view.Filter = filter;
            source.AddRange(new[] { "apple", "bee", "ant" });
            Assert.Equal(new[] { "ant", "apple" }, view.ToList());
            int changes = 0;
            view.ItemsInserted += (s, e) => changes++;
            view.ItemsRemoved += (s, e) => changes++;
            filter.Set("b");
            Assert.Equal(new[] { "bee" }, view.ToList());
            Assert.True(changes > 0);
            source.Remove("bee");
            Assert.Equal(0, view.Count);
            view.Filter = null;
            Assert.Equal(2, view.Count);
        }

        [Fact]
        public void FilteredModelFollowsRemovalsOfHiddenItemsAndASortChange()
        {
            var source = new SortedListModel<string>();
            var sort = new ByLength();
            source.SortPredicate = sort;
            var view = new FilteredListModel<string>(source);
            var filter = new StartsWith { Prefix = "a" };
            view.Filter = filter;
            source.AddRange(new[] { "b", "ab", "ac" });
            source.Remove("b");
            Assert.Equal(new[] { "ab", "ac" }, view.ToList());
            source.AddRange(new[] { "a", "bb", "ccc" });
            filter.Set("b");
            sort.Flip();
            Assert.Equal(new[] { "bb" }, view.ToList());
        }

        [Fact]
        public void SelectionModelSingleAndMultiple()
        {
            var selection = new GeneralSelectionModel<string>(true);
            int events = 0;
            selection.SelectionChanged += (s, e) => events++;
            selection.SetCompleteSelection(new[] { "a", "b", "c" });
            selection.SetCompleteSelection(new[] { "c", "b", "a" });
            Assert.Equal(1, events);
            selection.RemoveFromSelection(new[] { "b" });
            Assert.Equal(new[] { "a", "c" }, selection.GetCompleteSelection());
            selection.IsMultipleSelectionEnabled = false;
            Assert.Equal(new[] { "a" }, selection.GetCompleteSelection());
            Assert.True(selection.isItemSelected("a"));
            selection.AddToSelection(new[] { "d" });
            Assert.Equal("a", selection.GetSelection());
        }

        [Fact]
        public void ChapterSplitRegexesFindChapterNames()
        {
            var list = ChapterSplitRegExList.Instance.RegExList;
            Match tag = list[0].RegularExpression.Match("[t1:01:02:03:04:05:06] x [Intro]\n");
            Assert.Equal("Intro", tag.Groups["NAME"].Value);
            Match chapter = list[1].RegularExpression.Match("CHAPTER 012: The End\r\n");
            Assert.Equal("012", chapter.Groups["CHAPTER_NUMBER"].Value);
            Assert.Equal("The End", chapter.Groups["NAME"].Value);
            Assert.False(list[1].RegularExpression.IsMatch("CHAPTER 012: The End\n"));
        }
    }
}
