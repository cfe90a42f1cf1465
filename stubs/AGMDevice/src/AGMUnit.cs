// Stand-in for one AGM unit's firmware: keeps the unit's state and answers each host command from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace AGMDevice
{
    /// <summary>
    /// One simulated AGM. Answer takes one line from the host and returns the sentences the unit
    /// sends back (none when it stays silent). Callers lock the unit while it answers.
    /// </summary>
    public class AGMUnit
    {
        #region Constants

        public const string CONFIG_UTILITY = "Config Utility";

        /// <summary>
        /// PARAMETERS names in wire order: a name's position is the index PARAM and DEFAULT carry.
        /// </summary>
        public static readonly string[] PARAMETER_NAMES =
        {
            "CUTOFFFREQ", "ANTGAIN", "GEOGAIN", "JOBNAME", "SITENAME", "SITECOMMENTS", "TIMETRYGPS",
            "TIMERETRYGPS", "NEEDGPSDATA", "RTCSTALE", "RTCTOOSTALE", "AUTOMONDLY", "INITIALREADY",
            "REQUIRESYNC", "TURNBTOFF", "BTOFFTIME", "WATCHMAINTASK", "AGMNAME", "FIRMWARE",
            "BOOTVERSION", "HARDWARE", "GEOEXTGAIN", "GEOINTGAIN", "ANTHORZGAIN", "ANTHORZTHRESH",
            "ANTVERTGAIN", "ANTVERTTHRESH", "ANTEXTGAIN", "ANTEXTTHRESH", "ANTHORZINAROW",
            "ANTVERTINAROW", "ANTEXTINAROW", "AMRAUTODETECT", "ANTAUTODETECT", "ANTVAUTODETECT",
            "ANTEAUTODETECT", "DLANDMONITOR", "FRIENDLYNAME", "TIMEZONE", "HFPADDRESS", "HFPPASSKEY",
            "FACTORYID"
        };

        private const int AGMNAME = 17;
        private const int FIRMWARE = 18;
        private const int HARDWARE = 20;
        private const int HFPADDRESS = 39;

        #endregion

        #region State

        public string[] Parameters;
        public string[] Defaults;

        /// <summary>
        /// The unit's clock runs this far from the machine's UTC clock.
        /// </summary>
        public TimeSpan ClockOffset = TimeSpan.Zero;

        public bool WakeAlarmSet;
        public int WakeDay, WakeHour, WakeMinute, WakeSecond;

        public bool Monitoring;
        public int NumPasses = 3;
        public double BatteryVolts = 15.8;
        public bool PowerOn = true;
        public bool NoGPSSession;

        public string GPSState = "Active";
        public bool FixValid = true;
        public int FixQuality = 3;
        public int NumSat = 9;
        public DateTime FixTime;
        public double Latitude = 51.0447;
        public double Longitude = -114.0719;
        public double HDOP = 0.9;
        public int HorizontalAccuracy = 2500;
        public int VerticalAccuracy = 4000;
        public int HeightMM = 1045000;

        public long DiskTotal = 2147483648L;
        public long DiskRemaining = 1610612736L;

        /// <summary>
        /// Set by SHUTDOWN: the unit answers nothing until its wake alarm comes due.
        /// </summary>
        public bool Off;
        public DateTime OffSince;

        #endregion

        #region Construction

        public AGMUnit(string name)
        {
            Parameters = new string[]
            {
                "12.5", "20", "10", "", "", "", "600",
                "3600", "1", "86400", "604800", "300", "1",
                "1", "0", "600", "1", name, "4.1.0.0",
                "1.2.0", "C", "10", "10", "20", "1.5",
                "20", "1.5", "20", "1.5", "3",
                "3", "3", "1", "1", "0",
                "0", "0", name, "0", "", "0000",
                "0"
            };
            Defaults = (string[])Parameters.Clone();
            FixTime = Now;
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return Parameters[AGMNAME]; }
        }

        /// <summary>
        /// The unit's clock (UTC).
        /// </summary>
        public DateTime Now
        {
            get { return DateTime.UtcNow + ClockOffset; }
        }

        #endregion

        #region Answering

        /// <summary>
        /// Answers one line from the host. A '$' sentence with a wrong or missing checksum is
        /// ignored, as is every line while the unit is off.
        /// </summary>
        public List<string> Answer(string line)
        {
            List<string> replies = new List<string>();

            if (Off)
            {
                if (!_WakeAlarmDue())
                {
                    Console.WriteLine("[" + Name + "] ignored (unit is shut down): " + line);
                    return replies;
                }
                Off = false;
                Console.WriteLine("[" + Name + "] wake alarm: unit is on again");
            }

            if (line == CONFIG_UTILITY)
            {
                replies.Add(Sentence("IDENT", Name, Parameters[FIRMWARE], Parameters[HARDWARE]));
                return replies;
            }

            string body = CheckedBody(line);
            if (body == null)
            {
                Console.WriteLine("[" + Name + "] ignored (not a valid sentence): " + line);
                return replies;
            }

            string[] f = body.Split(',');
            if (f.Length < 2 || f[0] != "AGMCOMM")
            {
                Console.WriteLine("[" + Name + "] ignored (not a command): " + line);
                return replies;
            }

            int idx;
            switch (f[1])
            {
                case "GETPARAM":
                    if (f.Length > 2 && (idx = Array.IndexOf(PARAMETER_NAMES, f[2])) >= 0)
                        replies.Add(Sentence("PARAM", I(idx), Parameters[idx]));
                    break;
                case "SETPARAM":
                    if (f.Length > 3 && (idx = Array.IndexOf(PARAMETER_NAMES, f[2])) >= 0)
                    {
                        Parameters[idx] = f[3];
                        replies.Add(Sentence("PARAM", I(idx), Parameters[idx]));
                    }
                    break;
                case "GETDEFAULT":
                    if (f.Length > 2 && (idx = Array.IndexOf(PARAMETER_NAMES, f[2])) >= 0)
                        replies.Add(Sentence("DEFAULT", I(idx), Defaults[idx]));
                    break;
                case "SETDEFAULT":
                    if (f.Length > 3 && (idx = Array.IndexOf(PARAMETER_NAMES, f[2])) >= 0)
                    {
                        Defaults[idx] = f[3];
                        replies.Add(Sentence("DEFAULT", I(idx), Defaults[idx]));
                    }
                    break;
                case "GETSTATE":
                    if (f.Length > 2)
                        replies.Add(_State(f[2]));
                    // Asked whether it is monitoring, a unit also reports its state.
                    if (f.Length > 2 && f[2] == "MONITOR")
                        replies.Add(Sentence("AGMSTATE", Monitoring ? "MONITORING" : "READY"));
                    break;
                case "GETCURRENTTIME":
                    DateTime now = Now;
                    // GPS time runs ahead of UTC by the leap seconds since 1980.
                    replies.Add(Sentence("CURRENTTIME", T(now.AddSeconds(18)), T(now),
                        FixValid ? I((int)(now - FixTime).TotalSeconds) : "-1"));
                    break;
                case "SETWAKEALARM":
                    int day, hour, minute, second;
                    if (f.Length > 5 && int.TryParse(f[2], out day) && int.TryParse(f[3], out hour) &&
                        int.TryParse(f[4], out minute) && int.TryParse(f[5], out second))
                    {
                        WakeAlarmSet = true;
                        WakeDay = day;
                        WakeHour = hour;
                        WakeMinute = minute;
                        WakeSecond = second;
                        // The first reply takes the alarm, the second confirms it is armed.
                        replies.Add(_WakeAlarmStat());
                        replies.Add(_WakeAlarmStat());
                    }
                    break;
                case "CLEARWAKEALARM":
                    WakeAlarmSet = false;
                    WakeDay = WakeHour = WakeMinute = WakeSecond = 0;
                    replies.Add(_WakeAlarmStat());
                    break;
                case "STARTMONITOR":
                case "STOPMONITOR":
                    Monitoring = f[1] == "STARTMONITOR";
                    replies.Add(_State("MONITOR"));
                    replies.Add(Sentence("AGMSTATE", Monitoring ? "MONITORING" : "READY"));
                    break;
                case "SETTRIGGER":
                    // A trigger records a pass while monitoring.
                    if (Monitoring)
                        NumPasses++;
                    replies.Add(Sentence("SENSORSTAT", "AGMAMR", B(true)));
                    break;
                case "SETSTREAM":
                    if (f.Length > 3)
                        replies.Add(Sentence("STREAMSTAT", f[2], f[3]));
                    break;
                case "POWERGETSTAT":
                    replies.Add(Sentence("POWERSTAT", B(PowerOn)));
                    break;
                case "SETNONGPSSESSION":
                    NoGPSSession = true;
                    replies.Add(_State("RTCTIME"));
                    break;
                case "HFPCONNECT":
                    if (Parameters[HFPADDRESS].Length == 0)
                        replies.Add(Sentence("STATEHFP", "ERROR", "No headset address"));
                    else
                        replies.Add(Sentence("STATEHFP", "CONNECTED", ""));
                    break;
                case "AGMDISCONNECT":
                    replies.Add(Sentence("DISCONNECTACK"));
                    break;
                case "SHUTDOWN":
                    replies.Add(Sentence("SHUTDOWN"));
                    Monitoring = false;
                    Off = true;
                    OffSince = Now;
                    break;
            }
            if (replies.Count == 0)
                Console.WriteLine("[" + Name + "] no answer to: " + line);
            return replies;
        }

        /// <summary>
        /// The STATE sentence for one GETSTATE name.
        /// </summary>
        private string _State(string state)
        {
            switch (state)
            {
                case "BATTERY":
                    return Sentence("STATEBATTERY", D(BatteryVolts));
                case "GPS":
                    return Sentence("STATEGPS", GPSState);
                case "GPSFIX":
                    return Sentence("STATEGPSFIX", B(FixValid), I(FixQuality), I(NumSat), T(FixTime),
                        D(Latitude), D(Longitude), D(HDOP), I(HorizontalAccuracy), I(VerticalAccuracy),
                        I(HeightMM));
                case "RTCTIME":
                    return Sentence("STATERTCTIME", B(NoGPSSession), B(false), "0", "0",
                        I((int)(Now - FixTime).TotalSeconds));
                case "INAND":
                    return Sentence("STATEINAND", DiskTotal.ToString(CultureInfo.InvariantCulture),
                        DiskRemaining.ToString(CultureInfo.InvariantCulture));
                case "MONITOR":
                    return Sentence("STATEMONITOR", B(Monitoring), I(NumPasses));
                case "FIRMWARE":
                    return Sentence("STATEFIRMWARE", Parameters[FIRMWARE]);
                case "CAN":
                    return Sentence("STATECAN", "OK");
                default:
                    return Sentence("STATE" + state, "UNKNOWN");
            }
        }

        private string _WakeAlarmStat()
        {
            return Sentence("WAKEALARMSTAT", B(WakeAlarmSet), I(WakeDay), I(WakeHour), I(WakeMinute), I(WakeSecond));
        }

        /// <summary>
        /// True when the alarm's first day/time at or after the shutdown has passed on the unit's
        /// clock.
        /// </summary>
        private bool _WakeAlarmDue()
        {
            if (!WakeAlarmSet)
                return false;
            try
            {
                DateTime wake = new DateTime(OffSince.Year, OffSince.Month, WakeDay, WakeHour, WakeMinute, WakeSecond);
                if (wake < OffSince)
                    wake = wake.AddMonths(1);
                return Now >= wake;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        #endregion

        #region Sentences

        /// <summary>
        /// Builds "$AGM,TYPE,fields*HH".
        /// </summary>
        public static string Sentence(string type, params string[] fields)
        {
            string body = "AGM," + type;
            if (fields.Length > 0)
                body += "," + String.Join(",", fields);
            return "$" + body + "*" + Checksum(body);
        }

        /// <summary>
        /// XOR of the bytes of body, as two upper-case hex digits.
        /// </summary>
        public static string Checksum(string body)
        {
            byte sum = 0;
            foreach (byte b in Encoding.ASCII.GetBytes(body))
                sum ^= b;
            return sum.ToString("X2");
        }

        /// <summary>
        /// The text between '$' and '*' when line is a sentence whose checksum matches (hex case
        /// ignored); otherwise null.
        /// </summary>
        public static string CheckedBody(string line)
        {
            int star = line.LastIndexOf('*');
            if (!line.StartsWith("$") || star < 1 || star + 3 != line.Length)
                return null;
            string body = line.Substring(1, star - 1);
            if (!String.Equals(Checksum(body), line.Substring(star + 1), StringComparison.OrdinalIgnoreCase))
                return null;
            return body;
        }

        private static string I(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static string D(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static string B(bool value)
        {
            return value ? "1" : "0";
        }

        private static string T(DateTime value)
        {
            return value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
