using System;
using System.IO;
using AGMDataTools;
using Xunit;

namespace ArmadilloWizard.Tests.AGMDataTools
{
    public class AGMDataFileTests : IDisposable
    {
        private static readonly DateTime T0 = new DateTime(2021, 3, 15, 10, 20, 30, 250);
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "agmdata-" + Guid.NewGuid().ToString("N"));

        public AGMDataFileTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        /// <summary>
        /// Packs a time into 8 bytes. The first ushort holds year-2000, day and hour in bits 0-5,
        /// 6-10 and 11-15. The second holds month, minute and second in bits 0-3, 4-9 and 10-15.
        /// The milliseconds follow as a float. T0 with month 3 gives 21461 and 31043, and month 0
        /// makes an invalid time.
        /// </summary>
        private static void _Stamp(BinaryWriter w, DateTime t, int month)
        {
            w.Write((ushort)((t.Year - 2000) | (t.Day << 6) | (t.Hour << 11)));
            w.Write((ushort)(month | (t.Minute << 4) | (t.Second << 10)));
            w.Write((float)t.Millisecond);
        }

        // Layout of data.md F1/F2: 100-byte header, a 50-byte passage header for .pas, then 50-byte records.
        private string _WriteFile(string name, int records, long? passageStartPtr, int headerMonth, int extraBytes)
        {
            string path = Path.Combine(_dir, name);
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                _Stamp(w, T0, headerMonth);
                // With the 8-byte stamp these fields take 36 bytes. The 47 and 17 ASCII
                // characters, written one byte each, bring the header to 100.
                w.Write(7); w.Write(4); w.Write(1.25f); w.Write(48.5); w.Write(-71.25);
                w.Write("pipeline run".PadRight(47).ToCharArray());
                w.Write("HM-0001".PadRight(17).ToCharArray());
                if (passageStartPtr.HasValue)
                {
                    _Stamp(w, T0, T0.Month);
                    // The stamp, three longs and 18 zero bytes make the 50-byte passage header.
                    // The second long is the start pointer.
                    w.Write((long)records * 50); w.Write(passageStartPtr.Value); w.Write((long)records * 50);
                    w.Write(new byte[18]);
                }
                for (int i = 0; i < records; i++)
                {
                    _Stamp(w, T0.AddMilliseconds(100 * i), T0.Month);
                    w.Write((ushort)(100 + i)); w.Write((ushort)200); w.Write((ushort)(300 + 2 * i));
                    w.Write(new byte[10]);
                    w.Write((ushort)(10 * i));          // Ant at 24
                    w.Write(new byte[4]);
                    w.Write((ushort)(50 - i));          // Geo at 30
                    w.Write((ushort)i); w.Write((ushort)(2 * i)); w.Write((ushort)(3 * i));
                    w.Write(new byte[2]);
                    w.Write((double)i);                 // AntLockDig at 40
                    w.Write((byte)0);
                    w.Write((byte)(i % 4));             // AntToneLock: bit0 lock, bit1 OL
                }
                // Any extra bytes stop the length from being the header plus whole 50-byte
                // records.
                w.Write(new byte[extraBytes]);
            }
            return path;
        }

        [Fact]
        public void ReadsHeaderAndResamplesIntoGroups()
        {
            string path = _WriteFile("run.dat", 10, null, T0.Month, 0);
            AGMDataFile file = new AGMDataFile(path);
            Assert.Equal(T0, file.fileDateTime);
            Assert.Equal(7, file.numSat);
            Assert.Equal(-71.25, file.lon);
            Assert.Equal("HM-0001", new string(file.AGMName).Trim());
            Assert.Equal(10, file.RecordCount);

            // 10 records in 3 samples make groups 0-2, 3-5 and 6-9. Each value is the range within
            // a group (i gives 2,2,3 and 2i gives 4,4,6) or a count of records with a bit set.
            file.Resample(3, 0, 1);
            file.Close();
            AGMDataSet set = file.DataSet;
            Assert.Equal(new[] { T0, T0.AddMilliseconds(300), T0.AddMilliseconds(600) }, set.TimeStamp);
            Assert.Equal(new[] { 2, 2, 3 }, set.AccelerometerX);
            Assert.Equal(new[] { 4, 4, 6 }, set.AccelerometerZ);
            Assert.Equal(new[] { 2, 2, 3 }, set.GeophoneInt);          // Geo range
            Assert.Equal(new[] { 1, 2, 2 }, set.AntennaAmpHorz);       // records with the lock bit
            Assert.Equal(new[] { 1, 1, 2 }, set.AntennaAmpVert);       // records with the OL bit

            // The log sits next to the data file, under the same name with .log.
            string log = File.ReadAllText(Path.Combine(_dir, "run.log"));
            Assert.Contains("Reading file: " + path, log);
            Assert.Contains("[Resample] Done with resample", log);
        }

        [Fact]
        public void PassageFileReadsItsCircularSectionFromTheStartPointer()
        {
            // 350 bytes is the offset of record 7, where the circular section starts.
            AGMDataFile file = new AGMDataFile(_WriteFile("run.pas", 10, 7 * 50, T0.Month, 0));
            file.Resample(2, 0, 1);
            file.Close();
            Assert.Equal(T0.AddMilliseconds(700), file.DataSet.TimeStamp[0]);
            Assert.Equal(new[] { 9, 4 }, file.DataSet.AccelerometerX);   // records 7,8,9,0,1 then 2..6
        }

        [Fact]
        public void ResampleOfFewerRecordsThanSamplesGivesOnePointPerRecord()
        {
            AGMDataFile file = new AGMDataFile(_WriteFile("short.dat", 3, null, T0.Month, 0));
            file.Resample(5, 0, 1);
            file.Close();
            Assert.Equal(new[] { T0, T0.AddMilliseconds(100), T0.AddMilliseconds(200) }, file.DataSet.TimeStamp);
        }

        [Theory]
        [InlineData("badtime.dat", 0, 0)]
        [InlineData("badsize.dat", 3, 7)]
        [InlineData("empty.dat", 3, -500)]
        public void BadFileThrowsFormatErrorAndReleasesTheFile(string name, int headerMonth, int extraBytes)
        {
            // A negative extraBytes writes no records at all, only the header.
            string path = _WriteFile(name, extraBytes < 0 ? 0 : 2, null, headerMonth, extraBytes < 0 ? 0 : extraBytes);
            Assert.Throws<DataFileFormatException>(() => new AGMDataFile(path));
            // Opening with FileShare.None fails unless the failed constructor released its handle.
            using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        /// <summary>
        /// 0 and 10001 samples are rejected, as are a width of 0 and a start plus width past 1 (1.5
        /// and 1.2 here).
        /// </summary>
        [Theory]
        [InlineData(0, 0.0, 1.0)]
        [InlineData(10001, 0.0, 1.0)]
        [InlineData(3, 1.0, 0.5)]
        [InlineData(3, 0.0, 0.0)]
        [InlineData(3, 0.5, 0.7)]
        public void ResampleRejectsBadArguments(int samples, double start, double width)
        {
            AGMDataFile file = new AGMDataFile(_WriteFile("args.dat", 10, null, T0.Month, 0));
            try
            {
                Assert.Throws<ArgumentOutOfRangeException>(() => file.Resample(samples, start, width));
            }
            finally
            {
                file.Close();
            }
        }
    }
}
