/*
 * Checks DataFile_Snapshot saving and loading, from a round trip through a new folder to a
 * version-3 stream built by hand. It also covers the refusal of bad versions and labels, the 18 s
 * GPS/UTC arithmetic on samples, and the default name. It then builds Data_PSSFile images from
 * 512-byte blocks, a header block followed by one block per passage. Those tests check the parsed
 * header, passages and sort order, and the error text reported for bad lengths or headers. Each
 * instance uses its own temp folder, deleted on Dispose if a test created it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ArmadilloWizardLib.Data;
using Xunit;
using Sensor = ArmadilloWizardLib.Data.DataFile_Snapshot.SupportedSensors;

namespace ArmadilloWizard.Tests.Data
{
    public class SnapshotAndPSSTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "pfd-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Only the snapshot save creates the folder, so other tests leave nothing to delete.
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        private static readonly DateTime T0 = new DateTime(2020, 1, 1, 12, 0, 0);

        [Fact]
        public void Snapshot_SavedToNewFolder_LoadsBackWithChirpSamples()
        {
            DataFile_Snapshot snap = new DataFile_Snapshot();
            // The sub folder doesn't exist yet, so Save has to create it.
            snap.FilePath = Path.Combine(_dir, "sub", "s1" + DataFile_Snapshot.EXT_SNAPSHOT_FILE);
            snap.ReadableName = "Snap 1";
            snap.SourceFile = "pass1.apf";
            snap.SpeedOfSoundInMedium = 1480f;
            snap.AGMName = "HM-0001";
            snap.JobName = "Job";
            snap.TimeOffset = new TimeSpan(-5, -30, 0);
            snap.Latitude = 51.25;
            snap.GPS_Quality = Armadillo_DataFile.GPSQuality._3D_Fix;
            snap.Notes = "n";
            snap.Classification = Armadillo_DataFile.PassClassification.Invalid;
            // This value is asserted equal after reload, so the selected time must come back with
            // the same ticks.
            DateTime selected = new DateTime(2020, 1, 1, 12, 0, 1, DateTimeKind.Local);
            snap.SelectedPassTime = selected;
            snap.JobNumber = "MT1234";
            snap.LiveMapRunID = 7;
            snap.ToolName = "Pig";
            snap.GirthweldDetectionThreshold = 42;
            snap.Data[Sensor.MFL_X].Add(new DataFile_Snapshot.DataSample(Sensor.MFL_X, T0, 1.5f));
            // A chirp sample carries time of flight and signal-to-noise besides its value, and the
            // reload must give back this subtype rather than a plain DataSample.
            snap.Data[Sensor.Chirp].Add(new DataFile_Snapshot.ChirpDataSample(Sensor.Chirp, T0.AddSeconds(2), 2.5f)
                { TimeOfFlight = 0.25f, SignalToNoise = 12f });
            // A new snapshot with settings and samples is dirty until it is saved.
            Assert.True(snap.Dirty);

            snap.Save();
            Assert.False(snap.Dirty);

            DataFile_Snapshot back = new DataFile_Snapshot(snap.FilePath);
            Assert.Equal(DataFile_Snapshot.VERSION, back.DataVersion);
            // ToString gives ReadableName when one is set.
            Assert.Equal("Snap 1", back.ToString());
            Assert.Equal("pass1.apf", back.SourceFile);
            Assert.Equal(1480f, back.SpeedOfSoundInMedium);
            Assert.Equal("HM-0001", back.AGMName);
            Assert.Equal(-5.5, back.TimeOffsetInHours);
            Assert.Equal(51.25, back.Latitude);
            Assert.Equal(Armadillo_DataFile.GPSQuality._3D_Fix, back.GPS_Quality);
            Assert.Equal(Armadillo_DataFile.PassClassification.Invalid, back.Classification);
            Assert.Equal(selected, back.SelectedPassTime);
            Assert.Equal("MT1234", back.JobNumber);
            Assert.Equal(7, back.LiveMapRunID);
            Assert.Equal("Pig", back.ToolName);
            Assert.Equal(42, back.GirthweldDetectionThreshold);
            // There are two samples across two sensors, and the start and end times span the
            // earliest and latest of them.
            Assert.Equal(2, back.DataCount);
            Assert.Equal(T0, back.DataStartTime);
            Assert.Equal(T0.AddSeconds(2), back.DataEndTime);
            Assert.Equal(1.5f, back.Data[Sensor.MFL_X][0].Value);
            DataFile_Snapshot.ChirpDataSample chirp = Assert.IsType<DataFile_Snapshot.ChirpDataSample>(back.Data[Sensor.Chirp][0]);
            Assert.Equal(0.25f, chirp.TimeOfFlight);
            Assert.Equal(12f, chirp.SignalToNoise);
            Assert.False(back.Dirty);
        }

        [Fact]
        public void SnapshotSample_UtcIsGpsLessLeapSeconds()
        {
            // The constructor takes GPS time and derives UTC by subtracting 18 leap seconds;
            // setting UTC moves GPS up by the same amount.
            DataFile_Snapshot.DataSample s = new DataFile_Snapshot.DataSample(Sensor.Geo_I, T0);
            Assert.Equal(T0.AddSeconds(-18), s.Timestamp_UTC);
            s.Timestamp_UTC = T0;
            Assert.Equal(T0.AddSeconds(18), s.Timestamp_GPS);
        }

        [Fact]
        public void Snapshot_UserSettings_GiveSelectedPassTimeInUtc()
        {
            DataFile_Snapshot snap = new DataFile_Snapshot();
            snap.TimeOffsetInHours = -5;
            snap.SelectedPassTime = T0;
            // The selected pass time is kept as GPS, so the UTC out value is 18 s earlier and the
            // offset comes back in hours.
            snap.GetCurrentUserSettings(out _, out DateTime gps, out DateTime utc, out _, out double offset, out _);
            Assert.Equal(T0, gps);
            Assert.Equal(T0.AddSeconds(-18), utc);
            Assert.Equal(-5, offset);
        }

        [Fact]
        public void Snapshot_Version3_IsConvertedToGpsTime()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // Version 3 starts with the version and the old file label, then strings for name,
            // source, user, AGM, factory ID, firmware, job and site.
            w.Write(3); w.Write(DataFile_Snapshot.FILE_ID_VER_5_OR_LESS); w.Write("old name"); w.Write("source");
            w.Write("user"); w.Write("HM-0002"); w.Write("F2"); w.Write("1.0"); w.Write("job"); w.Write("site");
            // The time offset is stored as ticks, −5 h. The values after it must still be read in
            // order so that the later fields line up.
            w.Write(TimeSpan.FromHours(-5).Ticks); w.Write(1.0); w.Write(2.0);
            w.Write(4); w.Write(3); w.Write(1f); w.Write(0); w.Write(0); w.Write(0); w.Write(true); w.Write(true);
            w.Write(0L); w.Write("notes"); w.Write(0);
            w.Write(new DateTime(2020, 1, 1, 7, 30, 0).Ticks);     // selected pass time, local UTC
            w.Write(true); w.Write(new byte[36]);                   // nine colours
            w.Write(1);                                             // one 40-byte record of 8 channels
            w.Write(new DateTime(2020, 1, 1, 7, 0, 0).Ticks);
            // The channel values are 1..8, so each one can be matched to the sensor it lands in.
            for (int i = 1; i <= 8; i++) w.Write(i);
            ms.Position = 0;

            DataFile_Snapshot snap = new DataFile_Snapshot();
            snap.LoadFrom(ms);

            Assert.Equal(8, snap.DataCount);
            // Trace: the old format held local time, so 07:00 with a −5 h offset is 12:00 UTC, and
            // adding 18 leap seconds gives 12:00:18 GPS. The selected 07:30 becomes 12:30:18 the
            // same way.
            DateTime gps = new DateTime(2020, 1, 1, 12, 0, 18);
            Assert.Equal(gps, snap.DataStartTime);
            Assert.Equal(new DateTime(2020, 1, 1, 12, 30, 18), snap.SelectedPassTime);
            // This is the file order of the eight channels; note that Ant_Z is read before Ant_Y.
            Sensor[] order = { Sensor.MFL_X, Sensor.MFL_Y, Sensor.MFL_Z, Sensor.Ant_X, Sensor.Ant_Z, Sensor.Ant_Y, Sensor.Geo_I, Sensor.Geo_E };
            for (int i = 0; i < 8; i++)
                Assert.Equal(i + 1, snap.Data[order[i]][0].Value);
            // The generated name shows the GPS start shifted back by the offset: 12:00:18 − 5 h =
            // 07:00:18.
            Assert.Equal("Pass Data: 2020 01 01 - 07:00:18", snap.ReadableName);
        }

        /// <summary>
        /// Version 1 is too old and version 10 is newer than the reader. Version 5 is refused with
        /// FILE_ID and version 6 with FILE_ID_VER_5_OR_LESS, so each must carry the other label.
        /// </summary>
        [Theory]
        [InlineData(1, "", "not supported")]
        [InlineData(10, "", "newer data version")]
        [InlineData(5, DataFile_Snapshot.FILE_ID, "not a recognized")]
        [InlineData(6, DataFile_Snapshot.FILE_ID_VER_5_OR_LESS, "not a recognized")]
        public void Snapshot_WithWrongVersionOrLabel_IsRefused(int version, string label, string message)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // Only the version and label are written, so the refusal has to come before anything
            // else is read.
            w.Write(version); w.Write(label);
            ms.Position = 0;
            Exception ex = Assert.ThrowsAny<Exception>(() => new DataFile_Snapshot().LoadFrom(ms));
            Assert.Contains(message, ex.Message);
        }

        [Fact]
        public void EmptySnapshot_IsNamedEmpty()
        {
            Assert.Equal("Pass Data: Empty", new DataFile_Snapshot().ToString());
        }

        /// <summary>
        /// Uses the same 12-byte time layout as the raw pass files, written straight into the
        /// image.
        /// </summary>
        private static void PutTime(byte[] b, int at, DateTime t)
        {
            BitConverter.GetBytes((ushort)t.Year).CopyTo(b, at);
            b[at + 2] = (byte)t.Month; b[at + 3] = (byte)t.Day; b[at + 4] = (byte)t.Hour;
            b[at + 5] = (byte)t.Minute; b[at + 6] = (byte)t.Second;
            BitConverter.GetBytes((float)t.Millisecond).CopyTo(b, at + 8);
        }

        private static void PutInt(byte[] b, int at, int v)
        {
            BitConverter.GetBytes(v).CopyTo(b, at);
        }

        [Fact]
        public void PSSFile_ParsesHeaderAndPassages()
        {
            // Three 512-byte blocks: the header, then two passages.
            byte[] b = new byte[512 * 3];
            DateTime start = new DateTime(2020, 2, 3, 4, 5, 6);
            PutTime(b, 0, start); PutTime(b, 12, start.AddHours(1));
            // Header fields by offset: data version 6 at 24, and 1000 at 28, from which the
            // passage's MaxEndIndex is read back as 999. Leap seconds 17 sit at 40, offset −530
            // (−5 h 30 min) at 44, and threshold info 11 at 64.
            PutInt(b, 24, 6); PutInt(b, 28, 1000); PutInt(b, 40, 17); PutInt(b, 44, -530); PutInt(b, 64, 11);
            // two passages, the later one first
            PutTime(b, 512, start.AddMinutes(20)); PutTime(b, 524, start.AddMinutes(21));
            PutTime(b, 1024, start.AddMinutes(10)); PutTime(b, 1036, start.AddMinutes(11));
            // Passage fields by offset: start index 100 at 24, end index 200 at 28, trip flags 5
            // at 32, largest AMR change 321 at 64, and the vertical-antenna maximum as a float at
            // 192.
            PutInt(b, 1024 + 24, 100); PutInt(b, 1024 + 28, 200); PutInt(b, 1024 + 32, 5); PutInt(b, 1024 + 64, 321);
            BitConverter.GetBytes(2.5f).CopyTo(b, 1024 + 192);

            Data_PSSFile pss = new Data_PSSFile(new MemoryStream(b), "/x/p.pss");

            Assert.Equal("", pss.Error);
            Assert.Equal(6, pss.HeaderInfo.DataVersion);
            Assert.Equal(17, pss.HeaderInfo.LeapSecondOffset);
            Assert.Equal(new TimeSpan(-5, -30, 0), pss.HeaderInfo.TimeOffset);
            Assert.Equal(11, pss.HeaderInfo.AMRThreshInfo);
            // Trace: the start 2020-02-03 04:05:06 minus 5 h 30 min is 02 Feb 22:35:06, and the
            // end is one hour later.
            Assert.Equal("Feb 02, 2020 22:35:06 - Feb 02, 2020 23:35:06", pss.ToString());
            Assert.Equal(2, pss.Passages.Count);
            // Passages come in file order, the later one first, and Sort orders them by start
            // time.
            pss.Passages.Sort();
            Data_PSSFile.Passage p = pss.Passages[0];
            Assert.Equal(start.AddMinutes(10), p.StartTime);
            Assert.Equal(100, p.StartIndex);
            Assert.Equal(200, p.EndIndex);
            Assert.Equal(999, p.MaxEndIndex);
            // Flag value 5 yields only the AMR and vertical-antenna trips, as asserted.
            Assert.True(p.AMRTripped && p.AntVTripped);
            Assert.False(p.AntHTripped || p.AntETripped || p.GeoITripped || p.GeoETripped);
            Assert.Equal(321, p.AMRBiggestChange);
            Assert.Equal(2.5f, p.ANTVertMaxData);
            Assert.Equal("/x/p.pss", p.FullPath);
            // CompareTo accepts only Passage objects.
            Assert.Throws<ArgumentException>(() => p.CompareTo(pss));
        }

        /// <summary>
        /// A length of 0, a length under one 512-byte block, and 1500 (not a multiple of 512) are
        /// refused by length. 1024 zero bytes pass the length check, but the header has no valid
        /// start date.
        /// </summary>
        [Theory]
        [InlineData(0, "there is no information")]
        [InlineData(100, "Header is not of necessary size")]
        [InlineData(1500, "not of a size consistent")]
        [InlineData(1024, "ERROR: Header: ")]       // all zero: no valid start date
        public void PSSFile_WithBadLengthOrHeader_ReportsError(int length, string message)
        {
            Data_PSSFile pss = new Data_PSSFile(new MemoryStream(new byte[length]), "p.pss");
            Assert.Contains(message, pss.Error);
            // On any error no header or passages are kept, and ToString returns the error text.
            Assert.Null(pss.HeaderInfo);
            Assert.Empty(pss.Passages);
            Assert.Equal(pss.Error, pss.ToString());
        }

        [Fact]
        public void PSSFiles_Sorted_PutAFileWithoutHeaderFirst()
        {
            // A single block with start and end times set is a valid header with no passages.
            byte[] b = new byte[512];
            PutTime(b, 0, T0); PutTime(b, 12, T0.AddHours(1));
            Data_PSSFile good = new Data_PSSFile(new MemoryStream(b), "a.pss");
            Data_PSSFile bad = new Data_PSSFile(new MemoryStream(new byte[0]), "b.pss");
            List<Data_PSSFile> files = new List<Data_PSSFile> { good, bad };
            // A file whose header failed to load sorts before one with a header.
            files.Sort();
            Assert.Same(bad, files[0]);
        }
    }
}
