/*
 * Parses a PSS stream into objects. The stream holds one 512-byte header block followed by
 * 512-byte passage blocks. The outer constructor checks the stream length, builds a Header from
 * the first block, then builds one Passage per remaining block. Each Passage is given the header's
 * data version and time offset, so version 6 fields are read only for newer files. Header and
 * Passage catch their own parse exceptions into an Error string. The outer constructor stops on a
 * failed header, and it drops failed passages while appending their errors to its own Error. Both
 * files and passages sort by start time through CompareTo.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ArmadilloWizardLib.Data
{
    /// <summary>
    /// Represents a PSS file byte structure.
    /// </summary>
    public class Data_PSSFile: IComparable
    {
        /// <summary>
        /// The size of the header information block.
        /// </summary>
        public static int BLOCK_SIZE_HEADER = 512;
        /// <summary>
        /// The size of the passage information block.
        /// </summary>
        public static int BLOCK_SIZE_PASSAGE = 512;

        public static string EXT_PASS_DESCRIPTION_FILE = ".pss";
        public static string EXT_DATA_FILE = ".adf";
        public static string EXT_GPS_FILE = ".gps";

        /// <summary>
        /// The types of possible triggers for a passage.
        /// </summary>
        protected enum ADC_SENSOR
        {
            /// <summary>
            /// Each member is a single bit, so one SensorsTripped value can hold several sensors at
            /// once; for example 0x05 means AMR and ANTVERT both tripped.
            /// </summary>
            ADC_SENSOR_AMR = 0x00000001,
            ADC_SENSOR_ANTHORZ = 0x00000002,
            ADC_SENSOR_ANTVERT = 0x00000004,
            ADC_SENSOR_ANTEXT = 0x00000008,
            ADC_SENSOR_GEOINT = 0x00000010,
            ADC_SENSOR_GEOEXT = 0x00000020
        }

        /// <summary>
        /// The header information of a PSS file.
        /// </summary>
        public class Header
        {
            /// <summary>
            /// SliceSize and DataVersion come from the same header offset 24, and only one of them
            /// is filled; the other stays 0.
            /// </summary>
            public int SliceSize;       //Version 5 and older
            public int DataVersion;     //Version 6 and newer
            public int SliceCount;
            public int SensorsAutoTriggering;
            public int Leveled;
            /// <summary>
            /// Keeps this default of 18 unless the header's data version is 6 or higher.
            /// </summary>
            public int LeapSecondOffset = 18;
            /// <summary>
            /// Stays TimeSpan.Zero for headers below version 6, because the offset is parsed only
            /// in the version 6 branch.
            /// </summary>
            public TimeSpan TimeOffset;
            /// <summary>
            /// An empty string means the parse succeeded; otherwise it holds the exception message,
            /// and the outer constructor checks its length to reject the file.
            /// </summary>
            public string Error = "";
            /// <summary>
            /// Both times stay MinValue if parsing throws before they are assigned.
            /// </summary>
            public DateTime StartTime = DateTime.MinValue;
            public DateTime EndTime = DateTime.MinValue;

            /// <summary>
            /// The four threshold fields stay -1 when parsing throws before offsets 64 to 76 are
            /// reached.
            /// </summary>
            public int AMRThreshInfo = -1;
            public int ANTHorzThreshInfo = -1;
            public int ANTVertThreshInfo = -1;
            public int ANTExtThreshInfo = -1;

            /// <summary>
            /// The array needs at least 80 bytes. A shorter array, a null array or an invalid date
            /// makes a call below throw, and the catch turns that into Error instead of letting it
            /// escape. Multi-byte values are read in the machine byte order that BitConverter uses.
            /// </summary>
            public Header(byte[] HeaderBytes)
            {
                try
                {
                    // Start time layout: a 16-bit year at offset 0, month at 2, day at 3, hour,
                    // minute and second at 4 to 6, and a float millisecond count at 8. Byte 7 is
                    // not read.
                    int year = BitConverter.ToUInt16(HeaderBytes, 0);
                    int month = HeaderBytes[2];
                    int day = HeaderBytes[3];

                    int hr = HeaderBytes[4];
                    int min = HeaderBytes[5];
                    int sec = HeaderBytes[6];
                    // The cast truncates the float toward zero, so 250.9 becomes 250. Milliseconds
                    // outside 0 to 999, or any invalid date part, make the DateTime constructor
                    // throw into the catch.
                    int milli = (int)BitConverter.ToSingle(HeaderBytes, 8);
                    StartTime = new DateTime(year, month, day, hr, min, sec, milli);

                    // The end time uses the same 12-byte layout shifted to start at offset 12.
                    year = BitConverter.ToUInt16(HeaderBytes, 12);
                    month = HeaderBytes[14];
                    day = HeaderBytes[15];

                    hr = HeaderBytes[16];
                    min = HeaderBytes[17];
                    sec = HeaderBytes[18];
                    milli = (int)BitConverter.ToSingle(HeaderBytes, 20);
                    EndTime = new DateTime(year, month, day, hr, min, sec, milli);

                    // A stored 6 sets DataVersion to 6 and leaves SliceSize at 0, while a stored 4
                    // sets SliceSize to 4 and leaves DataVersion at 0.
                    int sliceSizeOrVersion = BitConverter.ToInt32(HeaderBytes, 24);
                    if (sliceSizeOrVersion >= 6)
                        DataVersion = sliceSizeOrVersion;
                    else
                        SliceSize = sliceSizeOrVersion;
                    
                    SliceCount = BitConverter.ToInt32(HeaderBytes, 28);
                    SensorsAutoTriggering = BitConverter.ToInt32(HeaderBytes, 32);
                    Leveled = BitConverter.ToInt32(HeaderBytes, 36);

                    // DataVersion is still 0 for files below version 6, so this block runs only
                    // for newer files.
                    if (DataVersion >= 6)
                    {   //time offset: hundreds are hours, the last 2 digits are minutes
                        LeapSecondOffset = BitConverter.ToInt32(HeaderBytes, 40);

                        int tzoffset = BitConverter.ToInt32(HeaderBytes, 44);
                        // Integer division truncates toward zero. So 230 gives 2 hours and 30
                        // minutes, and -530 gives -5 hours and -30 minutes, which is an offset of
                        // minus five and a half hours.
                        int hours = (tzoffset / 100);
                        int minutes = tzoffset - (hours * 100);
                        TimeOffset = new TimeSpan(hours, minutes, 0);
                    }

                    // The thresholds are read for every version, after the optional version 6
                    // fields.
                    AMRThreshInfo = BitConverter.ToInt32(HeaderBytes, 64);
                    ANTHorzThreshInfo = BitConverter.ToInt32(HeaderBytes, 68);
                    ANTVertThreshInfo = BitConverter.ToInt32(HeaderBytes, 72);
                    ANTExtThreshInfo = BitConverter.ToInt32(HeaderBytes, 76);
                }
                catch (Exception ex) 
                {
                    // The full stack trace goes only to the log; Error keeps just the message for
                    // the caller.
                    WelreRex.Logging.ApplicationLogger.Instance.Log("Error parsing pass file header: " + ex.Message
                        + "\n" + ex.StackTrace, WelreRex.Logging.ApplicationLogger.Severity.Error); 
                    Error = ex.Message; 
                }
            }

            public override string ToString()
            {
                return "Header: " + StartTime.ToShortDateString() + " " + StartTime.ToLongTimeString() 
                    + " - " + EndTime.ToShortDateString() + " " + EndTime.ToLongTimeString() 
                    + " # Slices: " + SliceCount.ToString();
            }
        }

        /// <summary>
        /// Stores information about a single trigger event.
        /// </summary>
        public class Passage: IComparable
        {
            /// <summary>
            /// This value is the header's DataVersion, so it is 0 for files older than version 6.
            /// </summary>
            public int PSSDataVersion;
            public DateTime StartTime;
            public DateTime EndTime;
            public int StartIndex;
            public int EndIndex;
            public int LeapSecondOffset = 18;
            public TimeSpan TimeOffset;

            /// <summary>
            /// The outer constructor sets this to SliceCount - 1 for each kept passage; the
            /// five-argument constructor leaves it at 0.
            /// </summary>
            public int MaxEndIndex;

            public int SensorsTripped;
            public int AMRBiggestChange;
            public float ANTHorzMaxData;
            public int ANTHorzPointCount;
            public int ANTHorzMostInARow;
            public float ANTVertMaxData;
            public int ANTVertPointCount;
            public int ANTVertMostInARow;
            public float ANTExtMaxData;
            public int ANTExtPointCount;
            public int ANTExtMostInARow;

            /// <summary>
            /// Each flag tests one enum bit in SensorsTripped, so a value of 0x21 makes AMRTripped
            /// and GeoETripped true and the others false.
            /// </summary>
            public bool AMRTripped { get { return (SensorsTripped & (int)ADC_SENSOR.ADC_SENSOR_AMR) > 0; } }
            public bool AntHTripped { get { return (SensorsTripped & (int)ADC_SENSOR.ADC_SENSOR_ANTHORZ) > 0; } }
            public bool AntVTripped { get { return (SensorsTripped & (int)ADC_SENSOR.ADC_SENSOR_ANTVERT) > 0; } }
            public bool AntETripped { get { return (SensorsTripped & (int)ADC_SENSOR.ADC_SENSOR_ANTEXT) > 0; } }
            public bool GeoITripped { get { return (SensorsTripped & (int)ADC_SENSOR.ADC_SENSOR_GEOINT) > 0; } }
            public bool GeoETripped { get { return (SensorsTripped & (int)ADC_SENSOR.ADC_SENSOR_GEOEXT) > 0; } }

            public string FullPath = "";  // we keep track of this so we know which file we are from after we combine
            public string Error = "";

            /// <summary>
            /// The block uses the header's 24-byte date layout for start and end, then the indices
            /// at 24 and 28 and the sensor mask at 32. The sensor statistics follow at 64, 128 to
            /// 136, 192 to 200 and 256 to 264, so the array needs at least 268 bytes. timeOffset is
            /// stored but not applied to the parsed times. A throw stops parsing, and fields
            /// already assigned keep their values.
            /// </summary>
            public Passage(TimeSpan timeOffset, int pssDataVersion, byte[] PassageBytes, string full_path)
            {
                try
                {
                    // These three values are assigned first, so they are set even if a later read
                    // throws.
                    PSSDataVersion = pssDataVersion;
                    FullPath = full_path;
                    TimeOffset = timeOffset;

                    int year = BitConverter.ToUInt16(PassageBytes, 0);
                    int month = PassageBytes[2];
                    int day = PassageBytes[3];

                    int hr = PassageBytes[4];
                    int min = PassageBytes[5];
                    int sec = PassageBytes[6];
                    int milli = (int)BitConverter.ToSingle(PassageBytes, 8);
                    StartTime = new DateTime(year, month, day, hr, min, sec, milli);

                    year = BitConverter.ToUInt16(PassageBytes, 12);
                    month = PassageBytes[14];
                    day = PassageBytes[15];

                    hr = PassageBytes[16];
                    min = PassageBytes[17];
                    sec = PassageBytes[18];
                    milli = (int)BitConverter.ToSingle(PassageBytes, 20);
                    EndTime = new DateTime(year, month, day, hr, min, sec, milli);
                    
                    StartIndex = BitConverter.ToInt32(PassageBytes, 24);
                    EndIndex = BitConverter.ToInt32(PassageBytes, 28);
                    SensorsTripped = BitConverter.ToInt32(PassageBytes, 32);
                    // For older files LeapSecondOffset keeps its default of 18, and offset 36 is
                    // ignored.
                    if (PSSDataVersion >= 6)
                        LeapSecondOffset = BitConverter.ToInt32(PassageBytes, 36);
                    
                    AMRBiggestChange = BitConverter.ToInt32(PassageBytes, 64);
                    ANTHorzMaxData = BitConverter.ToSingle(PassageBytes, 128);
                    ANTHorzPointCount = BitConverter.ToInt32(PassageBytes, 132);
                    ANTHorzMostInARow = BitConverter.ToInt32(PassageBytes, 136);
                    ANTVertMaxData = BitConverter.ToSingle(PassageBytes, 192);
                    ANTVertPointCount = BitConverter.ToInt32(PassageBytes, 196);
                    ANTVertMostInARow = BitConverter.ToInt32(PassageBytes, 200);
                    ANTExtMaxData = BitConverter.ToSingle(PassageBytes, 256);
                    ANTExtPointCount = BitConverter.ToInt32(PassageBytes, 260);
                    ANTExtMostInARow = BitConverter.ToInt32(PassageBytes, 264);
                }
                catch (Exception ex) { Error = ex.Message; }
            }

            //used specifically for the cache file and actual parsing file
            public Passage(string full_path, int start_index, DateTime start_time, int end_index, DateTime end_time)
            {
                // Only these five fields are set, so SensorsTripped is 0 and every trigger flag is
                // false. The statistics, PSSDataVersion and TimeOffset also stay zero.
                FullPath = full_path;
                StartIndex = start_index;
                StartTime = start_time;
                EndIndex = end_index;
                EndTime = end_time;
            }

            /// <summary>
            /// Times are shown raw, without TimeOffset. Each tripped sensor adds its name followed
            /// by a comma, so AMR plus AntV gives Trigger: AMR,AntV, before the statistics.
            /// </summary>
            public override string ToString()
            {
                string ret = FullPath + ": ";

                ret += StartTime.ToShortDateString() + " " + StartTime.ToLongTimeString();
                ret += " - ";
                ret += EndTime.ToShortDateString() + " " + EndTime.ToLongTimeString();
                ret += " Trigger: ";

                if (AMRTripped)
                    ret += "AMR,";
                if (AntHTripped)
                    ret += "AntH,";
                if(AntVTripped)
                    ret += "AntV,";
                if(AntETripped)
                    ret += "AntE,";
                if(GeoITripped)
                    ret += "GeoI,";
                if(GeoETripped)
                    ret += "GeoE,";

                ret += " ";
                ret += "||| AMR Range: ";
                ret += AMRBiggestChange.ToString();
                ret += " (AntHMax: ";
                ret += ANTHorzMaxData.ToString();
                ret += " AntHCount: ";
                ret += ANTHorzPointCount.ToString();
                ret += " AntHInaRow: ";
                ret += ANTHorzMostInARow.ToString();
                ret += ") ";
                ret += " (AntVMax: ";
                ret += ANTVertMaxData.ToString();
                ret += " AntVCount: ";
                ret += ANTVertPointCount.ToString();
                ret += " AntVInaRow: ";
                ret += ANTVertMostInARow.ToString();
                ret += ") ";
                ret += " (AntEMax: ";
                ret += ANTExtMaxData.ToString();
                ret += " AntECount: ";
                ret += ANTExtPointCount.ToString();
                ret += " AntEInaRow: ";
                ret += ANTExtMostInARow.ToString();
                ret += ") ";

                return ret;
            }

            /// <summary>
            /// A null argument sorts this passage after it. Any other exact type, including a
            /// subclass, is logged and then throws. Passages with equal start times compare as 0.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (obj == null) return 1;
                if (obj.GetType() != typeof(Data_PSSFile.Passage))
                {
                    WelreRex.Logging.ApplicationLogger.Instance.Log("Cannot compare " + ((obj == null) ? "" : obj.GetType().ToString()) + " to Passage",
                        WelreRex.Logging.ApplicationLogger.Severity.Warning);
                    throw new ArgumentException("Cannot compare " + ((obj == null) ? "" : obj.GetType().ToString()) + " to Passage");
                }

                // Reference equality gives 0 straight away, before any time is compared.
                if (obj == this) return 0;

                if (this.StartTime < ((Passage)obj).StartTime) return -1;
                else if (this.StartTime > ((Passage)obj).StartTime) return 1;
                else return 0;
            }
        }

        /// <summary>
        /// The header information of this PSS file.
        /// </summary>
        public Header HeaderInfo;
        /// <summary>
        /// If there were any problems with parsing this PSS file in particular.
        /// </summary>
        public string Error = "";
        /// <summary>
        /// The data (*.adf) file associated with this file.
        /// </summary>
        public string AssociatedDataFile = "";
        /// <summary>
        /// The full path and drive letter of this file.
        /// </summary>
        public string FullPath = "";
        /// <summary>
        /// The list of trigger events from this PSS file.
        /// </summary>
        public List<Passage> Passages = new List<Passage>();

        /// <summary>
        /// Given a stream that is assumed to be readable (see CanRead on the Stream class) this constructor
        /// will parse data bytes into passage descriptions, thus describing the information about all trigger
        /// events in a usable object, rather than byte arrays, etc.
        /// </summary>
        /// <param name="stream">The stream holding the PSS file bytes.</param>
        /// <param name="full_path">A PSS File path (full)</param>
        public Data_PSSFile(Stream stream, string full_path)
        {
            // FullPath is set before any check, so it is kept even when the constructor returns
            // early with an Error.
            FullPath = full_path;
            if (!stream.CanRead)
            {
                Error = "Cannot read from stream.";
                return;
            }

            // Seek and Length need a seekable stream, and only CanRead is tested above. A
            // non-seekable stream therefore throws out of this constructor.
            stream.Seek(0, SeekOrigin.Begin);   // make sure we are at the beginning of the stream
            if (stream.Length < BLOCK_SIZE_HEADER)
            {
                if (stream.Length == 0)
                {
                    Error = "Stream is of an invalid size - there is no information.";
                    return;
                }
                else
                {
                    Error = "Stream is of an invalid size. Header is not of necessary size (" + BLOCK_SIZE_HEADER.ToString() + ")";
                    return;
                }
            }
            // The length must be 512 plus a whole number of 512-byte blocks. For example, 1536
            // bytes gives a header and two passages, while 700 bytes leaves a remainder of 188 and
            // is rejected.
            if ((stream.Length - BLOCK_SIZE_HEADER) % BLOCK_SIZE_PASSAGE != 0)
            {
                Error = "Stream is not of a size consistent with " + BLOCK_SIZE_PASSAGE.ToString() + "-byte blocks";
                return;
            }

            byte[] headerBytes = new byte[BLOCK_SIZE_HEADER];
            stream.Read(headerBytes, 0, BLOCK_SIZE_HEADER);
            // Header catches its own exceptions, so failure shows up only through h.Error, and
            // HeaderInfo then stays null.
            Header h = new Header(headerBytes);
            if (h.Error.Length > 0)
            {
                Error = "ERROR: Header: " + h.Error;
                return;
            }
            else
                HeaderInfo = h;

            // The loop reads one block per passage until fewer than 512 bytes remain. With the
            // size check above, that consumes the whole stream.
            while (stream.Position + BLOCK_SIZE_PASSAGE <= stream.Length)
            {
                byte[] passageBytes = new byte[BLOCK_SIZE_PASSAGE];
                stream.Read(passageBytes, 0, BLOCK_SIZE_PASSAGE);
                // HeaderInfo and h are the same object, so every passage gets the header's time
                // offset and version.
                Passage p = new Passage(HeaderInfo.TimeOffset, h.DataVersion, passageBytes, FullPath);
                if (p.Error.Length > 0)
                {
                    // Passage errors are joined with newlines, and failed blocks are not added, so
                    // Passages can hold fewer entries than there are blocks.
                    if (Error.Length > 0)
                        Error += "\n";
                    Error += p.Error;
                }
                else
                {
                    // A header with a SliceCount of 1000 gives every passage a MaxEndIndex of 999.
                    p.MaxEndIndex = HeaderInfo.SliceCount - 1;
                    Passages.Add(p);
                }
            }

            // The stream is neither closed nor rewound here, so it stays open and with the caller.
            stream.Flush();
        }

        /// <summary>
        /// Shows the header start and end shifted by the header's time offset. MinValue and
        /// MaxValue are left as they are, and any overflow from Add is ignored, so the raw time is
        /// shown instead. A file without a header shows its Error.
        /// </summary>
        public override string ToString()
        {
            if (HeaderInfo == null) return Error;
            DateTime start = HeaderInfo.StartTime;
            DateTime end = HeaderInfo.EndTime;
            if (start != DateTime.MinValue && start != DateTime.MaxValue)
            {
                try
                {
                    // A TimeOffset of -5:30 moves the shown start back five and a half hours.
                    start = start.Add(HeaderInfo.TimeOffset);
                }
                catch { }
            }

            if (end != DateTime.MinValue && end != DateTime.MaxValue)
            {
                try
                {
                    end = end.Add(HeaderInfo.TimeOffset);
                }
                catch { }
            }

            return start.ToString("MMM dd, yyyy HH:mm:ss") + " - " + end.ToString("MMM dd, yyyy HH:mm:ss");
        }

        #region IComparable

        /// <summary>
        /// Orders files by header start time, a file without a header first. Equal start times
        /// return 1, not 0. A non-file object compares as equal, and a null obj throws on GetType.
        /// </summary>
        public int CompareTo(object obj)
        {
            // The type match is exact, so a subclass instance also compares as 0.
            if (typeof(Data_PSSFile) != obj.GetType())
                return 0;
            
            Data_PSSFile ot = (Data_PSSFile)obj;
            if (ot == this) return 0;
            // Two files without headers compare as equal.
            if (this.HeaderInfo == null) return (ot.HeaderInfo == null) ? 0 : -1;
            if (ot.HeaderInfo == null) return 1;
            if (this.HeaderInfo.StartTime < ot.HeaderInfo.StartTime) return -1;
            return 1;
        }

        #endregion
    }
}
