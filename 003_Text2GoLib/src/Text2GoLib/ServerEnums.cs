/*
 * The states and kinds the server and its clients pass to each other: a document's place in the
 * conversion queue, the kind of a playlist, the ways reading aloud can skip, when an e-book is
 * shown before it is converted, and which part of a document is saved. Where the client and the
 * server name one value differently, the second name stands for the same value.
 */
using System;

namespace Text2GoLib
{
    public enum Text2GoDocState
    {
        NonProcessed,
        TextToWaveConversionInProgress,
        ReadyForConversion,
        WaveToItunesConversionInProgress,
        ConvertedSuccessfully,
        ConversionCanceled,
        ConversionFailed,
        ErrorOccured,
        Ready,
        Speaking,
        Paused,
        Stale,
        NotLoaded,
        Finished = ConvertedSuccessfully,
        Error = ConversionFailed
    }

    /// <summary>
    /// Bit flags: the kind of list in the low bits, the menu roles above them. Empty (0) is no
    /// playlist; a Text2GoSeparator entry is the separator line between two exporters' lists.
    /// </summary>
    [Flags]
    public enum PlayListType
    {
        Empty = 0,
        iTunesPlayList = 0x1,
        // The settings' first-run kind without iTunes: TrackExporter's playlists.
        Fake = StandardPlayList,
        ASXViaiTunes = 0x4,
        Device = 0x8,
        StandardPlayList = 0x10,
        LOCAL_DEVICE_TEXT2GO = 0x20,
        TextOnlyListMask = 0x40,
        AudioOnlyListMask = iTunesPlayList | Fake | ASXViaiTunes | Device | StandardPlayList | LOCAL_DEVICE_TEXT2GO,
        TargetActionPlayList = 0x100,
        Text2GoHeading = 0x200,
        Text2GoSeparator = 0x400,
        New = 0x800
    }

    public enum SkipDirection
    {
        NextSentence,
        NextParagraph,
        PrevSentence,
        PrevParagraph
    }

    public enum PreviewEBookMode
    {
        Always,
        Never,
        WhenIncomplete
    }

    public enum UpdateDocumentComponents
    {
        AllComponents,
        HeaderComponent,
        BodyComponent
    }
}
