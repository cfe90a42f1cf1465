/*
 * Reads a binary instrument file made of a fixed 100-byte header, an optional 50-byte passage
 * header for .pas files, and then 50-byte records, and condenses a chosen portion of those records
 * into a fixed number of summary points. AGMDataFile opens the file and parses both headers in its
 * constructor. Resample builds a DataFileReader whose background thread reads chunks of records
 * and hands each buffer to the caller's thread through two AutoResetEvents. GetRecord then parses
 * records one at a time into a single shared DataFileRecord. The summaries go into an AGMDataSet
 * of index-aligned lists, and the static DataFileLogger writes timing lines to a .log file beside
 * the data file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;

namespace AGMDataTools
{
    /// <summary>
    /// Thrown when the file can't be opened, read or seeked, or when the background read fails or
    /// times out; it carries the underlying exception's message.
    /// </summary>
    public class DataFileReadException : Exception
    {
        public DataFileReadException(string message) : base(message) { }
    }

    /// <summary>
    /// Thrown when the content can't be interpreted, such as a bad header or record timestamp, a
    /// file size that isn't headers plus whole records, or a data section that is off record
    /// boundaries.
    /// </summary>
    public class DataFileFormatException : Exception
    {
        public DataFileFormatException(string message) : base(message) { }
    }

    /// <summary>
    /// Thrown by the DataFileReader constructor when the section or portion arguments are
    /// inconsistent with each other or with the file length.
    /// </summary>
    public class DataFileException : Exception
    {
        public DataFileException(string message) : base(message) { }
    }

    /// <summary>
    /// Used for AGMDataFile.OnProgress, whose arguments carry a whole percentage.
    /// </summary>
    public delegate void DataFileRefactorProgressHandler(object sender, DataFileResampleProgressEventArgs args);

    /// <summary>
    /// Within one Resample call, Progress only increases and runs from 1 to at most 99, because it
    /// is raised only when the value grows and DataPoint stays below numSamples.
    /// </summary>
    public class DataFileResampleProgressEventArgs : EventArgs
    {
        private int _Progress;
        public DataFileResampleProgressEventArgs(int p_Progress)
        {
            _Progress = p_Progress;
        }

        public int Progress
        {
            get
            {
                return _Progress;
            }
        }
    }

    /// <summary>
    /// Owns the open reader and the parsed headers for one file, and keeps the latest resampled
    /// result in DataSet.
    /// </summary>
    public class AGMDataFile
    {
        /// <summary>
        /// This reader is shared with DataFileReader, whose background thread moves its position;
        /// it is closed by Close.
        /// </summary>
        private BinaryReader _BinFile;
        /// <summary>
        /// This is the number of records available for resampling; it becomes zero after Close.
        /// </summary>
        private long _RecordCount = 0;
        private DataFileHeader _Header;
        /// <summary>
        /// This stays null unless the file name ends in .pas or .PAS, and Resample uses that to
        /// choose the section layout.
        /// </summary>
        private DataFilePassageHeader _PassageHeader;
        /// <summary>
        /// This is null until the first Resample, and each call replaces it.
        /// </summary>
        private AGMDataSet _DataSet;

        /// <summary>
        /// DataFileReader seeks before it reads, so a position left here by other use doesn't carry
        /// into the next Resample.
        /// </summary>
        public BinaryReader BinFile
        {
            get
            {
                return _BinFile;
            }
        }

        public long RecordCount
        {
            get
            {
                return _RecordCount;
            }
        }

        /// <summary>
        /// Raised synchronously on the thread that calls Resample.
        /// </summary>
        public event DataFileRefactorProgressHandler OnProgress;

        /// <summary>
        /// These properties pass through to the DataFileHeader that the constructor parses before
        /// it returns.
        /// </summary>
        public DateTime fileDateTime
        {
            get
            {
                return _Header.fileDateTime;
            }
        }
        public int numSat
        {
            get
            {
                return _Header.numSat;
            }
        }
        public int quality
        {
            get
            {
                return _Header.quality;
            }
        }
        public float hdop
        {
            get
            {
                return _Header.hdop;
            }
        }
        public double lat
        {
            get
            {
                return _Header.lat;
            }
        }
        public double lon
        {
            get
            {
                return _Header.lon;
            }
        }
        /// <summary>
        /// These are the raw characters as read, with no trimming of padding.
        /// </summary>
        public char[] desc
        {
            get
            {
                return _Header.desc;
            }
        }
        public char[] AGMName
        {
            get
            {
                return _Header.AGMName;
            }
        }
        public AGMDataSet DataSet
        {
            get
            {
                return _DataSet;
            }
        }
        /// <summary>
        /// Opens the file, starts its log, parses the header and the optional passage header,
        /// derives the record count, and checks the size. Every failure path calls Close before
        /// throwing, so a failed construction leaves both the reader and the log closed. For
        /// example, a plain file of 100 + 500 bytes gives 10 records.
        /// </summary>
        public AGMDataFile(string FileName)
        {
            long FileLength;
            try
            {
                _BinFile = new BinaryReader(File.OpenRead(FileName));
                FileLength = _BinFile.BaseStream.Length;
            }
            catch (Exception error_val)
            {
                // If OpenRead threw, _BinFile is still null here, and Close skips it.
                Close();
                throw new DataFileReadException(error_val.Message);
            }

            // The log is started only after the open succeeds, so its path can be built from a
            // real data file name.
            DataFileLogger.StartFile(FileName);

            // Read DataFile Header too obtain basic information about the file.

            int HeaderSection = DataFileHeader.Size;
            try
            {
                _Header = new DataFileHeader(_BinFile);
            }
            catch (Exception)
            {
                Close();
                throw;
            }

            // If the data file is a passage header, parse it
            if (Path.GetExtension(FileName) == ".pas" || Path.GetExtension(FileName) == ".PAS")
            {
                try
                {
                    _PassageHeader = new DataFilePassageHeader(_BinFile);
                    HeaderSection += DataFilePassageHeader.Size;
                }
                catch (Exception)
                {
                    Close();
                    throw;
                }
                // Passage files count records from DataLength rather than from the file size, so
                // empty space in the data section isn't counted. For example, a DataLength of 5000
                // gives 100 records.
                _RecordCount = _PassageHeader.DataLength / DataFileRecord.Size;
            }
            else
            {
                // For example, 100 + 5000 bytes gives (5100 - 100) / 50 = 100 records.
                _RecordCount = (FileLength - HeaderSection) / DataFileRecord.Size;
            }
            // The size check uses the full remainder after the headers, so a passage file must
            // still have a data section that is a whole number of 50-byte records. For example,
            // 100 + 50 + 5000 bytes passes, but 100 + 50 + 5010 fails.
            if ((FileLength - HeaderSection) <= 0 || (FileLength - HeaderSection) % DataFileRecord.Size > 0)
            {
                Close();
                throw new DataFileFormatException("Bad File Size");
            }

        } /* Constructor */

        /// <summary>
        /// Resets the count and closes the reader and the log, swallowing every exception so it can
        /// run on error paths and more than once.
        /// </summary>
        public void Close()
        {
            try
            {
                _RecordCount = 0;
                if (_BinFile != null)
                {
                    _BinFile.Close();
                }
                DataFileLogger.Close();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Splits the portion [portStart, portStart + portWidth) of the records into numSamples
        /// near-equal groups and stores one summary point per non-empty group. Accelerometer, geophone and
        /// antenna give max minus min, the three Amr channels give the mean, and the lock flags and
        /// digital lock value are summed or averaged. Each call replaces DataSet.
        /// </summary>
        public void Resample(int numSamples, double portStart, double portWidth)
        {
            DataFileLogger.WriteTime("Begin Resample");
            // A negative numSamples passes this test, but the AGMDataSet constructor below then
            // rejects it because the value is not positive.
            if (numSamples == 0 || (numSamples) > 10000)
            {
                throw new ArgumentOutOfRangeException("numSamples", "Must be between 1 and 10000");
            }

            if (portStart < 0.0 || portStart >= 1.0)
            {
                throw new ArgumentOutOfRangeException("portStart", "Must be >=0 and <1");
            }

            if (portWidth <= 0.0 || portWidth > 1.0)
            {
                throw new ArgumentOutOfRangeException("portWidth", "Must be >0 and <=1");
            }

            if (((portStart + portWidth)) > 1.0)
            {
                throw new ArgumentOutOfRangeException("portWidth and portStart", "Can't add up to >1");
            }

            // The capacity equals numSamples and at most one point is added per group, so AddData
            // never drops an entry during this call.
            _DataSet = new AGMDataSet(numSamples);

            // compute segment size from data file length
            long startRecord = (long)(_RecordCount * portStart);
            long endRecord = startRecord + (long)(_RecordCount * portWidth);
            long numRecords = endRecord - startRecord;

            DataFileLogger.WriteTime("[Resample] About to open reader");
            DataFileReader dataReader;
            try
            {
                // A plain file's section starts after the header and starts reading at record 0. A
                // passage section starts after both headers and treats DataStartPtr / 50 as its
                // first record, and the reader wraps to the section start when it reaches the end
                // of the file. Only DataFileReadException closes the file here; other exceptions
                // from the reader propagate with the file still open.
                if (_PassageHeader == null)
                {
                    dataReader = new DataFileReader(_BinFile, DataFileHeader.Size, _BinFile.BaseStream.Length - DataFileHeader.Size, 0, _RecordCount, startRecord, endRecord);
                }
                else
                {
                    dataReader = new DataFileReader(_BinFile, DataFileHeader.Size + DataFilePassageHeader.Size, _BinFile.BaseStream.Length - (DataFileHeader.Size + DataFilePassageHeader.Size), _PassageHeader.DataStartPtr / DataFileRecord.Size, _PassageHeader.DataLength / DataFileRecord.Size, startRecord, endRecord);
                }
            }
            catch (DataFileReadException)
            {
                Close();
                throw;
            }

            DataFileLogger.WriteTime("[Resample] Opened reader, starting resample");
            Thread.CurrentThread.Priority = ThreadPriority.Highest;

            int progress = 0;
            for (int DataPoint = 0; DataPoint < numSamples; DataPoint++)
            {

                // For example, with numSamples 200 the first event reports 1% at DataPoint 2, and
                // then another event follows at every even index.
                if (OnProgress != null)
                {
                    if ((DataPoint * 100 / (numSamples)) > progress)
                    {
                        progress = (DataPoint * 100) / (numSamples);
                        OnProgress.Invoke(this, new DataFileResampleProgressEventArgs(progress));
                    }
                }

                // The maxima start at 0 and the minima at UInt16.MaxValue, so the first record of
                // a group sets both.
                UInt16 axmax = 0, aymax = 0, azmax = 0;
                UInt16 axmin = UInt16.MaxValue, aymin = UInt16.MaxValue, azmin = UInt16.MaxValue;
                UInt16 gmax = 0, gmin = UInt16.MaxValue;
                // Int64 holds the sums of UInt16 values for any group of records that fits in this
                // file.
                Int64 HSum = 0, VSum = 0, ESum = 0;
                UInt16 Hmax = 0, Hmin = UInt16.MaxValue;
                // ACqty counts records whose AntToneLock bit 0 is set, and OLqty counts those
                // whose bit 1 is set.
                int ACqty = 0, OLqty = 0;
                double Dqty = 0;
                // Group boundaries use integer division, so the groups cover numRecords exactly
                // with sizes differing by at most one. For example, 10 records over 3 samples give
                // groups 0-2, 3-5 and 6-9. If numRecords is less than numSamples, some groups are
                // empty and give no point.
                long dataPointFirstRecord = (DataPoint * numRecords) / numSamples;
                long dataPointCount = (((DataPoint + 1) * numRecords) / numSamples - dataPointFirstRecord);
                if (dataPointCount == 0) continue;
                // DPT takes the first record's timestamp.
                DateTime DPT = DateTime.Now;

                for (long recordIdx = 0; recordIdx < dataPointCount; recordIdx++)
                {
                    try
                    {
                        // Records come strictly in sequence from one stream shared by all groups,
                        // so the groups must be filled in order and every record in each group
                        // must be read. These catches rethrow unchanged and do not close the file.
                        dataReader.GetRecord();
                    }
                    catch (DataFileFormatException)
                    {
                        throw;
                    }
                    catch (DataFileReadException)
                    {
                        throw;
                    }

                    if (recordIdx == 0) DPT = dataReader.Record.Timestamp;

                    if (dataReader.Record.AccelX > axmax) axmax = dataReader.Record.AccelX;
                    if (dataReader.Record.AccelX < axmin) axmin = dataReader.Record.AccelX;

                    if (dataReader.Record.AccelY > aymax) aymax = dataReader.Record.AccelY;
                    if (dataReader.Record.AccelY < aymin) aymin = dataReader.Record.AccelY;

                    if (dataReader.Record.AccelZ > azmax) azmax = dataReader.Record.AccelZ;
                    if (dataReader.Record.AccelZ < azmin) azmin = dataReader.Record.AccelZ;

                    if (dataReader.Record.Geo > gmax) gmax = dataReader.Record.Geo;
                    if (dataReader.Record.Geo < gmin) gmin = dataReader.Record.Geo;

                    HSum += dataReader.Record.AmrX;
                    VSum += dataReader.Record.AmrY;
                    ESum += dataReader.Record.AmrZ;

                    if (dataReader.Record.Ant > Hmax) Hmax = dataReader.Record.Ant;
                    if (dataReader.Record.Ant < Hmin) Hmin = dataReader.Record.Ant;

                    ACqty += (dataReader.Record.AntToneLock & 1);
                    OLqty += (dataReader.Record.AntToneLock >> 1) & 1;
                    Dqty += dataReader.Record.AntLockDig;
                }
                // The arguments bind by position, so the AmrX mean goes to GeophoneExt, AmrY to
                // AmrX, AmrZ to AmrY, the antenna range to AmrZ, the two lock counts to
                // AntennaAmpHorz and AntennaAmpVert, and the AntLockDig mean to AntennaAmpExt. The
                // means truncate toward zero, so a sum of 7 over 2 records gives 3.
                _DataSet.AddData(DPT, axmax - axmin, aymax - aymin, azmax - azmin,
                    gmax - gmin, (int)(HSum / dataPointCount), (int)(VSum / dataPointCount), (int)(ESum / dataPointCount),
                    Hmax - Hmin, ACqty, OLqty, (int)(Dqty / dataPointCount));
            }
            Thread.CurrentThread.Priority = ThreadPriority.Normal;
            DataFileLogger.WriteTime("[Resample] Done with resample");
        }
    } /* class AGMDataFile */

    /// <summary>
    /// Parses the 100-byte header from the reader's current position: a date word, a time word, a
    /// float of milliseconds, numSat, quality, hdop, lat, lon, then 47 and 17 characters. A short
    /// read becomes DataFileReadException, and impossible timestamp fields become
    /// DataFileFormatException.
    /// </summary>
    public class DataFileHeader
    {
        private const int SIZE = 100;
        private DateTime _fileDateTime;
        private int _numSat;
        private int _quality;
        private float _hdop = 99;
        private double _lat;
        private double _lon;
        private char[] _desc;
        private char[] _AGMName;

        public static int Size
        {
            get
            {
                return (SIZE);
            }
        }
        public DateTime fileDateTime
        {
            get
            {
                return _fileDateTime;
            }
        }
        public int numSat
        {
            get
            {
                return _numSat;
            }
        }
        public int quality
        {
            get
            {
                return _quality;
            }
        }
        public float hdop
        {
            get
            {
                return _hdop;
            }
        }
        public double lat
        {
            get
            {
                return _lat;
            }
        }
        public double lon
        {
            get
            {
                return _lon;
            }
        }
        public char[] desc
        {
            get
            {
                return _desc;
            }
        }
        public char[] AGMName
        {
            get
            {
                return _AGMName;
            }
        }

        public DataFileHeader(BinaryReader file)
        {
            // Check if timestamp is valid
            int year, day, hour, month, minute, second;
            float milliseconds;
            try
            {
                // The date word is little-endian, with bits 0 to 5 holding the year offset from
                // 2000, bits 6 to 10 the day and bits 11 to 15 the hour. For example, 0x53D8
                // splits into 24, 15 and 10.
                UInt16 dateWord = (UInt16)(file.ReadByte() + (file.ReadByte() << 8));
                year = (dateWord & 0x3F) + 2000; day = (dateWord >> 6) & 0x1F; hour = (dateWord >> 11) & 0x1F;
                UInt16 timeWord = (UInt16)(file.ReadByte() + (file.ReadByte() << 8));
                // In the time word, bits 0 to 3 hold the month, bits 4 to 9 the minute and bits 10
                // to 15 the second.
                month = timeWord & 0xF; minute = (timeWord >> 4) & 0x3F; second = (timeWord >> 10) & 0x3F;
                milliseconds = file.ReadSingle();
            }
            catch (Exception error_val)
            {
                throw new DataFileReadException(error_val.Message);
            }
            try
            {
                // The DateTime constructor throws for a month of 0 or above 12, a day of 0 or past
                // the month's end, an hour above 23, a minute or second above 59, or milliseconds
                // outside 0 to 999 after the cast truncates them (999.9 becomes 999).
                _fileDateTime = new DateTime(year, month, day, hour, minute, second, (int)milliseconds);
            }
            catch (Exception)
            {
                throw new DataFileFormatException("Bad Timestamp in file header");
            }

            try
            {
                _numSat = file.ReadInt32();
                _quality = file.ReadInt32();
                _hdop = file.ReadSingle();
                _lat = file.ReadDouble();
                _lon = file.ReadDouble();
                // ReadChars consumes bytes according to the reader's encoding, so these 47 and 17
                // characters take exactly 64 bytes only when each character is a single byte.
                _desc = file.ReadChars(47);
                _AGMName = file.ReadChars(17);
            }
            catch (Exception error_val)
            {
                throw new DataFileReadException(error_val.Message);
            }

        } /* Constructor */
    } /* class DataFileHeader */

    /// <summary>
    /// Parses the 50 bytes that follow the main header in .pas files: the same timestamp encoding,
    /// then three Int64 values, then 18 characters that are skipped.
    /// </summary>
    public class DataFilePassageHeader
    {
        private const int SIZE = 50;
        private DateTime _PassageTime;
        private long _DataSectionSize; // includes emtpy space, so this will always be greater or equal to "DataLength"
        private long _DataStartPtr; // address (in bytes) within the file that the data started
        private long _DataLength; // length (in bytes) of the actual data stored within the passage

        public static int Size
        {
            get
            {
                return (SIZE);
            }
        }
        public DateTime PassageTime
        {
            get
            {
                return _PassageTime;
            }
        }
        public long DataSectionSize
        {
            get
            {
                return _DataSectionSize;
            }
        }
        public long DataStartPtr
        {
            get
            {
                return _DataStartPtr;
            }
        }
        public long DataLength
        {
            get
            {
                return _DataLength;
            }
        }

        public DataFilePassageHeader(BinaryReader file)
        {
            // Check if timestamp is valid
            int year, day, hour, month, minute, second;
            float milliseconds;
            try
            {
                UInt16 dateWord = (UInt16)(file.ReadByte() + (file.ReadByte() << 8));
                year = (dateWord & 0x3F) + 2000;
                day = (dateWord >> 6) & 0x1F;
                hour = (dateWord >> 11) & 0x1F;
                UInt16 timeWord = (UInt16)(file.ReadByte() + (file.ReadByte() << 8));
                month = timeWord & 0xF;
                minute = (timeWord >> 4) & 0x3F;
                second = (timeWord >> 10) & 0x3F;
                milliseconds = file.ReadSingle();
            }
            catch (Exception error_val)
            {
                throw new DataFileReadException(error_val.Message);
            }
            try
            {
                // Convert.ToInt32 rounds instead of truncating, so 999.6 milliseconds becomes 1000
                // and falls to the fallback below.
                _PassageTime = new DateTime(year, month, day, hour, minute, second, Convert.ToInt32(milliseconds));
            }
            catch (Exception)
            {
                // An invalid passage timestamp is replaced by a fixed date instead of throwing, so
                // it doesn't stop the file from loading.
                _PassageTime = new DateTime(1955, 11, 5);
            }

            // These reads sit outside any try block, so a short file raises the reader's own
            // end-of-stream exception, which the AGMDataFile constructor rethrows after Close.
            _DataSectionSize = file.ReadInt64();
            _DataStartPtr = file.ReadInt64();
            _DataLength = file.ReadInt64();
            file.ReadChars(18);
        } /* Constructor */
    } /* class DataFilePassageHeader */

    /// <summary>
    /// One record parsed from a byte buffer. DataFileReader reuses a single instance and overwrites
    /// it on every GetRecord, so callers must copy any values they need before the next call.
    /// </summary>
    public class DataFileRecord
    {
        private const int SIZE = 50;
        private DateTime _Timestamp;
        private double _MSec;
        private UInt16 _AccelX;
        private UInt16 _AccelY;
        private UInt16 _AccelZ;
        private UInt16 _Geo;
        private UInt16 _AmrX;
        private UInt16 _AmrY;
        private UInt16 _AmrZ;
        private UInt16 _Ant;
        private byte _AntToneLock;
        private byte _AntToneMon;
        private double _AntLockDig;

        public static int Size
        {
            get
            {
                return (SIZE);
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return (_Timestamp);
            }
        }

        public double MSec
        {
            get
            {
                return (_MSec);
            }
        }

        public UInt16 AccelX
        {
            get
            {
                return (_AccelX);
            }
        }

        public UInt16 AccelY
        {
            get
            {
                return (_AccelY);
            }
        }

        public UInt16 AccelZ
        {
            get
            {
                return (_AccelZ);
            }
        }

        public UInt16 Geo
        {
            get
            {
                return (_Geo);
            }
        }

        public UInt16 AmrX
        {
            get
            {
                return (_AmrX);
            }
        }

        public UInt16 AmrY
        {
            get
            {
                return (_AmrY);
            }
        }

        public UInt16 AmrZ
        {
            get
            {
                return (_AmrZ);
            }
        }

        public UInt16 Ant
        {
            get
            {
                return (_Ant);
            }
        }

        public byte AntToneMon
        {
            get
            {
                return (_AntToneMon);
            }
        }

        public byte AntToneLock
        {
            get
            {
                return (_AntToneLock);
            }
        }

        public double AntLockDig
        {
            get
            {
                return (_AntLockDig);
            }
        }

        /// <summary>
        /// Reads the record at byte offset in the buffer, in the machine's byte order through
        /// BitConverter: the date and time words at 0 and 2, the float milliseconds at 4, the
        /// accelerometer at 8, 10 and 12, Ant at 24, Geo at 30, the Amr values at 32, 34 and 36,
        /// the double at 40, and the two flag bytes at 48 and 49. Bytes 14 to 23, 26 to 29 and 38
        /// to 39 aren't read.
        /// </summary>
        public void ParseRecord(byte[] bytes, long offset)
        {
            UInt16 dateWord = BitConverter.ToUInt16(bytes, (int)offset);
            int year = (dateWord & 0x3F) + 2000;
            int day = (dateWord >> 6) & 0x1F;
            int hour = (dateWord >> 11) & 0x1F;
            UInt16 timeWord = BitConverter.ToUInt16(bytes, (int)offset + 2);
            int month = timeWord & 0xF;
            int minute = (timeWord >> 4) & 0x3F;
            int second = (timeWord >> 10) & 0x3F;
            _MSec = BitConverter.ToSingle(bytes, (int)(offset + 4));
            try
            {
                // Math.Floor turns 999.7 into 999. If the fields are invalid, the exception is
                // thrown after _MSec is set but before the remaining fields are updated.
                _Timestamp = new DateTime(year, month, day, hour, minute, second, Convert.ToInt32(Math.Floor(_MSec)));
            }
            catch (Exception)
            {
                throw new DataFileFormatException("Bad Timestamp in Data Record");
            }

            _AccelX = BitConverter.ToUInt16(bytes, (int)offset + 8);
            _AccelY = BitConverter.ToUInt16(bytes, (int)offset + 10);
            _AccelZ = BitConverter.ToUInt16(bytes, (int)offset + 12);

            _Ant = BitConverter.ToUInt16(bytes, (int)offset + 24);

            _Geo = BitConverter.ToUInt16(bytes, (int)offset + 30);

            _AmrX = BitConverter.ToUInt16(bytes, (int)offset + 32);
            _AmrY = BitConverter.ToUInt16(bytes, (int)offset + 34);
            _AmrZ = BitConverter.ToUInt16(bytes, (int)offset + 36);

            _AntLockDig = BitConverter.ToDouble(bytes, (int)offset + 40);
            _AntToneMon = bytes[(int)offset + 48];
            _AntToneLock = bytes[(int)offset + 49];
        }
    }
    /// <summary>
    /// A single static log is shared by the caller's thread and the reader thread. Every method
    /// swallows its exceptions, so a logging failure never interrupts reading.
    /// </summary>
    internal static class DataFileLogger
    {
        private static StreamWriter log;
        private static DateTime lastDateTime;

        public static void StartFile(string fileName)
        {
            try
            {
                // The log uses the data file's directory and base name, so data/run1.pas logs to
                // data/run1.log.
                log = new StreamWriter(Path.GetDirectoryName(fileName) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(fileName) + ".log");
                WriteTime("Reading file: " + fileName);
            }
            catch (Exception) { }
        }

        public static void WriteTime(string action)
        {
            try
            {
                DateTime now = DateTime.Now;
                if (now > lastDateTime)
                {
                    TimeSpan mydiff = now.Subtract(lastDateTime);
                    // A blank line is written per elapsed 50 ms before the entry, and only the
                    // Milliseconds component counts, so gaps of a second or more are understated.
                    // For example, 1.2 s writes 4 lines.
                    for (int i = 0; i < mydiff.Milliseconds / 50; i++)
                    {
                        log.WriteLine("");
                    }
                }
                log.WriteLine(now.ToString("HH:mm:ss.fff ") + action);
                lastDateTime = now;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// If StartFile never opened a writer, the resulting exception is swallowed here.
        /// </summary>
        public static void Close()
        {
            try
            {
                log.Close();
            }
            catch (Exception) { }
        }
    }
    /// <summary>
    /// Pairs a producer thread with a consumer. ReadThread reads up to ChunkSize records into a
    /// fresh array, sets readbufferReady and waits on readbufferTaken. GetRecord takes that array
    /// when it needs a new buffer, signals taken, and parses records from it in sequence. At most
    /// one chunk is read ahead while the previous one is being parsed.
    /// </summary>
    public class DataFileReader
    {
        private DataFileRecord _Record;
        private BinaryReader _DataFile;
        private long _DataSectionStart;
        private long _DataSectionLength;
        private long _DataFirstRecordIndex;
        private long _DataNumRecords;
        /// <summary>
        /// This is the number of 50-byte slots in the section, used as the modulus for the starting
        /// slot.
        /// </summary>
        private long _DataSectionRecordCapacity;
        private long _StartRecord;
        private long _EndRecord;
        /// <summary>
        /// Only the reader thread decrements this value.
        /// </summary>
        private long _RecordsLeftToRead;
        /// <summary>
        /// The reader thread allocates a new array on each pass, so the array handed to
        /// WorkingBuffer is never overwritten while GetRecord parses it.
        /// </summary>
        private byte[] ReadingBuffer;
        private byte[] WorkingBuffer;
        /// <summary>
        /// This is the record position inside WorkingBuffer, and zero means the next call must take
        /// a new buffer.
        /// </summary>
        private int Recordindex;
        private AutoResetEvent readbufferReady;
        private AutoResetEvent readbufferTaken;
        /// <summary>
        /// Set by the reader thread on any exception and checked at the start of each GetRecord.
        /// </summary>
        private bool ReadError;
        private ThreadStart RTS;
        private Thread RT;
        /// <summary>
        /// This is counted in records, so a full chunk is 5,000,000 bytes.
        /// </summary>
        private int ChunkSize = 100000;

        public DataFileRecord Record
        {
            get
            {
                return (_Record);
            }
        }

        /// <summary>
        /// Checks that the section lies inside the file and holds whole records, that the record
        /// count and first slot fit its capacity, and that the portion [start, end) lies within the
        /// count and is not empty. It then seeks to the first record of the portion and starts the
        /// reader thread.
        /// </summary>
        public DataFileReader(BinaryReader pDataFile, long pDataSectionStart, long pDataSectionLength, long pDataFirstRecordIndex, long pDataNumRecords, long pPortStartRecordIndex, long pPortEndRecordIndex)
        {
            // Check Data Section Bounds
            if ((pDataSectionStart + pDataSectionLength) > pDataFile.BaseStream.Length)
            {
                throw new DataFileException("Bad Arguments: Data Section exceeds file length!");
            }

            if ((pDataSectionLength % DataFileRecord.Size) != 0)
            {
                throw new DataFileFormatException("DataSection is not on Record Boundries!");
            }

            _DataSectionRecordCapacity = pDataSectionLength / DataFileRecord.Size;
            if (pDataNumRecords > _DataSectionRecordCapacity)
            {
                throw new DataFileException("Bad Arguments: Number of records exceeds data section size!");
            }

            if (pDataFirstRecordIndex >= _DataSectionRecordCapacity)
            {
                throw new DataFileException("Bad Arguments: pDataFirstRecordIndex >= _DataSectionRecordCount");
            }

            if (pPortStartRecordIndex < 0 || pPortStartRecordIndex >= pDataNumRecords)
            {
                throw new DataFileException("Bad Arguments: portStartRecordIndex is bad");
            }

            if (pPortEndRecordIndex <= pPortStartRecordIndex || pPortEndRecordIndex > pDataNumRecords)
            {
                throw new DataFileException("Bad Arguments: portEndRecordIndex is bad");
            }

            _Record = new DataFileRecord();
            readbufferTaken = new AutoResetEvent(false);
            readbufferReady = new AutoResetEvent(false);

            _DataFile = pDataFile;
            _DataSectionStart = pDataSectionStart;
            _DataSectionLength = pDataSectionLength;
            _DataFirstRecordIndex = pDataFirstRecordIndex;
            _DataNumRecords = pDataNumRecords;
            _StartRecord = pPortStartRecordIndex;
            _EndRecord = pPortEndRecordIndex;

            _RecordsLeftToRead = _EndRecord - _StartRecord;

            // For example, with a capacity of 100, a first index of 90 and a portion start of 20,
            // reading begins at slot 10, which is byte 500 of the section.
            long RealStartRecord = (_DataFirstRecordIndex + _StartRecord) % _DataSectionRecordCapacity;
            try
            {
                _DataFile.BaseStream.Seek(_DataSectionStart + RealStartRecord * DataFileRecord.Size, SeekOrigin.Begin);
            }
            catch (Exception)
            {
                throw new DataFileReadException("Couldn't seek to beginning of file section");
            }

            RTS = new ThreadStart(ReadThread);
            RT = new Thread(RTS);
            RT.Priority = ThreadPriority.Highest;
            // As a background thread, it doesn't keep the process alive if the consumer stops
            // early.
            RT.IsBackground = true;
            RT.Start();
        }

        public void GetRecord()
        {
            if (ReadError)
            {
                throw new DataFileReadException("File Read Aborted!");
            }
            if (Recordindex == 0)
            {
                DataFileLogger.WriteTime("[Get Record] BLOCKING: waiting for file read ...");
                // Waits up to 10 seconds for the reader thread to deliver the next chunk.
                if (!readbufferReady.WaitOne(10000, false))
                {//Timeout - reader probably crashed
                    RT.Abort();
                    throw new DataFileReadException("File Read timed out!");
                }
                DataFileLogger.WriteTime("[Get Record] ...UNBLOCKED: done waiting for file read");
                /* We've got a buffer! */
                WorkingBuffer = ReadingBuffer;

                readbufferTaken.Set();
                DataFileLogger.WriteTime("[PROCESSING...]");

            }
            _Record.ParseRecord(WorkingBuffer, Recordindex * DataFileRecord.Size);

            Recordindex++;
            // The last chunk is usually shorter. For example, 250 remaining records reset the
            // index after 250 calls.
            if (Recordindex * DataFileRecord.Size >= WorkingBuffer.Length)
            {
                Recordindex = 0;
            }
        }

        /// <summary>
        /// Loops until the portion is read, and on any exception sets ReadError and wakes the
        /// consumer, so the next GetRecord call throws DataFileReadException.
        /// </summary>
        private void ReadThread()
        {
            while (_RecordsLeftToRead > 0)
            {
                try
                {
                    int NumRecords = (int)Math.Min(ChunkSize, _RecordsLeftToRead);
                    int bufferSize = DataFileRecord.Size * NumRecords;
                    ReadingBuffer = new byte[bufferSize];
                    DataFileLogger.WriteTime("[Read Thread] BLOCKING: reading data chunk...");
                    // Test if adjusting for the wrap around needs to occur
                    if ((_DataFile.BaseStream.Position + bufferSize) > _DataFile.BaseStream.Length)
                    {
                        ReadingBuffer = new byte[bufferSize];
                        // Wrap around has to occur
                        // Read to end of file
                        int bytes1 = (int)(_DataFile.BaseStream.Length - _DataFile.BaseStream.Position);
                        Array.Copy(_DataFile.ReadBytes(bytes1), 0, ReadingBuffer, 0, bytes1);
                        // Start at beginning of file
                        _DataFile.BaseStream.Seek(_DataSectionStart, SeekOrigin.Begin);
                        Array.Copy(_DataFile.ReadBytes(bufferSize - bytes1), 0, ReadingBuffer, bytes1, bufferSize - bytes1);
                    }
                    else
                    {
                        // No wrap around
                        ReadingBuffer = _DataFile.ReadBytes(bufferSize);
                    }
                    DataFileLogger.WriteTime("[Read Thread] ...UNBLOCKED: done reading, signalling ready");

                    // The count drops before the signal, and the loop blocks until the consumer
                    // takes the buffer.
                    _RecordsLeftToRead -= NumRecords;
                    readbufferReady.Set();
                    DataFileLogger.WriteTime("[Read Thread] BLOCKING: Waiting for read buffer to be taken...");
                    readbufferTaken.WaitOne();
                    DataFileLogger.WriteTime("[Read Thread] ...UNBLOCKED: done waiting read buffer to be taken");
                }
                catch (Exception)
                {
                    ReadError = true;
                    readbufferReady.Set();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Holds a timestamp list and eleven channel lists that stay index-aligned, with DataCount
    /// equal to each list's length. Once DataCount reaches Capacity, AddData drops the oldest
    /// entry, so the set works as a rolling window.
    /// </summary>
    public class AGMDataSet
    {
        private Int32 _DataCount;
        private Int32 _Capacity;
        private List<DateTime> _TimeStamp;
        private List<int> _AccelerometerX;
        private List<int> _AccelerometerY;
        private List<int> _AccelerometerZ;
        private List<int> _GeophoneInt;
        private List<int> _GeophoneExt;
        private List<int> _AmrX;
        private List<int> _AmrY;
        private List<int> _AmrZ;
        private List<int> _AntennaAmpHorz;
        private List<int> _AntennaAmpVert;
        private List<int> _AntennaAmpExt;

        public Int32 DataCount
        {
            get
            {
                return _DataCount;
            }
        }
        /// <summary>
        /// Setting this doesn't resize or trim the lists; it only changes the count at which
        /// AddData starts dropping the oldest entry.
        /// </summary>
        public Int32 Capacity
        {
            set
            {
                _Capacity = value;
            }
            get
            {
                return _Capacity;
            }
        }
        /// <summary>
        /// These lists are returned by reference, and changes made through them bypass DataCount.
        /// </summary>
        public List<DateTime> TimeStamp
        {
            get
            {
                return _TimeStamp;
            }
        }
        public List<Int32> AccelerometerX
        {
            get
            {
                return _AccelerometerX;
            }
        }

        public List<Int32> AccelerometerY
        {
            get
            {
                return _AccelerometerY;
            }
        }

        public List<Int32> AccelerometerZ
        {
            get
            {
                return _AccelerometerZ;
            }
        }

        public List<Int32> GeophoneInt
        {
            get
            {
                return _GeophoneInt;
            }
        }

        public List<Int32> GeophoneExt
        {
            get
            {
                return _GeophoneExt;
            }
        }

        public List<Int32> AmrX
        {
            get
            {
                return _AmrX;
            }
        }

        public List<Int32> AmrY
        {
            get
            {
                return _AmrY;
            }
        }

        public List<Int32> AmrZ
        {
            get
            {
                return _AmrZ;
            }
        }

        public List<Int32> AntennaAmpHorz
        {
            get
            {
                return _AntennaAmpHorz;
            }
        }

        public List<Int32> AntennaAmpVert
        {
            get
            {
                return _AntennaAmpVert;
            }
        }

        public List<Int32> AntennaAmpExt
        {
            get
            {
                return _AntennaAmpExt;
            }
        }


        /// <summary>
        /// Presizes every list to the capacity, which must be positive.
        /// </summary>
        public AGMDataSet(Int32 pCapacity)
        {
            if (pCapacity <= 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            _Capacity = pCapacity;

            _TimeStamp = new List<DateTime>(_Capacity);
            _AccelerometerX = new List<Int32>(_Capacity);
            _AccelerometerY = new List<Int32>(_Capacity);
            _AccelerometerZ = new List<Int32>(_Capacity);
            _GeophoneInt = new List<Int32>(_Capacity);
            _GeophoneExt = new List<Int32>(_Capacity);
            _AmrX = new List<Int32>(_Capacity);
            _AmrY = new List<Int32>(_Capacity);
            _AmrZ = new List<Int32>(_Capacity);
            _AntennaAmpHorz = new List<Int32>(_Capacity);
            _AntennaAmpVert = new List<Int32>(_Capacity);
            _AntennaAmpExt = new List<Int32>(_Capacity);

            _DataCount = 0;
        }

        /// <summary>
        /// Copies a window of Count entries that ends SamplesBack entries before the newest one.
        /// For example, with 100 entries, a Count of 10 and a SamplesBack of 5, it copies indices
        /// 85 to 94. If SamplesBack reaches past the oldest entry, the window starts at 0, and if
        /// the source has fewer than Count entries, it copies them all.
        /// </summary>
        public AGMDataSet(AGMDataSet DataSet, Int32 SamplesBack, Int32 Count)
        {
            if (Count <= 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (DataSet == null)
            {
                throw new ArgumentNullException();
            }

            Int32 indexStart;
            if (DataSet.DataCount < Count)
            {
                _DataCount = DataSet.DataCount;
                indexStart = 0;
            }
            else
            {
                _DataCount = Count;
                if (DataSet._DataCount >= (_DataCount + SamplesBack))
                {
                    indexStart = (DataSet._DataCount - (_DataCount + SamplesBack));
                }
                else
                {
                    indexStart = 0;
                }
            }
            // GetRange returns new lists, so later changes to the source don't affect this copy.
            _TimeStamp = DataSet._TimeStamp.GetRange(indexStart, _DataCount);
            _AccelerometerX = DataSet._AccelerometerX.GetRange(indexStart, _DataCount);
            _AccelerometerY = DataSet._AccelerometerY.GetRange(indexStart, _DataCount);
            _AccelerometerZ = DataSet._AccelerometerZ.GetRange(indexStart, _DataCount);
            _AmrX = DataSet._AmrX.GetRange(indexStart, _DataCount);
            _AmrY = DataSet._AmrY.GetRange(indexStart, _DataCount);
            _AmrZ = DataSet._AmrZ.GetRange(indexStart, _DataCount);
            _AntennaAmpHorz = DataSet._AntennaAmpHorz.GetRange(indexStart, _DataCount);
            _AntennaAmpVert = DataSet._AntennaAmpVert.GetRange(indexStart, _DataCount);
            _AntennaAmpExt = DataSet._AntennaAmpExt.GetRange(indexStart, _DataCount);
            _GeophoneInt = DataSet._GeophoneInt.GetRange(indexStart, _DataCount);
            _GeophoneExt = DataSet._GeophoneExt.GetRange(indexStart, _DataCount);
        }

        /// <summary>
        /// Empties every list while keeping Capacity.
        /// </summary>
        public void ClearData()
        {
            _TimeStamp.Clear();
            _AccelerometerX.Clear();
            _AccelerometerY.Clear();
            _AccelerometerZ.Clear();
            _GeophoneInt.Clear();
            _GeophoneExt.Clear();
            _AmrX.Clear();
            _AmrY.Clear();
            _AmrZ.Clear();
            _AntennaAmpHorz.Clear();
            _AntennaAmpVert.Clear();
            _AntennaAmpExt.Clear();
            _DataCount = 0;
        }

        public void AddData(
            DateTime pTimestamp,
            Int32 pAccelerometerX,
            Int32 pAccelerometerY,
            Int32 pAccelerometerZ,
            Int32 pGeophoneInt,
            Int32 pGeophoneExt,
            Int32 pAmrX,
            Int32 pAmrY,
            Int32 pAmrZ,
            Int32 pAntennaAmpHorz,
            Int32 pAntennaAmpVert,
            Int32 pAntennaAmpExt)
        {
            // When full, each list drops its index 0 so the lists stay aligned. For example, with
            // a capacity of 3 holding a, b and c, adding d leaves b, c and d.
            if (_DataCount == _Capacity)
            {
                _TimeStamp.RemoveAt(0);
                _AccelerometerX.RemoveAt(0);
                _AccelerometerY.RemoveAt(0);
                _AccelerometerZ.RemoveAt(0);
                _GeophoneInt.RemoveAt(0);
                _GeophoneExt.RemoveAt(0);
                _AmrX.RemoveAt(0);
                _AmrY.RemoveAt(0);
                _AmrZ.RemoveAt(0);
                _AntennaAmpHorz.RemoveAt(0);
                _AntennaAmpVert.RemoveAt(0);
                _AntennaAmpExt.RemoveAt(0);
                _DataCount--;
            }

            _TimeStamp.Add(pTimestamp);
            _AccelerometerX.Add(pAccelerometerX);
            _AccelerometerY.Add(pAccelerometerY);
            _AccelerometerZ.Add(pAccelerometerZ);
            _GeophoneInt.Add(pGeophoneInt);
            _GeophoneExt.Add(pGeophoneExt);
            _AmrX.Add(pAmrX);
            _AmrY.Add(pAmrY);
            _AmrZ.Add(pAmrZ);
            _AntennaAmpHorz.Add(pAntennaAmpHorz);
            _AntennaAmpVert.Add(pAntennaAmpVert);
            _AntennaAmpExt.Add(pAntennaAmpExt);
            _DataCount++;
        }

    }

}
