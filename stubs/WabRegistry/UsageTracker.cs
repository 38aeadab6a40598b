// Stand-in for the trial usage tracker that LicenseValidator calls (WabRegistry.UsageTracker): it
// keeps the first-use and last-seen times (UTC ticks) under HKCU\Software\<name> and counts whole
// days from the first use; a clock earlier than a time already seen is reported as tampered.
using System;
using Microsoft.Win32;

namespace WabRegistry
{
    internal class UsageTracker
    {
        private const string FirstRunValue = "FirstRun";
        private const string LastSeenValue = "LastSeen";
        // Slack for small clock corrections; a clock set back further than this counts as tampered.
        private static readonly TimeSpan Slack = TimeSpan.FromHours(1);

        private readonly string keyPath;

        internal UsageTracker(string name)
        {
            keyPath = @"Software\" + name;
        }

        internal int GetDaysSinceFirstRun()
        {
            DateTime first, last;
            Touch(out first, out last);
            return Math.Max(0, (int)(DateTime.UtcNow - first).TotalDays);
        }

        internal bool IsClockTampered()
        {
            DateTime first, last;
            if (!Touch(out first, out last))
                return true;
            DateTime now = DateTime.UtcNow;
            return now + Slack < first || now + Slack < last;
        }

        internal void ResetTracking()
        {
            Registry.CurrentUser.DeleteSubKeyTree(keyPath, false);
        }

        // Reads the stored times, recording the first use and moving the last-seen time forward.
        // Returns false when a stored time can't be read.
        private bool Touch(out DateTime first, out DateTime last)
        {
            DateTime now = DateTime.UtcNow;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                bool ok = Read(key, FirstRunValue, now, out first) & Read(key, LastSeenValue, first, out last);
                if (ok && now > last)
                    key.SetValue(LastSeenValue, now.Ticks.ToString());
                return ok;
            }
        }

        private static bool Read(RegistryKey key, string name, DateTime initial, out DateTime value)
        {
            object stored = key.GetValue(name);
            long ticks;
            if (stored == null)
            {
                key.SetValue(name, initial.Ticks.ToString());
                value = initial;
                return true;
            }
            value = initial;
            if (!long.TryParse(stored.ToString(), out ticks) || ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
                return false;
            value = new DateTime(ticks, DateTimeKind.Utc);
            return true;
        }
    }
}
