/*
 * What a client may ask of the server, whether the server runs in its own application domain or
 * is replaced by the client's do-nothing stand-in while no server is reachable. Text2GoServer
 * implements it; the client reaches it only through this interface.
 */
using System;
using System.Collections.Generic;
using Text2GoLib;
using Text2GoServerLib.TextTransform;

namespace Text2GoServerLib
{
    /// <summary>
    /// Method names mix camel case (addText) and Pascal case (PauseSpeaking), so callers and
    /// implementations must use each name exactly as declared.
    /// </summary>
    public interface IText2GoServer
    {
        int ProcessId { get; }
        bool IsText2SpeechAvailable { get; }
        Text2GoDoc CurrentDoc { get; }
        /// <summary>
        /// IsCurrentDocPresent and CanCurrentDocBeConverted let a caller check the current document
        /// before calling convertCurrentDoc.
        /// </summary>
        bool IsCurrentDocPresent { get; }
        bool CanCurrentDocBeConverted { get; }
        AsyncListModel<Text2GoDoc> PendingDocuments { get; }
        AsyncListModel<Text2GoDoc> CompletedDocuments { get; }
        AsyncListModel<Text2GoDoc> FailedDocuments { get; }
        bool IsProcessing { get; }
        Text2GoDocState ProcessingDocumentState { get; }
        Text2GoStatus Status { get; }
        bool IsSpeaking { get; }
        bool IsPaused { get; }
        string CurrentDocumentText { get; }
        string CurrentDocumentLastTextAdded { get; }
        Text2GoSettingsUpdater SettingsUpdater { get; }
        List<string> VoiceNames { get; }
        List<string> FriendlyVoiceNames { get; }
        /// <summary>
        /// Only four properties can be set: the current voice and playlist here, and the two
        /// clipboard flags below. All others are read-only to clients.
        /// </summary>
        string CurrentVoiceName { get; set; }
        PlayList CurrentPlayListName { get; set; }
        List<PlayList> Text2GoPlayListNames { get; }
        TrackExporterState ITunesCurrentState { get; }
        Text2GoLicenseState LicenseState { get; }
        bool CanTrialVoiceBeDownloaded { get; }
        bool IsInTrialPeriod { get; }
        int DiscountDaysRemaining { get; }
        string TargetDeviceName { get; }
        bool IsAutoAddFromClipboardEnabled { get; set; }
        bool IsAutoSpeakFromClipboardEnabled { get; set; }
        Text2GoDoc CurrentEBookDoc { get; }
        List<StatusMessage> StatusMessages { get; }

        /// <summary>
        /// Most events use the plain EventHandler, whose arguments carry no data, so a handler
        /// learns what changed by reading the properties above.
        /// </summary>
        event EventHandler CurrentDocChanged;
        event EventHandler CurrentVoiceChanged;
        event EventHandler CurrentPlayListChanged;
        event EventHandler PendingDocAdded;
        event EventHandler EBookDocToEditAdded;
        event EventHandler Text2AudioBegin;
        event EventHandler Text2AudioComplete;
        event EventHandler TrackExportBegin;
        event EventHandler TrackExportComplete;
        event EventHandler IsSpeakingChanged;
        event EventHandler ITunesAvailibilityChanged;
        /// <summary>
        /// MoveDialogToFront and ExecuteExplorerCommand use their own delegate types instead of
        /// EventHandler.
        /// </summary>
        event MoveDialogToFrontHandler MoveDialogToFront;
        event EventHandler IsAutoAddFromClipboardEnabledChanged;
        event EventHandler PronUpdateStateChanged;
        event EventHandler StatusMessageAdded;
        event ExplorerCommandHandler ExecuteExplorerCommand;
        event EventHandler ClipboardContentsChanged;

        bool addText(string textToAdd, string locationUrl, string locationName);
        void clearLastText();
        void clear();
        void convertCurrentDoc();
        bool convertExistingDoc(Text2GoDoc docToConvert);
        void recallExistingDoc(Text2GoDoc docToRecall);
        void deleteExistingDocs(List<Text2GoDoc> docsToDelete);
        void cancel();
        /// <summary>
        /// The two speakText overloads order their strings differently: text then URL here, URL
        /// then text in the other. The compiler cannot catch a swap, because both arguments are
        /// strings.
        /// </summary>
        void speakText(string textToSpeak, string locationUrl);
        /// <summary>
        /// Takes explicit VoiceSettings, such as those returned by getSettingsForVoice, plus a flag
        /// that chooses whether the text is cleaned up first.
        /// </summary>
        void speakText(VoiceSettings voiceSettings, string locationUrl, string textToSpeak, bool cleanupTextFirst);
        void PauseSpeaking();
        void ResumeSpeaking();
        void cancelSpeaking();
        VoiceSettings getSettingsForVoice(string voiceName);
        VoiceAttributes getAttributesForVoice(string voiceName);
        void updateDocument(Text2GoDoc document, UpdateDocumentComponents what);
        void addArtworkFromUrl(string imageUrl);
        void addArtworkFromFilename(string srcImageFilename);
        void shutDown();
        void beginDocumentLoad();
        bool openDialog(string dialogName);
        void closeDialog(string dialogName);
        PlayList createNewPlayList(PlayList newPlayList);
        LanguageTransforms GetLanguageTransformsForVoice(string voiceName);
        bool RegisterLicense(string licenseKey);
        bool RegisterIvonaVoiceLicense(string licenseKey);
        /// <summary>
        /// resetTrial and clearLicense are independent bools, so a caller can pass any of the four
        /// combinations.
        /// </summary>
        void ResetLicense(bool resetTrial, bool clearLicense);
        void Skip(SkipDirection direction);
        void LoadFiles(string[] filenames);
        void ConvertCurrentEBookDoc();
        void CancelCurrentEBookDoc();
        void RemoveCurrentStatusMessage();
        void SendExplorerCommand(ExplorerCommand command);
        /// <summary>
        /// Matches the ClipboardContentsChanged event by name. Whether calling it raises that event
        /// depends on the implementation.
        /// </summary>
        void NotifyClipboardContentsChanged();
    }
}
