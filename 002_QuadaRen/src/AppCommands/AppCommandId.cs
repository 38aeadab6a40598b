/*
 * Lists the application commands as an enum whose members take implicit values counting up from
 * zero in declaration order.
 */
namespace QuadaRen.AppCommands
{
    /// <summary>
    /// Application commands string table.
    /// </summary>
    public enum AppCommandId
    {
        /// <summary>
        /// As the first member it has value 0, which is also the default of an unset AppCommandId.
        /// </summary>
        NOP,
        AddText,
        Text2Go,
        ClearLast,
        ClearAll,
        AddFromClipboard,
        BufferText,
        CancelText2Go,
        CheckPronunciation,
        GetMenu,
        OpenFile,
        OpenFileWithPrompt,
        OpenUrlWithPrompt,
        OpenUrlInClipboard,
        Options,
        PauseSpeaking,
        Register,
        ResetTrial,
        ResumeSpeaking,
        SpeakText,
        Status,
        StopSpeaking,
        UninstallTrialVoice,
        ViewEdit,
        PreviewUsage,
        MotorMouthOn,
        MotorMouthOff,
        AutoAddTextFromClipboardOn,
        AutoAddTextFromClipboardOff,
        PauseResumeSpeaking,
        SpeakFromClipboard,
        SkipToNextSentence,
        SkipToNextParagraph,
        SkipToPrevSentence,
        SkipToPrevParagraph,
        SendAddText,
        SendText2Go,
        SendCheckPronunciation,
        SendSpeakSelected,
        /// <summary>
        /// As the last member it has value 39, and adding a member anywhere but the end shifts the
        /// numbers of every member after it.
        /// </summary>
        RegisterIvonaVoice
    };
}
