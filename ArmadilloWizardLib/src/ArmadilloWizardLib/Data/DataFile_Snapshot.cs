/*
 * Holds a snapshot of magnetic, antenna, geo and chirp sensor readings in memory, one sample list
 * per sensor type, and reads or writes it as a versioned binary file. Loading checks the version
 * and file label, then reads header fields gated by version, then hands the sample block to one of
 * three readers picked by version. The readers convert older timestamps to GPS time as they go.
 * Saving always writes the newest layout, with header, samples and trailing fields in the same
 * order LoadFrom reads them. A shared lock object guards sample appends and the start and end time
 * scans.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using WelreRex.Logging;

namespace ArmadilloWizardLib.Data
{
    /// <summary>
    /// This class represents a pared down snapshot of a pipeline pass.
    /// All data is stored in the object.
    /// The object can be written to and from disk.
    /// </summary>
    public class DataFile_Snapshot : Armadillo_DataFile
    {
        #region CONST Constants

        /// <summary>
        /// File version
        /// </summary>
        public const   int    VERSION                       = 9;
        /// <summary>
        /// Only a file of exactly this version is read by _ReadDataSamples_ver8; lower versions go
        /// to the version 7 reader and higher ones to the version 9 reader.
        /// </summary>
        private const  int    VERSION_AGM2_DATA             = 8;
        /// <summary>
        /// Files below version 6 must carry this label, and files of version 6 and up must carry
        /// FILE_ID; any other label makes LoadFrom throw.
        /// </summary>
        public  const  string FILE_ID_VER_5_OR_LESS         = "Pass File Lite Data";
        public  const  string FILE_ID                       = "Snapshot Data";
        public  const  string EXT_SNAPSHOT_FILE = ".pfd";
        #endregion //CONST Constants

        #region Private members

        /// <summary>
        /// MFL / Surveydata has been stored in this store, will change overtime.           
        /// </summary>
        public  enum SupportedSensors
        {
            /// <summary>
            /// In version 9 files these numeric values are written as the one-byte sample type, so
            /// changing a value changes how existing files are read.
            /// </summary>
            MFL_X =  0, //MagnetXA and MagnetXB
            MFL_Y =  1, //MagnetYA and MagnetYB
            MFL_Z =  2, //MagnetZA and MagnetZB
            Ant_X =  3, //AnteXA, AnteXB and AnteXC
            Ant_Y =  4, //AnteYA, AnteYB and AnteYC
            Ant_Z =  5, //AnteZA, AnteZB and AnteZC
            Geo_I =  6, //This can store GeoI or inclination
            Geo_E =  7, //This can store GeoE or eccentricity
            Chirp =  8, //This is Float File old HMTool Data on Pig Bridge MainForm
            Ant_X_A =  9,
            Ant_Y_A = 10,
            Ant_Z_A = 11,
            Ant_X_B = 12,
            Ant_Y_B = 13,
            Ant_Z_B = 14,
            Ant_X_C = 15,
            Ant_Y_C = 16,
            Ant_Z_C = 17,
            MFL_X_HDR = 18,
            MFL_Y_HDR = 19,
            MFL_Z_HDR = 20,
            /// <summary>
            /// 255 still fits in the one-byte type field; version 8 samples with a type code
            /// outside the known set are filed here.
            /// </summary>
            Unknown  =255,
        }

        /// <summary>
        /// Type codes used by version 8 files; _ReadDataSamples_ver8 maps each one to the
        /// SupportedSensors member of the same name.
        /// </summary>
        public enum AGMData2_TypeOfData
        {
            MFL_X =  0,
            MFL_Y =  1,
            MFL_Z =  2,
            Ant_X =  3,
            Ant_Y =  4,
            Ant_Z =  5,
            Geo_I =  6,
            Geo_E =  7,
        }

        /// <summary>
        /// Datapoint on where the value was recorded.
        /// Storage for this type of data may change over time, like 
        /// the SupportedSensors above.
        /// Accelerometer x, current y, encoder z
        /// </summary>
        public class DataSample
        {
            /// <summary>
            /// Timestamp of where this sample was recored.
            /// </summary>
            public DateTime Timestamp_GPS { get; set; } = DateTime.MinValue;

            /// <summary>
            /// UTC is derived on every read by subtracting the leap seconds for the stored GPS time.
            /// Only Timestamp_GPS is stored and written to disk.
            /// </summary>
            public DateTime Timestamp_UTC
            {
                // Example: if GetLeapSeconds returns 18 for the stored GPS time, a GPS time of
                // 12:00:18 reads back as 12:00:00 UTC.
                get
                {
                    int leap = Armadillo_Util.GetLeapSeconds(Timestamp_GPS);
                    return Timestamp_GPS.AddSeconds(-1 * leap);
                }
                // The leap count is looked up for the GPS time already stored, not for the
                // incoming value, so the result depends on what Timestamp_GPS held before the
                // assignment.
                set
                {
                    int leap = Armadillo_Util.GetLeapSeconds(Timestamp_GPS);
                    
                    Timestamp_GPS = value.AddSeconds(leap);
                }
            }
            
            /// <summary>
            /// The raw value from the sensor.
            /// This value is unconverted. So the data is in counts from the ADC, not milligauss.
            /// </summary>
            public float Value { get; set; }

            /// <summary>
            /// On disk this is a single byte written by WriteBytes, but ReadBytes does not read it
            /// back; the version 9 reader consumes that byte first and passes the type to the
            /// constructor.
            /// </summary>
            public SupportedSensors  SensorType { get; set; } = SupportedSensors.Unknown;

            public DataSample()
            { }
            public DataSample(SupportedSensors sensor_type)
            { SensorType = sensor_type; }
            public DataSample(SupportedSensors sensor_type, DateTime timestamp)
            {
                SensorType = sensor_type; 
                Timestamp_GPS  = timestamp;
            }
            public DataSample(SupportedSensors sensor_type, DateTime timestamp, float val)
            {
                SensorType = sensor_type;
                Timestamp_GPS  = timestamp;
                Value = val;
            }

            /// <summary>
            /// Layout per sample is one type byte, an Int64 from ToBinary, which keeps the
            /// DateTimeKind, and a 4-byte float: 13 bytes in all.
            /// </summary>
            public virtual void WriteBytes(BinaryWriter wrt)
            {
                wrt.Write((byte)SensorType);
                wrt.Write(Timestamp_GPS.ToBinary());
                wrt.Write(this.Value);
            }
            /// <summary>
            /// Starts after the type byte, which the caller has already read, so it reads only the
            /// 8-byte timestamp and the 4-byte value.
            /// </summary>
            public virtual void ReadBytes(BinaryReader rdr)
            {
                Timestamp_GPS = DateTime.FromBinary(rdr.ReadInt64());
                Value        = rdr.ReadSingle();
            }
        }

        /// <summary>
        /// A chirp sample has two extra floats after the base fields, so a chirp record takes 21
        /// bytes against 13 for the base sample.
        /// </summary>
        public class ChirpDataSample : DataSample
        {
            public float TimeOfFlight { get; set; } = 0f;
            public float SignalToNoise { get; set; } = 0f;
            public ChirpDataSample() : base()
            {

            }
            public ChirpDataSample(SupportedSensors sensor_type) : base(sensor_type)
            {
                
            }
            public ChirpDataSample(SupportedSensors sensor_type, DateTime timestamp) : base(sensor_type, timestamp)
            {
                
            }
            public ChirpDataSample(SupportedSensors sensor_type, DateTime timestamp, float val) : base(sensor_type, timestamp, val)
            {
                
            }
            /// <summary>
            /// The base fields must be read first, then the two extra floats in the same order
            /// WriteBytes writes them.
            /// </summary>
            public override void ReadBytes(BinaryReader rdr)
            {
                base.ReadBytes(rdr);
                TimeOfFlight  = rdr.ReadSingle();
                SignalToNoise = rdr.ReadSingle();
            }

            /// <summary>
            /// Appends the two chirp floats after the base record, matching the read order in
            /// ReadBytes.
            /// </summary>
            public override void WriteBytes(BinaryWriter wrt)
            {
                base.WriteBytes(wrt);
                wrt.Write(TimeOfFlight);
                wrt.Write(SignalToNoise);
            }
        }

        /// <summary>
        /// Held while samples are appended and while the start and end times are scanned, and by
        /// the Data setter when the dictionary is swapped.
        /// </summary>
        protected object _lock = new object();

        /// <summary>
        /// All of the data
        /// </summary>
        protected Dictionary<SupportedSensors, List<DataSample>> _data = new Dictionary<SupportedSensors, List<DataSample>>();

        #endregion //Private members

        #region INIT / Constructors

        /// <summary>
        /// Creates an empty list for every SupportedSensors member, Unknown included, so readers
        /// can index _data by any defined type without a missing-key check. A byte cast to an
        /// undefined value, such as 21, finds no list and throws on lookup.
        /// </summary>
        protected void _InitializeSensorLists()
        {
            _data[SupportedSensors.MFL_X] = new List<DataSample>();
            _data[SupportedSensors.MFL_Y] = new List<DataSample>();
            _data[SupportedSensors.MFL_Z] = new List<DataSample>();

            _data[SupportedSensors.MFL_X_HDR] = new List<DataSample>();
            _data[SupportedSensors.MFL_Y_HDR] = new List<DataSample>();
            _data[SupportedSensors.MFL_Z_HDR] = new List<DataSample>();

            _data[SupportedSensors.Ant_X]   = new List<DataSample>();
            _data[SupportedSensors.Ant_Y]   = new List<DataSample>();
            _data[SupportedSensors.Ant_Z]   = new List<DataSample>();

            _data[SupportedSensors.Ant_X_A] = new List<DataSample>();
            _data[SupportedSensors.Ant_Y_A] = new List<DataSample>();
            _data[SupportedSensors.Ant_Z_A] = new List<DataSample>();

            _data[SupportedSensors.Ant_X_B] = new List<DataSample>();
            _data[SupportedSensors.Ant_Y_B] = new List<DataSample>();
            _data[SupportedSensors.Ant_Z_B] = new List<DataSample>();

            _data[SupportedSensors.Ant_X_C] = new List<DataSample>();
            _data[SupportedSensors.Ant_Y_C] = new List<DataSample>();
            _data[SupportedSensors.Ant_Z_C] = new List<DataSample>();

            _data[SupportedSensors.Geo_I]   = new List<DataSample>();
            _data[SupportedSensors.Geo_E]   = new List<DataSample>();

            _data[SupportedSensors.Chirp]   = new List<DataSample>();

            _data[SupportedSensors.Unknown] = new List<DataSample>();
        }

        /// <summary>
        /// Starts with all sensor lists present and empty.
        /// </summary>
        public DataFile_Snapshot()
        {
            _InitializeSensorLists();
        }

        /// <summary>
        /// Lists are created before loading because every sample reader appends to an existing
        /// list.
        /// </summary>
        public DataFile_Snapshot(String fullpath)
        {
            _InitializeSensorLists();
            this.LoadFrom(fullpath);
        }

        /// <summary>
        /// LoadFrom for a pass file only logs a warning, so this leaves the snapshot with empty
        /// lists.
        /// </summary>
        public DataFile_Snapshot(ArmadilloPassFile fullData)
        {
            _InitializeSensorLists();
            this.LoadFrom(fullData);
        }
        #endregion

        #region BEGIN PUBLIC PROPERTIES

        /// <summary>
        /// The data of this snapshot.
        /// This returns the internal data, not a copy.
        ///  Warning! Not thread safe unless you lock this object.
        /// </summary>
        public Dictionary<SupportedSensors, List<DataSample>> Data
        {
            // Readers get the live dictionary, so changes made through it change this snapshot
            // directly.
            get
            {
                return _data;
            }
            // Replacing the dictionary drops the per-type lists made by _InitializeSensorLists
            // unless the new one supplies its own.
            set
            {
                lock (_lock)
                {
                    _data = value;
                }
            }
        }

        #endregion //END PUBLIC PROPERTIES












        #region BEGIN PUBLIC METHODS - Armadillo_DataFile overrides
        /// <summary>
        /// Returns the count of data available
        /// </summary>
        /// <returns>the count</returns>
        protected override long _getDataCount()
        {
            // Sums sample counts across all sensor lists without taking the lock. SaveTo writes
            // this total just before the samples it counts.
            int cnt = 0;
            foreach (SupportedSensors key in _data.Keys)
            {
                cnt += _data[key].Count;
            }
            return cnt;
        }
        /// <summary>
        /// Call this method to get the first timestamp of the data available.
        /// </summary>
        /// <returns></returns>
        protected override DateTime _getDataStartTime()
        {
            // DateTime.MaxValue is the start value so any real first timestamp compares lower; if
            // it survives, every list was empty.
            DateTime val = DateTime.MaxValue;
            lock (_lock)
            {
                foreach (SupportedSensors key in _data.Keys)
                {
                    // Only the first sample of each list is checked, so the result is the true
                    // earliest only when each list is in time order.
                    if (_data[key].Count > 0 && _data[key][0].Timestamp_GPS < val)
                    {
                        val = _data[key][0].Timestamp_GPS;
                    }
                }
            }
            // With no samples at all the method returns DateTime.MinValue instead of the MaxValue
            // it started with.
            if (val != DateTime.MaxValue)
            {
                return val;
            }
            return DateTime.MinValue;
        }
        /// <summary>
        /// Call this method to get the last timestamp of the data available.
        /// </summary>
        /// <returns></returns>
        protected override DateTime _getDataEndTime()
        {
            // The end scan mirrors the start scan: MinValue is the start value and only the last
            // element of each list is compared.
            DateTime val = DateTime.MinValue;
            lock (_lock)
            {
                foreach (SupportedSensors key in _data.Keys)
                {
                    // When a list is empty, lastIndex is -1. The Count check comes first, so index -1 is
                    // never read.
                    int lastIndex = _data[key].Count - 1;
                    if (_data[key].Count > 0 && _data[key][lastIndex].Timestamp_GPS > val)
                    {
                        val = _data[key][lastIndex].Timestamp_GPS;
                    }
                }
            }
            // With no samples the method returns DateTime.MaxValue, the opposite sentinel to
            // _getDataStartTime.
            if (val != DateTime.MinValue)
            {
                return val;
            }
            return DateTime.MaxValue;
        }
        /// <summary>
        /// Only the stored offset changes; sample timestamps are left as they are. The snapshot is
        /// marked dirty only when the new offset differs from the current one.
        /// </summary>
        protected override void _setTimeOffset(TimeSpan t)
        {
            // If there is no diff, do nothing.
            if (t == this._TimeOffset)
            { return; }

            _setIsDirty(true);

            _=t-this._TimeOffset; // For debugging
            this._TimeOffset = t;
        }
        #endregion //END PUBLIC METHODS - Armadillo_DataFile overrides

        #region BEGIN PUBLIC METHODS - Generic
        /// <summary>
        /// Saves the data to a stream.
        /// </summary>
        /// <param name="s"></param>
        public void SaveTo(Stream s)
        {
            // The writer wraps the caller's stream, and closing it at the end also closes that
            // stream.
            BinaryWriter wrt = new BinaryWriter(s);
            {
                // Write the File Version
                wrt.Write(VERSION);
                // Saving always uses the newest layout, so the object reports the newest version
                // afterward, whatever version it was loaded from.
                this.DataVersion = VERSION;

                wrt.Write(FILE_ID);     // file label

                wrt.Write(this.ReadableName);
                wrt.Write(this.Source);
                wrt.Write(this.SourceSoftware);
                wrt.Write(this.SourceFile);
                wrt.Write(this.SpeedOfSoundInMedium);
                wrt.Write(this.CreatedByUser);

                // AGM information
                wrt.Write(this.AGMName);
                wrt.Write(this.FactoryID);
                wrt.Write(this.FirmwareVersion);
                wrt.Write(this.JobName);
                wrt.Write(this.SiteName);
                // TimeOffset and TimeOfLastFix are stored as raw ticks, which carry no
                // DateTimeKind, while SelectedPassTime and sample times use ToBinary, which does.
                wrt.Write(this.TimeOffset.Ticks);
                wrt.Write(this.Latitude);
                wrt.Write(this.Longitude);
                wrt.Write(NumberOfSatellites);
                wrt.Write((int)GPS_Quality);
                wrt.Write(HDOP);
                wrt.Write(Elevation);
                wrt.Write(HorizontalAccuracy);
                wrt.Write(VerticalAccuracy);
                wrt.Write(this.ValidFix);
                wrt.Write(this.ValidTime);
                // LoadFrom reads every header field in this same order and with the same types, so
                // a change to one side must be matched on the other, with a new version number.
                wrt.Write(this.TimeOfLastFix.Ticks);

                wrt.Write(this.Notes);
                wrt.Write((int)this.Classification);
            
                // Write the selected pass time
                wrt.Write(SelectedPassTime.ToBinary());

                // Save the data
                // Compute the size required
                wrt.Write((UInt32)_getDataCount());
            
                // Samples are written list by list in dictionary order, each with its own type
                // byte, so the reader needs no grouping; it sends each sample back to its list by
                // that byte.
                foreach (SupportedSensors k in _data.Keys)
                {
                    foreach (DataSample ds in _data[k])
                    {
                        ds.WriteBytes(wrt);
                    }
                }

                // These fields follow the sample block; a reader knows where they start only
                // because the sample count and the per-type record sizes are known.
                wrt.Write(JobNumber);
                wrt.Write(this.LiveMapRunID);
                wrt.Write(this.SiteID);
                wrt.Write(this.AGMID);
                wrt.Write(RTUID);
                wrt.Write(RTUName);
                wrt.Write(this.PigID);
                wrt.Write(ToolName);
                wrt.Write(GirthweldDetectionThreshold);
            }

            // Closing the writer flushes and closes the underlying stream, and the snapshot is
            // then marked clean.
            wrt.Close();
            this._setIsDirty(false);
        }
        
        /// <summary>
        /// Creates the target directory if needed, refuses a read-only existing file, and then
        /// overwrites the file with SaveTo.
        /// </summary>
        public override void Save()
        {
            try
            {
                // if the directory does not exist, make it!
                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(this.FilePath)))
                { System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(this.FilePath)); }
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.Log("Failed to save Lite Pass Data: [" + e.Message + "]", ApplicationLogger.Severity.ERR);

                // A failure to create the directory is logged and then passed on to the caller.
                throw e;
            }

            // A file that does not exist yet passes this check; only an existing read-only file
            // stops the save.
            FileInfo info = new FileInfo(this.FilePath);
            if (info.Exists && info.IsReadOnly)
            {
                throw new Exception("Cannot save this file. It is marked as Read-Only.");
            }

            // Actually do the save.
            FileStream fs = new FileStream(this.FilePath, FileMode.Create);
            
            // FileMode.Create truncates an existing file, so an exception in SaveTo can leave the
            // file partly written.
            this.SaveTo(fs);
            
            fs.Close();
        }

        /// <summary>
        /// Color.FromArgb takes alpha as its first argument, so the four bytes are applied as
        /// alpha, red, green and blue in the order they are read.
        /// </summary>
        protected Color _LoadColor(BinaryReader rdr)
        {
            byte r = rdr.ReadByte();
            byte g = rdr.ReadByte();
            byte b = rdr.ReadByte();
            byte a = rdr.ReadByte();
            return Color.FromArgb(r, g, b, a);
        }

        protected void _ReadDataSamples_ver7_and_lower(int version, BinaryReader rdr, int data_count)
        {
            // Each record is an Int64 tick count followed by eight Int32 values, 40 bytes in all,
            // and yields eight samples that share its timestamp.
            for (int i = 0; i < data_count; i++)
            {
                // File Version 1 was the following
                Int64 ticks = rdr.ReadInt64();
                // These ticks carry no DateTimeKind, unlike version 9 records, which use
                // FromBinary.
                DateTime time = new DateTime(ticks);

                // Since that time is local time, we need to convert this time to 
                // GPS time since that is what it now represents
                if (version < 4)
                {
                    // Convert from UTC time to GPS time
                    if (time != DateTime.MinValue)
                    {
                        // Version 3 and lower stored UTC, so leap seconds are added; a MinValue
                        // time is left as is. Example: 12:00:00 with 18 leap seconds becomes
                        // 12:00:18.
                        int leap_seconds = Armadillo_Util.GetLeapSeconds(time);
                        time = time.Add(new TimeSpan(0, 0, leap_seconds));
                    }
                }
                // This uses TimeOffsetInHours as it stands when the method runs, which for version
                // 3 and up follows the header offset LoadFrom has just read. Example: 12:00:18
                // with an offset of -5 hours becomes 17:00:18.
                if (version < 5)
                {
                    // Convert this really crappy time to GPS time
                    time = time.AddHours(-1.0 * TimeOffsetInHours);
                }

                // The values are read as integers and stored as floats, in the fixed order MFL_X,
                // MFL_Y, MFL_Z, Ant_X, Ant_Z, Ant_Y, Geo_I, Geo_E.
                DataSample s = null;

                s = new DataSample(SupportedSensors.MFL_X, time);
                s.Value = rdr.ReadInt32();
                lock(_lock)
                {
                    this.Data[SupportedSensors.MFL_X].Add(s);
                }

                s = new DataSample(SupportedSensors.MFL_Y, time);
                s.Value = rdr.ReadInt32();
                lock (_lock)
                {
                    this.Data[SupportedSensors.MFL_Y].Add(s);
                }

                s = new DataSample(SupportedSensors.MFL_Z, time);
                s.Value = rdr.ReadInt32();
                lock (_lock)
                {
                    this.Data[SupportedSensors.MFL_Z].Add(s);
                }

                s = new DataSample(SupportedSensors.Ant_X, time);
                s.Value = rdr.ReadInt32();
                lock (_lock)
                {
                    this.Data[SupportedSensors.Ant_X].Add(s);
                }

                // On disk the Z antenna value comes before Y, so these two reads must not be
                // swapped.
                s = new DataSample(SupportedSensors.Ant_Z, time);
                s.Value = rdr.ReadInt32();
                lock (_lock)
                {
                    this.Data[SupportedSensors.Ant_Z].Add(s);
                }

                s = new DataSample(SupportedSensors.Ant_Y, time);
                s.Value = rdr.ReadInt32();
                lock (_lock)
                {
                    this.Data[SupportedSensors.Ant_Y].Add(s);
                }

                s = new DataSample(SupportedSensors.Geo_I, time);
                s.Value = rdr.ReadInt32();
                lock (_lock)
                {
                    this.Data[SupportedSensors.Geo_I].Add(s);
                }

                s = new DataSample(SupportedSensors.Geo_E, time);
                s.Value = rdr.ReadInt32();
                lock (_lock)
                {
                    this.Data[SupportedSensors.Geo_E].Add(s);
                }
            }
        }

        /// <summary>
        /// Reads the version 8 samples, each tagged with its AGM data type.
        /// </summary>
        /// <param name="rdr"></param>
        /// <param name="data_count"></param>
        protected void _ReadDataSamples_ver8(BinaryReader rdr, int data_count)
        {
            // Each record is an Int64 tick count, a one-byte type and an Int32 value, 13 bytes in
            // all; here the type byte comes after the timestamp, unlike version 9.
            for (int i = 0; i < data_count; i++)
            {
                DateTime timestamp   = new DateTime(rdr.ReadInt64());
                // Any byte is accepted by the cast; codes outside the eight known ones fall to the
                // default branch.
                AGMData2_TypeOfData itype       = (AGMData2_TypeOfData)rdr.ReadByte();
                int     value           = rdr.ReadInt32();
                DataSample ds = new DataSample();
                ds.Timestamp_GPS = timestamp;
                ds.Value         = value;

                // The two enums share values 0 to 7, but the mapping is spelled out so the two can
                // change apart.
                switch (itype)
                {
                case AGMData2_TypeOfData.MFL_X:
                    ds.SensorType = SupportedSensors.MFL_X;
                    break;
                case AGMData2_TypeOfData.MFL_Y:
                    ds.SensorType = SupportedSensors.MFL_Y;
                    break;
                case AGMData2_TypeOfData.MFL_Z:
                    ds.SensorType = SupportedSensors.MFL_Z;
                    break;
                case AGMData2_TypeOfData.Ant_X:
                    ds.SensorType = SupportedSensors.Ant_X;
                    break;
                case AGMData2_TypeOfData.Ant_Y:
                    ds.SensorType = SupportedSensors.Ant_Y;
                    break;
                case AGMData2_TypeOfData.Ant_Z:
                    ds.SensorType = SupportedSensors.Ant_Z;
                    break;
                case AGMData2_TypeOfData.Geo_I:
                    ds.SensorType = SupportedSensors.Geo_I;
                    break;
                case AGMData2_TypeOfData.Geo_E:
                    ds.SensorType = SupportedSensors.Geo_E;
                    break;
                // Unmapped codes are kept in the Unknown list rather than dropped, and that list
                // always exists.
                default:
                    ds.SensorType = SupportedSensors.Unknown;
                    break;
                }
                lock(_lock)
                {
                    this.Data[ds.SensorType].Add(ds);
                }
            }
        }
        /// <summary>
        /// The type byte decides both the sample class and the record length: 13 bytes for ordinary
        /// types and 21 for Chirp.
        /// </summary>
        protected void _ReadDataSamples_ver9_and_up(BinaryReader rdr, int data_count)
        {
            for (int i = 0; i < data_count; i++)
            {
                DataSample ds = null;
                // The type byte is read outside the try so it can go into the log message if
                // handling the sample fails.
                Byte type = rdr.ReadByte();
                try
                {
                    // The cast succeeds for any byte; an undefined type such as 0x15 fails only
                    // later, at the dictionary lookup.
                    SupportedSensors sensor_type = (SupportedSensors)type;

                    if (sensor_type == SupportedSensors.Chirp)
                    {
                        ds = new ChirpDataSample(sensor_type);
                    }
                    else
                    {
                        ds = new DataSample(sensor_type);
                    }
                    // The record body is read before the list lookup, so when the lookup then
                    // fails the stream has already moved past a 13-byte body and the loop goes on
                    // with the next sample.
                    ds.ReadBytes(rdr);

                    lock (_lock)
                    {
                        // A type with no list throws KeyNotFoundException here, which the catch
                        // below turns into a warning and a user-facing error message; the sample
                        // is dropped.
                        this.Data[sensor_type].Add(ds);
                    }
                }
                catch (Exception e)
                {
                    // The loop keeps going after this, so one bad sample does not stop the load,
                    // but ErrorMessage stays set for the caller.
                    ApplicationLogger.Instance.Log( string.Format("Unknown Sensor Type: [0x{0:X2}]: {1}", type, e.Message), ApplicationLogger.Severity.WARNING);
                    this.ErrorMessage = "This file contains unhandled sensor data. Please upgrade your program.";
                }
            }
        }

        /// <summary>
        /// Loads data from a stream.
        /// Note that this will not clear the existing dat.
        /// </summary>
        /// <param name="s"></param>
        public void LoadFrom(Stream s)
        {
            // The path is cleared because a stream has no path; the overloads that take a path set
            // it again after loading.
            this.FilePath = "";
            BinaryReader rdr = new BinaryReader(s);
            {
                // Version 1 is rejected outright, and versions above VERSION are rejected with an
                // upgrade message before anything else is read.
                this.DataVersion = rdr.ReadInt32();
                if (DataVersion == 1)
                {
                    throw new Exception("File Version is not supported");
                }
                // Example: a version 10 file read by this class, whose VERSION is 9, throws here.
                if (DataVersion > VERSION)
                {
                    throw new Exception("This data file is a newer data version than this software supports. Please visit https://www.vendor-site.example/ and update your Analyzer software.");
                }

                // Samples are appended to the existing lists, so loading twice into one object
                // doubles the data.
                String id = rdr.ReadString();
                if (DataVersion < 6)
                {
                    if (id != FILE_ID_VER_5_OR_LESS)
                    {
                        throw new Exception("File is not a recognized snapshot data file.");
                    }
                }
                else
                {
                    if (id != FILE_ID)
                    {
                        throw new Exception("File is not a recognized snapshot data file.");
                    }
                }

                // Version 2 files hold only this name before the selected pass time; every header
                // field in the block below needs version 3 or higher.
                this.ReadableName = rdr.ReadString();

                // Read the version 3 informatino
                if (DataVersion >= 3)
                {
                    this.Source = rdr.ReadString();

                    // Fields added in later versions sit in the middle of the header, so each must
                    // be gated at its exact position.
                    if (DataVersion >= 6)
                    {
                        this.SourceSoftware = rdr.ReadString();
                    }

                    if (DataVersion >= 8)
                    {
                        this.SourceFile = rdr.ReadString();
                    }

                    if (DataVersion >= 9)
                    {
                        this.SpeedOfSoundInMedium = rdr.ReadSingle();
                    }

                    CreatedByUser        = rdr.ReadString();

                    // AGM information
                    AGMName              = rdr.ReadString();
                    this.FactoryID       = rdr.ReadString();
                    this.FirmwareVersion = rdr.ReadString();
                    this.JobName         = rdr.ReadString();
                    this.SiteName        = rdr.ReadString();
                    // The offset is read before the samples, which matters because the version 4
                    // and lower readers use TimeOffsetInHours to shift timestamps.
                    this.TimeOffset      = new TimeSpan(rdr.ReadInt64());
                    this.Latitude        = rdr.ReadDouble();
                    this.Longitude       = rdr.ReadDouble();
                    this.NumberOfSatellites   = rdr.ReadInt32();
                    this.GPS_Quality     = (GPSQuality)rdr.ReadInt32();
                    this.HDOP            = rdr.ReadSingle();
                    this.Elevation       = rdr.ReadInt32();
                    this.HorizontalAccuracy = rdr.ReadInt32();
                    this.VerticalAccuracy = rdr.ReadInt32();
                    this.ValidFix        = rdr.ReadBoolean();
                    this.ValidTime       = rdr.ReadBoolean();
                    // The tick count is read back without a DateTimeKind, matching how SaveTo
                    // writes it.
                    this.TimeOfLastFix   = new DateTime(rdr.ReadInt64());
                    this.Notes           = rdr.ReadString();
                    this.Classification  = (PassClassification)rdr.ReadInt32();
                }

                // Version 3 and lower stored UTC, so the time is turned into GPS time; version 4
                // and lower then also remove the hour offset, as the sample reader does.
                SelectedPassTime = DateTime.FromBinary(rdr.ReadInt64());
                if (DataVersion < 4)
                {
                    SelectedPassTime = Armadillo_Util.GetGPSTimeFromUTCTime(SelectedPassTime);
                }
                // The MinValue and MaxValue sentinels are left alone so a missing selection stays
                // recognizable.
                if (DataVersion < 5)
                {
                    if (SelectedPassTime != DateTime.MinValue && SelectedPassTime != DateTime.MaxValue)
                    {
                        // We need to convert from that stupid offset time to the real time
                        SelectedPassTime = SelectedPassTime.AddHours(-1 * TimeOffsetInHours);
                    }
                }

                if (DataVersion < 6)
                {
                    // Version 5 and lower may hold a block of nine four-byte colors; they are read
                    // only to move past them and are then discarded.
                    if (rdr.ReadBoolean())
                    {
                        Color SELECTED_COLOR        = Color.Transparent;
                        Color SELECTED_LIGHT_COLOR  = this._LoadColor(rdr);
                        Color SELECTED_DARK_COLOR   = this._LoadColor(rdr);
                        Color SOLID_COLOR           = this._LoadColor(rdr);
                        Color SOLID_LIGHT_COLOR     = this._LoadColor(rdr);
                        Color SOLID_DARK_COLOR      = this._LoadColor(rdr);
                        Color BACKGROUND_COLOR      = this._LoadColor(rdr);
                        Color LINE_COLOR            = this._LoadColor(rdr);
                        Color AXIS_NAME_COLOR       = this._LoadColor(rdr);
                        Color AXIS_LABELS_COLOR     = this._LoadColor(rdr);
                    }
                }

                // Read the data
                int data_count = rdr.ReadInt32();
                // The count is read as Int32 though SaveTo writes it as UInt32; for version 7 and
                // lower it counts records of eight samples, and for later versions single samples.
                if (DataVersion <= 7)
                {
                    this._ReadDataSamples_ver7_and_lower(DataVersion, rdr, data_count);
                }
                else if (DataVersion == VERSION_AGM2_DATA)
                {
                    this._ReadDataSamples_ver8(rdr, data_count);
                }
                else
                {
                    this._ReadDataSamples_ver9_and_up(rdr, data_count);
                }

                // FACE UP MAP - FACEUPMAP - Face Up Map
                if (DataVersion >= 7)
                {
                    // These trailing fields exist only from version 7 on and must be read after
                    // the samples, since that is where they sit on disk.
                    this.JobNumber            = rdr.ReadString();
                    LiveMapRunID  = rdr.ReadInt32();
                    this.SiteID               = rdr.ReadInt32();
                    this.AGMID                = rdr.ReadInt32();
                    RTUID         = rdr.ReadInt32();
                    RTUName       = rdr.ReadString();
                    this.PigID                = rdr.ReadInt32();
                    ToolName      = rdr.ReadString();
                    GirthweldDetectionThreshold = rdr.ReadInt32();
                }
            }
            // Closing the reader also closes the stream passed in.
            rdr.Close();

            // Names from files before version 5 are rebuilt from the loaded samples, so this must
            // run after the sample block has been read.
            if (DataVersion < 5)
            {
                this.ReadableName = this._ConstructReadableName();
            }

            // A fresh load counts as unchanged even when old timestamps were converted on the way
            // in.
            this._setIsDirty(false);
        }
        /// <summary>
        /// The path is set after loading because LoadFrom(Stream) clears it.
        /// </summary>
        public void LoadFrom(Stream s, String filePath)
        {
            LoadFrom(s);
            FilePath = filePath;
        }
        /// <summary>
        /// Loads data from a file name
        /// </summary>
        /// <param name="filePath">fulll path of the file</param>
        public void LoadFrom(String filePath)
        {
            // Opens with read and write access first, and falls back to read-only access on any
            // failure; if that also fails, the exception reaches the caller.
            FileStream fs = null;
            
            try
            { fs = new FileStream(filePath, FileMode.Open); }
            catch
            { fs = new FileStream(filePath, FileMode.Open, FileAccess.Read); }

            // The path is assigned only after a successful load, since LoadFrom(Stream) blanks it
            // at the start.
            this.LoadFrom(fs);
            this.FilePath = filePath;

            fs.Close();
        }

        /// <summary>
        /// Loads nothing: the snapshot keeps whatever samples it already has and only a warning is
        /// logged.
        /// </summary>
        public void LoadFrom(ArmadilloPassFile fullData)
        {
            ApplicationLogger.Instance.Log("We cannot load raw data into a snapshot. This has been deprecated.",
                ApplicationLogger.Severity.WARNING);
        }
        #endregion //END PUBLIC METHODS - Generic

        /// <summary>
        /// It does error checking for default empty data.
        /// </summary>
        /// <returns></returns>
        protected override String _ConstructReadableName()
        {
            // Example: with samples starting at 17:00:18 GPS and an offset of -5 hours, the name
            // shows 12:00:18 after the date, in the yyyy MM dd - HH:mm:ss format.
            String val = "Pass Data: ";

            // DataCount is the number of samples over all sensor lists.
            if (this.DataCount == 0)
            {
                val += "Empty";
                return val;
            }
            else
            {
                // The start time is found only when samples exist, so the MinValue returned for
                // empty data never reaches the name.
                DateTime time = this._getDataStartTime();
                time = time.AddHours(this.TimeOffsetInHours);
    
                val += time.ToString("yyyy MM dd - HH:mm:ss");
                return val;
            }
        }

        /// <summary>
        /// A stored name is preferred; an empty one is replaced by a name built from the current
        /// data, which is not saved back.
        /// </summary>
        public override string ToString()
        {
            if (this.ReadableName.Length > 0)
            {
                return this.ReadableName;
            }

            return this._ConstructReadableName();
        }
    }
}
