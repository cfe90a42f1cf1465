// Stand-in for the outside time-zone library's SimpleTimeZone: one time zone, answered by System.TimeZoneInfo.
using System;

namespace MichaelBrumm.Globalization
{
    /// <summary>
    /// A time zone whose offsets and names come from the System.TimeZoneInfo it wraps.
    /// </summary>
    public class SimpleTimeZone
    {
        #region Constructor

        public SimpleTimeZone(TimeZoneInfo zone)
        {
            if (zone == null)
                throw new ArgumentNullException("zone");
            _zone = zone;
        }

        #endregion

        #region Properties

        /// <summary>The system zone behind this one.</summary>
        public TimeZoneInfo TimeZoneInfo
        {
            get { return _zone; }
        }
        private readonly TimeZoneInfo _zone;

        #endregion

        #region Methods

        /// <summary>
        /// Offset from UTC at the given time, daylight saving included. A time of kind Unspecified is
        /// taken as a time in this zone.
        /// </summary>
        public TimeSpan GetUtcOffset(DateTime time)
        {
            return _zone.GetUtcOffset(time);
        }

        /// <summary>The zone's display name; this is what a list box shows.</summary>
        public override string ToString()
        {
            return _zone.DisplayName;
        }

        #endregion
    }
}
