using System;
using System.Collections.Generic;

using MichaelBrumm.Win32;

namespace GarlaRo
{
    /// <summary>
    /// The time zones this system knows.
    /// </summary>
    public static class RegistryTimeZones
    {
        /// <summary>
        /// Every system zone. UTC is added when the system's list leaves it out, so it can always be
        /// chosen.
        /// </summary>
        public static Win32TimeZone[] GetTimeZones()
        {
            List<Win32TimeZone> zones = new List<Win32TimeZone>();
            bool hasUtc = false;
            foreach (TimeZoneInfo info in TimeZoneInfo.GetSystemTimeZones())
            {
                zones.Add(new Win32TimeZone(info));
                hasUtc |= info.Id == TimeZoneInfo.Utc.Id;
            }
            if (!hasUtc)
                zones.Add(new Win32TimeZone(TimeZoneInfo.Utc));
            return zones.ToArray();
        }
    }
}
