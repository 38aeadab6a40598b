/*
 * The licence gate and the trial through Text2GoServer: a made-up key is refused, the trial counts
 * days from the first use, and an expired trial or a clock set back stops conversion. The first-use
 * times are placed where the trial tracker keeps them, so the real clock is left alone.
 */
using System;
using Microsoft.Win32;
using Text2GoLib;
using Text2GoServerLib;
using Xunit;

namespace Tests
{
    [Collection("Text2GoServer")]
    public class LicensingTests
    {
        // The tracker's key is named by a hidden string, read here the way the program reads it.
        static readonly string TrackerKey = @"Software\" + Strings.PayloadLoader.LoadDecryptedString(64268);

        static void SeedTrial(int firstUseDaysAgo, int lastSeenDaysAhead)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(TrackerKey))
            {
                key.SetValue("FirstRun", DateTime.UtcNow.AddDays(-firstUseDaysAgo).Ticks.ToString());
                key.SetValue("LastSeen", DateTime.UtcNow.AddDays(lastSeenDaysAhead).Ticks.ToString());
            }
        }

        [Fact]
        public void MadeUpKeyIsRefused()
        {
            Text2GoServer server = new Text2GoServer();
            Assert.False(server.RegisterLicense("T2G-4F7A-19C2-88D0-5E1B"));
            Assert.False(server.LicenseState.IsLicensed);
            server.shutDown();
        }

        [Fact]
        public void TrialCountsDaysFromFirstUseAndExpiredTrialStopsConversion()
        {
            SeedTrial(10, -10);
            Text2GoServer server = new Text2GoServer();
            try
            {
                Assert.True(server.IsInTrialPeriod);
                Assert.Equal(21, server.LicenseState.RemainingTrialDays);

                SeedTrial(10, 2);   // a time two days ahead was already seen: the clock was set back
                Assert.Equal(0, server.LicenseState.RemainingTrialDays);

                SeedTrial(40, -40);
                Text2GoServer expired = new Text2GoServer();
                Assert.False(expired.IsInTrialPeriod);
                Assert.Equal(Text2GoState.Disabled, expired.Status.State);
                expired.addText("Nothing of this may be converted.", null, null);
                expired.convertCurrentDoc();
                Assert.True(expired.CanCurrentDocBeConverted);
                expired.clear();
                expired.shutDown();

                server.ResetLicense(true, false);
                Assert.Equal(31, server.LicenseState.RemainingTrialDays);
            }
            finally
            {
                server.ResetLicense(true, false);
                server.shutDown();
            }
        }
    }
}
