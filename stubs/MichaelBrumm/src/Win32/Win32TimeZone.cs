// Stand-in for the outside time-zone library's Win32TimeZone: one of the system's time zones, over System.TimeZoneInfo.
using System;
using MichaelBrumm.Globalization;

namespace MichaelBrumm.Win32
{
    /// <summary>
    /// A time zone from the system's list of zones.
    /// </summary>
    public class Win32TimeZone : SimpleTimeZone
    {
        public Win32TimeZone(TimeZoneInfo zone)
            : base(zone)
        {
        }
    }
}
