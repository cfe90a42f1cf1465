/*
 * Round-trips files through the WelreRex ZipFile archive, once without a password and once with
 * one. Each test case writes random source files into its own temporary directory and builds an
 * archive from them, trying adds both before and after CreateZipFile. It then lists the archive's
 * names, unzips it and compares every extracted file byte for byte with its source. The add,
 * extract and completion events are recorded along the way and checked against the expected names
 * and messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelreRex.Zip;
using Xunit;

namespace ArmadilloWizard.Tests.WelreRex
{
    public class ZipFileTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test case, so each InlineData row gets its own
        /// directory and the two runs never share an archive.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "welrerex-zip-" + Guid.NewGuid().ToString("N"));

        public ZipFileTests() { Directory.CreateDirectory(_dir); }

        /// <summary>
        /// The recursive delete removes the archive and the extracted "out" tree along with the
        /// sources.
        /// </summary>
        public void Dispose() { Directory.Delete(_dir, true); }

        private string _Write(string name, int size)
        {
            string path = Path.Combine(_dir, name);
            byte[] data = new byte[size];
            // Seeding with the size makes each file's content repeatable, and the three sizes
            // (2500, 10 and 300 bytes) give three different files.
            new Random(size).NextBytes(data);
            File.WriteAllBytes(path, data);
            return path;
        }

        [Theory]
        [InlineData("")]
        [InlineData("secret")]
        public void CreateAddListAndUnzipRoundTrip(string password)
        {
            string archive = Path.Combine(_dir, "test.zip");
            List<ZipFile.FileToAdd> files = new List<ZipFile.FileToAdd>();
            files.Add(new ZipFile.FileToAdd(_Write("a.txt", 2500), "a.txt"));
            // The entry name has a folder part, so the unzip has to recreate "sub" under the
            // output directory.
            files.Add(new ZipFile.FileToAdd(_Write("b.dat", 10), "sub/b.dat"));
            files.Add(new ZipFile.FileToAdd(_Write("README", 300), "README"));

            ZipFile zip = new ZipFile(archive, ZipFile.CompressionLevel.Maximum, password);
            List<string> added = new List<string>();
            List<string> extracted = new List<string>();
            List<string> done = new List<string>();
            zip.OnAddFileToArchive += added.Add;
            zip.OnExtractFileFromArchive += extracted.Add;
            zip.OnMultiFileOperationComplete += done.Add;

            Assert.False(zip.AddToZipFile(files[0].SourceFile, "a.txt"));   // nothing open yet
            zip.CreateZipFile();
            Assert.True(zip.AddToZipFile(files));
            // A source file that does not exist is refused, and the count of 3 below shows the
            // refused add raised no add event.
            Assert.False(zip.AddToZipFile(Path.Combine(_dir, "none.txt"), "none.txt"));
            zip.CloseZipFile();

            // The names come back in the order the files were added, read with the same password.
            Assert.Equal(new[] { "a.txt", "sub/b.dat", "README" }, ZipFile.GetContainedFilenames(archive, password));
            Assert.Equal(3, added.Count);

            string outDir = Path.Combine(_dir, "out");
            // Unzip runs on the same instance after CloseZipFile, using the password given to the
            // constructor.
            zip.Unzip(outDir);
            Assert.Equal(new[] { "a.txt", "sub/b.dat", "README" }, extracted);
            // Only two completion messages arrive, one for the list add and one for the unzip, so
            // neither refused single-file add reports one.
            Assert.Equal(new[] { "Finished Adding Files", "Finished Extracting Files" }, done);
            foreach (ZipFile.FileToAdd f in files)
                Assert.Equal(File.ReadAllBytes(f.SourceFile), File.ReadAllBytes(Path.Combine(outDir, f.RelativePath)));
        }
    }
}
