using System;
using System.IO;
using System.Linq;
using System.Text;
using IONFF_Tools;
using Xunit;

namespace ArmadilloWizard.Tests.IONFF
{
    /// <summary>Stands for the caller's file class: walks the chunks, then reads a payload by label.</summary>
    internal class PassIONFFFile : IONFFFile
    {
        public PassIONFFFile(Stream pStream) : base(pStream) { }

        public byte[] Payload(string label)
        {
            // First throws when no chunk has the label.
            IONFFChunk chunk = Chunks.First(c => c.ToString() == label);
            byte[] bytes = new byte[chunk.Header.PayloadSize];
            // PayloadStart is an absolute offset into the stream.
            _Stream.Position = (long)chunk.Header.PayloadStart;
            _Stream.Read(bytes, 0, bytes.Length);
            return bytes;
        }
    }

    public class IONFFFileTests
    {
        private static byte[] Label(string s)
        {
            // Labels are eight bytes, ASCII, zero-padded; a longer string throws.
            byte[] b = new byte[8];
            Encoding.ASCII.GetBytes(s, 0, s.Length, b, 0);
            return b;
        }

        private static byte[] Chunk(string label, byte[] payload, ulong? size = null)
        {
            // Label, eight-byte size in machine byte order, then the payload; size overrides the
            // real length so a test can write a wrong one.
            return Label(label).Concat(BitConverter.GetBytes(size ?? (ulong)payload.Length)).Concat(payload).ToArray();
        }

        /// <summary>"IONFF", the size field (right unless sizeError), "AGMPASS", then the chunks.</summary>
        private static byte[] File(long sizeError, params byte[][] chunks)
        {
            // The size field counts the bytes after it: "AGMPASS" plus the chunks. After the
            // 16-byte header and the 8-byte "AGMPASS", the first chunk label starts at offset 24.
            byte[] body = Label("AGMPASS").Concat(chunks.SelectMany(c => c)).ToArray();
            return Label("IONFF").Concat(BitConverter.GetBytes((ulong)(body.Length + sizeError))).Concat(body).ToArray();
        }

        private static byte[] SiteEntry(string key, string value)
        {
            // Eight-byte key, a length that counts the closing NUL, four zero bytes, then the
            // value and the NUL: "abc" gives length 4 and a 20-byte entry.
            return Label(key).Concat(BitConverter.GetBytes((uint)value.Length + 1)).Concat(new byte[4])
                .Concat(Encoding.ASCII.GetBytes(value)).Concat(new byte[1]).ToArray();
        }

        private static byte[] Series(string category, string name, uint bytesPerSample, uint samplesPerSlice)
        {
            // A 64-byte record: category at 0, name at 16, bytes per sample at 32, samples per
            // slice at 36.
            byte[] b = new byte[64];
            Encoding.ASCII.GetBytes(category, 0, category.Length, b, 0);
            Encoding.ASCII.GetBytes(name, 0, name.Length, b, 16);
            BitConverter.GetBytes(bytesPerSample).CopyTo(b, 32);
            BitConverter.GetBytes(samplesPerSlice).CopyTo(b, 36);
            return b;
        }

        [Fact]
        public void FileWalksIntoItsChunksAndThePayloadsDecode()
        {
            byte[] pasinfo = new byte[1024];
            BitConverter.GetBytes(5).CopyTo(pasinfo, 0);
            byte[] file = File(0,
                Chunk("SITEINFO", SiteEntry("SITE", "abc").Concat(SiteEntry("JOB", "42")).ToArray()),
                Chunk("PASINFO", pasinfo),
                Chunk("SERIES", Series("MAG", "X", 2, 8).Concat(Series("MAG", "Y", 2, 64)).ToArray()),
                Chunk("SLICES", new byte[40], 0));   // size 0: runs to the end of the file

            PassIONFFFile f = new PassIONFFFile(new MemoryStream(file));

            Assert.Equal(new[] { "SITEINFO", "PASINFO", "SERIES", "SLICES" }, f.Chunks.Select(c => c.ToString()));
            Assert.Empty(f.Errors);
            // The zero size is read as the 40 bytes left after the chunk header.
            Assert.Equal(40UL, f.Chunks[3].Header.PayloadSize);

            SITEINFO site = new SITEINFO(f.Payload("SITEINFO"));
            Assert.Equal(new[] { "abc", "42" }, site.Select(p => p.Value));
            Assert.Equal("42", site["JOB"].Value);

            Assert.Equal(new[] { PASINFOChunk.AGM_SENSOR.AMR, PASINFOChunk.AGM_SENSOR.ANTVERT },
                         new PASINFOChunk(f.Payload("PASINFO")).SensorsTriggered.ToArray());

            SeriesDescriptionList series = new SeriesDescriptionList(f.Payload("SERIES"));
            // Offsets accumulate: X takes 2 x 8 = 16 bytes, so Y starts at 16.
            Assert.Equal(new uint[] { 0, 16 }, series.Select(s => s.ByteOffsetIntoSlice));
            Assert.Equal("MAG", series["Y"].Category);
            Assert.Equal(64u, series["Y"].SamplesPerSlice);
        }

        [Fact]
        public void SiteInfoValueWithPaddingBeforeTheNextEntry()
        {
            // The length says 8, but "abc" is followed by five zeros; the value stops at the first
            // NUL and the next entry starts after all 8 bytes.
            byte[] padded = Label("SITE").Concat(BitConverter.GetBytes(8u)).Concat(new byte[4])
                .Concat(Encoding.ASCII.GetBytes("abc")).Concat(new byte[5]).ToArray();
            SITEINFO site = new SITEINFO(padded.Concat(SiteEntry("JOB", "42")).ToArray());
            Assert.Equal(new[] { "abc", "42" }, site.Select(p => p.Value));
        }

        [Fact]
        public void BadSizeFieldAndPayloadPastTheEndAreErrorsNotExceptions()
        {
            // The size field is 7 too large and SERIES claims 1000 bytes with only 64 left; both
            // are listed as errors, size field first, and the chunks still come back.
            byte[] file = File(7, Chunk("PASINFO", new byte[1024]), Chunk("SERIES", new byte[64], 1000));

            PassIONFFFile f = new PassIONFFFile(new MemoryStream(file));

            Assert.Equal(new[] { "PASINFO", "SERIES" }, f.Chunks.Select(c => c.ToString()));
            Assert.Equal(2, f.Errors.Count);
            Assert.StartsWith("Bad IONFF size field", f.Errors[0]);
            Assert.Contains("SERIES", f.Errors[1]);
        }

        /// <summary>
        /// Size field at 8-15, the chunk label at 24-31, its size at 32-39; the cuts at 11, 29 and
        /// 36 land in each. Messages are compared exactly, spelling included.
        /// </summary>
        [Theory]
        [InlineData("IONFX", 0, "Didn't find IONFF tag at beginning of file")]             // wrong first label
        [InlineData("IONFF", 11, "Insufficent bytes in stream")]                           // cut in the size field
        [InlineData("IONFF", 29, "Insufficient bytes in stream for a label")]              // cut in a chunk label
        [InlineData("IONFF", 36, "Insufficient bytes in stream for the size of chunk PASINFO")] // cut in a chunk size
        public void MalformedFileThrowsFormatException(string firstLabel, int cutAt, string message)
        {
            byte[] file = File(0, Chunk("PASINFO", new byte[1024]));
            Label(firstLabel).CopyTo(file, 0);
            // A cutAt of 0 keeps the whole file.
            if (cutAt > 0) file = file.Take(cutAt).ToArray();

            IONFFFormatException e = Assert.Throws<IONFFFormatException>(() => new PassIONFFFile(new MemoryStream(file)));
            Assert.Equal(message, e.Message);
        }
    }
}
