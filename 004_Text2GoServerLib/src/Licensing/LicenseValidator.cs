/*
 * Reports whether a licence is installed and how much of a 30-day trial remains, and can install
 * or remove a licence. KeyGenerator loads and installs licences against one file path, built under
 * the machine-wide application-data root. Trial time comes from a UsageTracker that is created
 * once and reused. GetLicenseState combines the licence check, the remaining days and licenseData
 * into one state object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;
using System.Collections;

namespace Licensing
{
    internal  class LicenseValidator
    {
        private const int TrialPeriodDays = 30;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasLicense()
        { return LoadLicense() != null; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int GetRemainingTrialDays()
        {
            WabRegistry.UsageTracker ca = GetUsageTracker();
            // Day 0 gives 31 and day 30 gives 1. Day 31 and later give 0, because Math.Max stops
            // the result going negative. If the tracker reports clock tampering, the result is 0
            // whatever the day count.
            if (!ca.IsClockTampered()) return Math.Max(0, TrialPeriodDays - ca.GetDaysSinceFirstRun() + 1);
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int GetTrialDaysUsed()
        {
            WabRegistry.UsageTracker ca = GetUsageTracker();
            if (!ca.IsClockTampered()) return ca.GetDaysSinceFirstRun();
            // Returning 31, one more than the trial period, makes a tampered clock read the same
            // as an expired trial.
            return 31;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal SortedList GetLicenseData()
        { return licenseData; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Text2GoServerLib.Text2GoLicenseState GetLicenseState()
        { return new Text2GoServerLib.Text2GoLicenseState(HasLicense(), GetRemainingTrialDays(), GetLicenseData()); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool TryInstallLicense(string value)
        {
            // This must run before the KeyGenerator below is created. It passes a loaded string to
            // KeyGenerator.IWv10ohTl.
            KeyGenerator.IWv10ohTl(Strings.PayloadLoader.LoadDecryptedString(60960));
            KeyGenerator ca = new KeyGenerator();
            // A null result from rk rejects the value before anything is written to disk.
            if (ca.rk(value) == null) return false;

            ca.InstallLicense(GetLicenseFilePath(), value);
            // Success is judged by reading the installed file back, not by anything InstallLicense
            // reports.
            return HasLicense();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ResetLicense(bool cs, bool ts)
        {
            // The two flags are independent, so the call can reset tracking, remove the licence
            // file, do both or do neither.
            if (cs)
            {
                WabRegistry.UsageTracker cb = GetUsageTracker();
                cb.ResetTracking();
            }

            if (ts)
            {
                KeyGenerator ca = new KeyGenerator();
                ca.UninstallLicense(GetLicenseFilePath());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private LicenseModels.TrialLicense LoadLicense()
        {
            KeyGenerator ca = new KeyGenerator();
            return ca.IjkV7ZR9t(Strings.PayloadLoader.LoadDecryptedString(62614), GetLicenseFilePath());
        }

        private WabRegistry.UsageTracker usageTracker;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private WabRegistry.UsageTracker GetUsageTracker()
        {
            // The tracker is created on first use, and every later call on this validator shares
            // that same instance and its state.
            if (usageTracker == null) usageTracker = new WabRegistry.UsageTracker(Strings.PayloadLoader.LoadDecryptedString(64268));
            return usageTracker;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetLicenseFilePath()
        { return Path.Combine(GetLicenseDirectory(), Strings.PayloadLoader.LoadDecryptedString(64312)); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetLicenseDirectory()
        {
            // CommonAppDataPath ends in company\product\version. This first step strips the
            // version, so for <root>\<company>\<product>\<version>, n is
            // <root>\<company>\<product>.
            string n = Path.GetDirectoryName(Application.CommonAppDataPath);
            // Two more steps remove the product and the company, which leaves vs as <root>.
            string vs = Path.GetDirectoryName(Path.GetDirectoryName(n));
            return Path.Combine(vs, Strings.PayloadLoader.LoadDecryptedString(64352));
        }

        private SortedList licenseData = new SortedList();
    }
}
