using System;
using System.Globalization;

namespace NMEAToolkit.Response
{
    /// <summary>
    /// Base of the device-to-host messages. A device sentence reads "$AGM,TYPE,values*HH": field 0
    /// is the talker, field 1 the TYPE (the class name), the values start at field 2. Numbers are
    /// read in invariant culture, booleans as "0"/"1", times as yyyyMMddHHmmss in UTC.
    /// </summary>
    public class NMEAResponse
    {
        #region "Fields"
        string _Sentence = "";
        string[] _Fields = new string[0];
        #endregion

        #region "Public Properties"
        /// <summary>
        /// The sentence as received, from '$' to the checksum.
        /// </summary>
        public string Sentence
        {
            get
            {
                return _Sentence;
            }
        }
        #endregion

        #region "Public Methods"
        /// <summary>
        /// Reads the message from a sentence. Returns false when a field is missing or does not
        /// convert; the message is then not distributed.
        /// </summary>
        public virtual bool ParseSentence(NMEASentence pSentence)
        {
            _Sentence = pSentence.Sentence;
            _Fields = pSentence.Fields;
            try
            {
                ParseFields();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public override string ToString()
        {
            return _Sentence;
        }
        #endregion

        #region "Field readers"
        /// <summary>
        /// Reads the values out of the fields; the base message has none.
        /// </summary>
        protected virtual void ParseFields()
        {
        }
        protected string Text(int pIndex)
        {
            return _Fields[pIndex];
        }
        /// <summary>
        /// The fields from pIndex to the end joined again with commas, so a last text value keeps
        /// any comma it holds. Empty when the sentence ends before pIndex.
        /// </summary>
        protected string Rest(int pIndex)
        {
            return (pIndex < _Fields.Length ? String.Join(",", _Fields, pIndex, _Fields.Length - pIndex) : "");
        }
        protected int Int(int pIndex)
        {
            return int.Parse(_Fields[pIndex], NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
        protected long Long(int pIndex)
        {
            return long.Parse(_Fields[pIndex], NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
        protected double Double(int pIndex)
        {
            return double.Parse(_Fields[pIndex], NumberStyles.Float, CultureInfo.InvariantCulture);
        }
        protected bool Bool(int pIndex)
        {
            return (Int(pIndex) != 0);
        }
        protected DateTime Time(int pIndex)
        {
            return DateTime.ParseExact(_Fields[pIndex], "yyyyMMddHHmmss", CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }
        protected int Count
        {
            get
            {
                return _Fields.Length;
            }
        }
        #endregion
    }

    #region Messages with free text only
    public class AGMDAT : NMEAResponse { }
    public class ANTSTAT : NMEAResponse { }
    public class CHOPSTAT : NMEAResponse { }
    public class DETECTINFO : NMEAResponse { }
    public class DISCONNECTACK : NMEAResponse { }
    public class FILESTAT : NMEAResponse { }
    public class FSSUCCESS : NMEAResponse { }
    public class PING : NMEAResponse { }
    public class SATASREP : NMEAResponse { }
    public class SHUTDOWN : NMEAResponse { }
    public class STATECAN : NMEAResponse { }
    #endregion

    /// <summary>
    /// Name, Version, HWRev: the answer to "Config Utility".
    /// </summary>
    public class IDENT : NMEAResponse
    {
        public string Name { get; private set; }
        public string Version { get; private set; }
        public string HWRev { get; private set; }
        protected override void ParseFields()
        {
            Name = Text(2);
            Version = Text(3);
            HWRev = Rest(4);
        }
    }

    /// <summary>
    /// The parameter goes on the wire as its position in PARAMETERS (17 for AGMNAME), then the
    /// value, which may itself hold commas.
    /// </summary>
    public class PARAM : NMEAResponse
    {
        public PARAMETERS ParamType { get; private set; }
        public string ParamValue { get; private set; }
        protected override void ParseFields()
        {
            ParamType = (PARAMETERS)Int(2);
            ParamValue = Rest(3);
        }
    }

    /// <summary>
    /// Same fields as PARAM, for the stored default of a parameter.
    /// </summary>
    public class DEFAULT : PARAM { }

    public class POWERSTAT : NMEAResponse
    {
        public bool IsOn { get; private set; }
        protected override void ParseFields()
        {
            IsOn = Bool(2);
        }
    }

    public class STATEBATTERY : NMEAResponse
    {
        public double Volts { get; private set; }
        protected override void ParseFields()
        {
            Volts = Double(2);
        }
    }

    /// <summary>
    /// State is the display text, e.g. "GPS Ready" or "Acquiring".
    /// </summary>
    public class STATEGPS : NMEAResponse
    {
        public string State { get; private set; }
        protected override void ParseFields()
        {
            State = Rest(2);
        }
    }

    /// <summary>
    /// FixValid, Quality (0-6), NumSat, FixTime, Lat, Lon, HDOP, hAcc, vAcc, Height (mm).
    /// </summary>
    public class STATEGPSFIX : NMEAResponse
    {
        public bool FixValid { get; private set; }
        public int Quality { get; private set; }
        public int NumSat { get; private set; }
        public DateTime FixTime { get; private set; }
        public double Lat { get; private set; }
        public double Lon { get; private set; }
        public float HDOP { get; private set; }
        public int hAcc { get; private set; }
        public int vAcc { get; private set; }
        public int Height { get; private set; }
        protected override void ParseFields()
        {
            FixValid = Bool(2);
            Quality = Int(3);
            NumSat = Int(4);
            FixTime = Time(5);
            Lat = Double(6);
            Lon = Double(7);
            HDOP = (float)Double(8);
            hAcc = Int(9);
            vAcc = Int(10);
            Height = Int(11);
        }
    }

    public class STATERTCTIME : NMEAResponse
    {
        public bool NoGPSSession { get; private set; }
        public bool OnAlert { get; private set; }
        public int PastFails { get; private set; }
        public int CurrentFails { get; private set; }
        public int SecondsSinceSync { get; private set; }
        protected override void ParseFields()
        {
            NoGPSSession = Bool(2);
            OnAlert = Bool(3);
            PastFails = Int(4);
            CurrentFails = Int(5);
            SecondsSinceSync = Int(6);
        }
    }

    public class STATEINAND : NMEAResponse
    {
        public long BytesTotal { get; private set; }
        public long BytesRemain { get; private set; }
        protected override void ParseFields()
        {
            BytesTotal = Long(2);
            BytesRemain = Long(3);
        }
    }

    public class STATEMONITOR : NMEAResponse
    {
        public bool IsMonitoring { get; private set; }
        public int NumPasses { get; private set; }
        protected override void ParseFields()
        {
            IsMonitoring = Bool(2);
            NumPasses = Int(3);
        }
    }

    public class STATEHFP : NMEAResponse
    {
        public string State { get; private set; }
        public string Error { get; private set; }
        protected override void ParseFields()
        {
            State = Text(2);
            Error = Rest(3);
        }
    }

    public class STREAMSTAT : NMEAResponse
    {
        public string StreamType { get; private set; }
        public bool IsOn { get; private set; }
        protected override void ParseFields()
        {
            StreamType = Text(2);
            IsOn = Bool(3);
        }
    }

    public class SENSORSTAT : NMEAResponse
    {
        public string SensorName { get; private set; }
        public bool IsTripped { get; private set; }
        protected override void ParseFields()
        {
            SensorName = Text(2);
            IsTripped = Bool(3);
        }
    }

    /// <summary>
    /// The unit's state, sent by name (e.g. "MONITORING").
    /// </summary>
    public class AGMSTATE : NMEAResponse
    {
        public enum AGMSTATEENUM
        {
            Powerdown,
            CHARGING,
            LEVELING,
            MONITORING,
            READY,
            SYNCING,
            TRIGGERING
        }
        public AGMSTATEENUM State { get; private set; }
        protected override void ParseFields()
        {
            State = (AGMSTATEENUM)Enum.Parse(typeof(AGMSTATEENUM), Text(2));
        }
    }

    /// <summary>
    /// AgeOfLastFix is in seconds, -1 when the unit has had no fix.
    /// </summary>
    public class CURRENTTIME : NMEAResponse
    {
        public DateTime CurrentGPSTime { get; private set; }
        public DateTime CurrentUTCTime { get; private set; }
        public int AgeOfLastFix { get; private set; }
        protected override void ParseFields()
        {
            CurrentGPSTime = Time(2);
            CurrentUTCTime = Time(3);
            AgeOfLastFix = Int(4);
        }
    }

    /// <summary>
    /// AlarmSet, then the day of the month, hour, minute and second of the alarm. A cleared alarm
    /// may be sent as the flag alone, which leaves the time fields at 0.
    /// </summary>
    public class WAKEALARMSTAT : NMEAResponse
    {
        public bool AlarmSet { get; private set; }
        public int AlarmDate { get; private set; }
        public int AlarmHour { get; private set; }
        public int AlarmMinute { get; private set; }
        public int AlarmSecond { get; private set; }
        protected override void ParseFields()
        {
            AlarmSet = Bool(2);
            if (Count > 3)
            {
                AlarmDate = Int(3);
                AlarmHour = Int(4);
                AlarmMinute = Int(5);
                AlarmSecond = Int(6);
            }
        }
    }

    public class XFERREADY : NMEAResponse
    {
        public string Filename { get; private set; }
        public int Filesize { get; private set; }
        protected override void ParseFields()
        {
            Filename = Text(2);
            Filesize = Int(3);
        }
    }

    /// <summary>
    /// Status "NOTCOMPLETE" asks the host for another round.
    /// </summary>
    public class XFERDONE : NMEAResponse
    {
        public string Status { get; private set; }
        public string ErrorMessage { get; private set; }
        protected override void ParseFields()
        {
            Status = Text(2);
            ErrorMessage = Rest(3);
        }
    }

    public class XFERERROR : NMEAResponse
    {
        public string Message { get; private set; }
        protected override void ParseFields()
        {
            Message = Rest(2);
        }
    }

    public class FSERROR : NMEAResponse
    {
        public string ErrorMessage { get; private set; }
        protected override void ParseFields()
        {
            ErrorMessage = Rest(2);
        }
    }

    public class FSDIRENTRY : NMEAResponse
    {
        public string Entry { get; private set; }
        protected override void ParseFields()
        {
            Entry = Rest(2);
        }
    }

    public class FSDIRERROR : NMEAResponse
    {
        public string Message { get; private set; }
        protected override void ParseFields()
        {
            Message = Rest(2);
        }
    }

    public class FLASHSTAT : NMEAResponse
    {
        public bool Success { get; private set; }
        public string Message { get; private set; }
        protected override void ParseFields()
        {
            Success = Bool(2);
            Message = Rest(3);
        }
    }

    /// <summary>
    /// A standard waypoint sentence, "$GPWPL,DDMM.mmm,N|S,DDDMM.mmm,E|W,ID": its Label is GPWPL
    /// and it has no TYPE field. Latitude and Longitude are decimal degrees, negative south and
    /// west.
    /// </summary>
    public class GPWPL : NMEAResponse
    {
        public string ID { get; private set; }
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        protected override void ParseFields()
        {
            EvtaTec.Latitude lat = new EvtaTec.Latitude();
            lat.LatEnc = Double(1);
            EvtaTec.Longitude lon = new EvtaTec.Longitude();
            lon.LonEnc = Double(3);
            Latitude = (Text(2) == "S" ? -lat.Lat : lat.Lat);
            Longitude = (Text(4) == "W" ? -lon.Lon : lon.Lon);
            ID = Text(5);
        }
    }
}
