/*
 * Typed access to the server's strings in Resources.resx, in the shape the resource designer
 * writes: one property per string, read through a shared ResourceManager in the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace Text2GoServerLib.Properties
{
    /// <summary>
    /// Each string property below reads its value from the embedded resource table at the moment it
    /// is accessed, so a change to Culture takes effect on the next read.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Holds the single ResourceManager once the ResourceManager property has created it; it
        /// stays null until that first read.
        /// </summary>
        private static ResourceManager resourceMan;

        /// <summary>
        /// Every string property goes through this getter, so the manager is built by whichever
        /// property is read first.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                // The base name must match the name of the embedded .resources in this assembly;
                // if it does not, GetString throws MissingManifestResourceException on the first
                // lookup rather than here.
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Text2GoServerLib.Properties.Resources", typeof(Resources).Assembly);
                // Later calls return the same instance, so the resource set it loads for a culture
                // is reused rather than reloaded.
                return resourceMan;
            }
        }

        /// <summary>
        /// Left null, it makes GetString use the thread's current UI culture; once set, it applies
        /// to every property below for all callers.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// The property name and the key string are the same here, but only the string literal is
        /// looked up, so a renamed property still works while an edited key returns null.
        /// </summary>
        internal static string ADDING_AUDIO_TO_ITUNES_0_COMPLETE { get { return ResourceManager.GetString("ADDING_AUDIO_TO_ITUNES_0_COMPLETE", Culture); } }
        internal static string ARTWORK_PROTO_FILENAME { get { return ResourceManager.GetString("ARTWORK_PROTO_FILENAME", Culture); } }
        internal static string CONVERTING_TEXT_TO_SPEECH_D_COMPLETE { get { return ResourceManager.GetString("CONVERTING_TEXT_TO_SPEECH_D_COMPLETE", Culture); } }
        internal static string DOCUMENT_HEADER_PATTERN { get { return ResourceManager.GetString("DOCUMENT_HEADER_PATTERN", Culture); } }
        internal static string DOCUMENT_ID_BASE_STR { get { return ResourceManager.GetString("DOCUMENT_ID_BASE_STR", Culture); } }
        internal static string DOCUMENT_ID_STR { get { return ResourceManager.GetString("DOCUMENT_ID_STR", Culture); } }
        internal static string EBOOK_DOCUMENT_NAME_0 { get { return ResourceManager.GetString("EBOOK_DOCUMENT_NAME_0", Culture); } }
        internal static string EBOOK_GENRE { get { return ResourceManager.GetString("EBOOK_GENRE", Culture); } }
        internal static string EBOOK_LOAD_FAILED_0_1 { get { return ResourceManager.GetString("EBOOK_LOAD_FAILED_0_1", Culture); } }
        internal static string ERROR_TITLE { get { return ResourceManager.GetString("ERROR_TITLE", Culture); } }
        internal static string EXPORT_FAILED_0 { get { return ResourceManager.GetString("EXPORT_FAILED_0", Culture); } }
        internal static string HTML_COPY_EXTENSION { get { return ResourceManager.GetString("HTML_COPY_EXTENSION", Culture); } }
        internal static string HTML_EXTENSION { get { return ResourceManager.GetString("HTML_EXTENSION", Culture); } }
        internal static string HTM_EXTENSION { get { return ResourceManager.GetString("HTM_EXTENSION", Culture); } }
        /// <summary>
        /// Values are fetched and returned as stored; none of these properties formats or caches
        /// the string it returns.
        /// </summary>
        internal static string PENDING_DOCUMENT_HEADER_PATTERN { get { return ResourceManager.GetString("PENDING_DOCUMENT_HEADER_PATTERN", Culture); } }
        internal static string PLEASE_WAIT_WHILE_SCANNING_FOR_ONLINE_DEVICES_THIS_MAY_TAKE_A_FEW_SECONDS { get { return ResourceManager.GetString("PLEASE_WAIT_WHILE_SCANNING_FOR_ONLINE_DEVICES_THIS_MAY_TAKE_A_FEW_SECONDS", Culture); } }
        internal static string PRON_UPDATE_DEFAULT_WEB_PATH { get { return ResourceManager.GetString("PRON_UPDATE_DEFAULT_WEB_PATH", Culture); } }
        internal static string PRON_UPDATE_DEFAULT_WEB_SERVER { get { return ResourceManager.GetString("PRON_UPDATE_DEFAULT_WEB_SERVER", Culture); } }
        internal static string READY_TO_CONVERT_TEXT_TO_AUDIO_FOR_USE_IN_ITUNES { get { return ResourceManager.GetString("READY_TO_CONVERT_TEXT_TO_AUDIO_FOR_USE_IN_ITUNES", Culture); } }
        internal static string TEMP_FILE_PATTERN { get { return ResourceManager.GetString("TEMP_FILE_PATTERN", Culture); } }
        internal static string TEXT_TO_SPEECH_IS_DISABLED_PLEASE_OPEN_THE_SETTINGS_DIALOG_TO_ENABLE_IT { get { return ResourceManager.GetString("TEXT_TO_SPEECH_IS_DISABLED_PLEASE_OPEN_THE_SETTINGS_DIALOG_TO_ENABLE_IT", Culture); } }
        internal static string TEXT_TO_SPEECH_IS_DISABLED_YOUR_TRIAL_PERIOD_HAS_EXPIRED_0 { get { return ResourceManager.GetString("TEXT_TO_SPEECH_IS_DISABLED_YOUR_TRIAL_PERIOD_HAS_EXPIRED_0", Culture); } }
        internal static string UNABLE_TO_OPEN_EBOOK_0 { get { return ResourceManager.GetString("UNABLE_TO_OPEN_EBOOK_0", Culture); } }
        internal static string USER_DATA_FOLDER { get { return ResourceManager.GetString("USER_DATA_FOLDER", Culture); } }
        internal static string VOICE_CHANGED_DEFAULT_0 { get { return ResourceManager.GetString("VOICE_CHANGED_DEFAULT_0", Culture); } }
        internal static string VOICE_CHANGED_TO_0 { get { return ResourceManager.GetString("VOICE_CHANGED_TO_0", Culture); } }
        /// <summary>
        /// The lookup uses the full key exactly as written, and ResourceManager keys are
        /// case-sensitive by default, so the .resx entry must match it character for character.
        /// </summary>
        internal static string WARNING_THIS_COMPUTER_DOES_NOT_APPEAR_TO_HAVE_ITUNES_INSTALLED_YOU_CAN_USE_THE_SAVE_AS_WAV_COMMAND_INTERNAL_ONLY_PROTO { get { return ResourceManager.GetString("WARNING_THIS_COMPUTER_DOES_NOT_APPEAR_TO_HAVE_ITUNES_INSTALLED_YOU_CAN_USE_THE_SAVE_AS_WAV_COMMAND_INTERNAL_ONLY_PROTO", Culture); } }
        /// <summary>
        /// The key starts with an underscore like the property name; both must stay identical for
        /// the lookup to find it.
        /// </summary>
        internal static string _0_MORE_PENDING { get { return ResourceManager.GetString("_0_MORE_PENDING", Culture); } }
    }
}
