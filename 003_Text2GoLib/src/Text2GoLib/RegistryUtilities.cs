/*
 * Reads and writes the app's settings under its machine-wide and per-user registry keys, and
 * records voice licences under the voice vendor's machine-wide key. Keys are opened fresh on every
 * call. String readers return an empty string, and integer readers return the given default, when
 * the key or value is absent, so callers need no null checks. The per-user key is created on first
 * use. HasNewVoiceBeenInstalled keeps the last engine count between calls.
 */
using System;
using Microsoft.Win32;
using System.IO;

namespace Text2GoLib
{
	public class RegistryUtilities
	{
        // Is iTunes installed?
        public static bool IsItunesInstalled
        {
            get
            {
                try
                {
                    // Counts as installed only when the player's key exists and has a Path value;
                    // any registry error is logged and read as not installed.
                    using (RegistryKey local_machine_registry_key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Apple Computer, Inc.\iTunes"))
                    if (local_machine_registry_key != null && local_machine_registry_key.GetValue("Path") != null)
                        return true;
                }
                catch (Exception ex)
                {
                    EventLogUtilities.logException(EventLogSource.Text2Go, ex);
                }

                return false;
            }
        }

        public static bool IsSuperUser
        {
            get
            {
                // Lower-casing makes "True" and "TRUE" both count; a missing value reads as empty
                // and gives false.
                return getText2GoLocalMachineRegistryString("SuperUser").ToLower() == "true";
            }
        }

        /// <summary>
        /// Engine count seen by the previous HasNewVoiceBeenInstalled call; it starts at 0 and is
        /// shared process-wide.
        /// </summary>
        private static int _last_text2goAudioEngineCount = 0;

        public static bool HasNewVoiceBeenInstalled
        {
            get
            {
                // Reports a rise since the last read, then stores the new count, so each rise is
                // reported once. Example: a first read of 3 returns true, a next read of 3 returns
                // false, and a read of 4 returns true. A fall returns false and lowers the stored
                // value.
                int r = getText2GoLocalMachineRegistryInt("Text2GoAudioEngineCount", 0);
                bool ins = r > _last_text2goAudioEngineCount;
                _last_text2goAudioEngineCount = r;
                return ins;
            }
        }

		// Get the Text2Go registry key.
		// 
		public static RegistryKey getText2GoLocalMachineRegistryKey()
		{
			// Opened read-only; null when absent. This machine-wide path differs from the per-user
			// one.
			return Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MelteVio\Text To Go");
 		}

        public static RegistryKey getReadOnlyText2GoCurrentUserRegistryKey()
        {
            return getText2GoCurrentUserRegistryKey(false);
        }

        public static RegistryKey getText2GoCurrentUserRegistryKey(bool writable)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\MelteVio\Text2Go", writable);
            // A missing key is created, then reopened so that the returned handle has the access
            // the caller asked for.
            if (key == null)
            {
                using (Registry.CurrentUser.CreateSubKey(@"Software\MelteVio\Text2Go")) { }
                key = Registry.CurrentUser.OpenSubKey(@"Software\MelteVio\Text2Go", writable);
            }
            return key;
        }

        public static RegistryKey getWriteableText2GoCurrentUserRegistryKey()
        {
            return getText2GoCurrentUserRegistryKey(true);
        }

		public static string getText2GoLocalMachineRegistryString(string valueName)
		{
			using (RegistryKey registryKey = getText2GoLocalMachineRegistryKey())
			if (registryKey != null)
			{
				// A value of another kind, such as a DWORD, fails the as-cast and reads as empty,
				// like a missing one.
				string retVal = registryKey.GetValue(valueName) as string;
				if (!String.IsNullOrEmpty(retVal))
					return retVal;
			}

			return String.Empty;
		}

		public static int getText2GoLocalMachineRegistryInt(string valueName, int defaultValue)
		{
			using (RegistryKey registryKey = getText2GoLocalMachineRegistryKey())
			if (registryKey != null)
			{
				// The default covers a missing value; a present value must be a DWORD, since it is
				// unboxed straight to int.
				return (int)registryKey.GetValue(valueName, defaultValue);
			}

			return defaultValue;
		}

        public static string getText2GoCurrentUserRegistryString(string valueName)
        {
            using (RegistryKey registryKey = getReadOnlyText2GoCurrentUserRegistryKey())
            if (registryKey != null)
            {
                string retVal = registryKey.GetValue(valueName) as string;
                if (!String.IsNullOrEmpty(retVal))
                    return retVal;
            }

            return String.Empty;
        }

        public static int getText2GoCurrentUserRegistryInt(string valueName, int defaultValue)
        {
            using (RegistryKey registryKey = getReadOnlyText2GoCurrentUserRegistryKey())
            if (registryKey != null)
            {
                return (int)registryKey.GetValue(valueName, defaultValue);
            }

            return defaultValue;
        }

        public static bool setText2GoCurrentUserRegistryInt(string valueName, int value)
        {
            using (RegistryKey registryKey = getWriteableText2GoCurrentUserRegistryKey())
            if (registryKey != null)
            {
                // Writes a 32-bit DWORD, replacing any existing value of that name.
                registryKey.SetValue(valueName, value, RegistryValueKind.DWord);
                return true;
            }
            return false;
        }

        public static bool RegisterIvonaVoiceLicense(string licenseKey)
        {
            // Lower-cases the key, removes the vendor prefix wherever it occurs, then trims, so
            // stored keys are compared in lower case.
            string key = licenseKey.ToLower().Replace("ivona:", "").Trim();

            try
            {
                RegistryKey ivonaKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ivona\Products\Ivona Speech Cloud\Purchased Packages", true);

                if (ivonaKey != null)
                {
                    // Each package subkey holds one licence in its default value. A match returns
                    // true without writing anything.
                    string[] subkeyNames = ivonaKey.GetSubKeyNames();
                    foreach (string subkeyName in subkeyNames)
                    {
                        RegistryKey bundleKey = ivonaKey.OpenSubKey(subkeyName);
                        if (bundleKey != null)
                        {
                            object value = bundleKey.GetValue(null);
                            if (value != null)
                            {
                                string storedKey = (string)value;
                                if (key == storedKey)
                                    return true;
                            }
                        }
                    }

                    // The new subkey is named one past the largest numeric name and is never below
                    // 1; non-numeric names are skipped. Example: subkeys "1", "3" and "x" give
                    // "4", and no subkeys give "1".
                    int maxValue = 1;

                    foreach (string subkeyName in subkeyNames)
                    {
                        try
                        {
                            int num = Convert.ToInt32(subkeyName);
                            if (num >= maxValue)
                                maxValue = num + 1;
                        }
                        catch (Exception) { }
                    }

                    string subkeyNameToAdd = maxValue.ToString();
                    RegistryKey newKey = ivonaKey.CreateSubKey(subkeyNameToAdd);

                    if (newKey != null)
                    {
                        newKey.SetValue(null, key);
                        return true;
                    }

                }
            }
            catch (Exception e)
            {
                // Any failure, such as being denied write access to the machine-wide key, is
                // logged and reported as false.
                EventLogUtilities.logException(EventLogSource.Text2Go, e);
            }

            return false;
        }
	}
}
