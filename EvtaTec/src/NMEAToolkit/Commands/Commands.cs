/*
 * Builds the "$AGMCOMM" command sentences. Each class derives from NMEACommand and takes its
 * arguments in the constructor. In GetSentence it assembles "$AGMCOMM," with a verb and
 * comma-separated fields closed by "*", passes that to NMEAStringTools.AddCRC and appends CR LF,
 * while ToString gives a display name. Argument values are concatenated as they stand with no
 * quoting, so a string holding a comma or "*" would change the field layout. SetDefault and
 * SetParam reuse the parameter field of GetDefault and GetParam and add a value field.
 */
using System;

namespace NMEAToolkit.Commands
{
    /// <summary>
    /// Sends a time split into hour, minute, second and milliseconds plus the three integers X, Y
    /// and Z, all as unpadded decimals; e.g. (12, 5, 9, 40, -3, 7, 0) gives
    /// "$AGMCOMM,AMRDATA,12,5,9,40,-3,7,0*" before AddCRC.
    /// </summary>
    public class AMRDATA : NMEACommand
    {
        int _Hour = 0;
        int _Minute = 0;
        int _Second = 0;
        int _MSec = 0;
        int _X = 0;
        int _Y = 0;
        int _Z = 0;
        public override string ToString()
        {
            return "AMRDATA";
        }
        public AMRDATA(int pHour, int pMinute, int pSecond, int pMSec, int pX, int pY, int pZ)
        {
            _Hour = pHour;
            _Minute = pMinute;
            _Second = pSecond;
            _MSec = pMSec;
            _X = pX;
            _Y = pY;
            _Z = pZ;
        }
        public override string GetSentence()
        {
            // String.Format is called with no arguments, so the text passes through unchanged as
            // long as it holds no braces, which digits and commas never produce.
            string strReturn =
                NMEAStringTools.AddCRC(
                    String.Format(
                        "$AGMCOMM,AMRDATA," + _Hour.ToString() + "," + _Minute.ToString() + "," +
                                    _Second.ToString() + "," + _MSec.ToString() + "," + _X.ToString() + "," +
                                      _Y.ToString() + "," +
                                      _Z.ToString() + "*"));
            // Each sentence ends with CR LF, so the device sees a line terminator after the
            // checksum on every platform.
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Takes no arguments; the sentence is constant, so every instance produces the same text.
    /// </summary>
    public class SetTrigger : NMEACommand
    {
        public override string ToString()
        {
            return "Set Trigger";
        }
        public SetTrigger()
        {
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC(String.Format("$AGMCOMM,SETTRIGGER*"));
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Has only the default parameterless constructor, and its sentence carries no fields.
    /// </summary>
    public class GetPassTimes : NMEACommand
    {
        public override string ToString()
        {
            return "Get Pass Times";
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,GETPASSES*");
            return strReturn + "\r\n";
        }
    }

    public class GetPowerStatus : NMEACommand
    {
        public override string ToString()
        {
            return "Get Power Status";
        }
        public GetPowerStatus()
        {
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC(String.Format("$AGMCOMM,POWERGETSTAT*"));
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Sends the device name as given and the flag as 1 or 0; e.g. ("GPS", true) gives
    /// "$AGMCOMM,POWERCTRL,GPS,1*" before AddCRC.
    /// </summary>
    public class PowerCtrl : NMEACommand
    {
        string _Device = "";
        bool _On;
        public override string ToString()
        {
            return "Set Power Control";
        }
        public PowerCtrl(string pDeviceName, bool pIsOn)
        {
            _Device = pDeviceName;
            _On = pIsOn;
        }
        public override string GetSentence()
        {
            string strOnOff;

            if (_On == true)
                strOnOff = "1";
            else
                strOnOff = "0";
            string strReturn = NMEAStringTools.AddCRC(
                    "$AGMCOMM,POWERCTRL," + _Device + "," +
                                    strOnOff + "*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// This class encapsulates the FSDIR command.
    /// </summary>
    public class FSDIR : NMEACommand
    {
        /// <summary>
        /// The "/" default is always replaced, since the only constructor assigns this field.
        /// </summary>
        string _BaseDirectory = "/";
        bool _Recursive = false;

        public override string ToString()
        {
            return "Get Filesystem Directory Listing";
        }
        /// <summary>
        /// Creates a new FSDIR command
        /// </summary>
        /// <param name="pBaseDirectory">The folder to use as the basis for the
        /// directory listing command.</param>
        /// <param name="pRecursive">True if the directory listing should
        /// be recursive.</param>
        public FSDIR(string pBaseDirectory, bool pRecursive)
        {
            _BaseDirectory = pBaseDirectory;
            _Recursive = pRecursive;
        }

        /// <summary>
        /// For example, FSDIR("/logs", true) gives "$AGMCOMM,FSDIR,/logs,1*" before AddCRC.
        /// </summary>
        public override string GetSentence()
        {

            string recursiveSTR;

            if (_Recursive == true)
                recursiveSTR = "1";
            else
                recursiveSTR = "0";

            string strReturn = NMEAStringTools.AddCRC(
                "$AGMCOMM,FSDIR," + _BaseDirectory + "," + recursiveSTR + "*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Uses the same layout as FSDIR: the path as given, then 1 or 0 for the recursive flag.
    /// </summary>
    public class FSDELETE : NMEACommand
    {
        string _Path = "";
        bool _Recursive = false;
        public FSDELETE(string pPath, bool pRecursive)
        {
            _Path = pPath;
            _Recursive = pRecursive;
        }
        public override string GetSentence()
        {
            string recursiveSTR;

            if (_Recursive == true)
                recursiveSTR = "1";
            else
                recursiveSTR = "0";
            string strReturn =
                NMEAStringTools.AddCRC(
                    "$AGMCOMM,FSDELETE," + _Path + "," + recursiveSTR + "*");
            return strReturn + "\r\n";
        }
    }

    public class FSMKDIR : NMEACommand
    {
        string _Path = "/";
        string _Name = "";
        /// <summary>
        /// Path and name are sent as two separate fields, not joined here; e.g. ("/data", "run1")
        /// gives "$AGMCOMM,FSMKDIR,/data,run1*".
        /// </summary>
        public FSMKDIR(string pPath, string pName)
        {
            _Path = pPath;
            _Name = pName;
        }
        public override string GetSentence()
        {
            string strReturn =
                NMEAStringTools.AddCRC(
                    "$AGMCOMM,FSMKDIR," + _Path + "," + _Name + "*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// FileName and StartPoint can be changed after construction, and GetSentence reads them each
    /// time it is called.
    /// </summary>
    public class OpenDataRead : NMEACommand
    {
        string _FileName = "";
        float _StartPoint = 0.0f;
        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                _FileName = value;
            }
        }
        public float StartPoint
        {
            get
            {
                return _StartPoint;
            }
            set
            {
                _StartPoint = value;
            }
        }
        public OpenDataRead(string pFileName, float pStartPoint)
        {
            _FileName = pFileName;
            _StartPoint = pStartPoint;
        }
        public override string ToString()
        {
            return "Open Data Read";
        }
        /// <summary>
        /// The invariant culture keeps the decimal point as '.', so 1.5f is sent as "1.5" even
        /// where the current culture writes "1,5", which would split the value into two fields.
        /// </summary>
        public override string GetSentence()
        {
            string strReturn =
                NMEAStringTools.AddCRC(
                    "$AGMCOMM,OPENDATAREAD," + _FileName +
                    "," + _StartPoint.ToString(System.Globalization.CultureInfo.InvariantCulture) + "*");
            return strReturn + "\r\n";
        }
    }

    public class CloseDataRead : NMEACommand
    {
        public override string ToString()
        {
            return "Close Data Read";
        }
        public CloseDataRead()
        {
        }
        public override string GetSentence()
        {
            string strReturn =
                NMEAStringTools.AddCRC(
                    String.Format("$AGMCOMM,CLOSEDATAREAD*"));
            return strReturn + "\r\n";
        }
    }

    public class Disconnect : NMEACommand
    {
        public Disconnect()
        {
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,AGMDISCONNECT*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Sends the PARAMETERS member name from Enum.ToString. The internal field and parameterless
    /// constructor let the derived SetDefault assign the parameter itself.
    /// </summary>
    public class GetDefault : NMEACommand
    {
        #region "Fields"
        internal PARAMETERS _ParamType;
        #endregion

        #region "Public Properties"
        public PARAMETERS ParamType
        {
            get
            {
                return _ParamType;
            }
        }
        #endregion

        #region "Public Methods"
        public override string ToString()
        {
            return "GetDefualt";
        }
        #endregion

        #region "Constructors/Destructors"
        public GetDefault(PARAMETERS pParamType)
        {
            _ParamType = pParamType;
        }
        /// <summary>
        /// Runs implicitly when a SetDefault is constructed and leaves _ParamType at
        /// default(PARAMETERS) until the subclass assigns it.
        /// </summary>
        internal GetDefault()
        {
        }
        #endregion

        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC(
                String.Format("$AGMCOMM,GETDEFAULT," + _ParamType.ToString() + "*"));
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Has the same shape as GetDefault but uses the GETPARAM verb; SetParam derives from it the
    /// same way.
    /// </summary>
    public class GetParam : NMEACommand
    {
        #region "Fields"
        internal PARAMETERS _ParamType;
        #endregion

        #region "Public Properties"
        public PARAMETERS ParamType
        {
            get
            {
                return _ParamType;
            }
        }
        #endregion
        #region "Public Methods"
        public override string ToString()
        {
            return "GetParam";
        }
        #endregion
        #region "Constructors/Destructors"
        public GetParam(PARAMETERS pParamType)
        {
            _ParamType = pParamType;
        }
        /// <summary>
        /// Runs implicitly when a SetParam is constructed, before SetParam assigns _ParamType.
        /// </summary>
        internal GetParam()
        {
        }
        #endregion

        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC(
                String.Format("$AGMCOMM,GETPARAM," + _ParamType.ToString() + "*"));
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// The state is sent by its enum member name, e.g. STATES.GPSFIX gives
    /// "$AGMCOMM,GETSTATE,GPSFIX*" before AddCRC, so renaming a member changes the text sent.
    /// </summary>
    public class GetState : NMEACommand
    {
        #region "Enumerations"
        public enum STATES
        {
            GPS,
            INAND,
            MONITOR,
            BATTERY,
            FIRMWARE,
            CAN,
            GPSFIX,
            RTCTIME
        }
        #endregion

        #region "Fields"
        STATES _StateType;
        #endregion

        #region "Public Properties"
        public STATES StateType
        {
            get
            {
                return _StateType;
            }
        }
        #endregion

        #region "Public Methods"
        public override string ToString()
        {
            return "GetState";
        }
        #endregion

        #region "Constructors/Destructors"
        public GetState(STATES pStateType)
        {
            _StateType = pStateType;
        }
        #endregion

        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC(
                String.Format("$AGMCOMM,GETSTATE," + _StateType.ToString() + "*"));
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Overrides GetSentence and ToString, so an instance of this class never produces the
    /// GETDEFAULT text of its base class.
    /// </summary>
    public class SetDefault : GetDefault
    {
        #region "Fields"
        string _ParamValue;
        #endregion

        #region "Public Properties"
        public string ParamValue
        {
            get
            {
                return _ParamValue;
            }
        }
        #endregion
        #region "Public Methods"
        public override string ToString()
        {
            return "SetDefault";
        }
        #endregion
        #region "Constructors/Destructors"
        public SetDefault(PARAMETERS pParamType, string pParamValue)
        {
            //We inherit the parameter type from the GetDefault object
            _ParamType = pParamType;
            _ParamValue = pParamValue;
        }
        #endregion

        /// <summary>
        /// The value string follows the parameter member name unchanged; e.g. a value of "10" ends
        /// the body with ",10*".
        /// </summary>
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC(
                "$AGMCOMM,SETDEFAULT," + _ParamType.ToString() + "," + _ParamValue + "*");
            return strReturn + "\r\n";
        }
    }

    public class SetParam : GetParam
    {
        #region "Fields"
        string _ParamValue = "";
        #endregion
        #region "Public Properties"
        public string ParamValue
        {
            get
            {
                return _ParamValue;
            }
        }
        #endregion
        #region "Public Methods"
        public override string ToString()
        {
            return "SetParam";
        }
        #endregion
        #region "Constructors/Destructors"
        /// <summary>
        /// The implicit call to the internal GetParam constructor runs first, then both fields are
        /// set here.
        /// </summary>
        public SetParam(PARAMETERS pParamType, string pParamValue)
        {
            //We inherit the parameter type from the GetParam command
            _ParamType = pParamType;
            _ParamValue = pParamValue;
        }
        #endregion

        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC(
                "$AGMCOMM,SETPARAM," + _ParamType.ToString() + "," + _ParamValue + "*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// StartMonitor and the StopMonitor below differ only in the verb, and neither carries fields.
    /// </summary>
    public class StartMonitor : NMEACommand
    {
        public override string ToString()
        {
            return "StartMonitor";
        }
        public StartMonitor()
        {
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,STARTMONITOR*");
            return strReturn + "\r\n";
        }
    }

    public class StopMonitor : NMEACommand
    {
        public override string ToString()
        {
            return "StopMonitor";
        }
        public StopMonitor()
        {
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,STOPMONITOR*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// The stream kind is mapped to a fixed token rather than sent by enum name, so these members
    /// can be renamed without changing the text sent.
    /// </summary>
    public class SetStream : NMEACommand
    {
        #region "Enumerations"
        public enum STREAM_TYPE
        {
            STREAM_GPS_TIME,
            STREAM_GPS_POS,
            STREAM_AGM_DATA
        }
        #endregion
        #region "Fields"
        STREAM_TYPE _StreamType;
        bool _YesNo;
        #endregion
        #region "Public Properties"
        public STREAM_TYPE StreamType
        {
            get
            {
                return _StreamType;
            }
        }
        public bool YesNo
        {
            get
            {
                return _YesNo;
            }
        }
        #endregion
        #region "Constructors/Destructors"
        public SetStream(STREAM_TYPE pType, bool pYesNo)
        {
            _StreamType = pType;
            _YesNo = pYesNo;
        }
        #endregion
        #region "Public Methods"
        public override string ToString()
        {
            return "SetStream";
        }
        public override string GetSentence()
        {
            string type = "";
            switch (_StreamType)
            {
                // A value outside these three cases leaves type empty, which yields
                // "$AGMCOMM,SETSTREAM,,1*" or ",0*".
                case STREAM_TYPE.STREAM_AGM_DATA:
                    type = "AGMDATA";
                    break;
                case STREAM_TYPE.STREAM_GPS_POS:
                    type = "GPSPOS";
                    break;
                case STREAM_TYPE.STREAM_GPS_TIME:
                    type = "GPSTIME";
                    break;
            }
            string sentence = "";
            // For example, (STREAM_GPS_POS, true) gives "$AGMCOMM,SETSTREAM,GPSPOS,1*" before
            // AddCRC.
            if (_YesNo == true)
                sentence = "$AGMCOMM,SETSTREAM," + type + ",1*";
            else
                sentence = "$AGMCOMM,SETSTREAM," + type + ",0*";

            string strReturn = NMEAStringTools.AddCRC(sentence);
            return strReturn + "\r\n";
        }
        #endregion

    }

    /// <summary>
    /// Constant sentence with no fields.
    /// </summary>
    public class FormatSDCard : NMEACommand
    {
        public override string ToString()
        {
            return "Format SD Card";
        }
        public FormatSDCard()
        {
        }

        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,SDFORMAT*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Sends a path and a signed int size; e.g. ("/a.bin", 2048) gives
    /// "$AGMCOMM,XFERPUSH,/a.bin,2048*", and sizes above int.MaxValue cannot be passed.
    /// </summary>
    public class XferPush : NMEACommand
    {
        string _FilePath;
        int _FileSize;
        public XferPush(string pFilePath, int pFileSize)
        {
            _FilePath = pFilePath;
            _FileSize = pFileSize;
        }
        public override string ToString()
        {
            return "XferPush";
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,XFERPUSH," +
                _FilePath + "," + _FileSize.ToString() + "*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// The offset is unsigned, so it cannot be negative; e.g. ("log.txt", 512) gives
    /// "$AGMCOMM,XFERPULL,log.txt,512*".
    /// </summary>
    public class XferPull : NMEACommand
    {
        string _FileName;
        uint _StartOffset;
        public string FileName
        {
            get
            {
                return _FileName;
            }
        }
        public uint StartOffset
        {
            get
            {
                return _StartOffset;
            }
        }
        public XferPull(string pFileName, uint pStartOffset)
        {
            _FileName = pFileName;
            _StartOffset = pStartOffset;
        }
        public override string ToString()
        {
            return "XferPull";
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,XFERPULL," +
                _FileName + "," + _StartOffset.ToString() + "*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Sends the file name, then the start and end indexes in that order; nothing here checks that
    /// start is not above end.
    /// </summary>
    public class XferPullData : NMEACommand
    {
        string _FileName;
        uint _StartIndex;
        uint _EndIndex;
        public string FileName
        {
            get
            {
                return _FileName;
            }
        }
        public uint StartIndex
        {
            get
            {
                return _StartIndex;
            }
        }
        public uint EndIndex
        {
            get
            {
                return _EndIndex;
            }
        }
        public XferPullData(string pFileName, uint pStartIndex, uint pEndIndex)
        {
            _FileName = pFileName;
            _StartIndex = pStartIndex;
            _EndIndex = pEndIndex;
        }
        public override string ToString()
        {
            return "XferPullData";
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,XFERPULLDATA," +
                _FileName + "," + _StartIndex.ToString() + "," + _EndIndex.ToString() + "*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Sends one signed int; e.g. 4096 gives "$AGMCOMM,FILLINAND,4096*".
    /// </summary>
    public class FILLINAND : NMEACommand
    {
        int _BytesToLeaveFree;
        public int BytesToLeaveFree
        {
            get
            {
                return _BytesToLeaveFree;
            }
        }
        public FILLINAND(int pBytesToLeaveFree)
        {
            _BytesToLeaveFree = pBytesToLeaveFree;
        }
        public override string ToString()
        {
            return "FILLINAND";
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,FILLINAND," +
                _BytesToLeaveFree.ToString() + "*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Constant sentence with no fields.
    /// </summary>
    public class STOPFILLINAND : NMEACommand
    {
        public override string ToString()
        {
            return "STOPFILLINAND";
        }
        public STOPFILLINAND()
        {
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,STOPFILLINAND*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Asks for the unit's clock; the answer is CURRENTTIME.
    /// </summary>
    public class GETCURRENTTIME : NMEACommand
    {
        public override string ToString()
        {
            return "GETCURRENTTIME";
        }
        public GETCURRENTTIME()
        {
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,GETCURRENTTIME*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Clears the wake alarm; the unit answers WAKEALARMSTAT with the alarm flag off.
    /// </summary>
    public class CLEARWAKEALARM : NMEACommand
    {
        public override string ToString()
        {
            return "CLEARWAKEALARM";
        }
        public CLEARWAKEALARM()
        {
        }
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,CLEARWAKEALARM*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Sets the wake alarm. Only the day of the month and the time of day are sent, as plain ints,
    /// in the order the unit reports them back in WAKEALARMSTAT; the year and month are left to
    /// the unit.
    /// </summary>
    public class SETWAKEALARM : NMEACommand
    {
        /// <summary>
        /// Only Day, Hour, Minute and Second are read from this value; Hour uses the 0 to 23 range.
        /// </summary>
        DateTime _WakeTime;
        public override string ToString()
        {
            return "SETWAKEALARM";
        }
        public SETWAKEALARM(DateTime pWakeTime)
        {
            _WakeTime = pWakeTime;
        }
        /// <summary>
        /// For example, a DateTime on the 5th at 07:03:09 gives "$AGMCOMM,SETWAKEALARM,5,7,3,9*"
        /// before AddCRC.
        /// </summary>
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,SETWAKEALARM," +
                _WakeTime.Day.ToString() + "," + _WakeTime.Hour.ToString() + "," +
                _WakeTime.Minute.ToString() + "," + _WakeTime.Second.ToString() + "*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Tells the unit to shut down after the host disconnects.
    /// </summary>
    public class SHUTDOWN : NMEACommand
    {
        public override string ToString()
        {
            return "SHUTDOWN";
        }
        public SHUTDOWN()
        {
        }
        /// <summary>
        /// Constant sentence; every instance produces the same text.
        /// </summary>
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,SHUTDOWN*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Lets the unit run a session without a GPS fix; the answer is STATERTCTIME.
    /// </summary>
    public class SETNONGPSSESSION : NMEACommand
    {
        public override string ToString()
        {
            return "SETNONGPSSESSION";
        }
        public SETNONGPSSESSION()
        {
        }
        /// <summary>
        /// As with the other field-less commands, only AddCRC and the CR LF change the fixed text.
        /// </summary>
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,SETNONGPSSESSION*");
            return strReturn + "\r\n";
        }
    }

    /// <summary>
    /// Connects the unit to the headset stored in HFPADDRESS; the answer is STATEHFP.
    /// </summary>
    public class HFPCONNECT : NMEACommand
    {
        public override string ToString()
        {
            return "HFPCONNECT";
        }
        public HFPCONNECT()
        {
        }
        /// <summary>
        /// Carries no fields in the sentence itself.
        /// </summary>
        public override string GetSentence()
        {
            string strReturn = NMEAStringTools.AddCRC("$AGMCOMM,HFPCONNECT*");
            return strReturn + "\r\n";
        }
    }
}
