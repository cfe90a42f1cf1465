/*
 * Builds raw AGM pass files byte by byte and checks that ArmadilloPassFile converts each into an
 * .apf beside it. The conversion deletes the raw file, reads a .gps file with the same base name,
 * and moves slices recorded before the first GPS time update forward to meet it. Other tests cover
 * saving and reloading user settings with Dirty tracking, refusing raw files whose length doesn't
 * fit the layout, the back-correction rules on in-memory slices, and how DataFile_Snapshot
 * truncates an hour offset to whole minutes. Each test instance works in its own temp folder,
 * which Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ArmadilloWizardLib.Data;
using Xunit;

namespace ArmadilloWizard.Tests.Data
{
    public class PassFileTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "apf-" + Guid.NewGuid().ToString("N"));

        public PassFileTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // Attributes are reset first so that no read-only file can make Directory.Delete fail.
            foreach (string f in Directory.GetFiles(_dir))
                File.SetAttributes(f, FileAttributes.Normal);
            Directory.Delete(_dir, true);
        }

        #region Raw layout writers

        /// <summary>
        /// A time stamp takes 12 bytes: ushort year, then month, day, hour, minute and second as
        /// bytes, one zero pad byte, and milliseconds as a float.
        /// </summary>
        private static void WriteTime(BinaryWriter w, DateTime t)
        {
            w.Write((ushort)t.Year); w.Write((byte)t.Month); w.Write((byte)t.Day);
            w.Write((byte)t.Hour); w.Write((byte)t.Minute); w.Write((byte)t.Second);
            w.Write((byte)0); w.Write((float)t.Millisecond);
        }

        /// <summary>
        /// Writes s as ASCII into a zero-filled field of exactly size bytes. s must fit, because
        /// GetBytes throws when the buffer is too short.
        /// </summary>
        private static void WriteAscii(BinaryWriter w, string s, int size)
        {
            byte[] b = new byte[size];
            Encoding.ASCII.GetBytes(s, 0, s.Length, b, 0);
            w.Write(b);
        }

        /// <summary>Raw header (data version 6, firmware 3.9.2.9, offset -5:30), then one 732-byte slice per (GPS, UTC) pair.</summary>
        private string WriteRaw(string name, params DateTime[] gpsUtc)
        {
            string path = Path.Combine(_dir, name);
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                WriteAscii(w, "AGMNAME", 16);
                w.Write(6);
                w.Write(new byte[] { 3, 9, 2, 9 });
                // The -530 here is read back below as TimeOffsetInHours -5.5, that is -5 h 30 min.
                w.Write(-530);
                WriteAscii(w, "FACT01", 16);
                // The header fields take 16 + 4 + 4 + 4 + 16 = 44 bytes, padded here to the
                // 256-byte header the reader expects.
                w.Write(new byte[256 - 44]);
                // Each pair of arguments makes one slice. A slice is 24 bytes of time stamps, 24
                // AMR words (48 bytes) and five channels of 64 samples plus two amplitude words (5
                // × 132 = 660 bytes), 732 bytes in all.
                for (int s = 0; s < gpsUtc.Length; s += 2)
                {
                    WriteTime(w, gpsUtc[s]);
                    WriteTime(w, gpsUtc[s + 1]);
                    // There are eight words per axis, so AmrX reads 100..107.
                    for (int i = 0; i < 24; i++) w.Write((ushort)(100 + i));          // AmrX, AmrY, AmrZ
                    for (int ch = 0; ch < 5; ch++)                                     // GeoI, GeoE, AntH, AntV, AntE
                    {
                        // Each sample encodes its channel and index; for example, AntE (channel 4)
                        // sample 63 is 4063.
                        for (int i = 0; i < 64; i++) w.Write((ushort)(ch * 1000 + i));
                        // The two trailing words become the channel's amplitude pair, e.g.
                        // GeoI_Amp {7000, 8000}.
                        w.Write((ushort)(7000 + ch)); w.Write((ushort)8000);
                    }
                }
            }
            return path;
        }

        private static readonly DateTime T0 = new DateTime(2020, 1, 1, 10, 0, 0);

        /// <summary>Two slices whose clocks agree (no GPS update yet), then one stamped 15 s later with UTC = GPS - 18 s.</summary>
        private string WriteRawWithGpsUpdate(string name)
        {
            // Slice 2 is at 15.25 s with UTC 18 s behind. The first two slices have UTC equal to
            // GPS, which the back correction treats as no GPS update yet.
            DateTime t2 = T0.AddMilliseconds(15250);
            return WriteRaw(name, T0, T0, T0.AddMilliseconds(125), T0.AddMilliseconds(125), t2, t2.AddSeconds(-18));
        }

        #endregion

        [Fact]
        public void RawFile_IsConvertedToApf_WithGpsSidecar_AndBackCorrected()
        {
            string raw = WriteRawWithGpsUpdate("pass1.adf");
            using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(_dir, "pass1.gps"))))
            {
                // The sidecar fields are checked only through the pass properties asserted below;
                // the final time stamp is read back as TimeOfLastFix.
                w.Write(9); w.Write(3); w.Write(1.5f); w.Write(51.25); w.Write(-114.5);
                w.Write(1234000); w.Write(2); w.Write(3); w.Write(1); w.Write(1);
                WriteTime(w, new DateTime(2020, 1, 1, 9, 59, 0, 500));
            }

            ArmadilloPassFile pass = new ArmadilloPassFile(raw);
            pass.LoadAll();

            string apf = Path.Combine(_dir, "pass1.apf");
            // Conversion replaces the raw file: the .adf is gone and FilePath now names the .apf.
            Assert.False(File.Exists(raw));
            Assert.Equal(apf, pass.FilePath);
            Assert.Equal(ArmadilloPassFile.FileType.Converted, pass.TypeOfFile);

            // Everything below was read back from the converted file.
            Assert.Equal(9, pass.CodeVersion);
            Assert.Equal("AGMNAME", pass.AGMName);
            Assert.Equal("FACT01", pass.FactoryID);
            Assert.Equal("3.9.2.9", pass.FirmwareVersion);
            Assert.Equal(6, pass.DataVersion);
            Assert.Equal(-5.5, pass.TimeOffsetInHours);
            Assert.Equal(9, pass.NumberOfSatellites);
            Assert.Equal(Armadillo_DataFile.GPSQuality._3D_Fix, pass.GPS_Quality);
            Assert.Equal(51.25, pass.Latitude);
            Assert.Equal(1234000, pass.Elevation);
            Assert.True(pass.ValidFix);
            Assert.Equal(new DateTime(2020, 1, 1, 9, 59, 0, 500), pass.TimeOfLastFix);

            Assert.Equal(3, pass.Data.Count);
            ArmadilloPassFile.DataSlice first = pass.Data[0];
            Assert.Equal(new ushort[] { 100, 101, 102, 103, 104, 105, 106, 107 }, first.AmrX);
            Assert.Equal(new ushort[] { 7000, 8000 }, first.GeoI_Amp);
            Assert.Equal(new ushort[] { 7004, 8000 }, first.AntE_Amp);
            Assert.Equal(4063, first.AntE[63]);

            // The slices recorded before the GPS update are moved up to meet it.
            Assert.True(pass.Header.DataIsBackCorrected);
            Assert.Equal(2, pass.Header.BackCorrectedDataSliceIndex);
            Assert.Equal(15000, pass.Header.MillisecondsBackCorrectedGPS);
            Assert.Equal(-3000, pass.Header.MillisecondsBackCorrectedUTC);
            Assert.Equal(T0.AddSeconds(15), first.TimeStamp);
            Assert.Equal(T0.AddSeconds(-3), first.TimeStampUTC);
            Assert.Equal(T0.AddMilliseconds(15250).AddSeconds(-18), pass.Data[2].TimeStampUTC);
            Assert.Equal(T0.AddSeconds(15), pass.DataStartTime);
            // The corrected start 10:00:15 with the −5.5 h offset gives the 04:30:15 in the name.
            Assert.Equal("2020 01 01 - 04 30 15 - .375 s", pass.ToString());
        }

        [Fact]
        public void Apf_SaveAndLoad_KeepsUserSettings_AndTracksDirty()
        {
            ArmadilloPassFile converted = new ArmadilloPassFile(WriteRawWithGpsUpdate("pass2.adf"));
            // LoadData alone triggers the conversion, after which FilePath names the .apf used
            // below.
            converted.LoadData();
            Assert.Equal(3, converted.Data.Count);
            string apf = converted.FilePath;

            ArmadilloPassFile pass = new ArmadilloPassFile(apf);
            // LoadHeader reads the settings without the slices, so Data stays empty.
            pass.LoadHeader();
            Assert.Empty(pass.Data);
            Assert.False(pass.Dirty);
            // Changing FactoryID doesn't mark the pass dirty; only the user settings set below do.
            pass.FactoryID = "OTHER";
            Assert.False(pass.Dirty);

            // This is slice 1's time after back correction: 15 000 + 125 ms.
            DateTime selected = new DateTime(2020, 1, 1, 10, 0, 15, 125);
            pass.JobName = "Job A";
            pass.SiteName = "Site B";
            pass.ToolName = "Pig C";
            pass.Notes = "some notes";
            pass.Classification = Armadillo_DataFile.PassClassification.Invalid;
            pass.SelectedPassTime = selected;
            // 5.75 h is read back as 5 h 45 min.
            pass.TimeOffsetInHours = 5.75;
            Assert.True(pass.Dirty);
            pass.Save();        // loads the slices first, keeping the settings above
            Assert.False(pass.Dirty);

            ArmadilloPassFile again = new ArmadilloPassFile(apf);
            again.LoadAll();
            Assert.False(again.Dirty);
            Assert.Equal("Job A", again.JobName);
            Assert.Equal("Site B", again.SiteName);
            Assert.Equal("Pig C", again.ToolName);
            Assert.Equal("some notes", again.Notes);
            Assert.Equal(Armadillo_DataFile.PassClassification.Invalid, again.Classification);
            Assert.Equal(selected, again.SelectedPassTime);
            Assert.Equal(new TimeSpan(5, 45, 0), again.TimeOffset);
            Assert.Equal(3, again.Data.Count);
            // DataEndTime is the last slice's timestamp.
            Assert.Equal(again.Data[2].TimeStamp, again.DataEndTime);
            again.Notes = "changed";
            Assert.True(again.Dirty);

            // Slices alone, with no header loaded before.
            ArmadilloPassFile dataOnly = new ArmadilloPassFile(apf);
            // LoadData on its own also fills header fields such as AGMName.
            dataOnly.LoadData();
            Assert.Equal(3, dataOnly.Data.Count);
            Assert.Equal("AGMNAME", dataOnly.AGMName);
        }

        [Fact]
        public void RawFile_WithHeaderOnly_ConvertsToEmptyApf()
        {
            // No pairs are given, so the raw file is only the 256-byte header.
            ArmadilloPassFile pass = new ArmadilloPassFile(WriteRaw("empty.adf"));
            pass.LoadHeader();
            Assert.Equal(0, pass.DataCount);
            Assert.Equal("AGMNAME", pass.AGMName);
            // Even with no slices, loading the header writes the .apf.
            Assert.True(File.Exists(Path.Combine(_dir, "empty.apf")));
        }

        /// <summary>
        /// Lengths tested: 0 is empty, 100 is shorter than the 256-byte header, and 956 leaves 700
        /// bytes after the header, which is not a whole number of 732-byte slices.
        /// </summary>
        [Theory]
        [InlineData(0, "there is no information")]
        [InlineData(100, "Header is not of necessary size")]
        [InlineData(256 + 700, "not of a size consistent")]
        public void RawFile_OfWrongSize_IsRefused(int length, string message)
        {
            string path = Path.Combine(_dir, "bad.adf");
            File.WriteAllBytes(path, new byte[length]);
            Exception ex = Assert.ThrowsAny<Exception>(() => new ArmadilloPassFile(path).LoadHeader());
            Assert.Contains(message, ex.Message);
        }

        [Theory]
        [InlineData(2, true, 20, 20)]       // slices 0-1 share one clock, slice 2 has the GPS update
        [InlineData(-1, false, 0, 0)]       // no update anywhere: UTC comes from GPS and leap seconds
        [InlineData(0, false, 20, 0)]       // the first slice already differs: nothing to correct
        public void BackCorrectForGPSTimeUpdate_ShiftsOnlySlicesBeforeTheUpdate(int updateAt, bool corrected, int firstAt, int selectedShift)
        {
            // The path is never read; the header and slices are set up in memory and
            // BackCorrectForGPSTimeUpdate works on them alone.
            ArmadilloPassFile pass = new ArmadilloPassFile(Path.Combine(_dir, "mem.apf"));
            pass.Header = new ArmadilloPassFile.HeaderInfo();
            for (int i = 0; i < 4; i++)
            {
                // Slices from updateAt on carry the GPS update, with the clock 20 s ahead and UTC
                // 18 s behind GPS. Earlier slices have UTC equal to GPS.
                bool updated = updateAt >= 0 && i >= updateAt;
                ArmadilloPassFile.DataSlice slice = new ArmadilloPassFile.DataSlice((BinaryReader)null, 9);
                slice.TimeStamp = T0.AddMilliseconds(125 * i + (updated ? 20000 : 0));
                slice.TimeStampUTC = updated ? slice.TimeStamp.AddSeconds(-18) : slice.TimeStamp;
                pass.Data.Add(slice);
            }
            pass.SelectedPassTime = T0.AddMilliseconds(125);

            // With updateAt = 2, slice 2 at 20 250 ms minus 2 × 125 puts slice 0 at 20 s, and the
            // selected time moves by the same 20 s. With no update, nothing shifts but each UTC
            // becomes GPS minus 18 s. With the update at slice 0, no slice precedes it, so nothing
            // shifts and no flag is set.
            pass.BackCorrectForGPSTimeUpdate();

            Assert.Equal(corrected, pass.Header.DataIsBackCorrected);
            Assert.Equal(T0.AddSeconds(firstAt), pass.Data[0].TimeStamp);
            Assert.Equal(T0.AddMilliseconds(125).AddSeconds(selectedShift), pass.SelectedPassTime);
            // Slice 3's UTC ends at 375 ms − 18 s, plus 20 s when the updated clock applies.
            Assert.Equal(T0.AddMilliseconds(375 - 18000 + (updateAt < 0 ? 0 : 20000)), pass.Data[3].TimeStampUTC);
        }

        /// <summary>
        /// Offsets are truncated, not rounded. For example, 5.999 h = 359.94 min becomes 5 h 59
        /// min, read back as 5.98333 h; 0.1 h is exactly 6 min; −5.5 h gives −5 h −30 min.
        /// </summary>
        [Theory]
        [InlineData(-5.5, -5, -30, -5.5)]
        [InlineData(5.999, 5, 59, 5.9833333333333334)]
        [InlineData(0.1, 0, 6, 0.1)]
        public void TimeOffsetInHours_TruncatesToWholeMinutes(double hours, int h, int m, double back)
        {
            DataFile_Snapshot snap = new DataFile_Snapshot();
            snap.TimeOffsetInHours = hours;
            Assert.Equal(new TimeSpan(h, m, 0), snap.TimeOffset);
            // The comparison uses 10 decimal places because 359/60 has no exact double.
            Assert.Equal(back, snap.TimeOffsetInHours, 10);
        }
    }
}
