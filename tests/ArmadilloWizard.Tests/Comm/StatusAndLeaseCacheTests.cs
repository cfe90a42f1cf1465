/*
 * Checks how AGM status reports travel. When the LiveViewerStatusFile environment variable names a
 * writable file, a report lands there as one tab-separated line. When that path can't be written,
 * the entry goes to the CSV cache file it carries, which is read back with
 * GetAGMStatusCacheEntries and parsed through the AGM_and_Notes string constructor. The cache and
 * lease CSV lines must survive a culture with a decimal comma, and LeaseCache must refuse AGMs
 * with no lease, an expired lease, or a lease without live viewing when that is needed. The
 * variable is process-wide, so each test clears it in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ArmadilloWizardLib;
using ArmadilloWizardLib.Comm;
using Xunit;

namespace ArmadilloWizard.Tests.Comm
{
    /// <summary>
    /// AGM status notes (live-viewer stand-in or the offline cache file) and the lease check.
    /// </summary>
    [Collection(AGMDeviceFixture.Collection)]
    public class StatusAndLeaseCacheTests
    {
        #region Helpers

        /// <summary>
        /// Runs this thread and threads started meanwhile in the given culture.
        /// </summary>
        private sealed class CultureScope : IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so these fields hold the
            /// cultures that were in force before the scope changed them.
            /// </summary>
            private readonly CultureInfo _current = Thread.CurrentThread.CurrentCulture;
            private readonly CultureInfo _default = CultureInfo.DefaultThreadCurrentCulture;

            public CultureScope(string name)
            {
                // Setting DefaultThreadCurrentCulture as well means work on threads started inside
                // the scope also sees this culture, not just the calling thread.
                Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(name);
            }

            /// <summary>
            /// Restores both values, so later tests in the same process run in the cultures they
            /// began with.
            /// </summary>
            public void Dispose()
            {
                Thread.CurrentThread.CurrentCulture = _current;
                CultureInfo.DefaultThreadCurrentCulture = _default;
            }
        }

        /// <summary>
        /// Reaches the status report that UpdateAGMStatus makes when the machine is online.
        /// </summary>
        private class StatusCache : AGMStatusCache
        {
            /// <summary>
            /// The subclass exists only to call the protected static _UpdateAGMStatus from the
            /// test.
            /// </summary>
            public static void Report(AGM_and_Notes entry) { _UpdateAGMStatus(entry); }
        }

        /// <summary>
        /// Builds one entry stamped now, with a fixed name, coordinates and notes. The file
        /// argument is the cache path the entry falls back to; it is empty in the test that never
        /// reaches the cache.
        /// </summary>
        private static AGMStatusCache.AGM_and_Notes _Entry(string file)
        {
            AGMInfo agm = new AGMInfo();
            agm.AGMName = "HM-0001";
            agm.GPSInfo.Latitude = 51.0447;
            agm.GPSInfo.Longitude = -114.0719;
            return new AGMStatusCache.AGM_and_Notes(agm, DateTime.Now, AGMStatusCache.GenerateSource("Tests"),
                "Battery low, replaced", file);
        }

        #endregion

        [Fact]
        public void StatusReachesTheLiveViewerService()
        {
            string file = Path.Combine(Path.GetTempPath(), "LiveViewer-" + Guid.NewGuid().ToString("N") + ".txt");
            // The report is written to the file this variable names, and the GUID in the name
            // keeps runs from reading each other's lines.
            Environment.SetEnvironmentVariable("LiveViewerStatusFile", file);
            try
            {
                AGMStatusCache.AGM_and_Notes entry = _Entry("");
                StatusCache.Report(entry);
                // The expected line holds the round-trip timestamp, AGM name, latitude, longitude,
                // source and notes, separated by tabs in that order.
                string[] fields = File.ReadAllLines(file)[0].Split('\t');
                // RoundtripKind keeps full tick precision, so Assert.Equal compares the same
                // instant the entry held.
                Assert.Equal(entry.TimeStamp, DateTime.Parse(fields[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
                Assert.Equal(new[] { "HM-0001", "51.0447", "-114.0719", entry.Source, "Battery low, replaced" },
                    new[] { fields[1], fields[2], fields[3], fields[4], fields[5] });
            }
            finally
            {
                // Clearing the variable matters because it is shared by the whole process and
                // would redirect reports made in other tests.
                Environment.SetEnvironmentVariable("LiveViewerStatusFile", null);
                File.Delete(file);
            }
        }

        [Fact]
        public void StatusTheServiceRefusesGoesToTheCache()
        {
            string file = Path.Combine(Path.GetTempPath(), "AGMStatusCache-" + Guid.NewGuid().ToString("N") + ".txt");
            // This path sits under a name that isn't a folder, so writing to it fails and the
            // report has to fall back to the entry's cache file.
            Environment.SetEnvironmentVariable("LiveViewerStatusFile", Path.Combine(file, "missing", "status.txt"));
            try
            {
                StatusCache.Report(_Entry(file));
                // The cache line may appear after the call returns, so the test polls for up to 50
                // × 100 ms = 5 s before asserting.
                for (int i = 0; i < 50 && AGMStatusCache.GetAGMStatusCacheEntries(file).Count == 0; i++)
                    Thread.Sleep(100);
                // Single also proves the fallback wrote exactly one line; cache lines are
                // comma-separated with the AGM name first.
                Assert.StartsWith("HM-0001,", AGMStatusCache.GetAGMStatusCacheEntries(file).Single());
            }
            finally
            {
                Environment.SetEnvironmentVariable("LiveViewerStatusFile", null);
                AGMStatusCache.DeleteAGMStatusCache(file);
            }
        }

        [Fact]
        public void OfflineCacheRoundTripsUnderADecimalCommaCulture()
        {
            string file = Path.Combine(Path.GetTempPath(), "AGMStatusCache-" + Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                // de-DE writes 51.0447 as 51,0447, so the round trip only holds if the cache
                // writes and reads numbers and the timestamp independently of the current culture.
                using (new CultureScope("de-DE"))
                {
                    AGMStatusCache.AGM_and_Notes entry = _Entry(file);
                    AGMStatusCache.WriteToCache(entry, file);
                    for (int i = 0; i < 50 && AGMStatusCache.GetAGMStatusCacheEntries(file).Count == 0; i++)
                        Thread.Sleep(100);

                    // The string constructor parses one cache line back into an entry.
                    AGMStatusCache.AGM_and_Notes read = new AGMStatusCache.AGM_and_Notes(AGMStatusCache.GetAGMStatusCacheEntries(file)[0]);
                    Assert.Equal("HM-0001", read.AGM.AGMName);
                    Assert.Equal(entry.TimeStamp, read.TimeStamp);
                    // Exact equality on doubles means the written text must keep every digit
                    // needed to get the same value back.
                    Assert.Equal(51.0447, read.AGM.GPSInfo.Latitude);
                    Assert.Equal(-114.0719, read.AGM.GPSInfo.Longitude);
                    Assert.Equal(entry.Source, read.Source);
                    Assert.Equal(entry.Notes, read.Notes);
                }
            }
            finally { AGMStatusCache.DeleteAGMStatusCache(file); }
        }

        [Fact]
        public void LicenceServerRefusesSoWithoutACacheNoLeaseIsValid()
        {
            LeaseCache leases = new LeaseCache();
            string file = Path.Combine(Path.GetTempPath(), "Leases-" + Guid.NewGuid().ToString("N") + ".dat");
            // UpdateLeases gives false here and writes no cache file, which leaves the LeaseCache
            // empty.
            Assert.False(leases.UpdateLeases("user", file, true));
            Assert.False(File.Exists(file));

            AGMInfo agm = new AGMInfo();
            agm.AGMName = "HM-0001";
            // With no entry under the AGM name, the check fails and records its reason on the
            // AGMInfo itself.
            Assert.False(leases.IsValidLease(agm, DateTime.Now, false));
            Assert.False(agm.ValidLease);
            Assert.Equal("No lease was found.", agm.ValidLeaseError);
        }

        /// <summary>
        /// Both cases use a lease that expired in 2020. In the second case the lease also lacks
        /// live viewing while live viewing is needed, and the live-view message is expected, so
        /// that refusal is reported ahead of expiry.
        /// </summary>
        [Theory]
        [InlineData(false, true, "Lease expired at ")]
        [InlineData(true, false, "Live Viewing is not supported.")]
        public void ExpiredAndNoLiveViewLeasesAreRefused(bool needsLiveView, bool allowLiveViewer, string error)
        {
            // The lease line is written under one culture and read back under another.
            LeaseCache.Lease written = new LeaseCache.Lease();
            written.AGMID = 7;
            written.AGM = "HM-0001";
            written.LeaseExpiry = new DateTime(2020, 1, 2, 3, 4, 5);
            written.AllowLiveViewer = allowLiveViewer;
            string line;
            // Writing under en-US and reading under de-DE only gives the same expiry if the CSV
            // line format doesn't depend on the current culture.
            using (new CultureScope("en-US")) line = written.GetCSVString();
            LeaseCache.Lease read = new LeaseCache.Lease();
            using (new CultureScope("de-DE")) read.ParseCSVString(line);
            Assert.Equal(written.LeaseExpiry, read.LeaseExpiry);

            LeaseCache leases = new LeaseCache();
            // Cache is keyed by AGM name, so IsValidLease finds this entry for HM-0001.
            leases.Cache[read.AGM] = read;
            AGMInfo agm = new AGMInfo();
            agm.AGMName = "HM-0001";
            Assert.False(leases.IsValidLease(agm, DateTime.Now, needsLiveView));
            Assert.False(agm.ValidLease);
            // StartsWith is used because the expiry message goes on with the expiry time.
            Assert.StartsWith(error, agm.ValidLeaseError);
        }
    }
}
