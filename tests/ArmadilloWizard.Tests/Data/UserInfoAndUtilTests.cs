/*
 * Exercises ArmadilloUserInfo, a shared singleton whose user cache is written to and read back
 * from the file named by CacheLocation, together with the role, password and employee queries on
 * it. Dispose deletes the file and clears the cache, so the singleton doesn't carry users between
 * tests. The class also checks JobNumber equality and hashing, the leap-second table behind
 * GPS/UTC conversion, and Armadillo_Util's coordinate, role and size formatting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ArmadilloWizardLib;
using ArmadilloWizardLib.Data;
using Xunit;

namespace ArmadilloWizard.Tests.Data
{
    public class UserInfoAndUtilTests : IDisposable
    {
        private readonly string _cache = Path.Combine(Path.GetTempPath(), "users-" + Guid.NewGuid().ToString("N") + ".cache");

        public void Dispose()
        {
            if (File.Exists(_cache))
                File.Delete(_cache);
            ArmadilloUserInfo.Instance.Cache.Clear();
        }

        [Fact]
        public void UserCache_IsPersistedEncrypted_AndAnswersQueries()
        {
            ArmadilloUserInfo users = ArmadilloUserInfo.Instance;
            users.CacheLocation = _cache;
            users.Cache.Clear();
            // A missing cache file counts as success, while persisting an empty cache returns
            // false and creates no file.
            Assert.True(users.RetrieveArmadilloUserInformationFromCache());     // no file yet
            Assert.False(users.PersistToCache());                               // nothing to keep
            Assert.False(File.Exists(_cache));

            // The name and a role hold a backslash and commas, so the file format must keep
            // separators inside fields apart.
            string user = @"dom\ann,b";
            users.SetUserPasswordHash(user, "secret".GetHashCode());
            users.AddCompanyToUser(user, 1);
            users.AddRoleToUser(user, "LiveMap Administrator");
            users.AddRoleToUser(user, "Super,User");
            // Adding the same role twice keeps one copy, hence the two roles below.
            users.AddRoleToUser(user, "Super,User");
            users.AddCompanyToUser("bob", 2);
            Assert.True(users.PersistToCache());
            // The role text doesn't appear in the file, so entries aren't stored as plain text.
            Assert.DoesNotContain("LiveMap", File.ReadAllText(_cache));

            users.Cache.Clear();
            Assert.True(users.RetrieveArmadilloUserInformationFromCache());
            Assert.Equal(2, users.Cache.Count);
            Assert.Equal(2, users.Cache[user].Roles.Count);
            Assert.True(users.IsUserInRole(user, Armadillo_Util.ArmadilloRole.LiveMap_Administrator));
            // Role matching ignores case and surrounding spaces.
            Assert.True(users.IsUserInRole(user, " super,user "));
            Assert.False(users.IsUserInRole(user, Armadillo_Util.ArmadilloRole.Administrator));
            Assert.False(users.IsUserInRole("nobody", "Super,User"));
            // The password is checked through the same hash given to SetUserPasswordHash, so a
            // change of case fails.
            Assert.True(users.IsUserPasswordValid(user, "secret"));
            Assert.False(users.IsUserPasswordValid(user, "Secret"));
            Assert.True(users.IsUserRenbeDexEmployee(user));
            Assert.False(users.IsUserRenbeDexEmployee("bob"));

            // Clearing one user removes its roles and employee status from the answers.
            users.ClearCacheForUser(user);
            Assert.False(users.IsUserInRole(user, "Super,User"));
            Assert.False(users.IsUserRenbeDexEmployee(user));
        }

        [Fact]
        public void UserCache_ThatCannotBeRead_GivesFalse()
        {
            File.WriteAllText(_cache, "not a cache line\n");
            ArmadilloUserInfo.Instance.CacheLocation = _cache;
            // A line that doesn't parse as a cache entry makes the load return false.
            Assert.False(ArmadilloUserInfo.Instance.RetrieveArmadilloUserInformationFromCache());
        }

        [Fact]
        public void JobNumber_EqualsByNumber_ElseByName()
        {
            JobNumber a = new JobNumber { Number = "MT1234", Number_Numeric = 1234, JobName = "Line" };
            JobNumber sameNumber = new JobNumber(a) { JobName = "Other" };
            JobNumber unnumbered = new JobNumber { JobName = "LINE" };

            Assert.Equal("MT1234: Line", a.ToString());
            // Matching Numbers make jobs equal whatever their names. When one side has no Number,
            // names are compared ignoring case, and an int is compared with Number_Numeric.
            Assert.True(a.Equals(sameNumber));
            Assert.False(a.Equals(new JobNumber(a) { Number = "MT9" }));
            Assert.True(a.Equals(unnumbered));
            Assert.True(a.Equals(1234));
            Assert.False(a.Equals(null));
        }

        [Fact]
        public void JobNumber_EqualJobs_AreFoundInAHashSet()
        {
            JobNumber a = new JobNumber { Number = "MT1234", JobName = "Line" };
            HashSet<JobNumber> set = new HashSet<JobNumber> { a };
            // HashSet compares hash codes before calling Equals, so these Contains calls pass only
            // if GetHashCode gives equal codes to jobs equal by number and to jobs equal by name.
            Assert.Contains(new JobNumber(a) { JobName = "Other" }, set);
            Assert.Contains(new JobNumber { JobName = "LINE" }, set);
        }

        [Theory]
        [InlineData("2012-06-30", 15)]
        [InlineData("2012-07-01", 16)]
        [InlineData("2015-07-01", 17)]
        [InlineData("2016-12-31", 17)]
        [InlineData("2017-01-01", 18)]
        public void LeapSeconds_FollowTheTable(string date, int leap)
        {
            // Noon keeps each date clear of the midnight when a leap second takes effect; across
            // the table's steps the expected count rises from 15 to 18.
            DateTime utc = DateTime.Parse(date).AddHours(12);
            Assert.Equal(leap, Armadillo_Util.GetLeapSeconds(utc));
            // GPS time is UTC plus the leap count, and the inverse gives the same UTC back.
            Assert.Equal(utc.AddSeconds(leap), Armadillo_Util.GetGPSTimeFromUTCTime(utc));
            Assert.Equal(utc, Armadillo_Util.GetUTCTimeFromGPSTime(utc.AddSeconds(leap)));
        }

        [Fact]
        public void Util_Conversions()
        {
            // Dates before the table give 0 leap seconds and are returned unchanged.
            Assert.Equal(0, Armadillo_Util.GetLeapSeconds(DateTime.MinValue));
            Assert.Equal(DateTime.MinValue, Armadillo_Util.GetGPSTimeFromUTCTime(DateTime.MinValue));
            // The input is in degrees and minutes, so 4807.038 is 48° + 7.038/60 = 48.1173°, while
            // 30.0 comes back unchanged for this format string.
            Assert.Equal(48.1173, Armadillo_Util.ConvertGPSCoordFromAGMFormat(4807.038, "3.0"), 6);
            Assert.Equal(30.0, Armadillo_Util.ConvertGPSCoordFromAGMFormat(30.0, "3.0"));
            Assert.Equal("LiveMap Administrator", Armadillo_Util.RoleToString(Armadillo_Util.ArmadilloRole.LiveMap_Administrator));
            Assert.Equal("1023 bytes", Armadillo_Util.GetSizeString(1023));
            // Sizes step by 1024, so 1536 bytes is 1.5 KB, formatted in the current culture, hence
            // ToString on the expected number; 2147483648 is 2 GB.
            Assert.Equal((1.5).ToString() + " KB", Armadillo_Util.GetSizeString(1536));
            Assert.Equal("1 MB", Armadillo_Util.GetSizeString(1048576));
            Assert.Equal("2 GB", Armadillo_Util.GetSizeString(2147483648));
        }
    }
}
