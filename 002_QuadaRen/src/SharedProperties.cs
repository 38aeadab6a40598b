/*
 * Exposes the client's embedded bitmap resources as static properties, so menus, commands and
 * status displays all fetch icons from one place, and offers a lookup by resource name for images
 * chosen at run time. Every property is a read-only pass-through to the generated
 * Properties.Resources class, and this class keeps no state of its own. The images fall into
 * groups: clipboard actions (the automatic ones each with an enabled and a disabled variant), menu
 * icons, pronunciation-check menu icons, progress and status indicators, and navigation between
 * sentences and paragraphs.
 */
using System;

using Text2GoServerLib;
using Text2GoServerLib.Audio;
using Text2GoServerLib.TextTransform;

namespace QuadaRen
{
    /// <summary>
    /// Holds only static members, so callers use the properties through the type name, and creating
    /// an instance gains nothing.
    /// </summary>
    public class SharedProperties
    {
        public static System.Drawing.Bitmap AddText
        {
            // Each call returns whatever Properties.Resources yields, and this class caches no
            // value.
            get { return Properties.Resources.AddText; }
        }
        public static System.Drawing.Bitmap Text2Go
        {
            get { return Properties.Resources.Text2Go; }
        }
        public static System.Drawing.Bitmap AutoAddFromClipboard
        {
            get { return Properties.Resources.AutoAddFromClipboard; }
        }
        public static System.Drawing.Bitmap AutoAddFromClipboardDisabled
        {
            get { return Properties.Resources.AutoAddFromClipboardDisabled; }
        }
        /// <summary>
        /// Used as the icon of MotorMouthOnCommandInfo, while AutoSpeakFromClipboardDisabled below
        /// is the icon of MotorMouthOffCommandInfo. The two hot key commands that switch automatic
        /// speaking of clipboard text therefore show matching images.
        /// </summary>
        public static System.Drawing.Bitmap AutoSpeakFromClipboard
        {
            get { return Properties.Resources.AutoSpeakFromClipboard; }
        }
        public static System.Drawing.Bitmap AutoSpeakFromClipboardDisabled
        {
            get { return Properties.Resources.AutoSpeakFromClipboardDisabled; }
        }
        public static System.Drawing.Bitmap AddFromClipboard
        {
            get { return Properties.Resources.AddFromClipboard; }
        }

                
        /// <summary>
        /// From here down to OpenClipboardUrlMenu, each property name matches its resource name one
        /// to one.
        /// </summary>
        public static System.Drawing.Bitmap VoiceMenu
        {
            get { return Properties.Resources.VoiceMenu; }
        }
        public static System.Drawing.Bitmap PlayListMenu 
        {
            get { return Properties.Resources.PlayListMenu; }
        }
        public static System.Drawing.Bitmap ViewEditMenu
        {
            get { return Properties.Resources.ViewEditMenu; }
        }
        public static System.Drawing.Bitmap ClearAllMenu
        {
            get { return Properties.Resources.ClearAllMenu; }
        }
        public static System.Drawing.Bitmap ClearLastMenu 
        {
            get { return Properties.Resources.ClearLastMenu; }
        }
        public static System.Drawing.Bitmap SpeakAllMenu 
        {
            get { return Properties.Resources.SpeakAllMenu; }
        }
        public static System.Drawing.Bitmap StartOrResumeSpeech
        {
            get { return Properties.Resources.StartOrResumeSpeech; }
        }
        public static System.Drawing.Bitmap PauseSpeech
        {
            get { return Properties.Resources.PauseSpeech; }
        }
        public static System.Drawing.Bitmap StopSpeakingMenu 
        {
            get { return Properties.Resources.StopSpeakingMenu; }
        }
        public static System.Drawing.Bitmap CancelMenu 
        {
            get { return Properties.Resources.CancelMenu; }
        }
        public static System.Drawing.Bitmap ShowStatusMenu 
        {
            get { return Properties.Resources.ShowStatusMenu; }
        }
        public static System.Drawing.Bitmap OptionsMenu 
        {
            get { return Properties.Resources.OptionsMenu; }
        }
        public static System.Drawing.Bitmap AboutMenu 
        {
            get { return Properties.Resources.AboutMenu; }
        }
        public static System.Drawing.Bitmap HelpMenu
        {
            get { return Properties.Resources.HelpMenu; }
        }
        public static System.Drawing.Bitmap SupportMenu
        {
            get { return Properties.Resources.SupportMenu; }
        }
        public static System.Drawing.Bitmap RegisterMenu
        {
            get { return Properties.Resources.RegisterMenu; }
        }
        public static System.Drawing.Bitmap OpenMenu 
        {
            get { return Properties.Resources.OpenMenu; }
        }
        public static System.Drawing.Bitmap OpenFileMenu 
        {
            get { return Properties.Resources.OpenFileMenu; }
        }
        public static System.Drawing.Bitmap OpenUrlMenu 
        {
            get { return Properties.Resources.OpenUrlMenu; }
        }
        public static System.Drawing.Bitmap OpenClipboardUrlMenu 
        {
            get { return Properties.Resources.OpenClipboardUrlMenu; }
        }
        public static System.Drawing.Bitmap LogoGraphic
        {
            get { return Properties.Resources.LogoGraphic; }
        }
        /// <summary>
        /// The images from here to EditCorrectionsMenu belong to the dictionary, cleanup-rule and
        /// pronunciation-check menus.
        /// </summary>
        public static System.Drawing.Bitmap EditDictionariesMenu
        {
            get { return Properties.Resources.EditDictionariesMenu; }
        }
        /// <summary>
        /// The public name differs from the resource it reads, which is EditCleanRulesMenu.
        /// Renaming either side means updating this getter, and searching for the property name
        /// alone will not find the resource.
        /// </summary>
        public static System.Drawing.Bitmap EditCleanupRulesMenu
        {
            get { return Properties.Resources.EditCleanRulesMenu; }
        }
        public static System.Drawing.Bitmap PronunciationMenu
        {
            get { return Properties.Resources.PronunciationMenu; }
        }
        public static System.Drawing.Bitmap CheckSelectedMenu
        {
            get { return Properties.Resources.CheckSelectedMenu; }
        }
        public static System.Drawing.Bitmap CheckCurrentMenu
        {
            get { return Properties.Resources.CheckCurrentMenu; }
        }
        public static System.Drawing.Bitmap CheckClipboardMenu
        {
            get { return Properties.Resources.CheckClipboardMenu; }
        }
        public static System.Drawing.Bitmap CheckExistingMenu
        {
            get { return Properties.Resources.CheckExistingMenu; }
        }
        public static System.Drawing.Bitmap EditCorrectionsMenu
        {
            get { return Properties.Resources.EditCorrectionsMenu; }
        }

        /// <summary>
        /// Status images start here and run through Text2GoReadyState.
        /// </summary>
        public static System.Drawing.Bitmap UpdatingAnimation
        {
            get { return Properties.Resources.UpdatingAnimation; }
        }
        public static System.Drawing.Bitmap ConvertingText
        {
            get { return Properties.Resources.ConvertingText; }
        }
        public static System.Drawing.Bitmap ITunesImporting
        {
            get { return Properties.Resources.ITunesImporting; }
        }
        public static System.Drawing.Bitmap DownloadEBook
        {
            get { return Properties.Resources.DownloadEBook; }
        }
        public static System.Drawing.Bitmap Text2GoReadyState
        {
            get { return Properties.Resources.Text2GoReadyState; }
        }

        /// <summary>
        /// Images for moving forward or back by sentence or paragraph.
        /// </summary>
        public static System.Drawing.Bitmap NextSentence
        {
            get { return Properties.Resources.NextSentence; }
        }
        public static System.Drawing.Bitmap NextParagraph
        {
            get { return Properties.Resources.NextParagraph; }
        }
        public static System.Drawing.Bitmap PrevSentence
        {
            get { return Properties.Resources.PrevSentence; }
        }
        public static System.Drawing.Bitmap PrevParagraph
        {
            get { return Properties.Resources.PrevParagraph; }
        }

        /// <summary>
        /// Command names and menu texts.
        /// </summary>
        public static string Options
        {
            get { return Properties.Resources.Options; }
        }
        public static string ResumeSpeaking
        {
            get { return Properties.Resources.ResumeSpeaking; }
        }
        public static string SpeakFromClipboard
        {
            get { return Properties.Resources.SpeakFromClipboard; }
        }
        public static string Status
        {
            get { return Properties.Resources.Status; }
        }
        public static string UninstallTrialVoice
        {
            get { return Properties.Resources.UninstallTrialVoice; }
        }
        public static string CheckPronunciation
        {
            get { return Properties.Resources.CheckPronunciation; }
        }
        public static string SpeakSelected
        {
            get { return Properties.Resources.SpeakSelected; }
        }
        public static string CheckAllWordsMenuText
        {
            get { return Properties.Resources.CheckAllWordsMenuText; }
        }

        /// <summary>
        /// Looks up any resource by name for the culture set in Properties.Resources.Culture. When
        /// that culture is null, ResourceManager uses the current UI culture, and an unknown name
        /// yields null rather than an exception. The result is typed Object, so callers must check
        /// it for null and cast it, for example to Bitmap. The typed properties above are the
        /// compile-time equivalent for names known in advance.
        /// </summary>
        public static Object GetObject(string name)
        {
            return Properties.Resources.ResourceManager.GetObject(name, Properties.Resources.Culture);
        }

    }
}
