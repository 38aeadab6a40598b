/*
 * One file listed in an update manifest: its name and size, the collection id and version it
 * carries, when it was last changed, what kind of data it holds and what to do with it.
 */
using System;

namespace Text2GoServerLib.TextTransform.Sharing
{
    /// <summary>
    /// The upload names the collection kinds PronDictionary and TextCleanupRules, the download
    /// Dictionary and TextCleanupLibrary; each pair is one value.
    /// </summary>
    public enum EntryType
    {
        Dictionary,
        TextCleanupLibrary,
        CorrectWordList,
        PronDictionary = Dictionary,
        TextCleanupRules = TextCleanupLibrary
    }

    public enum EntryOperation
    {
        Update
    }

    public class UpdateEntry
    {
        public string Filename { get; set; }
        public long FileSize { get; set; }
        public string Id { get; set; }
        public string UpdateVersion { get; set; }
        public DateTime LastUpdate { get; set; }
        public EntryType Type { get; set; }
        public EntryOperation Operation { get; set; }
    }
}
