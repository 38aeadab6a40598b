/*
 * The server's application-scoped settings, in the shape the settings designer writes: the name
 * of the folder under My Music that the MP3 files go to when no other folder is set.
 */
using System.Configuration;

namespace Text2GoServerLib.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue(Text2GoLib.Text2GoConstants.Mp3OutputFolderName)]
        public string DefaultOutputFolderName
        {
            get { return (string)this["DefaultOutputFolderName"]; }
        }
    }
}
