/*
 * Typed access to the client's strings and images in Resources.resx, in the shape the resource
 * designer writes: one property per member, read through a shared ResourceManager in the culture
 * that Culture names (the current UI culture when it is null). Resources.TT holds the strings of
 * the pronunciation check dialog. Names built at run time (flag-us, Message_PronServer_Ready,
 * DocumentStatePaused, state_New, ...) are read through ResourceManager alone.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace QuadaRen.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("QuadaRen.Properties.Resources", typeof(Resources).Assembly) { IgnoreCase = true };
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string GetText(string name) { return ResourceManager.GetString(name, Culture); }

        private static Bitmap GetImage(string name) { return (Bitmap)ResourceManager.GetObject(name, Culture); }

        internal static string main_menu { get { return GetText("main_menu"); } }
        internal static string pdf { get { return GetText("pdf"); } }
        internal static string pdf1 { get { return GetText("pdf1"); } }
        internal static string RegisterCommand_RegistrationSucess { get { return GetText("RegisterCommand_RegistrationSucess"); } }
        internal static string RegisterCommand_Failure { get { return GetText("RegisterCommand_Failure"); } }
        internal static string RegisterIvonaVoiceCommand_RegistrationSucess { get { return GetText("RegisterIvonaVoiceCommand_RegistrationSucess"); } }
        internal static string RegisterIvonaVoiceCommand_Failure { get { return GetText("RegisterIvonaVoiceCommand_Failure"); } }
        internal static string HTML_preview_usage { get { return GetText("HTML_preview_usage"); } }
        internal static string AutoAddTextFromClipboardControl_Info_Text { get { return GetText("AutoAddTextFromClipboardControl_Info_Text"); } }
        internal static string AutoAddTextFromClipboardControl_Info_ToolTip { get { return GetText("AutoAddTextFromClipboardControl_Info_ToolTip"); } }
        internal static string AutoAddTextFromClipboardControl_Info_Text2 { get { return GetText("AutoAddTextFromClipboardControl_Info_Text2"); } }
        internal static string AutoAddTextFromClipboardControl_Info_ToolTip2 { get { return GetText("AutoAddTextFromClipboardControl_Info_ToolTip2"); } }
        internal static string ClearAllControl_Load_InitText { get { return GetText("ClearAllControl_Load_InitText"); } }
        internal static string ClearAllControl_Load_InitToolTip { get { return GetText("ClearAllControl_Load_InitToolTip"); } }
        internal static string ClearLastControl_Load_InitText { get { return GetText("ClearLastControl_Load_InitText"); } }
        internal static string ClearLastControl_Load_InitToolTip { get { return GetText("ClearLastControl_Load_InitToolTip"); } }
        internal static string OpenFileControl_Load_InitLabelText { get { return GetText("OpenFileControl_Load_InitLabelText"); } }
        internal static string PauseResumeSpeakingControl_Info_Text { get { return GetText("PauseResumeSpeakingControl_Info_Text"); } }
        internal static string PauseResumeSpeakingControl_Info_ToolTip { get { return GetText("PauseResumeSpeakingControl_Info_ToolTip"); } }
        internal static string SkipToNextParagraphCommandInfoLabel { get { return GetText("SkipToNextParagraphCommandInfoLabel"); } }
        internal static string SkipToPrevSentenceCommandInfoLabel { get { return GetText("SkipToPrevSentenceCommandInfoLabel"); } }
        internal static string SkipToPrevParagraphCommandInfoLabel { get { return GetText("SkipToPrevParagraphCommandInfoLabel"); } }
        internal static string Options { get { return GetText("Options"); } }
        internal static string ResumeSpeaking { get { return GetText("ResumeSpeaking"); } }
        internal static string SpeakFromClipboard { get { return GetText("SpeakFromClipboard"); } }
        internal static string Status { get { return GetText("Status"); } }
        internal static string UninstallTrialVoice { get { return GetText("UninstallTrialVoice"); } }
        internal static string CheckPronunciation { get { return GetText("CheckPronunciation"); } }
        internal static string SpeakSelected { get { return GetText("SpeakSelected"); } }
        internal static string CheckAllWordsMenuText { get { return GetText("CheckAllWordsMenuText"); } }
        internal static string InvalidColumnIndex { get { return GetText("InvalidColumnIndex"); } }
        internal static string InvalidRowIndex { get { return GetText("InvalidRowIndex"); } }
        internal static string ArrayPropertyGridColumnsAreReadOnly { get { return GetText("ArrayPropertyGridColumnsAreReadOnly"); } }
        internal static string PronCheckDicts { get { return GetText("PronCheckDicts"); } }
        internal static string Hyphenated { get { return GetText("Hyphenated"); } }
        internal static string TextOccursTimes { get { return GetText("TextOccursTimes"); } }
        internal static string State { get { return GetText("State"); } }
        internal static string NewState { get { return GetText("NewState"); } }
        internal static string sdsf { get { return GetText("sdsf"); } }
        internal static string sawer { get { return GetText("sawer"); } }
        internal static string jugko { get { return GetText("jugko"); } }
        internal static string zfdgg { get { return GetText("zfdgg"); } }
        internal static string fdsregtger { get { return GetText("fdsregtger"); } }
        internal static string szgwt { get { return GetText("szgwt"); } }
        internal static string zgrdzj { get { return GetText("zgrdzj"); } }
        internal static string dfhfhfrgthhdsd { get { return GetText("dfhfhfrgthhdsd"); } }
        internal static string fg654 { get { return GetText("fg654"); } }
        internal static string dgdfg7 { get { return GetText("dgdfg7"); } }
        internal static string bjkik7 { get { return GetText("bjkik7"); } }
        internal static string wergdthwregwrth { get { return GetText("wergdthwregwrth"); } }
        internal static string werg65 { get { return GetText("werg65"); } }
        internal static string wewqfgrweaaaf { get { return GetText("wewqfgrweaaaf"); } }
        internal static string sfsesdfes234 { get { return GetText("sfsesdfes234"); } }

        internal static Bitmap AddText { get { return GetImage("AddText"); } }
        internal static Bitmap Text2Go { get { return GetImage("Text2Go"); } }
        internal static Bitmap AutoAddFromClipboard { get { return GetImage("AutoAddFromClipboard"); } }
        internal static Bitmap AutoAddFromClipboardDisabled { get { return GetImage("AutoAddFromClipboardDisabled"); } }
        internal static Bitmap AutoSpeakFromClipboard { get { return GetImage("AutoSpeakFromClipboard"); } }
        internal static Bitmap AutoSpeakFromClipboardDisabled { get { return GetImage("AutoSpeakFromClipboardDisabled"); } }
        internal static Bitmap AddFromClipboard { get { return GetImage("AddFromClipboard"); } }
        internal static Bitmap VoiceMenu { get { return GetImage("VoiceMenu"); } }
        internal static Bitmap PlayListMenu { get { return GetImage("PlayListMenu"); } }
        internal static Bitmap ViewEditMenu { get { return GetImage("ViewEditMenu"); } }
        internal static Bitmap ClearAllMenu { get { return GetImage("ClearAllMenu"); } }
        internal static Bitmap ClearLastMenu { get { return GetImage("ClearLastMenu"); } }
        internal static Bitmap SpeakAllMenu { get { return GetImage("SpeakAllMenu"); } }
        internal static Bitmap StartOrResumeSpeech { get { return GetImage("StartOrResumeSpeech"); } }
        internal static Bitmap PauseSpeech { get { return GetImage("PauseSpeech"); } }
        internal static Bitmap StopSpeakingMenu { get { return GetImage("StopSpeakingMenu"); } }
        internal static Bitmap CancelMenu { get { return GetImage("CancelMenu"); } }
        internal static Bitmap ShowStatusMenu { get { return GetImage("ShowStatusMenu"); } }
        internal static Bitmap OptionsMenu { get { return GetImage("OptionsMenu"); } }
        internal static Bitmap AboutMenu { get { return GetImage("AboutMenu"); } }
        internal static Bitmap HelpMenu { get { return GetImage("HelpMenu"); } }
        internal static Bitmap SupportMenu { get { return GetImage("SupportMenu"); } }
        internal static Bitmap RegisterMenu { get { return GetImage("RegisterMenu"); } }
        internal static Bitmap OpenMenu { get { return GetImage("OpenMenu"); } }
        internal static Bitmap OpenFileMenu { get { return GetImage("OpenFileMenu"); } }
        internal static Bitmap OpenUrlMenu { get { return GetImage("OpenUrlMenu"); } }
        internal static Bitmap OpenClipboardUrlMenu { get { return GetImage("OpenClipboardUrlMenu"); } }
        internal static Bitmap LogoGraphic { get { return GetImage("LogoGraphic"); } }
        internal static Bitmap EditDictionariesMenu { get { return GetImage("EditDictionariesMenu"); } }
        internal static Bitmap EditCleanRulesMenu { get { return GetImage("EditCleanRulesMenu"); } }
        internal static Bitmap PronunciationMenu { get { return GetImage("PronunciationMenu"); } }
        internal static Bitmap CheckSelectedMenu { get { return GetImage("CheckSelectedMenu"); } }
        internal static Bitmap CheckCurrentMenu { get { return GetImage("CheckCurrentMenu"); } }
        internal static Bitmap CheckClipboardMenu { get { return GetImage("CheckClipboardMenu"); } }
        internal static Bitmap CheckExistingMenu { get { return GetImage("CheckExistingMenu"); } }
        internal static Bitmap EditCorrectionsMenu { get { return GetImage("EditCorrectionsMenu"); } }
        internal static Bitmap UpdatingAnimation { get { return GetImage("UpdatingAnimation"); } }
        internal static Bitmap ConvertingText { get { return GetImage("ConvertingText"); } }
        internal static Bitmap ITunesImporting { get { return GetImage("ITunesImporting"); } }
        internal static Bitmap DownloadEBook { get { return GetImage("DownloadEBook"); } }
        internal static Bitmap Text2GoReadyState { get { return GetImage("Text2GoReadyState"); } }
        internal static Bitmap NextSentence { get { return GetImage("NextSentence"); } }
        internal static Bitmap NextParagraph { get { return GetImage("NextParagraph"); } }
        internal static Bitmap PrevSentence { get { return GetImage("PrevSentence"); } }
        internal static Bitmap PrevParagraph { get { return GetImage("PrevParagraph"); } }
        internal static Bitmap DocumentNew { get { return GetImage("DocumentNew"); } }
        internal static Bitmap DocumentOpen { get { return GetImage("DocumentOpen"); } }
        internal static Bitmap DocumentPlay { get { return GetImage("DocumentPlay"); } }
        internal static Bitmap DocumentPause { get { return GetImage("DocumentPause"); } }
        internal static Bitmap DocumentStop { get { return GetImage("DocumentStop"); } }
        internal static Bitmap DocumentWarning { get { return GetImage("DocumentWarning"); } }
        internal static Bitmap DocumentPaused { get { return GetImage("DocumentPaused"); } }
        internal static Bitmap DocumentLink { get { return GetImage("DocumentLink"); } }
        internal static Bitmap editGroupDelete { get { return GetImage("editGroupDelete"); } }
        internal static Bitmap editGroupStop { get { return GetImage("editGroupStop"); } }
        internal static Bitmap editGroupPlay { get { return GetImage("editGroupPlay"); } }
        internal static Bitmap editGroupConvert { get { return GetImage("editGroupConvert"); } }
        internal static Bitmap editGroupEdit { get { return GetImage("editGroupEdit"); } }
        internal static Bitmap editGroupRecall { get { return GetImage("editGroupRecall"); } }
        internal static Bitmap editGroupCheckPronunciation { get { return GetImage("editGroupCheckPronunciation"); } }
        internal static Bitmap t2gIconBlue { get { return GetImage("t2gIconBlue"); } }
        internal static Bitmap _new { get { return GetImage("new"); } }
        internal static Bitmap corrected { get { return GetImage("corrected"); } }
        internal static Bitmap blank { get { return GetImage("blank"); } }
        internal static Bitmap correctPron { get { return GetImage("correctPron"); } }
        internal static Bitmap misspelt { get { return GetImage("misspelt"); } }
        internal static Bitmap Button_Add { get { return GetImage("Button_Add"); } }
        internal static Bitmap Button_Edit { get { return GetImage("Button_Edit"); } }
        internal static Bitmap Button_Delete { get { return GetImage("Button_Delete"); } }
        internal static Bitmap Add2White { get { return GetImage("Add2White"); } }
        internal static Bitmap Details2 { get { return GetImage("Details2"); } }
        internal static Bitmap EditTransformEntries { get { return GetImage("EditTransformEntries"); } }
        internal static Bitmap Del2White { get { return GetImage("Del2White"); } }
        internal static Bitmap MoveUp { get { return GetImage("MoveUp"); } }
        internal static Bitmap MoveDown { get { return GetImage("MoveDown"); } }
        internal static Bitmap EditDetails { get { return GetImage("EditDetails"); } }
        internal static Bitmap Add { get { return GetImage("Add"); } }
        internal static Bitmap EditEntries { get { return GetImage("EditEntries"); } }
        internal static Bitmap Delete { get { return GetImage("Delete"); } }
        internal static Bitmap AddWord { get { return GetImage("AddWord"); } }
        internal static Bitmap Back { get { return GetImage("Back"); } }
        internal static Bitmap Okay { get { return GetImage("Okay"); } }
        internal static Bitmap Pause { get { return GetImage("Pause"); } }
        internal static Bitmap Resume { get { return GetImage("Resume"); } }
        internal static Bitmap i24 { get { return GetImage("i24"); } }
        internal static Bitmap i27 { get { return GetImage("i27"); } }
        internal static Bitmap i29 { get { return GetImage("i29"); } }
        internal static Bitmap i32 { get { return GetImage("i32"); } }
        internal static Bitmap i33 { get { return GetImage("i33"); } }
        internal static Bitmap i34 { get { return GetImage("i34"); } }
        internal static Bitmap i37 { get { return GetImage("i37"); } }
        internal static Bitmap i38 { get { return GetImage("i38"); } }
        internal static Bitmap i39 { get { return GetImage("i39"); } }
        internal static Bitmap i40 { get { return GetImage("i40"); } }
        internal static Bitmap i41 { get { return GetImage("i41"); } }
        internal static Bitmap error { get { return GetImage("error"); } }
        internal static Bitmap check { get { return GetImage("check"); } }
        internal static Bitmap correct { get { return GetImage("correct"); } }
        internal static Bitmap incorrect { get { return GetImage("incorrect"); } }
        internal static Bitmap question { get { return GetImage("question"); } }
        internal static Bitmap STOCK_MEDIA_PLAY { get { return GetImage("STOCK_MEDIA_PLAY"); } }
        internal static Bitmap STOCK_MEDIA_STOP { get { return GetImage("STOCK_MEDIA_STOP"); } }
        internal static Bitmap ExpandArrow { get { return GetImage("ExpandArrow"); } }
        internal static Bitmap TwoArrow { get { return GetImage("TwoArrow"); } }

        internal class TT
        {
            internal static string AreLower { get { return GetText("AreLower"); } }
            internal static string IsLower { get { return GetText("IsLower"); } }
            internal static string CannotMakeCorrectionsToAReadOnlyPronDictionaryWithEmbeddeReason { get { return GetText("CannotMakeCorrectionsToAReadOnlyPronDictionaryWithEmbeddeReason"); } }
            internal static string CannotMakeCorrectionsToAReadOnlyPronDictionaryWithoutEmbeddedReason { get { return GetText("CannotMakeCorrectionsToAReadOnlyPronDictionaryWithoutEmbeddedReason"); } }
            internal static string CheckPronunciationDlgTitle { get { return GetText("CheckPronunciationDlgTitle"); } }
            internal static string CloseCaption { get { return GetText("CloseCaption"); } }
            internal static string DocSelection { get { return GetText("DocSelection"); } }
            internal static string LanguageDialect { get { return GetText("LanguageDialect"); } }
            internal static string OriginalWordColumn { get { return GetText("OriginalWordColumn"); } }
            internal static string ProhibitedWordCorrectionsIgnored { get { return GetText("ProhibitedWordCorrectionsIgnored"); } }
            internal static string SaveDots { get { return GetText("SaveDots"); } }
            internal static string UserHasBeenNotifiedOfShareLocksReason { get { return GetText("UserHasBeenNotifiedOfShareLocksReason"); } }
            internal static string UserHasShareLocksReason { get { return GetText("UserHasShareLocksReason"); } }
            internal static string WholeSession { get { return GetText("WholeSession"); } }
            internal static string WouldYouLikeToShareCorrectionChangesInTheCloud { get { return GetText("WouldYouLikeToShareCorrectionChangesInTheCloud"); } }
        }
    }
}
