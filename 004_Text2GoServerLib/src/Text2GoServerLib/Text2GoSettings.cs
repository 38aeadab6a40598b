/*
 * Exposes each per-user preference as a typed property over the ApplicationSettingsBase indexer,
 * so every read and write goes through a string key, and when nothing is stored the
 * DefaultSettingValue text is converted to the property's type. Several getters replace a null or
 * sentinel value with a computed one: an empty string, a fresh list, a folder under one of the
 * user's special folders, or a playlist type picked from the RegistryUtilities.IsItunesInstalled
 * check. Only some of these replacements are written back into the store; the rest are worked out
 * again on every read. Assignments stay in memory until Save is called on the instance.
 */
using System.Configuration;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Text2GoServerLib
{
    /// <summary>
    /// No SettingsProvider attribute is applied, so the base class uses its default local file
    /// provider, and every UserScopedSetting here is kept in the per-user configuration file.
    /// </summary>
    public sealed class Text2GoSettings : System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// The sound effect played when a licence key is accepted: a name in the sound effects
        /// folder, like SuccessSoundFilename.
        /// </summary>
        public const string NEW_LICENSE_KEY_SOUND_FILE_PATH = "ding_dong";

        /// <summary>
        /// Mono's settings provider saves a setting that was never set as an empty value; setting
        /// each one to its own value first keeps its default in the saved file.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
                this[property.Name] = this[property.Name];
            base.Save();
        }

        /// <summary>
        /// This setting has no DefaultSettingValue, so its stored value starts out null; the getter
        /// turns that into an empty string so callers can compare it without a null check.
        /// </summary>
        [UserScopedSetting()]
        public string CurrentVoiceName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The indexer key must equal the property name exactly; renaming only one of the
                // two makes the lookup throw SettingsPropertyNotFoundException at run time.
                string settingValue = (string)this["CurrentVoiceName"];
                if ((settingValue == null))
                {
                    return string.Empty;
                }
                return settingValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["CurrentVoiceName"] = value; }
        }

        [UserScopedSetting()]
        public List<VoiceSettings> VoiceSettingsList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<VoiceSettings> settingValue = (List<VoiceSettings>)this["VoiceSettingsList"];
                if ((settingValue == null))
                {
                    settingValue = new List<VoiceSettings>();
                    this["VoiceSettingsList"] = settingValue;
                }
                return settingValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["VoiceSettingsList"] = value; }
        }

        /// <summary>
        /// Shares its default text with DefaultPlayListName but is stored as a separate value, so
        /// changing one leaves the other as it is.
        /// </summary>
        [DefaultSettingValue("All Text2Go")]
        [UserScopedSetting()]
        public string CurrentPlayList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)this["CurrentPlayList"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["CurrentPlayList"] = value; }
        }

        /// <summary>
        /// Empty works as a sentinel: the stored default is never handed to callers, because the
        /// getter swaps it for a concrete playlist type.
        /// </summary>
        [DefaultSettingValue("Empty")]
        [UserScopedSetting()]
        public Text2GoLib.PlayListType CurrentPlayListType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Text2GoLib.PlayListType settingValue = (Text2GoLib.PlayListType)this["CurrentPlayListType"];
                // The swap is not written back, so an unset value follows the IsItunesInstalled
                // check at each read; e.g. reads give iTunesPlayList while the check is true and
                // Fake once it turns false. A value set to anything other than Empty is returned
                // unchanged.
                if (settingValue == Text2GoLib.PlayListType.Empty)
                    settingValue = (Text2GoLib.RegistryUtilities.IsItunesInstalled ?
                        Text2GoLib.PlayListType.iTunesPlayList : Text2GoLib.PlayListType.Fake);
                return settingValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["CurrentPlayListType"] = value; }
        }

        [DefaultSettingValue("true")]
        [UserScopedSetting()]
        public bool IsSpeakOnVoiceChangeEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["IsSpeakOnVoiceChangeEnabled"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["IsSpeakOnVoiceChangeEnabled"] = value; }
        }

        [DefaultSettingValue("true")]
        [UserScopedSetting()]
        public bool UseWebPageImage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["UseWebPageImage"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["UseWebPageImage"] = value; }
        }

        /// <summary>
        /// Width and height both default to 300, which gives a square size when neither is set;
        /// they are independent values and nothing here keeps them equal or positive.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("300")]
        public int ArtworkWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (int)this["ArtworkWidth"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["ArtworkWidth"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("300")]
        public int ArtworkHeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (int)this["ArtworkHeight"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["ArtworkHeight"] = value; }
        }

        [DefaultSettingValue("All Text2Go")]
        [UserScopedSetting()]
        public string DefaultPlayListName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)this["DefaultPlayListName"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["DefaultPlayListName"] = value; }
        }

        [DefaultSettingValue("Text2Go")]
        [UserScopedSetting()]
        public string GenreName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)this["GenreName"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["GenreName"] = value; }
        }

        /// <summary>
        /// Declared as uint, so a negative value cannot be stored, and the default text must parse
        /// as an unsigned integer.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("128")]
        public uint MP3AudioQuality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (uint)this["MP3AudioQuality"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["MP3AudioQuality"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("false")]
        public bool IsDeletePlayedTracksEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["IsDeletePlayedTracksEnabled"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["IsDeletePlayedTracksEnabled"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool IsUserInterestedInTrialVoice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["IsUserInterestedInTrialVoice"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["IsUserInterestedInTrialVoice"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool IsUserInterestedInDiscount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["IsUserInterestedInDiscount"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["IsUserInterestedInDiscount"] = value; }
        }

        /// <summary>
        /// This list has no default, so it starts null; its element type has to be serializable by
        /// the settings provider for the list to be saved.
        /// </summary>
        [UserScopedSetting()]
        public List<TextTransform.TextTransformOptions> PronDictionaryOptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<TextTransform.TextTransformOptions> settingValue = (List<TextTransform.TextTransformOptions>)
                    this["PronDictionaryOptions"];
                if ((settingValue == null))
                {
                    settingValue = new List<TextTransform.TextTransformOptions>();
                    // Writing the new list back means later reads return this same instance, so
                    // items added to it are part of the setting when it is saved.
                    this["PronDictionaryOptions"] = settingValue;
                }
                return settingValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["PronDictionaryOptions"] = value; }
        }

        [UserScopedSetting()]
        public List<TextTransform.TextTransformOptions> TextCleanupRuleOptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<TextTransform.TextTransformOptions> settingValue = (List<TextTransform.TextTransformOptions>)
                    this["TextCleanupRuleOptions"];
                if ((settingValue == null))
                {
                    settingValue = new List<TextTransform.TextTransformOptions>();
                    this["TextCleanupRuleOptions"] = settingValue;
                }
                return settingValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["TextCleanupRuleOptions"] = value; }
        }

        /// <summary>
        /// Holds options of a different element type from TextCleanupRuleOptions; the two lists are
        /// kept side by side, and nothing here keeps them in step.
        /// </summary>
        [UserScopedSetting()]
        public List<TextTransform.TextCleanupRuleOption> IndividualTextCleanupRuleOption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<TextTransform.TextCleanupRuleOption> settingValue = (List<TextTransform.TextCleanupRuleOption>)
                    this["IndividualTextCleanupRuleOption"];
                if ((settingValue == null))
                {
                    settingValue = new List<TextTransform.TextCleanupRuleOption>();
                    this["IndividualTextCleanupRuleOption"] = settingValue;
                }
                return settingValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["IndividualTextCleanupRuleOption"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool IsMP3OutputEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The setter still writes the stored flag, so a false assigned while the check
                // fails is ignored on read and only takes effect once IsItunesInstalled becomes
                // true; e.g. assigning false and reading back on such a machine gives true.
                if (!Text2GoLib.RegistryUtilities.IsItunesInstalled)
                    return true; // Always enable MP3 output if no iTunes
                return (bool)this["IsMP3OutputEnabled"];
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["IsMP3OutputEnabled"] = value; }
        }

        [UserScopedSetting()]
        public string Mp3OutputFolder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                string folder = (string)this["Mp3OutputFolder"];
                // Null and empty both fall back to the computed path, and that path is not stored,
                // so it follows the current MyMusic location and Mp3OutputFolderName; e.g. with
                // MyMusic at D:\Music the read gives D:\Music combined with that folder name.
                // Assigning an empty string brings this fallback back.
                if (string.IsNullOrEmpty(folder))
                    folder = System.IO.Path.Combine(
                        System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic),
                        Text2GoLib.Text2GoConstants.Mp3OutputFolderName);
                return folder;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["Mp3OutputFolder"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool DisplayMp3FilesInExplorer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["DisplayMp3FilesInExplorer"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["DisplayMp3FilesInExplorer"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("false")]
        public bool ToolbarButtonsIconsOnly
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["ToolbarButtonsIconsOnly"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["ToolbarButtonsIconsOnly"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool IsSoundEffectsEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["IsSoundEffectsEnabled"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["IsSoundEffectsEnabled"] = value; }
        }

        /// <summary>
        /// The sound names default to bare names with no path or extension; nothing here checks
        /// that a matching file exists.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("ding_dong")]
        public string SuccessSoundFilename
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)this["SuccessSoundFilename"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["SuccessSoundFilename"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("DEEK")]
        public string FailureSoundFilename
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)this["FailureSoundFilename"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["FailureSoundFilename"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("GLING")]
        public string CompleteSoundFilename
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)this["CompleteSoundFilename"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["CompleteSoundFilename"] = value; }
        }

        /// <summary>
        /// Defaults to true, so any user store that lacks this value reads it as true.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool PerformSettingsUpgrade
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["PerformSettingsUpgrade"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["PerformSettingsUpgrade"] = value; }
        }

        /// <summary>
        /// Defaults to 0 and is read as int with no range check here.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("0")]
        public int InterwordPause
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (int)this["InterwordPause"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["InterwordPause"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("false")]
        public bool CheckPronBeforeConvert
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["CheckPronBeforeConvert"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["CheckPronBeforeConvert"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool ReceivePronUpdates
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["ReceivePronUpdates"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["ReceivePronUpdates"] = value; }
        }

        /// <summary>
        /// The default is parsed by enum member name, so renaming the matching member of
        /// PronUpdateFrequency breaks both the default and previously stored values.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("Daily")]
        public Text2GoLib.PronUpdateFrequency CheckForPronUpdates
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (Text2GoLib.PronUpdateFrequency)this["CheckForPronUpdates"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["CheckForPronUpdates"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool SharePronUpdates
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["SharePronUpdates"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["SharePronUpdates"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("false")]
        public bool HasUserBeenAskedToSharePronUpdates
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["HasUserBeenAskedToSharePronUpdates"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["HasUserBeenAskedToSharePronUpdates"] = value; }
        }

        /// <summary>
        /// No default and, unlike CurrentVoiceName, no null guard in the getter, so callers have to
        /// handle an unset value themselves.
        /// </summary>
        [UserScopedSetting()]
        public string PronUpdateEmailAddress
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)this["PronUpdateEmailAddress"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["PronUpdateEmailAddress"] = value; }
        }

        [UserScopedSetting()]
        public string PronUpdateId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)this["PronUpdateId"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["PronUpdateId"] = value; }
        }

        /// <summary>
        /// Stored as a plain string; nothing here checks its format before callers use it.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("http://localhost:61061/")]
        public string HttpServerAddress
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)this["HttpServerAddress"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["HttpServerAddress"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool HttpServerShowWin2000Error
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)this["HttpServerShowWin2000Error"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["HttpServerShowWin2000Error"] = value; }
        }

        /// <summary>
        /// The same unchecked cast and null handling as VoiceSettingsList, applied to the
        /// AppCommandHotKey entries.
        /// </summary>
        [UserScopedSetting()]
        public List<AppCommandHotKey> HotKeyList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<AppCommandHotKey> settingValue = 
                    (List<AppCommandHotKey>)this["HotKeyList"];
                if ((settingValue == null))
                {
                    settingValue = new List<AppCommandHotKey>();
                    this["HotKeyList"] = settingValue;
                }
                return settingValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["HotKeyList"] = value; }
        }

        [UserScopedSetting()]
        public string EBookDownloadFolder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                string folder = (string)this["EBookDownloadFolder"];
                // The same fallback as Mp3OutputFolder, but rooted at the Personal special folder
                // and using EBookOutputFolderName; here too the computed path is never written
                // back.
                if (string.IsNullOrEmpty(folder))
                    folder = System.IO.Path.Combine(
                        System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                        Text2GoLib.Text2GoConstants.EBookOutputFolderName);
                return folder;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["EBookDownloadFolder"] = value; }
        }

        /// <summary>
        /// Like CheckForPronUpdates, this default is matched by PreviewEBookMode member name.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("Always")]
        public Text2GoLib.PreviewEBookMode PreviewEBook
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (Text2GoLib.PreviewEBookMode)this["PreviewEBook"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["PreviewEBook"] = value; }
        }

        /// <summary>
        /// Defaults to 5000 and is read as int with no bounds check, so zero or negative values
        /// reach callers unchanged.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("5000")]
        public int ChapterSplitWordCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (int)this["ChapterSplitWordCount"]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this["ChapterSplitWordCount"] = value; }
        }
    }
}
