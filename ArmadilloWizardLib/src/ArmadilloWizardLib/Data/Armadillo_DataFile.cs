using System;

using WelreRex;

// THE BASE CLASS ARMADILLO_DATAFILE

namespace ArmadilloWizardLib.Data
{
    /// <summary>
    /// This is an abstract class. Each concrete inheritance will implement the reading and writing routines. 
    /// 
    /// Belongs to Namespace ArmadilloWizardLib.Data
    /// </summary>
    public abstract class Armadillo_DataFile
    {
        /// <summary>
        /// The integer values appear to follow a receiver's fix-type numbering. Keep these values
        /// stable if they are stored as numbers in files.
        /// </summary>
        public enum GPSQuality
        {
            No_Fix = 0,
            Dead_Reckoning_Only = 1,
            _2D_Fix = 2,
            _3D_Fix = 3,
            GPS_and_Dead_Reckoning_Combined = 4,
            Time_Only_Fix = 5,
            reserved = 6
        }

        #region Status Update Functions

        private string _filePath = "";
        private string _readableName = "";
        private DateTime _selectedPassTime = DateTime.MinValue;

        private string _Source = "";
        private string _SourceSoftware = "";
        private string _SourceFile = "Unknown";
        /// <summary>
        /// This default applies until a subclass or caller sets a measured value.
        /// </summary>
        private float _SpeedOfSoundInMedium = 1498f;


        private string _createdByUser = "";

        private string _agmName = "";
        /// <summary>
        /// A value of -1 marks an ID that has not been assigned. The same convention holds for the
        /// RTU, site, LiveMap run, pig and threshold fields.
        /// </summary>
        private int _agmID = -1;

        private string _rtuName = "";
        private int _rtuID = -1;

        private string _FactoryID = "Unknown";
        private string _firmwareVer = "";

        private string _jobName = "";
        private string _jobNumber = "";
        private string _siteName = "";

        private int _siteID = -1;

        private int _LiveMapRunID = -1;

        private string _pigName = "";

        private int _pigID = -1;

        private int _girthweldDetectionThreshold = -1;

        /// <summary>
        /// This field is protected, so subclasses can write it directly. Doing so skips the dirty
        /// flag that _setTimeOffset sets.
        /// </summary>
        protected TimeSpan _TimeOffset = new TimeSpan(0);

        private double _latitude = 0.0;
        private double _longitude = 0.0;
        private int _numberOfSatellites = 0;
        private Armadillo_DataFile.GPSQuality _gpsQuality = GPSQuality.No_Fix;
        private float _HDOP = 0;
        private int _elevation = 0;
        private int _horizontalAccuracy = 0;
        private int _verticalAccuracy = 0;

        private bool _validFix = false;
        private bool _validTime = false;

        /// <summary>
        /// DateTime.MinValue means no fix time has been recorded.
        /// </summary>
        private DateTime _timeOfLastFix = DateTime.MinValue;
    

        private string _notes = "";

        public enum PassClassification
        {
            Valid,
            Invalid
        }

        private PassClassification _classification = PassClassification.Valid;

        /// <summary>
        /// number of bytes you can consider to be a "run line count" of the data stored on the Armadillo_DataFile.
        /// 
        /// i.e., not the whole file, not just the header.
        /// </summary>
        private long _dataCount = 0;

        /// <summary>
        /// Each concrete file format writes itself here. The base class has no read or write logic
        /// of its own.
        /// </summary>
        public abstract void Save();

        public int DataVersion 
        { 
            get; set; 
        }

        public string ErrorMessage
        {
            get;
            set;
        } = "";

        /// <summary>
        /// Setting FilePath does not mark the file dirty.
        /// </summary>
        public string FilePath { get { return _filePath; } set { _filePath = value; } }
        public string ReadableName { get { return _readableName; }  set 
            {
                _readableName = value;
                _isDirty = true;
            } }

        public DateTime SelectedPassTime { get { return _selectedPassTime; } 
            set 
            {
                _selectedPassTime = value;
                _isDirty = true;
            } }

        /// <summary>
        /// Each property reads and writes through a protected virtual pair like this one. A
        /// subclass can override the pair to back the property with its own header storage instead
        /// of the private field.
        /// </summary>
        protected virtual string _getSource()
        {
            return _Source;
        }

        protected virtual void _setSource(string s)
        {
            _Source = s;
        }
        
        public string Source
        {
            get
            {
                return _getSource();
            }
            set
            {
                // The value is stored first and the file is flagged dirty afterwards, through the
                // overridable _setIsDirty.
                _setSource(value);
                _setIsDirty(true);
            }
        }

        protected virtual string _getSourceSoftware()
        {
            return _SourceSoftware;
        }

        protected virtual void _setSourceSoftware(string s)
        {
            _SourceSoftware = s;
        }

        public string SourceSoftware
        {
            get
            {
                return _getSourceSoftware();
            }
            set
            {
                _setSourceSoftware(value);
                _setIsDirty(true);
            }
        }

        protected virtual string _getSourceFile()
        {
            return _SourceFile;
        }

        protected virtual void _setSourceFile(string s)
        {
            _SourceFile = s;
        }

        /// <summary>
        /// This holds the original name of the file that the data was read from. If the data was read from an ASCII file, this field records that file's name. 
        /// </summary>
        public string SourceFile
        {
            get
            {
                return _getSourceFile();
            }
            set
            {
                _setSourceFile(value);
                _setIsDirty(true);
            }
        }

        protected virtual float _getSpeedOfSoundInMedium()
        {
            return _SpeedOfSoundInMedium;
        }

        protected virtual void _setSpeedOfSoundInMedium(float f)
        {
            _SpeedOfSoundInMedium = f;
        }

        /// <summary>
        /// The speed of sound in the medium (fluid) the data was collected in.
        /// </summary>
        public float SpeedOfSoundInMedium
        {
            get
            {
                return _getSpeedOfSoundInMedium();
            }
            set
            {
                _setSpeedOfSoundInMedium(value);
                _setIsDirty(true);
            }
        }

        protected virtual string _getCreatedByUser()
        {
            return _createdByUser;
        }

        protected virtual void _setCreatedByUser(string s)
        {
            _createdByUser = s;
        }

        /// <summary>
        /// Human readable field: The name of the user that created this file. This can be the user who converted an ASCII log file to a RAW or CSV file, or more uselessly, the person who convereted a binary RAW armadillo log file to an ASCII file. 
        /// This should really, really not get used, since we have moved to a metadata-centric database, where the user associates these data with a metadata record in the database. 
        /// But, we are just being thorough. 
        /// </summary>
        public string CreatedByUser
        {
            get
            {
                return _getCreatedByUser();
            }
            set
            {
                _setCreatedByUser(value);
                _setIsDirty(true);
            }
        }

        protected virtual string _getAGMName()
        {
            return _agmName;
        }

        protected virtual void _setAGMName(string s)
        {
            _agmName = s;
        }

        /// <summary>
        /// This holds the name of the actual, specific AGM that the data was collected by (i.e., not just "an AGM", but rather which one.) 
        /// </summary>
        public string AGMName
        {
            get
            {
                return _getAGMName();
            }
            set
            {
                _setAGMName(value);
                _isDirty = true;
            }
        }

        protected virtual int _getAGMID()
        {
            return _agmID;
        }

        protected virtual void _setAGMID(int i)
        {
            _agmID = i;
        }

        /// <summary>
        /// This field holds the user-defined AGM ID number. This is the VERY FIRST THREE SIGNIFICANT DIGITS of the serial number of the GPS unit on the AGM. 
        /// 
        /// So, for AGM serial# 032017456, the ID number would be 032. 
        /// 
        /// Use this filed to search for all files subsets that were collected with a specive AGM. 
        /// 
        /// Even better, we update the AGM database with this number on file import, and associate this file with AGM serial #, so (as long as there is only ever one AGM with serial MMM), one can search for all files that were ever collected with a particular AGM.
        /// </summary>
        public int AGMID
        {
            get
            {
                return _getAGMID();
            }
            set
            {
                _setAGMID(value);
                _isDirty = true;
            }
        }

        protected virtual string _getRTUName()
        {
            return _rtuName;
        }

        protected virtual void _setRTUName(string s)
        {
            _rtuName = s;
        }

        /// <summary>
        /// This field holds the name of the actual, specific RTU that the data was collected by (i.e., not just "an RTU", but rather which one.)
        /// </summary>
        public string RTUName
        {
            get
            {
                return _getRTUName();
            }
            set
            {
                _setRTUName(value);
                _isDirty = true;
            }
        }

        protected virtual int _getRTUID()
        {
            return _rtuID;
        }

        protected virtual void _setRTUID(int i)
        {
            _rtuID = i;
        }

        /// <summary>
        /// This field holds the user-defined RTU ID number. This is the VERY FIRST THREE SIGNIFICANT DIGITS of the serial number of the GPS unit on the RTU. It is the same as the GPSID field of the AGM classes, and should really just be a block copy for the AGM AND ASCII file types. 
        /// Use this filed to search for all files subsets that were collected with a specive RTU. 
        /// Even better, we update the RTU database with this number on file import, and associate this file with RTU serial #, so (as long as there is only ever one RTU with serial MMM), one can search for all files that were ever collected with a particular RTU.
        /// </summary>
        public int RTUID
        {
            get
            {
                return _getRTUID();
            }
            set
            {
                _setRTUID(value);
                _isDirty = true;
            }
        }

        protected virtual string _getFactoryID()
        {
            return _FactoryID;
        }

        protected virtual void _setFactoryID(string s)
        {
            _FactoryID = s;
        }

        /// <summary>
        /// This MUST be either "Unknown" or "Armadillo". This lets the codebase know how to treat the data that is in the file. 
        /// 
        /// "Armadillo" means use the Armadillo data model. 
        /// "Unknown" means use the passive travel computer data model. 
        /// 
        /// </summary>
        public string FactoryID
        {
            // The getter trims but the setter stores the raw value, so a padded value read back
            // will not equal what was written. Setting this property never marks the file dirty.
            get
            {
                return _getFactoryID().Trim();
            }
            set
            {
                _setFactoryID(value);
            }
        }

        protected virtual string _getFirmwareVer()
        {
            return _firmwareVer;
        }

        protected virtual void _setFirmwareVer(string s)
        {
            _firmwareVer = s;
        }

        /// <summary>
        /// This holds the firmware version number that was logging the data in the sled at the time the data were collected. 
        /// 
        /// This field is for the first 8 bytes of the firmware string. 
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                return _getFirmwareVer();
            }
            set
            {
                _setFirmwareVer(value);
                _isDirty = true;
            }
        }

        protected virtual string _getJobName()
        {
            return _jobName;
        }

        protected virtual void _setJobName(string s)
        {
            _jobName = s;
        }

        /// <summary>
        /// The human readable name of the pipeline segments that this log file covers. 
        /// </summary>
        public string JobName
        {
            get
            {
                return _getJobName();
            }
            set
            {
                _setJobName(value);
                _isDirty = true;
            }
        }

        protected virtual string _getJobNumber()
        {
            return _jobNumber;
        }

        protected virtual void _setJobNumber(string s)
        {
            _jobNumber = s;
        }

        /// <summary>
        /// The Globally unique, Navigation + Management + Data collection system that holds the data that this file was derived from. 
        /// 
        /// Must match the "SITE NB:" fields in the emailed QA Reports to the client. 
        /// </summary>
        public string JobNumber
        {
            get
            {
                return _getJobNumber();
            }
            set
            {
                _setJobNumber(value);
                _isDirty = true;
            }
        }

        protected virtual string _getSiteName()
        {
            return _siteName;
        }

        protected virtual void _setSiteName(string s)
        {
            _siteName = s;
        }

        /// <summary>
        /// The human readable name of the pig launch / retrieval site. 
        /// </summary>
        public string SiteName
        {
            get
            {
                return _getSiteName();
            }
            set
            {
                _setSiteName(value);
                _isDirty = true;
            }
        }

        protected virtual int _getSiteID()
        {
            return _siteID;
        }

        protected virtual void _setSiteID(int i)
        {
            _siteID = i;
        }

        /// <summary>
        /// This field holds the site ID as maintained by the sites database in the Armadillo Wizard software. 
        /// </summary>
        public int SiteID
        {
            get
            {
                return _getSiteID();
            }
            set
            {
                _setSiteID(value);
                _isDirty = true;
            }
        }

        protected virtual int _getLiveMapRunID()
        {
            return _LiveMapRunID;
        }

        protected virtual void _setLiveMapRunID(int i)
        {
            _LiveMapRunID = i;
        }

        /// <summary>
        /// This field contains the unique ID number of a record in the LiveMap DB dbo.Run table. 
        /// </summary>
        public int LiveMapRunID
        {
            get
            {
                return _getLiveMapRunID();
            }
            set
            {
                _setLiveMapRunID(value);
                _isDirty = true;
            }
        }

        protected virtual string _getPigName()
        {
            return _pigName;
        }

        protected virtual void _setPigName(string s)
        {
            _pigName = s;
        }

        /// <summary>
        /// This field holds the name of the correlation tool used for this survey pass. 
        /// </summary>
        public string ToolName
        {
            get
            {
                return _getPigName();
            }
            set
            {
                _setPigName(value);
                _isDirty = true;
            }
        }

        protected virtual int _getPigID()
        {
            return _pigID;
        }

        protected virtual void _setPigID(int i)
        {
            _pigID = i;
        }

        /// <summary>
        /// This field holds the ID number of the correlation tool. 
        /// </summary>
        public int PigID
        {
            get
            {
                return _getPigID();
            }
            set
            {
                _setPigID(value);
                _isDirty = true;
            }
        }

        protected virtual int _getGirthweldDetectionThreshold()
        {
            return _girthweldDetectionThreshold;
        }

        protected virtual void _setGirthweldDetectionThreshold(int i)
        {
            _girthweldDetectionThreshold = i;
        }

        /// <summary>
        /// More geophysical stuff. This field holds the computed threshold value. 
        /// </summary>
        public int GirthweldDetectionThreshold
        {
            get
            {
                return _getGirthweldDetectionThreshold();
            }
            set
            {
                _setGirthweldDetectionThreshold(value);
                _isDirty = true;
            }
        }

        protected virtual TimeSpan _getTimeOffset()
        {
            return _TimeOffset;
        }

        protected virtual void _setTimeOffset(TimeSpan t)
        {
            _TimeOffset = t;
            // This is the only protected setter that sets the dirty flag itself. An override of
            // _setTimeOffset that does not call the base must set the flag on its own, because the
            // TimeOffset property does not.
            _isDirty = true;
        }

        public TimeSpan TimeOffset
        {
            get
            {
                return _getTimeOffset();
            }
            set
            {
                _setTimeOffset(value);
            }
        }

        public double TimeOffsetInHours
        {
            get
            {
                // Only the Hours and Minutes components are read; Days and Seconds are dropped. An
                // offset of 1 day 2 hours 30 minutes gives 2.5, not 26.5. A negative TimeSpan
                // keeps its sign in both parts, so -5:30 gives -5 + (-30/60) = -5.5.
                return TimeOffset.Hours + (TimeOffset.Minutes / 60d);
            }
            set
            {
                // The cast truncates toward zero, so the sign carries into both h and m. For -5.5,
                // h is -5 and m is (int)(-0.5 * 60) = -30, giving a TimeSpan of -5:30. For 5.75, h
                // is 5 and m is 45.
                int h = (int)value;
                // Minutes are truncated, not rounded, so fractions finer than a minute are lost.
                // For 5.999, m is (int)59.94 = 59, not a rounded 60. Binary fractions like 0.1 can
                // also land a minute low after the multiply.
                int m = (int)((value - h) * 60);
                // This setter goes through TimeOffset, so _setTimeOffset marks the file dirty even
                // when the value has not changed.
                TimeOffset = new TimeSpan(h, m, 0);
            }
        }

        protected virtual double _getLatitude()
        {
            return _latitude;
        }

        protected virtual void _setLatitude(double d)
        {
            _latitude = d;
        }

        /// <summary>
        /// This field holds the geographic latitude of the pass. This is primarily useful in Magnetic based passes, in which such a value is used to calculed the suggested MagnetizingCurrent2ndEstimate value.
        /// </summary>
        public double Latitude
        {
            get
            {
                return _getLatitude();
            }
            set
            {
                _setLatitude(value);
                _isDirty = true;
            }
        }

        protected virtual double _getLongitude()
        {
            return _longitude;
        }

        protected virtual void _setLongitude(double d)
        {
            _longitude = d;
        }

        /// <summary>
        /// This field holds the geographic longitude of the pass.
        /// </summary>
        public double Longitude
        {
            get
            {
                return _getLongitude();
            }
            set
            {
                _setLongitude(value);
                _isDirty = true;
            }
        }

        protected virtual int _getNumberOfSatellites()
        {
            return _numberOfSatellites;
        }

        protected virtual void _setNumberOfSatellites(int n)
        {
            _numberOfSatellites = n;
        }

        /// <summary>
        /// This field contains the number of satellite that the gps system could see and use to triangulate the position of the sled at the computed time. 
        /// </summary>
        public int NumberOfSatellites
        {
            get
            {
                return _getNumberOfSatellites();
            }
            set
            {
                _setNumberOfSatellites(value);
                _isDirty = true;
            }
        }

        protected virtual GPSQuality _getGPSQuality()
        {
            return _gpsQuality;
        }

        protected virtual void _setGPSQuality(Armadillo_DataFile.GPSQuality q)
        {
            _gpsQuality = q;
        }

        /// <summary>
        /// This field contains the quality of the information about location and time. 
        /// </summary>
        public Armadillo_DataFile.GPSQuality GPS_Quality
        {
            get
            {
                return _getGPSQuality();
            }
            set
            {
                _setGPSQuality(value);
                _isDirty = true;
            }
        }

        protected virtual float _getHDOP()
        {
            return _HDOP;
        }

        protected virtual void _setHDOP(float f)
        {
            _HDOP = f;
        }

        /// <summary>
        /// This is the GPS Horizontal Degradation of Precision value.
        /// </summary>
        public float HDOP
        {
            get
            {
                return _getHDOP();
            }
            set
            {
                _setHDOP(value);
                _isDirty = true;
            }
        }

        protected virtual int _getElevation()
        {
            return _elevation;
        }

        protected virtual void _setElevation(int n)
        {
            _elevation = n;
        }

        /// <summary>
        /// This field holds the elevation at which the gps status and position where computed. This field can (should?) be used to comput the next one - horizontal accuracy. 
        /// </summary>
        public int Elevation
        {
            get
            {
                return _getElevation();
            }
            set
            {
                _setElevation(value);
                _isDirty = true;
            }
        }

        protected virtual int _getHorizontalAccuracy()
        {
            return _horizontalAccuracy;
        }

        protected virtual void _setHorizontalAccuracy(int n)
        {
            _horizontalAccuracy = n;
        }

        /// <summary>
        /// This field holds a computed value from the HDOP and Elevation fields that represents the cartesian accuracy of the lat/lon and elevation coordinate data. 
        /// </summary>
        public int HorizontalAccuracy
        {
            get
            {
                return _getHorizontalAccuracy();
            }
            set
            {
                _setHorizontalAccuracy(value);
                _isDirty = true;
            }
        }

        protected virtual int _getVerticalAccuracy()
        {
            return _verticalAccuracy;
        }

        protected virtual void _setVerticalAccuracy(int n)
        {
            _verticalAccuracy = n;
        }

        public int VerticalAccuracy
        {
            get
            {
                return _getVerticalAccuracy();
            }
            set
            {
                _setVerticalAccuracy(value);
                _isDirty = true;
            }
        }

        protected virtual bool _getValidFix()
        {
            return _validFix;
        }

        protected virtual void _setValidFix(bool b)
        {
            _validFix = b;
        }

        /// <summary>
        /// This field holds a FALSE value if the GPS unit was unable to get a position fix (lat, lon, elevation) for any reason. 
        /// </summary>
        public bool ValidFix
        {
            get
            {
                return _getValidFix();
            }
            set
            {
                _setValidFix(value);
                _isDirty = true;
            }
        }

        protected virtual bool _getValidTime()
        {
            return _validTime;
        }

        protected virtual void _setValidTime(bool b)
        {
            _validTime = b;
        }

        /// <summary>
        /// This field holds a FALSE value if the GPS unit is unable to provide a valid time for any reason. 
        /// </summary>
        public bool ValidTime
        {
            get
            {
                return _getValidTime();
            }
            set
            {
                _setValidTime(value);
                _isDirty = true;
            }
        }

        protected virtual DateTime _getTimeOfLastFix()
        {
            return _timeOfLastFix;
        }

        protected virtual void _setTimeOfLastFix(DateTime d)
        {
            _timeOfLastFix = d;
        }

        /// <summary>
        /// This field holds the Greenwhich Mean Timestamp of the last valid GPS fix prior to logging data. 
        /// 
        /// This means that this field will hold the value of the time at which lat/lon position data was valid. 
        /// 
        /// This value is interesting, but not terribly useful. This used to then be used to compute the TimeOffset value (compare the end-of-pass time to this value), but that calc is now done elsewhere. 
        /// </summary>
        public DateTime TimeOfLastFix
        {
            get
            {
                return _getTimeOfLastFix();
            }
            set
            {
                _setTimeOfLastFix(value);
                _isDirty = true;
            }
        }

        protected virtual string _getNotes()
        {
            return _notes;
        }

        protected virtual void _setNotes(string s)
        {
            _notes = s;
        }

        /// <summary>
        /// The human-readable notes in this file. 
        /// </summary>
        public string Notes
        {
            get
            {
                return _getNotes();
            }
            set
            {
                _setNotes(value);
                _isDirty = true;
            }
        }

        protected virtual PassClassification _getClassification()
        {
            return _classification;
        }

        protected virtual void _setClassification(PassClassification c)
        {
            _classification = c;
        }

        /// <summary>
        /// This holds the status of this pass. This is primarily set by the user to remove a pass from all funure processing or visibility. 
        /// </summary>        
        public PassClassification Classification
        {
            get
            {
                return _getClassification();
            }
            set
            {
                _setClassification(value);
                _isDirty = true;
            }
        }

        protected virtual long _getDataCount()
        {
            return _dataCount;
        }

        protected virtual void _setDataCount(long l)
        {
            _dataCount = l;
        }

        /// <summary>
        /// number of bytes you can consider to be a "run line count" of the data stored on the Armadillo_DataFile.
        /// 
        /// i.e., not the whole file, not just the header.
        /// </summary>
        public long DataCount
        {
            get
            {
                return _getDataCount();
            }
            // Unlike most properties, setting DataCount does not mark the file dirty.
            set
            {
                _setDataCount(value);
            }
        }

        /// <summary>
        /// The base has no data, so it reports the widest range: start at DateTime.MinValue here
        /// and end at DateTime.MaxValue below. A subclass that reads records is expected to
        /// override both.
        /// </summary>
        protected virtual DateTime _getDataStartTime()
        {
            return DateTime.MinValue;
        }

        public DateTime DataStartTime
        {
            get
            {
                return _getDataStartTime();
            }
        }

        /// <summary>
        /// The base returns DateTime.MaxValue as the end of the data range. See the note on
        /// _getDataStartTime.
        /// </summary>
        protected virtual DateTime _getDataEndTime()
        {
            return DateTime.MaxValue;
        }

        public DateTime DataEndTime
        {
            get
            {
                return _getDataEndTime();
            }
        }

        #endregion

        private bool _isDirty = false;

        /// <summary>
        /// Source, SourceSoftware, SourceFile, SpeedOfSoundInMedium and CreatedByUser set the flag
        /// through _setIsDirty, so an override here affects them. The other setters write _isDirty
        /// directly and bypass any override.
        /// </summary>
        protected virtual bool _getIsDirty()
        {
            return _isDirty;
        }

        protected virtual void _setIsDirty(bool b)
        {
            _isDirty = b;
        }

        /// <summary>
        /// Read-only from outside. Only setters inside this class, or a subclass through
        /// _setIsDirty, can change it. Nothing shown here ever clears it.
        /// </summary>
        public bool Dirty
        {
            get { return _getIsDirty(); }
        }

        #region "User Settings" Functions
        /// <summary>
        /// Method to set all user configurable options (i.e., settings that are NOT user-calculated, or user-entered in the "metadata" UI) to their mother earth-intended default values.
        /// 
        /// Example: reset Classification to Valid. 
        /// </summary>
        public virtual void ClearUserSettings()
        {
            // Each assignment goes through its public setter, so clearing the settings always
            // leaves the file dirty, even when every value was already at its default.
            Classification = PassClassification.Valid;
            SelectedPassTime = DateTime.MinValue;
            Notes = "";
            // This routes through the TimeOffsetInHours setter, so the offset becomes a zero
            // TimeSpan.
            TimeOffsetInHours = 0.0;
            SiteName = "";
        }

        /// <summary>
        /// Method to copy all user configurable options (i.e., settings that are NOT user-calculated, or user-entered in the "metadata" UI) into local, out parameters. 
        /// </summary>
        public virtual void GetCurrentUserSettings(out Armadillo_DataFile.PassClassification classification, out DateTime selectedPassTime, out DateTime selectedPassTimeUTC, out string notes, out double utcOffsetInHours, out string site)
        {
            classification = Classification;
            selectedPassTime = SelectedPassTime;
            // SelectedPassTime is kept in GPS time, so the UTC output takes off the leap seconds.
            selectedPassTimeUTC = Armadillo_Util.GetUTCTimeFromGPSTime(SelectedPassTime);
            notes = Notes;
            // This is read through TimeOffsetInHours, so any days or seconds in the stored offset
            // do not appear in the result.
            utcOffsetInHours = TimeOffsetInHours;
            site = SiteName;
        }
        #endregion

        /// <summary>
        /// Constructs the value for the ReadableName property of the DataFile object. The base implementation returns the current ReadableName.
        /// </summary>
        protected virtual string _ConstructReadableName()
        {
            return ReadableName;
        }

        /// <summary>
        /// The assignment goes through the ReadableName setter, so the file is marked dirty even
        /// when the base returns the same name unchanged.
        /// </summary>
        public void ReconstructReadableName()
        {
            ReadableName = _ConstructReadableName();
        }
    }
}
