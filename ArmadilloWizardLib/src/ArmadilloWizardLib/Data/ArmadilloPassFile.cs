/*
 * Reads, converts and writes a pass recording made of a header, GPS fix details, user-edited pass
 * settings and a sequence of sensor data slices. It handles two input layouts. One is a raw block
 * file: a 256-byte header followed by 720- or 732-byte slices. The other is a BinaryWriter format
 * that starts with a VERSION tag and uses length-prefixed strings. The public load methods detect
 * the layout with _IsVersioned. A raw file is parsed by LoadOriginalAGMFile, saved over itself in
 * the tagged format, renamed to the .apf extension and then reloaded through the path-based
 * method. Tagged files are read by _LoadHeader and then _LoadData, in the field order Save(Stream)
 * writes, and _ResetDirty snapshots the user fields so _getIsDirty can report edits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using System.Xml.Serialization;

using GarlaRo;
using MichaelBrumm.Globalization;

namespace ArmadilloWizardLib.Data
{
    /// <summary>
    /// Class that contains information about a particular pass
    /// </summary>
    public class ArmadilloPassFile : Armadillo_DataFile, IDisposable
    {
        
        #region Enums

        /// <summary>
        /// Original marks a raw block file that has not yet been converted. Converted marks the
        /// tagged format; Save and every tagged load set it.
        /// </summary>
        public enum FileType
        {
            Original    = 0,
            Converted   = 1,
        }
        #endregion

        #region SubClasses

        /// <summary>
        /// Stuff at the beginning
        /// </summary>
        public class HeaderInfo
        {
            /// <summary>
            /// The raw header takes this many bytes. Load(Stream) parses only the first 44 (16
            /// name, 4 version, 4 firmware, 4 offset, 16 factory ID) but reads the whole block, so
            /// the stream is left at the first slice.
            /// </summary>
            public static int BLOCK_SIZE_HEADER = 256;

            /// <summary>
            /// Fixed widths of the NUL-padded ASCII name fields in the raw header.
            /// </summary>
            protected static int SIZE_AGMNAME = 16;
            protected static int SIZE_FACTORYID = 16;


            /// <summary>
            /// Results recorded by BackCorrectForGPSTimeUpdate: the slice index where GPS and UTC
            /// time first differed, and the millisecond shifts applied to the slices before it.
            /// They are stored only in the tagged format and read back only for code version 7 and
            /// above.
            /// </summary>
            protected bool _dataIsBackCorrected = false;
            protected int _millisecondsBackCorrectedGPS = 0;
            protected int _millisecondsBackCorrectedUTC = 0;
            protected int _backCorrectedDataSliceIndex = 0;

            // trim null character from end strings
            protected string _TrimNulls(string s)
            {
                // Removes NUL characters from both ends only. Embedded NULs and surrounding spaces
                // stay; the getters trim whitespace separately.
                return s.Trim('\0');
            }

            /// <summary>
            /// The setters strip NULs and the getters strip whitespace, so a stored value keeps its
            /// spaces but readers never see them. Assigning null throws, because _TrimNulls calls
            /// Trim on it.
            /// </summary>
            public string CreatedByUser
            {
                get { return _createdByUser.Trim(); }
                set { _createdByUser = _TrimNulls(value); }
            }
            public string AGMName
            {
                get { return _agmName.Trim(); }
                set { _agmName = _TrimNulls(value); }
            }
            public string FactoryID
            {
                get { return _FactoryID.Trim(); }
                set { _FactoryID = _TrimNulls(value); }
            }
            public int DataVersion
            {
                get { return _dataVersion; }
                set { _dataVersion = value; }
            }
            public TimeSpan TimeOffset
            {
                get { return _TimeOffset; }
                set { _TimeOffset = value; }
            }
            /// <summary>
            /// Unlike the other string properties, this getter returns the value without trimming
            /// whitespace.
            /// </summary>
            public string FirmwareVersion
            {
                get { return _firmwareVersion; }
                set { _firmwareVersion = _TrimNulls(value); }
            }

            public bool DataIsBackCorrected
            {
                get { return _dataIsBackCorrected; }
                set { _dataIsBackCorrected = value; }
            }
            public int MillisecondsBackCorrectedGPS
            {
                get { return _millisecondsBackCorrectedGPS; }
                set { _millisecondsBackCorrectedGPS = value; }
            }
            public int MillisecondsBackCorrectedUTC
            {
                get { return _millisecondsBackCorrectedUTC; }
                set { _millisecondsBackCorrectedUTC = value; }
            }
            public int BackCorrectedDataSliceIndex
            {
                get { return _backCorrectedDataSliceIndex; }
                set { _backCorrectedDataSliceIndex = value; }
            }

            /// <summary>
            /// The constructors and Save report failure here instead of throwing, so callers must
            /// check for a non-empty value after a load or save.
            /// </summary>
            public string Error = "";

            /// <summary>
            /// These defaults remain when a header is built empty, as LoadOriginalAGMFile does
            /// after a failed read. The -1 data version then makes that method assume slice version
            /// 6.
            /// </summary>
            protected string _createdByUser = "Unknown";
            protected string _agmName = "Unknown";
            protected string _FactoryID = "Unknown";
            protected int _dataVersion = -1;
            protected System.TimeSpan _TimeOffset = new TimeSpan(0);
            protected string _firmwareVersion = "Unknown";

            public HeaderInfo()
            {
            }
            /// <summary>
            /// Parses a raw header. Any exception, including a name field with no NUL terminator,
            /// is caught and recorded in Error. Fields already parsed keep their values and the
            /// rest keep their defaults.
            /// </summary>
            public HeaderInfo(System.IO.Stream stream)
            {
                try
                {
                    Load(stream);
                }
                catch (Exception ex)
                {
                    Error = "Error while reading header: " + ex.Message;
                }
            }
            protected void Load(System.IO.Stream stream)
            {
                // ASCII maps each byte to one char, so IndexOf('\0') on the decoded string gives
                // the byte position of the terminator.
                System.Text.Encoding encoding = System.Text.ASCIIEncoding.ASCII;
                if (!stream.CanRead)
                    throw new IOException("Cannot read from stream");

                int index = 0;

                // get the entire block
                byte[] bytes = new byte[BLOCK_SIZE_HEADER];
                // The whole block is consumed even though only its start is parsed, which leaves
                // the stream at the first data slice.
                stream.Read(bytes, 0, BLOCK_SIZE_HEADER);

                /**AGM Name (16 bytes, endianness irrelevant)**/
                byte[] agmname_bytes = new byte[SIZE_AGMNAME];
                Buffer.BlockCopy(bytes, index, agmname_bytes, 0, SIZE_AGMNAME);
                index += SIZE_AGMNAME;

                string agmname = encoding.GetString(agmname_bytes);
                // If the 16 bytes hold no NUL, IndexOf returns -1 and Substring throws; the
                // constructor turns that into an Error message.
                int null_term = agmname.IndexOf('\0');
                this.AGMName = agmname.Substring(0, null_term);


                /**Data Version (single value (int))**/
                this.DataVersion = BitConverter.ToInt32(bytes, index);
                index += sizeof(int);

                /** Firmware (4-byte combo)**/
                this.FirmwareVersion = bytes[index].ToString() + "." +
                          bytes[index + 1].ToString() + "." +
                          bytes[index + 2].ToString() + "." +
                          bytes[index + 3].ToString();
                index += 4;

                /**Time zone offset (single value (int))**/
                Int32 tzoffset = BitConverter.ToInt32(bytes, index);
                index += sizeof(int);
                // The offset is stored as hours*100+minutes. For example, 530 gives tzhours 5 and
                // tzmins 30, so +5:30. -530 gives -5 and -30, so both parts keep the sign and
                // TimeSpan(-5,-30,0) is -5:30.
                int tzhours = tzoffset/100;
                int tzmins = tzoffset - (tzhours * 100);
                TimeOffset = new System.TimeSpan(tzhours, tzmins, 0);

                /** Factory ID (16 bytes) **/
                byte[] factoryid_bytes = new byte[SIZE_FACTORYID];
                Buffer.BlockCopy(bytes, index, factoryid_bytes, 0, SIZE_FACTORYID);
                index += SIZE_FACTORYID;
                
                // Same NUL-terminated decode as the name, so a factory ID without a NUL also
                // throws here.
                string factoryid = encoding.GetString(factoryid_bytes);
                null_term = factoryid.IndexOf('\0');
                this.FactoryID = factoryid.Substring(0, null_term);

            }

            /// <summary>
            /// Reads the tagged-format header. The fields present depend on the file's code
            /// version, and failures land in Error.
            /// </summary>
            public HeaderInfo(int codeVersion, BinaryReader reader)
            {
                try
                {
                    Load(codeVersion, reader);
                }
                catch (Exception ex)
                {
                    Error = "Error while reading header: " + ex.Message;
                }
            }
            protected void Load(int codeVersion, BinaryReader reader)
            {
                if (!reader.BaseStream.CanRead)
                    throw new IOException("Cannot read from stream");

                AGMName = reader.ReadString();
                // Files before code version 5 hold no separate factory ID, so the name is reused
                // for it.
                if (codeVersion < 5)
                    FactoryID = AGMName;
                else
                    FactoryID = reader.ReadString();
                DataVersion = reader.ReadInt32();
                FirmwareVersion = reader.ReadString();
                // CreatedByUser is stored from version 8 on; older files keep the "Unknown"
                // default.
                if (codeVersion >= 8)
                    CreatedByUser = reader.ReadString();

                // The four back-correction fields are stored from version 7 onward.
                if (codeVersion > 6)
                {
                    DataIsBackCorrected = reader.ReadBoolean();
                    MillisecondsBackCorrectedGPS = reader.ReadInt32();
                    MillisecondsBackCorrectedUTC = reader.ReadInt32();
                    BackCorrectedDataSliceIndex = reader.ReadInt32();
                }
                
            }

            /// <summary>
            /// Always writes the newest layout, including CreatedByUser and the back-correction
            /// block. It therefore matches Load(int, BinaryReader) only for a code version of 8 or
            /// more. The trimmed getter values are what get written, each string with
            /// BinaryWriter's length prefix.
            /// </summary>
            public void Save(BinaryWriter writer)
            {
                if (!writer.BaseStream.CanWrite)
                {
                    Error = "Cannot write to stream";
                    return;
                }
                try
                {
                    writer.Write(AGMName);
                    writer.Write(FactoryID);
                    writer.Write(DataVersion);
                    writer.Write(FirmwareVersion);
                    writer.Write(CreatedByUser);

                    writer.Write(DataIsBackCorrected);
                    writer.Write(MillisecondsBackCorrectedGPS);
                    writer.Write(MillisecondsBackCorrectedUTC);
                    writer.Write(BackCorrectedDataSliceIndex);
                }
                catch (Exception ex)
                {
                    Error = "Error while writing Header: " + ex.Message;
                }
            }

        }

        /// <summary>
        /// Data that is dumped out at 8pps
        /// </summary>
        public class DataSlice
        {

            /// <summary>
            /// Slice rate of the recording. ToString divides the slice count by it, and the 125 ms
            /// step in BackCorrectForGPSTimeUpdate is one slice at this rate.
            /// </summary>
            public static int SLICES_PER_SECOND = 8;

            /// <summary>
            /// Raw slice sizes. One 12-byte timestamp, 3×8 AMR values and 5×(64+2) channel values
            /// at two bytes each give 12+48+660 = 720. Version 6 adds a second 12-byte timestamp,
            /// giving 732.
            /// </summary>
            public static int BLOCK_SIZE_SLICE_VER_01 = 720;
            public static int BLOCK_SIZE_SLICE_VER_06 = 732;
            
            public static int AMR_VALUES_PER_SLICE = 8;
            public static int FAST_VALUES_PER_SLICE = 64;
            public static int AMPLITUDE_VALUES_PER_SLICE = 2;
            /// <summary>
            /// Raw timestamp layout: a 2-byte year, five single bytes (month, day, hour, minute,
            /// second), one padding byte and a 4-byte float of milliseconds.
            /// </summary>
            protected static int LEN_TIMESLICE = 12;

            /// <summary>
            /// Selects the layout. Raw slices use the raw header's data version; tagged slices use
            /// the file's code version.
            /// </summary>
            public int DataVersion
            {
                get { return _dataVersion; }
                set { _dataVersion = value; }
            }

            // load from original AGM file
            protected DateTime _ProcessTimeSlice(ref byte[] bytes, ref int offset)
            {
                // Checks the length of the whole buffer, not the space left after offset. A read
                // past the end would throw from BitConverter instead.
                if (bytes.Length < LEN_TIMESLICE)
                    throw new Exception("Cannot determine time. Source data is not at least " + 
                        LEN_TIMESLICE.ToString() + " bytes");
                
                //first 2 characters are year, then month, day, etc.
                ushort year = BitConverter.ToUInt16(bytes, offset);
                offset += 2;
                byte month = bytes[offset]; offset++;
                byte day = bytes[offset]; offset++;
                byte hours = bytes[offset]; offset++;
                byte minutes = bytes[offset]; offset++;
                byte seconds = bytes[offset]; offset++;
                offset++;   //dummy byte
                float millis = BitConverter.ToSingle(bytes, offset);
                offset += 4;

                // The float is truncated toward zero, so 999.7 becomes 999. A value of 1000 or
                // more, or an invalid date such as month 0, makes DateTime throw, and the slice
                // constructor records that in Error.
                return new DateTime(year, month, day, hours, minutes, seconds, (int)millis);
            }
            /// <summary>
            /// Appends number_of_values consecutive two-byte values from bytes to data and advances
            /// offset by twice that count. The list is not cleared, so this relies on the slice
            /// being freshly constructed.
            /// </summary>
            protected void _ProcessDataValues(ref List<ushort> data, int number_of_values, ref byte[] bytes, ref int offset)
            {
                for (int i = 0; i < number_of_values; i++)
                {
                    ushort val = BitConverter.ToUInt16(bytes, offset);
                    offset += 2;
                    data.Add(val);
                }
            }
            /// <summary>
            /// Reads one tagged-format channel: an Int32 count followed by that many UInt16 values.
            /// The list is cleared first, so reloading replaces values instead of appending. A zero
            /// or negative count leaves the list empty.
            /// </summary>
            protected void _LoadData(BinaryReader reader, ref List<ushort> data)
            {
                data.Clear();
                int numRead = reader.ReadInt32();
                for (int i = 0; i < numRead; i++)
                {
                    data.Add(reader.ReadUInt16());
                }
            }

            // engine version that was used to capture this information
            protected int _dataVersion = -1;
            
            /// <summary>
            /// DateTime.MinValue means no time has been loaded.
            /// </summary>
            public DateTime TimeStamp = DateTime.MinValue;
            public DateTime TimeStampUTC = DateTime.MinValue;
            
            /// <summary>
            /// Raw slices fill each AMR list with 8 values, each fast channel with 64 and each _Amp
            /// list with 2. Tagged slices take whatever counts were saved.
            /// </summary>
            public List<UInt16> AmrX = new List<UInt16>();
            public List<UInt16> AmrY = new List<UInt16>();
            public List<UInt16> AmrZ = new List<UInt16>();
            
            public List<UInt16> GeoI_Amp	= new List<UInt16>();	
            public List<UInt16> GeoE_Amp	= new List<UInt16>();	
            public List<UInt16> AntH_Amp	= new List<UInt16>();	
            public List<UInt16> AntV_Amp  = new List<UInt16>();	
            public List<UInt16> AntE_Amp	= new List<UInt16>();	

            public List<UInt16> GeoI	= new List<UInt16>();	
            public List<UInt16> GeoE	= new List<UInt16>();	
            public List<UInt16> AntH	= new List<UInt16>();	
            public List<UInt16> AntV  = new List<UInt16>();	
            public List<UInt16> AntE	= new List<UInt16>();	


            public string Error = "";

            /// <summary>
            /// Raw-format constructor that reads one fixed-size block from the stream's current
            /// position. Exceptions are recorded in Error rather than thrown, and
            /// LoadOriginalAGMFile drops slices that have an error.
            /// </summary>
            public DataSlice(int orig_version, System.IO.Stream stream)
            {
                try
                {
                    DataVersion = orig_version;
                    Load(stream);
                }
                catch (Exception ex)
                {
                    Error = "Error while reading Data Slice: " + ex.Message;
                }
            }
            /// <summary>
            /// Tagged-format constructor. Its parameter order is the reverse of the raw one, and
            /// the version passed is the file's code version.
            /// </summary>
            public DataSlice(System.IO.BinaryReader reader, int dataVersion)
            {
                try
                {
                    _dataVersion = dataVersion;
                    Load(reader);
                }
                catch (Exception ex)
                {
                    Error = "Error while reading Data Slice: " + ex.Message;
                }
            }
            public void Load(System.IO.Stream stream)
            {
                if (!stream.CanRead)
                    throw new IOException("Cannot read from stream");

                int offset = 0;

                // Below version 6 a block holds one timestamp (720 bytes); from 6 it holds two
                // (732 bytes).
                byte[] bytes = null;
                if (DataVersion < 6)
                {
                    bytes = new byte[BLOCK_SIZE_SLICE_VER_01];
                    stream.Read(bytes, 0, BLOCK_SIZE_SLICE_VER_01);
                }
                else
                {
                    bytes = new byte[BLOCK_SIZE_SLICE_VER_06];
                    stream.Read(bytes, 0, BLOCK_SIZE_SLICE_VER_06);
                }
                
                //get the gps time for this data slice
                TimeStamp = _ProcessTimeSlice(ref bytes, ref offset);
                
                //get the utc time for this data slice
                if (DataVersion < 6)
                {
                    // Versions before 6 carry only the GPS time, so UTC is computed from it.
                    // Otherwise the second 12-byte timestamp is read.
                    TimeStampUTC = Armadillo_Util.GetUTCTimeFromGPSTime(TimeStamp);
                }
                else
                {
                    TimeStampUTC = _ProcessTimeSlice(ref bytes, ref offset);
                }

                //amr
                _ProcessDataValues(ref this.AmrX, AMR_VALUES_PER_SLICE, ref bytes, ref offset);
                _ProcessDataValues(ref this.AmrY, AMR_VALUES_PER_SLICE, ref bytes, ref offset);
                _ProcessDataValues(ref this.AmrZ, AMR_VALUES_PER_SLICE, ref bytes, ref offset);

                //geoI
                _ProcessDataValues(ref GeoI,     FAST_VALUES_PER_SLICE, ref bytes, ref offset);
                // In the raw block, each channel's 64 fast values are followed at once by its 2
                // amplitude values. The tagged format written by Save groups them differently, so
                // the two orders must not be mixed.
                _ProcessDataValues(ref GeoI_Amp, AMPLITUDE_VALUES_PER_SLICE, ref bytes, ref offset);

                //geoE
                _ProcessDataValues(ref GeoE,     FAST_VALUES_PER_SLICE, ref bytes, ref offset);
                _ProcessDataValues(ref GeoE_Amp, AMPLITUDE_VALUES_PER_SLICE, ref bytes, ref offset);

                //antH
                _ProcessDataValues(ref AntH,     FAST_VALUES_PER_SLICE, ref bytes, ref offset);
                _ProcessDataValues(ref AntH_Amp, AMPLITUDE_VALUES_PER_SLICE, ref bytes, ref offset);

                //antV
                _ProcessDataValues(ref AntV,     FAST_VALUES_PER_SLICE, ref bytes, ref offset);
                _ProcessDataValues(ref AntV_Amp, AMPLITUDE_VALUES_PER_SLICE, ref bytes, ref offset);

                //antE
                _ProcessDataValues(ref AntE,     FAST_VALUES_PER_SLICE, ref bytes, ref offset);
                _ProcessDataValues(ref AntE_Amp, AMPLITUDE_VALUES_PER_SLICE, ref bytes, ref offset);

            }
            /// <summary>
            /// Reads a tagged-format slice: GPS time ticks, UTC time ticks (from code version 4
            /// only), then thirteen count-prefixed lists in the order Save writes them.
            /// </summary>
            public void Load(System.IO.BinaryReader reader)
            {
                if (!reader.BaseStream.CanRead)
                    throw new IOException("Cannot read from stream");

                TimeStamp = new DateTime(reader.ReadInt64());
                // Before code version 4 no UTC ticks were saved, so UTC is derived from the GPS
                // time.
                if (_dataVersion < 4)
                    TimeStampUTC = Armadillo_Util.GetUTCTimeFromGPSTime(TimeStamp);
                else
                    TimeStampUTC = new DateTime(reader.ReadInt64());
                
                // This order must match Save: AMR X/Y/Z, GeoI, GeoE, their two amplitude lists,
                // AntH/V/E, then their three amplitude lists.
                _LoadData(reader, ref this.AmrX);
                _LoadData(reader, ref this.AmrY);
                _LoadData(reader, ref this.AmrZ);

                _LoadData(reader, ref GeoI);
                _LoadData(reader, ref GeoE);
                _LoadData(reader, ref GeoI_Amp);
                _LoadData(reader, ref GeoE_Amp);

                _LoadData(reader, ref AntH);
                _LoadData(reader, ref AntV);
                _LoadData(reader, ref AntE);
                _LoadData(reader, ref AntH_Amp);
                _LoadData(reader, ref AntV_Amp);
                _LoadData(reader, ref AntE_Amp);

            }

            /// <summary>
            /// Unlike HeaderInfo and GPSInfo, this throws when the stream is not writable. Every
            /// slice is written with both timestamps, which is the version 4+ layout. With standard
            /// list sizes a slice takes 16 bytes of ticks, 13 four-byte counts and 354 two-byte
            /// values: 16+52+708 = 776 bytes.
            /// </summary>
            public void Save(BinaryWriter writer)
            {
                if (!writer.BaseStream.CanWrite)
                    throw new IOException("Cannot write to stream");

                writer.Write(TimeStamp.Ticks);
                writer.Write(TimeStampUTC.Ticks);

                writer.Write(AmrX.Count);
                foreach (ushort val in AmrX)
                    writer.Write(val);

                writer.Write(AmrY.Count);
                foreach (ushort val in AmrY)
                    writer.Write(val);

                writer.Write(AmrZ.Count);
                foreach (ushort val in AmrZ)
                    writer.Write(val);

                writer.Write(GeoI.Count);
                foreach (ushort val in GeoI)
                    writer.Write(val);

                writer.Write(GeoE.Count);
                foreach (ushort val in GeoE)
                    writer.Write(val);

                writer.Write(GeoI_Amp.Count);
                foreach (ushort val in GeoI_Amp)
                    writer.Write(val);

                writer.Write(GeoE_Amp.Count);
                foreach (ushort val in GeoE_Amp)
                    writer.Write(val);

                writer.Write(AntH.Count);
                foreach (ushort val in AntH)
                    writer.Write(val);

                writer.Write(AntV.Count);
                foreach (ushort val in AntV)
                    writer.Write(val);

                writer.Write(AntE.Count);
                foreach (ushort val in AntE)
                    writer.Write(val);

                writer.Write(AntH_Amp.Count);
                foreach (ushort val in AntH_Amp)
                    writer.Write(val);

                writer.Write(AntV_Amp.Count);
                foreach (ushort val in AntV_Amp)
                    writer.Write(val);

                writer.Write(AntE_Amp.Count);
                foreach (ushort val in AntE_Amp)
                    writer.Write(val);
            }

        }

        /// <summary>
        /// After header, some GPS info
        /// </summary>
        public class GPSInfo
        {

            /// <summary>
            /// Fields are read and written in declaration order. ValidFix and ValidTime are stored
            /// as Int32, and TimeOfLastFix follows them as a 12-byte timestamp.
            /// </summary>
            public int NumberOfSatellites;
            public Armadillo_DataFile.GPSQuality Quality;
            public float HDOP;

            public double Latitude;
            public double Longitude;

            public int Elevation;
            public int HorizontalAccuracy;
            public int VerticalAccuracy;

            public bool ValidFix;
            public bool ValidTime;



            /// <summary>
            /// Same 12-byte timestamp layout as the raw DataSlice one, read through a BinaryReader.
            /// The padding byte is read only to keep the position aligned.
            /// </summary>
            protected DateTime _ProcessTimeSlice(BinaryReader reader)
            {
                //first 2 characters are year, then month, day, etc.
                ushort year		= reader.ReadUInt16();
                byte month		= reader.ReadByte();
                byte day		= reader.ReadByte();
                byte hours		= reader.ReadByte();
                byte minutes	= reader.ReadByte();
                byte seconds	= reader.ReadByte();
                byte dummy_byte = reader.ReadByte();
                float millis	= reader.ReadSingle();

                return new DateTime(year, month, day, hours, minutes, seconds, (int)millis);
            }
            /// <summary>
            /// Inverse of the reader above. The whole-millisecond value is stored as a float, so
            /// ticks below a millisecond are dropped on save.
            /// </summary>
            protected void _ProcessTimeSlice(DateTime time, BinaryWriter writer)
            {
                ushort year		= (ushort)(time.Year);
                byte month		= (byte)time.Month;
                byte day		= (byte)time.Day;
                byte hours		= (byte)time.Hour;
                byte minutes	= (byte)time.Minute;
                byte seconds	= (byte)time.Second;
                byte dummy_byte = 0;
                float millis	= time.Millisecond;

                writer.Write(year);
                writer.Write(month);
                writer.Write(day);
                writer.Write(hours);
                writer.Write(minutes);
                writer.Write(seconds);
                writer.Write(dummy_byte);
                writer.Write(millis);
            }

            public string Error = "";
            public System.DateTime TimeOfLastFix = DateTime.MinValue;

            public GPSInfo()
            {
            }

            /// <summary>
            /// Reads the separate GPS file of a raw recording, which uses the same binary layout as
            /// the GPS block of the tagged format. Failures are recorded in Error; the caller
            /// closes the stream.
            /// </summary>
            public GPSInfo(System.IO.Stream stream)
            {
                try {
                    BinaryReader reader = new BinaryReader(stream);
                    Load(reader);
                }
                catch (Exception ex)
                {
                    Error = "Error while reading GPS Info: " + ex.Message;
                }
            }
            public GPSInfo(System.IO.BinaryReader reader)
            {
                try
                {
                    Load(reader);
                }
                catch (Exception ex)
                {
                    Error = "Error while reading GPS Info: " + ex.Message;
                }
            }
            /// <summary>
            /// Any value above zero counts as true for the two validity flags, and Save writes 1 or
            /// 0.
            /// </summary>
            public void Load(System.IO.BinaryReader reader)
            {
                if (!reader.BaseStream.CanRead)
                    throw new IOException("Cannot read from stream");

                NumberOfSatellites = reader.ReadInt32();
                Quality = (Armadillo_DataFile.GPSQuality)reader.ReadInt32();
                HDOP = reader.ReadSingle();
                Latitude = reader.ReadDouble();
                Longitude = reader.ReadDouble();
                Elevation = reader.ReadInt32();
                HorizontalAccuracy = reader.ReadInt32();
                VerticalAccuracy = reader.ReadInt32();
                int validFix = reader.ReadInt32();
                int validTime = reader.ReadInt32();
                ValidFix = validFix > 0;
                ValidTime = validTime > 0;
                TimeOfLastFix = _ProcessTimeSlice(reader);
            }

            /// <summary>
            /// An unwritable stream or a write failure is reported through Error and the method
            /// returns normally, so Save(Stream) carries on after a failed GPS block.
            /// </summary>
            public void Save(System.IO.BinaryWriter writer)
            {
                if (!writer.BaseStream.CanWrite)
                {
                    Error = "Cannot write to stream";
                    return;
                }

                try
                {
                    writer.Write(NumberOfSatellites);
                    writer.Write((int)Quality);
                    writer.Write(HDOP);
                    writer.Write(Latitude);
                    writer.Write(Longitude);
                    writer.Write(Elevation);
                    writer.Write(HorizontalAccuracy);
                    writer.Write(VerticalAccuracy);
                    int validFix = ValidFix ? 1 : 0; writer.Write(validFix);
                    int validTime = ValidTime ? 1 : 0; writer.Write(validTime);
                    _ProcessTimeSlice(TimeOfLastFix, writer);
                }
                catch (Exception ex)
                {
                    Error = "Error while writing GPSInfo: " + ex.Message;
                }
            }
        }

        #endregion


        #region Private Variables

        /// <summary>
        /// Decides whether Save reloads slices first: only a Converted file with no slices held
        /// triggers LoadData.
        /// </summary>
        public FileType TypeOfFile;
        /// <summary>
        /// Public backing field of the Header property; loads replace it with a new HeaderInfo.
        /// </summary>
        public HeaderInfo _Header;
        protected GPSInfo _GPS;
        /// <summary>
        /// Number of leading slices _LoadData skips before reading; zero starts at the first slice.
        /// </summary>
        public int StartDataSlice;
        /// <summary>
        /// Snapshot values taken by _ResetDirty and compared by _getIsDirty.
        /// </summary>
        protected PassClassification _originalClassification;
        protected long _originalDataCount;

        /// <summary>
        /// Stays -1 until a tagged header has been read by _LoadHeader, including in skip mode.
        /// </summary>
        protected int _codeVersion = -1;
        protected List<DataSlice> _data = new List<DataSlice>();
        /// <summary>
        /// MinValue and MaxValue mark "no data"; RecalculateStartAndEndTime restores them when the
        /// slice list is empty.
        /// </summary>
        protected DateTime _data_start_time = DateTime.MinValue;
        protected DateTime _data_end_time = DateTime.MaxValue;

        /// <summary>
        /// Maps the start of each period to a leap-second offset.
        /// </summary>
        private Dictionary<System.DateTime, int> _LeapSecondOffsets = new Dictionary<DateTime, int>();
        private void _LoadLeapSecondOffsets()
        {
            // Adding a key that already exists throws ArgumentException, so this must run once per
            // instance; the constructor calls it.
            _LeapSecondOffsets.Add(DateTime.MinValue, 15);
            _LeapSecondOffsets.Add(new DateTime(2009, 01, 01), 15);
            _LeapSecondOffsets.Add(new DateTime(2012, 07, 01), 16);
            _LeapSecondOffsets.Add(new DateTime(2015, 07, 01), 17);
            _LeapSecondOffsets.Add(new DateTime(2017, 01, 01), 18);
        }
        /// <summary>
        /// Iterates the keys and keeps the value of the last key met that is not later than date.
        /// With keys in ascending insertion order, that is the latest period already begun. Because
        /// DateTime.MinValue is a key, any date matches at least that entry.
        /// </summary>
        private int _GetLeapSecondsFor(DateTime date)
        {
            int rval = 0;
            foreach (DateTime dt in _LeapSecondOffsets.Keys)
            {
                if (date >= dt)
                    rval = _LeapSecondOffsets[dt];
            }
            return rval;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Holds nothing to release, so disposing has no effect.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion


        /// <summary>
        /// Version written by Save. _LoadHeader uses a file's stored version to decide which
        /// optional fields are present, so a new field needs this raised and its read guarded by
        /// the new number.
        /// </summary>
        protected static int CODE_VERSION = 9; // current version of the exporter


        /// <summary>
        /// Written first by Save. BinaryWriter prefixes it with a one-byte length of 7, which
        /// _IsVersioned skips.
        /// </summary>
        protected static string VERSION_TAG = "VERSION";
        
        public static string EXT_ARMADILLO_PASS_FILE = ".apf";
        // max # of data slices to load into memory at once
        public static int MAX_SLICE_LOAD_COUNT = 30000;
         
        /// <summary>
        /// Set by _LoadData when a file older than code version 6 was back-corrected on load. The
        /// corrected times then exist only in memory until the file is saved.
        /// </summary>
        protected bool _needsResave = false;
        public bool NeedsResave
        {
            get { return _needsResave; }
        }

        #region Dirty Stuff

        /// <summary>
        /// Compares each user-editable value with the snapshot from _ResetDirty. The time zone is
        /// compared by reference, so assigning an equal but distinct zone object counts as a
        /// change.
        /// </summary>
        protected override bool _getIsDirty()
        {
            if (_originalClassification != this.Classification)
                return true;
            if (_originalJobName != this.JobName)
                return true;
            if (_originalNotes != this.Notes)
                return true;
            if (_originalSelectedPassTime != this.SelectedPassTime)
                return true;
            if (_originalSiteName != this.SiteName)
                return true;
            if ((object)_originalTimeZone_Deprecated2 != (object)this._timezone_Deprecated2)
                return true;
            if (_originalTimeOffset != this.TimeOffset)
                return true;
            if (_originalDataCount != this.DataCount)
                return true;
            return false;
        }

        /// <summary>
        /// Called by the constructor, after a full header read and at the end of Save(Stream).
        /// Edits are therefore counted from the last load or save.
        /// </summary>
        protected void _ResetDirty()
        {
            _originalClassification = this.Classification;
            _originalJobName = this.JobName;
            _originalNotes = this.Notes;
            _originalSelectedPassTime = this.SelectedPassTime;
            _originalSiteName = this.SiteName;
            _originalTimeZone_Deprecated2 = this._timezone_Deprecated2;
            _originalTimeOffset = this.TimeOffset;
            _originalDataCount = this.DataCount;
        }


        #endregion
        
        #region Updating and logging data

        // recalculate start and end time
        public void RecalculateStartAndEndTime()
        {
            // Start and end come from the first and last slice, so the list must be in time order
            // for them to bound the data.
            if (this.Data.Count == 0)
            {
                _data_start_time = DateTime.MinValue;
                _data_end_time = DateTime.MaxValue;
                return;
            }

            _data_start_time = this.Data[0].TimeStamp;
            _data_end_time = this.Data[this.Data.Count - 1].TimeStamp;
        }

        /// <summary>
        /// Slices whose GPS and UTC stamps are equal are treated as recorded before the GPS time
        /// update. The first slice where they differ marks the update, and all earlier slices are
        /// shifted to line up with it.
        /// </summary>
        public void BackCorrectForGPSTimeUpdate()
        {
            
            // back correcting for time update
            WelreRex.Logging.ApplicationLogger.Instance.Log(this.FilePath + ": Back Correcting data from GPS Update");

            DateTime utcCorrection = DateTime.MinValue;
            DateTime gpsCorrection = DateTime.MinValue;
            TimeSpan spanGPS = new TimeSpan(0);
            TimeSpan spanUTC = new TimeSpan(0);

            bool hasntChangedTimes = true;
            for (int i = 0; i < this.Data.Count; i++)
            {
                DataSlice slice = this.Data[i];
                // this means that it's set
                if (slice.TimeStamp == slice.TimeStampUTC)
                {
                    // Remember the last equal pair; the correction is measured from it.
                    utcCorrection = slice.TimeStampUTC;
                    gpsCorrection = slice.TimeStamp;
                    continue;
                }
                else
                {
                    // If even the first slice differs, nothing is shifted and both spans stay
                    // zero.
                    if (i == 0)
                    {
                        WelreRex.Logging.ApplicationLogger.Instance.Log(this.FilePath + ": Times look good. Continuing On.", WelreRex.Logging.ApplicationLogger.Severity.DEBUG);
                        hasntChangedTimes = false;
                        break;
                    }
                    WelreRex.Logging.ApplicationLogger.Instance.Log(this.FilePath + ": Correcting data with found time offsets", WelreRex.Logging.ApplicationLogger.Severity.DEBUG);
                    hasntChangedTimes = false;
                    // Slice i is expected one slice period (125 ms at 8 slices per second) after
                    // the last equal slice, so the jump is its time minus 125 ms minus that
                    // reference. For example, a last equal GPS stamp of 10:00:00.000 and slice i
                    // at 10:00:15.125 give spanGPS = 15 s.
                    spanGPS = slice.TimeStamp.Subtract(new TimeSpan(0, 0, 0, 0, 125)) -
                              gpsCorrection;
                    spanUTC = slice.TimeStampUTC.Subtract(new TimeSpan(0, 0, 0, 0, 125)) -
                              utcCorrection;

                    // Records where and by how much the times were corrected; Save writes these
                    // with the header.
                    Header.DataIsBackCorrected = true;
                    Header.BackCorrectedDataSliceIndex = i;
                    Header.MillisecondsBackCorrectedGPS = Convert.ToInt32(spanGPS.TotalMilliseconds);
                    Header.MillisecondsBackCorrectedUTC = Convert.ToInt32(spanUTC.TotalMilliseconds);
                    
                    // Only slices before i are shifted, because slice i and later already carry
                    // updated times. In the example, the last equal slice becomes 10:00:15.000,
                    // one period before slice i.
                    for (int x = 0; x < i; x++)
                    {
                        DataSlice revertSlice = Data[x];
                        revertSlice.TimeStamp = revertSlice.TimeStamp.Add(spanGPS);
                        revertSlice.TimeStampUTC = revertSlice.TimeStampUTC.Add(spanUTC);
                    }
                    break;
                }
            }
            // Reached when every slice had equal stamps or there were none. Each UTC stamp is then
            // converted from GPS time by the utility instead.
            if (hasntChangedTimes)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(this.FilePath + ": No GPS Update Received. Using known leap second offset.", WelreRex.Logging.ApplicationLogger.Severity.WARNING);
                for (int i = 0; i < this.Data.Count; i++)
                {
                    DataSlice slice = this.Data[i];
                    slice.TimeStampUTC = Armadillo_Util.GetUTCTimeFromGPSTime(slice.TimeStampUTC);
                }
            }
            
            // A selected time at or before the last equal slice lies in the shifted range and
            // moves with it. When nothing was shifted the span is zero and the value stays the
            // same. SelectedPassTimeUTC is stored through SelectedPassTime, so the second
            // adjustment rewrites the value set by the first.
            if (this.SelectedPassTimeGPS != DateTime.MinValue && this.SelectedPassTimeGPS <= gpsCorrection)
            {
                this.SelectedPassTimeGPS = this.SelectedPassTimeGPS.Add(spanGPS);
            }
            if (this.SelectedPassTimeUTC != DateTime.MinValue && this.SelectedPassTimeUTC <= utcCorrection)
            {
                this.SelectedPassTimeUTC = this.SelectedPassTimeUTC.Add(spanUTC);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// -1 until a tagged file's header has been read.
        /// </summary>
        public int CodeVersion
        {
            get { return _codeVersion; }
        }

        /// <summary>
        /// Contents of the line containing Agmname
        /// </summary>
        public HeaderInfo Header
        {
            // The name, factory ID, offset and firmware getters tolerate a null Header and return
            // empty defaults. All the setters and the CreatedByUser getter dereference it
            // directly.
            get { return _Header; }
            set { _Header = value; }
        }

        /// <summary>
        /// Info at the 2nd header to the start of the data section
        /// </summary>
        public GPSInfo GPS
        {
            // The GPS accessors below all dereference this without a null check. A full header
            // load or a raw conversion sets it.
            get { return _GPS; }
            set { _GPS = value; }
        }

        /// <summary>
        /// All the data from the original pass file
        /// </summary>
        public List<DataSlice> Data
        {
            // Assigning a new list does not refresh the cached start and end times;
            // RecalculateStartAndEndTime does.
            get { return _data; }
            set { _data = value; }
        }

        #endregion

        #region Data Readers/Recorders

        /// <summary>
        /// Returns the cached value set by RecalculateStartAndEndTime or read from a tagged header,
        /// not a value computed from Data.
        /// </summary>
        protected override DateTime _getDataStartTime()
        {
            return _data_start_time;
        }
        protected override DateTime _getDataEndTime()
        {
            return _data_end_time;
        }

        protected override double _getLatitude()
        {
            return GPS.Latitude;
        }
        protected override void _setLatitude(double d)
        {
            GPS.Latitude = d;
        }
        protected override double _getLongitude()
        {
            return GPS.Longitude;
        }
        protected override void _setLongitude(double d)
        {
            GPS.Longitude = d;
        }
        protected override int _getNumberOfSatellites()
        {
            return GPS.NumberOfSatellites;
        }
        protected override void _setNumberOfSatellites(int n)
        {
            GPS.NumberOfSatellites = n;
        }
        protected override GPSQuality _getGPSQuality()
        {
            return GPS.Quality;
        }
        protected override void _setGPSQuality(GPSQuality q)
        {
            GPS.Quality = q;
        }
        protected override float _getHDOP()
        {
            return GPS.HDOP;
        }
        protected override void _setHDOP(float f)
        {
            GPS.HDOP = f;
        }
        protected override int _getElevation()
        {
            return GPS.Elevation;
        }
        protected override void _setElevation(int n)
        {
            GPS.Elevation = n;
        }
        protected override int _getHorizontalAccuracy()
        {
            return GPS.HorizontalAccuracy;
        }
        protected override void _setHorizontalAccuracy(int n)
        {
            GPS.HorizontalAccuracy = n;
        }
        protected override int _getVerticalAccuracy()
        {
            return GPS.VerticalAccuracy;
        }
        protected override void _setVerticalAccuracy(int n)
        {
            GPS.VerticalAccuracy = n;
        }
        protected override bool _getValidFix()
        {
            return GPS.ValidFix;
        }
        protected override void _setValidFix(bool b)
        {
            GPS.ValidFix = b;
        }
        protected override bool _getValidTime()
        {
            return GPS.ValidTime;
        }
        protected override void _setValidTime(bool b)
        {
            GPS.ValidTime = b;
        }
        protected override DateTime _getTimeOfLastFix()
        {
            return GPS.TimeOfLastFix;
        }
        protected override void _setTimeOfLastFix(DateTime d)
        {
            GPS.TimeOfLastFix = d;
        }
        protected override string _getCreatedByUser()
        {
            return Header.CreatedByUser;
        }
        protected override void _setCreatedByUser(string s)
        {
            Header.CreatedByUser = s;
        }
        /// <summary>
        /// Returns an empty string rather than throwing while no header is held.
        /// </summary>
        protected override string _getAGMName()
        {
            if (Header == null)
            {
                return "";
            }
            return Header.AGMName;
        }
        protected override void _setAGMName(string s)
        {
            Header.AGMName = s;
        }
        protected override string _getFactoryID()
        {
            if (Header == null)
            {
                return "";
            }
            return Header.FactoryID;
        }
        protected override void _setFactoryID(string s)
        {
            Header.FactoryID = s;
        }
        protected override System.TimeSpan _getTimeOffset()
        {
            if (Header == null)
                return new TimeSpan();
            return Header.TimeOffset;
        }

        protected override void _setTimeOffset(TimeSpan t)
        {
            Header.TimeOffset = t;
        }

        protected override string _getFirmwareVer()
        {
            if (Header == null)
            {
                return "";
            }
            return Header.FirmwareVersion;
        }
        protected override void _setFirmwareVer(string s)
        {
            Header.FirmwareVersion = s;
        }

        public DateTime SelectedPassTimeGPS
        {
            get
            {
                // The stored pass time is GPS time; SelectedPassTimeUTC converts to and from it.
                return this.SelectedPassTime;
            }
            set
            {
                this.SelectedPassTime = value;
            }
        }

        /// <summary>
        /// Both assignments write SelectedPassTime, so the UTC one, converted through the utility,
        /// is the value that remains.
        /// </summary>
        public override void ClearUserSettings()
        {
            base.ClearUserSettings();
            this.SelectedPassTimeGPS = DateTime.MinValue;
            this.SelectedPassTimeUTC = DateTime.MinValue;
        }
        

        public override void GetCurrentUserSettings(out PassClassification classification, out DateTime selectedPassTime, out DateTime selectedPassTimeUTC, out string notes, out double utcOffsetInHours, out string site)
        {
            // Replaces the two selected times from the base with this class's GPS and UTC views;
            // the other outputs pass through unchanged.
            base.GetCurrentUserSettings(out classification, out selectedPassTime, out selectedPassTimeUTC, out notes, out utcOffsetInHours, out site);
            selectedPassTime = this.SelectedPassTimeGPS;
            selectedPassTimeUTC = this.SelectedPassTimeUTC;
        }
        public DateTime SelectedPassTimeUTC
        {
            get
            {
                // UTC is not stored. It is converted on every read, and a set converts the value
                // back to GPS time.
                return Armadillo_Util.GetUTCTimeFromGPSTime(this.SelectedPassTime); 
            }
            set
            {
                this.SelectedPassTime = Armadillo_Util.GetGPSTimeFromUTCTime(value);
            }
        }

        protected DateTime _originalSelectedPassTime = DateTime.MinValue;

        protected string _originalJobName = "";
        protected string _originalSiteName = "";
        protected string _originalNotes = "";
        protected TimeSpan _originalTimeOffset = new TimeSpan(0);
        /// <summary>
        /// The constructor's _ResetDirty overwrites this with the live zone reference, so a new
        /// instance starts clean.
        /// </summary>
        protected MichaelBrumm.Globalization.SimpleTimeZone _originalTimeZone_Deprecated2 = HM_Util.GetUTCTimeZone();

        public MichaelBrumm.Globalization.SimpleTimeZone TimeZone_Deprecated2
        {
            get { return _timezone_Deprecated2; }
            set
            {
                _timezone_Deprecated2 = value;
            }
        }
        protected MichaelBrumm.Globalization.SimpleTimeZone _timezone_Deprecated2 = HM_Util.GetUTCTimeZone();


        #endregion

        #region Constructors


        /// <summary>
        /// Does no file access; LoadHeader, LoadData or LoadAll read the file. The leap-second
        /// table is filled before the first dirty snapshot.
        /// </summary>
        public ArmadilloPassFile(string file_path)
        {
            this.FilePath = file_path;
            this._LoadLeapSecondOffsets();
            this._ResetDirty();
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// A tagged file begins with BinaryWriter's encoding of the tag: one length byte, then
        /// seven ASCII bytes. This seeks to the start, skips the length byte and compares the next
        /// seven bytes case-insensitively. The stream must be seekable, and it is left just after
        /// the tag.
        /// </summary>
        protected bool _IsVersioned(System.IO.Stream stream)
        {
            // check if first byte is a length and if the following chars = "VERSION"
            byte[] bytes = new byte[VERSION_TAG.Length];
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            // skip the length byte
            stream.ReadByte();
            stream.Read(bytes, 0, VERSION_TAG.Length);
            return (HM_Util.ConvertToString(bytes)).ToUpper() == VERSION_TAG.ToUpper();
        }

        /// <summary>
        /// Opens the file read-only and closes it in finally. After an auto-conversion the inner
        /// call has already closed it; a second Close on a FileStream is harmless.
        /// </summary>
        public void LoadHeader()
        {
            if (!File.Exists(FilePath))
                throw new IOException("File [" + FilePath + "] does not exist");

            FileStream stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
            try
            {
                LoadHeader(stream);


                // Copies the header's data version to the base DataVersion; LoadData does not do
                // this.
                this.DataVersion = this.Header.DataVersion;
            }
            finally
            {
                stream.Close();
            }
        }

        public void LoadData()
        {
            if (!File.Exists(FilePath))
                throw new IOException("File [" + FilePath + "] does not exist");

            FileStream stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
            try
            {
                LoadData(stream);
            }
            finally
            {
                stream.Close();
            }
        }

        public void LoadAll()
        {
            if (!File.Exists(this.FilePath))
                throw new IOException("File [" + FilePath + "] does not exist");

            FileStream stream = new FileStream(this.FilePath, System.IO.FileMode.Open, FileAccess.Read);
            try
            {
                LoadAll(stream);


                this.DataVersion = this.Header.DataVersion;
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Reads only the header fields and leaves Data untouched. A raw file is first converted on
        /// disk and then read again through LoadHeader(), which reopens it by path.
        /// </summary>
        public void LoadHeader(System.IO.Stream stream)
        {
            if (!stream.CanRead)
                throw new IOException("Cannot read from stream.");

            if (!_IsVersioned(stream))
            {
                this.TypeOfFile = FileType.Original;
                LoadOriginalAGMFile(stream);

                // autoconvert
                stream.Flush();
                // The stream is closed before Save because Save recreates the same path for
                // writing. The caller's stream cannot be used after this branch.
                stream.Close();
                this.Save();

                string oldFilePath = this.FilePath;
                // A failed rename is logged as a warning and not rethrown.
                if (Path.GetExtension(this.FilePath).ToUpper() != ArmadilloPassFile.EXT_ARMADILLO_PASS_FILE.ToUpper())
                {
                    this.FilePath = Path.ChangeExtension(this.FilePath, ArmadilloPassFile.EXT_ARMADILLO_PASS_FILE);
                    try
                    {
                        File.Move(oldFilePath, this.FilePath);
                    }
                    catch (Exception ex)
                    {
                        WelreRex.Logging.ApplicationLogger.Instance.Log("Unable to change filename from [" + 
                            oldFilePath + "] to [" + this.FilePath + "]: " + ex.Message, 
                            WelreRex.Logging.ApplicationLogger.Severity.WARNING);
                    }
                }
                // The reload takes the tagged branch, since the file on disk was just written by
                // Save.
                this.LoadHeader();
                return;
            }
            this.TypeOfFile = FileType.Converted;

            // _IsVersioned left the position after the tag, but _LoadHeader reads the tag itself,
            // so it rewinds to 0.
            stream.Seek(0, System.IO.SeekOrigin.Begin);

            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);

            _LoadHeader(reader, false);

        }
        /// <summary>
        /// Loads the slices, reading the header in full only when none is held yet. The raw branch
        /// matches LoadHeader's, except that it also records the process's Windows account as the
        /// creator; a failure there is logged and loading continues.
        /// </summary>
        public void LoadData(System.IO.Stream stream)
        {
            if (!stream.CanRead)
                throw new IOException("Cannot read from stream.");

            if (!_IsVersioned(stream))
            {
                this.TypeOfFile = FileType.Original;
                LoadOriginalAGMFile(stream);
                try
                {
                    this.CreatedByUser = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                }
                catch (Exception ex)
                {
                    WelreRex.Logging.ApplicationLogger.Instance.Log("Failed to assign Created By User: " + ex.Message,
                        WelreRex.Logging.ApplicationLogger.Severity.ERRORR);
                }
                
                // autoconvert
                stream.Flush();
                stream.Close();
                this.Save();

                string oldFilePath = this.FilePath;
                if (Path.GetExtension(this.FilePath).ToUpper() != ArmadilloPassFile.EXT_ARMADILLO_PASS_FILE.ToUpper())
                {
                    this.FilePath = Path.ChangeExtension(this.FilePath, ArmadilloPassFile.EXT_ARMADILLO_PASS_FILE);
                    try
                    {
                        File.Move(oldFilePath, this.FilePath);
                    }
                    catch (Exception ex)
                    {
                        WelreRex.Logging.ApplicationLogger.Instance.Log("Unable to change filename from [" +
                            oldFilePath + "] to [" + this.FilePath + "]: " + ex.Message,
                            WelreRex.Logging.ApplicationLogger.Severity.WARNING);
                    }
                }
                // Reloads by path. The header is now held, so the tagged branch reads past it and
                // reloads only the slices.
                this.LoadData();
                return;
            }
            this.TypeOfFile = FileType.Converted;

            stream.Seek(0, System.IO.SeekOrigin.Begin);

            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);

            // With skip=true the header is only read past, so the user values already held are
            // kept and only the slices are reloaded. With no header held yet it is read in full.
            this._LoadHeader(reader, this.Header != null);
            // _LoadHeader leaves the reader at the first slice and sets _codeVersion. _LoadData
            // depends on both, so the header must always be read or skipped first.
            this._LoadData(reader);
        }

        /// <summary>
        /// Reads header and slices in one pass. A raw file is converted and then reloaded by path
        /// through LoadAll().
        /// </summary>
        public void LoadAll(System.IO.Stream stream)
        {
            if (!stream.CanRead)
                throw new IOException("Cannot read from stream.");

            if (!_IsVersioned(stream))
            {
                this.TypeOfFile = FileType.Original;
                LoadOriginalAGMFile(stream);

                // autoconvert
                stream.Flush();
                stream.Close();
                this.Save();

                string oldFilePath = this.FilePath;
                if (Path.GetExtension(this.FilePath).ToUpper() != ArmadilloPassFile.EXT_ARMADILLO_PASS_FILE.ToUpper())
                {
                    this.FilePath = Path.ChangeExtension(this.FilePath, ArmadilloPassFile.EXT_ARMADILLO_PASS_FILE);
                    try
                    {
                        File.Move(oldFilePath, this.FilePath);
                    }
                    catch (Exception ex)
                    {
                        WelreRex.Logging.ApplicationLogger.Instance.Log("Unable to change filename from [" +
                            oldFilePath + "] to [" + this.FilePath + "]: " + ex.Message,
                            WelreRex.Logging.ApplicationLogger.Severity.WARNING);
                    }
                }
                this.LoadAll();
                return;
            }
            this.TypeOfFile = FileType.Converted;

            stream.Seek(0, System.IO.SeekOrigin.Begin);

            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);

            // Unlike LoadData, this always reads the header in full, replacing any user values
            // held in memory.
            this._LoadHeader(reader, false);
            this._LoadData(reader);
        }

        /// <summary>
        /// old agm file is an ansi file which needs some conversion to be useful.
        /// </summary>

        protected void LoadOriginalAGMFile(System.IO.Stream stream)
        {
            // Parses a raw file into Header, Data and GPS. A bad size throws. A bad header falls
            // back to defaults and adds a note to Notes. Slices that fail to parse are dropped.
            // The GPS details come from a separate file next to it.
            WelreRex.Logging.ApplicationLogger.Instance.Log("Converting: [" + this.FilePath + "]");

            string userMessage = "";

            // make sure that the file is of a valid size
            // and check whether the file might be one of the old formats
            stream.Seek(0, System.IO.SeekOrigin.Begin);

            // Valid sizes include 256 + 10×720 = 7456 bytes and 256 + 10×732 = 7576 bytes. A file
            // holding only the 256-byte header passes, since 0 is divisible by both sizes.
            if (stream.Length < ArmadilloPassFile.HeaderInfo.BLOCK_SIZE_HEADER)
            {
                if (stream.Length == 0)
                {
                    throw new Exception("Original AGM File is of an invalid size - there is no information.");
                }
                throw new Exception("Original AGM File is of an invalid size. Header is not of necessary size (" +
                    ArmadilloPassFile.HeaderInfo.BLOCK_SIZE_HEADER.ToString() + ")");
            }
            // The size passes if it fits either slice size, whatever version the header states. A
            // file that fits only 720-byte blocks but is marked version 6 is still read in
            // 732-byte blocks.
            if (((stream.Length - ArmadilloPassFile.HeaderInfo.BLOCK_SIZE_HEADER) % ArmadilloPassFile.DataSlice.BLOCK_SIZE_SLICE_VER_06 != 0) &&
                ((stream.Length - ArmadilloPassFile.HeaderInfo.BLOCK_SIZE_HEADER) % ArmadilloPassFile.DataSlice.BLOCK_SIZE_SLICE_VER_01 != 0))
            {
                throw new Exception("Original AGM File is not of a size consistent with " +
                    ArmadilloPassFile.DataSlice.BLOCK_SIZE_SLICE_VER_06.ToString() + "-byte data blocks");
            }

            stream.Seek(0, System.IO.SeekOrigin.Begin);

            bool badHeader = false;

            try
            {
                Header = new HeaderInfo(stream);
                // HeaderInfo(Stream) never throws, so its error text is raised as an exception
                // here; both failure paths then reach the same fallback.
                if (this.Header.Error.Length > 0)
                {
                    throw new Exception("Original AGM File Header: " + Header.Error);
                }
            }
            catch (Exception ex)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log("Invalid Header:", ex);
                WelreRex.Logging.ApplicationLogger.Instance.Log("Defaulting to empty header", WelreRex.Logging.ApplicationLogger.Severity.WARNING);
                userMessage += "*** Invalid File Header. Populated with Default Info.\n";
                badHeader = true;
                Header = new HeaderInfo();
                // The fallback header consumed nothing, so the position is set explicitly past the
                // header block.
                stream.Seek(HeaderInfo.BLOCK_SIZE_HEADER, System.IO.SeekOrigin.Begin);
            }
            // The header's offset becomes the pass time offset; a default header gives zero hours.
            this.TimeOffsetInHours = Header.TimeOffset.TotalHours;


            // Repeated for both paths so slice reading always starts at byte 256.
            stream.Seek(HeaderInfo.BLOCK_SIZE_HEADER, System.IO.SeekOrigin.Begin);

            Data.Clear();
            int datVer = Header.DataVersion;
            // A failed or default header leaves -1 here, and the newer 732-byte layout is assumed.
            if (datVer < 0)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log("Unknown Data Version. Assuming 6", WelreRex.Logging.ApplicationLogger.Severity.WARNING);
                datVer = 6;
            }
            // The do-while always attempts at least one slice. A header-only file therefore yields
            // one all-zero block whose month of 0 fails to parse, and that slice is discarded.
            // Each pass advances the position by one block or to the end.
            do
            {
                DataSlice slice = new DataSlice(datVer, stream);
                if (slice.Error.Length == 0)
                    Data.Add(slice);
            }
            while (stream.Position < stream.Length);
            // DataCount is the number of slices kept, not the number of blocks in the file.
            this.DataCount = Data.Count;


            // Back-correction runs only when the header parsed. Start and end times are refreshed
            // either way, after any shift.
            if (!badHeader)
                this.BackCorrectForGPSTimeUpdate();
            this.RecalculateStartAndEndTime();

            string GPSFileName = "";

            // look for the GPS file
            GPSFileName = System.IO.Path.GetDirectoryName(this.FilePath) +
                Path.DirectorySeparatorChar;

            // For example, dir/pass1.bin yields dir/pass1 followed by Data_PSSFile.EXT_GPS_FILE.
            GPSFileName += System.IO.Path.GetFileNameWithoutExtension(this.FilePath);
            GPSFileName += Data_PSSFile.EXT_GPS_FILE;

            // When no GPS file exists, a default GPSInfo stays in place, so the GPS accessors
            // still have an object.
            GPS = new GPSInfo();
            if (System.IO.File.Exists(GPSFileName))
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log("Processing gps: [" + GPSFileName + "]");
                // The read-only flag is cleared because this FileStream constructor opens the file
                // for reading and writing. The GPS file is not set back to read-only afterwards.
                System.IO.File.SetAttributes(GPSFileName, System.IO.FileAttributes.Normal);
                FileStream gps_stream = new FileStream(GPSFileName, System.IO.FileMode.Open);
                GPS = new GPSInfo(gps_stream);
                gps_stream.Close();
            }
            else
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log("Original AGM File: No GPS file is available.", WelreRex.Logging.ApplicationLogger.Severity.WARNING);
            }

            // The default-header warning, if any, is appended to the user's notes, which Save then
            // writes.
            this.Notes += userMessage;

        }

        /// <summary>
        /// Reads the tagged header in the order Save(Stream) writes it, with optional fields gated
        /// by _codeVersion. With skip true every field is still read to advance the reader, but
        /// only _codeVersion is kept. The held Header, user settings and DataCount stay as they
        /// were.
        /// </summary>
        protected void _LoadHeader(BinaryReader reader, bool skip)
        {
            // The tag string is read only to advance the reader; its value is not checked here.
            string check = reader.ReadString();

            _codeVersion = reader.ReadInt32();

            if (skip)
                new HeaderInfo(_codeVersion, reader);
            else
                Header = new HeaderInfo(_codeVersion, reader);
            // A header read failure aborts the load with an exception, whereas failed slices are
            // only logged.
            if (Header.Error.Length > 0)
            {
                throw new Exception("Header: " + Header.Error);
            }

            if (skip)
                reader.ReadInt32();
            else
                Classification = (PassClassification)reader.ReadInt32();
            if (skip)
                reader.ReadInt64();
            else
                SelectedPassTime = new DateTime(reader.ReadInt64());
            // SelectedPassTimeUTC's setter converts into SelectedPassTime. For version 4+ files
            // this second value therefore replaces the GPS time read just above.
            if (_codeVersion >= 4)
            {
                if (skip)
                    reader.ReadInt64();
                else
                    SelectedPassTimeUTC = new DateTime(reader.ReadInt64());
            }

            if (skip)
                reader.ReadString();
            else
                JobName = reader.ReadString();

            // Empty names become "Unknown". In skip mode this applies to the values already held.
            if (JobName.Length == 0)
                JobName = "Unknown";

            if (skip)
                reader.ReadString();
            else
                SiteName = reader.ReadString();

            if (SiteName.Length == 0)
                SiteName = "Unknown";

            if (_codeVersion >= 9)
            {
                if (skip)
                    reader.ReadString();
                else
                    ToolName = reader.ReadString();

                if (ToolName.Length == 0)
                    ToolName = "Unknown";
            }

            if (skip)
                new GPSInfo(reader);
            else
                GPS = new GPSInfo(reader);

            if (skip)
                reader.ReadString();
            else
                Notes = reader.ReadString();

            // Versions up to 2 stored a time zone name instead of an offset. The offset is taken
            // at DateTime.Now, so for a zone with daylight saving the result depends on when the
            // file is loaded.
            if (_codeVersion <= 2)
            {
                if (skip)
                    reader.ReadString();
                else
                {
                    string timeZone = reader.ReadString();
                    this._timezone_Deprecated2 = HM_Util.GetTimeZoneWithFullName(timeZone);
                    this.TimeOffset = this._timezone_Deprecated2.GetUtcOffset(DateTime.Now);
                }
            }

            if (_codeVersion >= 3)
            {
                if (skip)
                    reader.ReadDouble();
                else
                    TimeOffsetInHours = reader.ReadDouble();
            }

            // The saved slice count; _LoadData uses it as the upper bound on how many slices to
            // read.
            if (skip)
                reader.ReadInt64();
            else
                DataCount = reader.ReadInt64();

            // Files older than version 2 carry no start and end times, so the previous values stay
            // until slices are loaded.
            if (_codeVersion >= 2)
            {
                if (skip)
                    reader.ReadInt64();
                else
                    _data_start_time = new DateTime(reader.ReadInt64());

                if (skip)
                    reader.ReadInt64();
                else
                    _data_end_time = new DateTime(reader.ReadInt64());
            }
            // Only a full read takes a new dirty snapshot.
            if (!skip) 
                _ResetDirty();
        }

        /// <summary>
        /// Replaces Data with up to MAX_SLICE_LOAD_COUNT slices read after the header. The reader
        /// must sit at the first slice, as _LoadHeader leaves it, and _codeVersion must be that
        /// file's version.
        /// </summary>
        protected void _LoadData(BinaryReader reader)
        {
            this.Data.Clear();
            // Clearing first resets the cached start and end to the no-data markers, so they stay
            // correct if nothing loads.
            this.RecalculateStartAndEndTime();
            string dataError = "";

            // stop loading if too many data points
            long count = Math.Min(DataCount, MAX_SLICE_LOAD_COUNT);
            // For example, a DataCount of 45000 gives a count of 30000 and a warning, and only
            // 30000 slices after StartDataSlice are read.
            if (count != DataCount)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    string.Format("Cannot load entire file. Loading {0} data slices out of {1}", count, DataCount),
                    WelreRex.Logging.ApplicationLogger.Severity.WARNING);
            }

            // The first slice is read once only to measure its encoded size, and the position is
            // then restored; any error in it is ignored. Skipping assumes every slice has that
            // size, which holds when all lists have the standard lengths (776 bytes each from
            // version 4 on).
            long positionBefore = reader.BaseStream.Position;
            DataSlice dummy = new DataSlice(reader, this._codeVersion);
            int sliceSize = (int)(reader.BaseStream.Position - positionBefore);
            reader.BaseStream.Position = positionBefore;

            if (StartDataSlice > 0)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log("Skipping initial " + StartDataSlice.ToString() + " data slices",
                    WelreRex.Logging.ApplicationLogger.Severity.DEBUG);
                // For example, StartDataSlice 100 with 776-byte slices moves the position forward
                // by 77600 bytes.
                reader.BaseStream.Position = reader.BaseStream.Position + StartDataSlice * sliceSize;
            }
            
            DataSlice data_slice = null;
            for (int i = 0; i < count; i++)
            {
                // Progress is logged every 5000 slices, numbered from the start of the file.
                if (i % 5000 == 0)
                {
                    WelreRex.Logging.ApplicationLogger.Instance.Log("Loading slice# [" + (i+this.StartDataSlice).ToString() + "]", WelreRex.Logging.ApplicationLogger.Severity.DEBUG);
                }
                data_slice = new DataSlice(reader, this._codeVersion);
                if (data_slice.Error.Length > 0)
                {
                    if (dataError.Length > 0)
                        dataError += "\n";
                    // Slice numbers in the error text count from 1 within this load and do not
                    // include skipped slices.
                    dataError += string.Format("Slice #{0}: {1}", i + 1, data_slice.Error);
                }
                else
                    Data.Add(data_slice);
            }
            WelreRex.Logging.ApplicationLogger.Instance.Log("Loaded [" + Data.Count.ToString() + "] data slices", 
                WelreRex.Logging.ApplicationLogger.Severity.DEBUG);
            if (Data.Count > 0)
            {
                // For files written before code version 6, the back-correction is applied here on
                // load and NeedsResave is raised.
                if (_codeVersion < 6)
                {
                    BackCorrectForGPSTimeUpdate();
                    _needsResave = true;
                }
                RecalculateStartAndEndTime();
            }
            if (dataError.Length > 0)
                WelreRex.Logging.ApplicationLogger.Instance.Log(dataError, WelreRex.Logging.ApplicationLogger.Severity.ERRORR);
        }

        #endregion

        #region Writers

        /// <summary>
        /// Save needs slices to write, so an empty data list of a converted file is loaded first. The
        /// read-only flag is cleared before FileMode.Create truncates the file, then set again afterwards.
        /// </summary>
        public override void Save()
        {
            if (this.Data.Count == 0 && this.TypeOfFile == FileType.Converted)
                LoadData();

            if (File.Exists(FilePath))
                File.SetAttributes(FilePath, FileAttributes.Normal);

            FileStream stream = new FileStream(FilePath, FileMode.Create, FileAccess.Write);
            Save(stream);
            stream.Close();

            File.SetAttributes(FilePath, FileAttributes.ReadOnly);
            // Once written, a raw file becomes Converted, so a later Save with no slices held
            // reloads them from this new file.
            this.TypeOfFile = FileType.Converted;
        }
        /// <summary>
        /// Writes the CODE_VERSION layout, field for field the inverse of _LoadHeader, then one
        /// DataSlice.Save per slice. Header and GPS must be non-null.
        /// </summary>
        public void Save(System.IO.Stream stream)
        {
            if (!stream.CanWrite)
                throw new IOException("Cannot write to stream.");

            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);

            // version
            writer.Write(VERSION_TAG);
            writer.Write(ArmadilloPassFile.CODE_VERSION);
            Header.Save(writer);

            // dataset info
            writer.Write((int)Classification);
            // Both values come from the single stored pass time; _LoadHeader reads them back in
            // this order.
            writer.Write((SelectedPassTimeGPS).Ticks);
            writer.Write((SelectedPassTimeUTC).Ticks);
            writer.Write(JobName);
            writer.Write(SiteName);
            writer.Write(ToolName);
            GPS.Save(writer);
            writer.Write(Notes);
            writer.Write(TimeOffsetInHours);
            // The count written is Data.Count, the slices held in memory, which _LoadData later
            // uses as DataCount.
            writer.Write((long)Data.Count);
            // Start and end are written from the cached values, not recomputed from Data.
            writer.Write(DataStartTime.Ticks);
            writer.Write(DataEndTime.Ticks);

            // data
            foreach (DataSlice ds in Data)
                ds.Save(writer);
            this.TypeOfFile = FileType.Converted;
            this._ResetDirty();
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            // Splits fractional hours into whole hours and minutes, truncated toward zero: 5.5
            // gives 5 h 30 min, and -3.5 gives -3 h -30 min.
            int hours = (int)TimeOffsetInHours;
            int minutes = (int)(60 * (TimeOffsetInHours - hours));
            TimeSpan span = new TimeSpan(hours, minutes, 0);

            DateTime startTime = DataStartTime;
            // The no-data marker is printed unshifted, since adding a negative offset to
            // DateTime.MinValue would throw.
            if (DataStartTime != DateTime.MinValue)
                startTime = DataStartTime.Add(span);

            string rval = startTime.ToString("yyyy MM dd - HH mm ss - ");
            // The duration assumes 8 slices per second: 240 slices give 30, printed as "30.000 s".
            // The format has no leading digit, so 4 slices print ".500 s".
            double seconds = ((double)this.DataCount) / DataSlice.SLICES_PER_SECOND;
            rval += string.Format("{0:.000} s", seconds);
            return rval;
        }
        #endregion
    }
}
