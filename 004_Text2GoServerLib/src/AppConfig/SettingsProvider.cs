/*
 * Lazily creates one shared provider that loads the server settings and upgrades them from a
 * previous store once, when the settings flag it. If loading fails, the error is logged, the file
 * named by a ConfigurationErrorsException is deleted, and loading is tried one more time.
 */
using System;
using Text2GoLib;
using System.Configuration;

namespace AppConfig
{
    internal class SettingsProvider
    {
        private static SettingsProvider	instance;
        private Text2GoServerLib.Text2GoSettings				settings;

        static internal SettingsProvider GetInstance()
        {
            if (instance == null)
                instance = new SettingsProvider();
            return instance;
        }

        internal Text2GoServerLib.Text2GoSettings GetSettings() { return settings; }

        private SettingsProvider()
        {
            try
            {
                // Opening the roaming and local user configuration makes a corrupt user file fail
                // here as a ConfigurationErrorsException, which carries the file name to delete.
                ConfigurationManager.OpenExeConfiguration(
                    ConfigurationUserLevel.PerUserRoamingAndLocal);
                InitializeSettings();
                return;
            }
            catch (Exception ex)
            {
                // Attempt to resolve by deleting conflicting settings...
                EventLogUtilities.logException(EventLogSource.TTS_SERVER, ex);

                if (ex is ConfigurationErrorsException)
                {
                    String filename = ((ConfigurationErrorsException)ex).Filename;
                    if (!String.IsNullOrEmpty(filename))
                        FileUtilities.deleteFile(filename);
                }
            }

            try
            {
                // This is the final attempt and a failure is only logged; if the settings
                // constructor threw both times, GetSettings returns null.
                InitializeSettings();
            }
            catch (Exception ex)
            {
                EventLogUtilities.logException(EventLogSource.TTS_SERVER, ex);
            }
        }

        private void InitializeSettings()
        {
            settings			= new Text2GoServerLib.Text2GoSettings();

            // Upgrade carries earlier values forward, then the flag is cleared and saved so that
            // later starts skip the upgrade.
            if (settings.PerformSettingsUpgrade)
            {
                settings.Upgrade();
                settings.PerformSettingsUpgrade = false;
                settings.Save();
            }
        }
    }
}
