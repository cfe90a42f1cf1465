using System;

namespace ArmadilloWizardLib
{
    public static class Armadillo_Util
    {
        /// <summary>
        /// Enum class to store roles and convert integers to enum
        /// WARNING!!! If a role is added, it must maintain alphabetical order of the original 'at' table, as well each enum must be at the
        /// index referred to by it's corresponding 'at' 'role_id'.
        /// </summary>
        public enum ArmadilloRole
        {
            Administrator = 0,
            Advanced_AGM_Download,
            Advanced_AGM_Setup,
            AGM_Management,
            Demo,
            Developer,
            Guest,
            Integrity,
            Lease_Management,
            LiveMap_Administrator,
            LiveMap_Customer_Management,
            Remote_Administrator,
            Reporting,
            SuperUser,
            Technician
        }
        /// <summary>
        /// Underscores become spaces, e.g. LiveMap_Administrator gives "LiveMap Administrator".
        /// </summary>
        public static string RoleToString(ArmadilloRole role)
        {
            // The display name comes from the enum member, so renaming a member changes the shown
            // text.
            return role.ToString().Replace("_", " ");
        }

        /// <summary>
        /// Converts a client's coordinates received from an AGM to an appropriate format.
        /// AGMs 3.0 and less send coordinates in DDmm.mmmm instead of DD.XXXXXX, and need to be converted.
        /// </summary>
        public static double ConvertGPSCoordFromAGMFormat(double coord, string firmwareVersion)
        {
            // AGMs send back their location in DDmm.mmmm format, if applicable, therefore, we need to make sure it's sent back in
            //  the correct format.
            double d = coord;
            // Values of 1000 or more are read as DDmm.mmmm, e.g. 4807.038 becomes 48 + 7.038/60 =
            // 48.1173. Smaller values pass through unchanged, so negative inputs are never
            // converted.
            if (coord > 999)
            {
                // Get the coordinate in any degree increment by diving it by 100 and removing the decimal to get just the 'DD'
                //  as the minutes take up the last two integer digits.
                d = Math.Truncate(coord / 100);
                // Remove the degree increment by subtracting it off by itself times 100
                coord -= (d * 100); //parse the minutes from the MMmmmmm format
                // Add the remaining decimal after dividing remaining minutes by 60 for degree notation
                d += (coord / 60);
            }
            return d;
        }

        public static string GetSizeString(long totalsize)
        {
            string suffix = "bytes";
            double s = totalsize;
            // Values from 1024 up to 1048575 become KB, e.g. 1536 gives "1.5 KB". Anything at or
            // below 1023, including zero and negatives, stays in bytes.
            if (s < 1048576 && s > 1023)
            {
                s = s / 1024;
                suffix = "KB";
            }
            else if (s > 1023 && s < 1073741824)
            {
                s = s / 1048576;
                suffix = "MB";
            }
            else if (s > 1023)
            {
                s = s / 1073741824;
                suffix = "GB";
            }
            // Up to three decimals are kept and trailing zeros are dropped, e.g. 1048576 gives "1
            // MB".
            return String.Format("{0:0.###} {1}", s, suffix);
        }

        /// <summary>
        /// Converts DateTime object from whatever it is to another time standard, based on the integer of leap seconds
        /// i.e. GetGPSTimeFromUTCTime(12/11/12 14:43:57) converted it to (12/11/12 14:44:13)
        /// 2011-July to 2012-June 15 leap seconds
        /// 2012-July to 2015-June 16 leap seconds
        /// 2015-July to 2016-Dec  17 leap seconds
        /// </summary>
        public static DateTime GetGPSTimeFromUTCTime(DateTime dtUTC)
        {
            // MinValue is treated as "no time" and returned unshifted rather than offset.
            if (dtUTC == DateTime.MinValue)
            {
                return dtUTC;
            }

            int leapseconds = GetLeapSeconds(dtUTC);
            return dtUTC.Add(new TimeSpan(0, 0, leapseconds));
        }

        /// <summary>
        /// Converts DateTime object from whatever it is to another time standard, based on the integer of leap seconds
        /// i.e. GetUTCTimeFromGPSTime(12/11/12 14:44:13) = (12/11/12 14:43:57)
        /// 2011-July to 2012-June 15 leap seconds
        /// 2012-July to 2015-June 16 leap seconds
        /// 2015-July to 2016-Dec  17 leap seconds
        /// </summary>
        public static DateTime GetUTCTimeFromGPSTime(DateTime dtGPS)
        {
            if (dtGPS == DateTime.MinValue)
            {
                return dtGPS;
            }

            // The offset is looked up from the GPS time itself, so within the first seconds after
            // a boundary the result can differ from the true UTC by one second.
            int leapseconds = GetLeapSeconds(dtGPS);
            return dtGPS.Subtract(new TimeSpan(0,0,leapseconds));
        }

        public static int GetLeapSeconds(DateTime dt)
        {
            if (dt == DateTime.MinValue)
            {
                return 0;
            }

            // Thresholds are compared against the input's own value whatever its Kind, so GPS and
            // UTC inputs share one table.
            if (dt < new DateTime(2012, 7, 1))
            {
                return 15;
            }
            else if (dt < new DateTime(2015, 7, 1))
            {
                return 16;
            }
            else if (dt < new DateTime(2017, 1, 1))
            {
                return 17;
            }
            // Every date from 2017 onward gets 18, so a leap second added later needs a new branch
            // above this line.
            return 18;
        }
    }
}
