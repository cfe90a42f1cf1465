using System;
using System.Collections.Generic;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib;
using System.IO;

namespace WelreRex.Zip
{
    /// <summary>
    /// Defines a wrapper class for zipping files and folders.
    /// </summary>
    public class ZipFile
    {
        /// <summary>
        /// Receives the source path when adding, the entry name when extracting, or a completion
        /// message after a batch.
        /// </summary>
        public delegate void StringEventHandler(string s);
        /// <summary>
        /// Delegate that is called each time a file is added to the zip archive.
        /// </summary>
        public event StringEventHandler OnAddFileToArchive;
        /// <summary>
        /// Delegate that is called each time a file is extracted from an archive.
        /// </summary>
        public event StringEventHandler OnExtractFileFromArchive;
        /// <summary>
        /// Delegate called when a collection or folder is either extracted or added to an archive.
        /// </summary>
        public event StringEventHandler OnMultiFileOperationComplete;

        /// <summary>
        /// Describes compression level.
        /// </summary>
        public enum CompressionLevel
        {
            /// <summary>
            /// These numbers are passed unchanged to the deflater level, so they must stay within 0
            /// to 9.
            /// </summary>
            None = 0, Lowest = 1, VeryLow = 2, Low = 3, MediumLow = 4, Medium = 5, MediumHigh = 6, High = 7, VeryHigh = 8, Maximum = 9
        }
        
        /// <summary>
        /// Set only between a create and a close; the add methods and a second create check it for
        /// null.
        /// </summary>
        protected ZipOutputStream _zip;
        protected string _archive = "";
        protected CompressionLevel _compression = CompressionLevel.Medium;
        protected string _pwd = "";
        /// <summary>
        /// Copy buffer size in bytes, used when adding and when extracting.
        /// </summary>
        protected const int BLOCK_SIZE = 1024;

        /// <summary>
        /// Defines a file to be added to an archive. SourceFile must be the full path to the file to add. Relative path must be the path as it will exist in the archive.
        /// </summary>
        public class FileToAdd
        {
            public string SourceFile = "";
            public string RelativePath = "";

            public FileToAdd(string source, string relativePath)
            {
                SourceFile = source;
                RelativePath = relativePath;
            }
        };
        

        #region Properties

        public string ArchiveName
        {
            get { return _archive; }
            set { _archive = value; }
        }

        public CompressionLevel Compression
        {
            get { return _compression; }
            set { _compression = value; }
        }

        public string Password
        {
            get { return _pwd; }
            set { _pwd = value; }
        }


        #endregion

        #region Constructors

        public ZipFile(string archive)
        {
            _archive = archive;
        }

        public ZipFile(string archive, CompressionLevel level)
        {
            _archive = archive;
            _compression = level;
        }

        public ZipFile(string archive, string pwd)
        {
            _archive = archive;
            _pwd = pwd;
        }

        public ZipFile(string archive, CompressionLevel level, string pwd)
        {
            _archive = archive;
            _compression = level;
            _pwd = pwd;
        }

        #endregion

        #region Destructors

        /// <summary>
        /// Closes an archive the caller left open, because the zip directory is written only on
        /// close.
        /// </summary>
        ~ZipFile()
        {
            if (_zip != null)
            {
                CloseZipFile();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a zip archive using the information in this instance.
        /// </summary>
        public void CreateZipFile()
        {
            // Failures are logged, not thrown. If the file cannot be created, _zip stays null and
            // later adds return false.
            try
            {
                _CreateZipFile(_archive, _compression, _pwd);
            }
            catch (Exception ex)
            {
                Logging.ApplicationLogger.Instance.Log("Error creating archive: " + ex.Message, Logging.ApplicationLogger.Severity.Error);
            }
        }

        /// <summary>
        /// Creates a zip archive using the specified archive name and compression level.
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="compressionLevel"></param>
        protected void _CreateZipFile(string zipFile, CompressionLevel compressionLevel, string password)
        {
            // Only one archive may be open per instance. A second create keeps the open one and
            // only warns.
            if (_zip != null)
            { 
                Logging.ApplicationLogger.Instance.Log("Archive [" + zipFile + "] cannot be created -- the prior needs to be closed first.", Logging.ApplicationLogger.Severity.Warning);
                return; 
            }

            Logging.ApplicationLogger.Instance.Log("Creating archive: [" + zipFile + "]");

            if (System.IO.File.Exists(zipFile))
            {
                Logging.ApplicationLogger.Instance.Log("Archive exists: [" + zipFile + "]. Deleting first.", Logging.ApplicationLogger.Severity.Warning);
                // A failed delete is only logged. File.Create below then overwrites the file or
                // throws.
                try
                {
                    System.IO.File.Delete(zipFile);
                }
                catch (Exception ex)
                {
                    Logging.ApplicationLogger.Instance.Log("Failed to delete Archive: [" + zipFile + "]: " + ex.Message, Logging.ApplicationLogger.Severity.Error); 
                }
            }

            _zip = new ZipOutputStream(System.IO.File.Create(zipFile));
            _zip.SetLevel((int)compressionLevel);
            // Set before any PutNextEntry, so every entry of this archive uses it.
            _zip.Password = password;
            // Without Zip64, sizes must fit the classic 32-bit zip fields, so each entry and the
            // archive must be under 4 GiB.
            _zip.UseZip64 = ICSharpCode.SharpZipLib.Zip.UseZip64.Off;
        }


        /// <summary>
        /// Closes the zip file to allow for more files to be added or simply to close it. Always call to avoid archive corruption
        /// </summary>
        public void CloseZipFile()
        {
            // Closing with nothing open is harmless and only logs a warning.
            if (_zip == null) 
            {
                Logging.ApplicationLogger.Instance.Log("Cannot close archive. No archive is open.", Logging.ApplicationLogger.Severity.Warning); 
                return;
            }

            try
            {
                _zip.Flush();
                // Finish writes the central directory. Without it the archive cannot be read back.
                _zip.Finish();
                _zip.Close();
                _zip.Dispose();
            }
            catch (Exception ex)
            {
                Logging.ApplicationLogger.Instance.Log("Error closing archive: " + ex.Message, Logging.ApplicationLogger.Severity.Error); 
            }

            // Cleared even if closing threw, so a new archive can still be created.
            _zip = null;
        }

        /// <summary>
        /// Adds a file to an existing zip archive.
        /// </summary>
        /// <param name="fullPath">The full path to the file to add.</param>
        /// <param name="relativePath">The path portion that will be inside the archive</param>
        public bool AddToZipFile(string fullPath, string relativePath)
        {
            // Returns false when no archive is open or the file is missing. Any other error is
            // logged and rethrown.
            System.IO.Stream fileStream = null;
            try
            {
                if (_zip == null)
                {
                    Logging.ApplicationLogger.Instance.Log("Cannot add [" + fullPath + "] to archive. No archive is open.", Logging.ApplicationLogger.Severity.Warning);
                    return false;
                }

                if (!System.IO.File.Exists(fullPath))
                {
                    Logging.ApplicationLogger.Instance.Log("Cannot add [" + fullPath + "] to archive. No such file exists.", Logging.ApplicationLogger.Severity.Warning);
                    return false;
                }

                Logging.ApplicationLogger.Instance.Log("Adding [" + fullPath + "] to archive, relative Path: [" + relativePath + "]");

                // Raised before the data is written, so handlers see the file about to be added.
                if (OnAddFileToArchive != null) { OnAddFileToArchive(fullPath); }

                fileStream = new System.IO.FileStream(fullPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                // Now get the file into the zip file
                byte[] buffer = new byte[BLOCK_SIZE];
                long fileSize = fileStream.Length;
                long offset = 0;
                int readBytes;

                // relativePath is used as the entry name as given, and duplicate names are not
                // checked here.
                ZipEntry entry = new ZipEntry(relativePath);
                entry.DateTime = System.DateTime.Now;
                // The loop copies until the byte count equals this length. A 2,500-byte file is
                // read as 1,024, 1,024 and 452 bytes.
                entry.Size = fileSize;
                entry.CompressionMethod = CompressionMethod.Deflated;
                _zip.PutNextEntry(entry);

                while (offset < fileSize)
                {
                    readBytes = fileStream.Read(buffer, 0, BLOCK_SIZE);
                    _zip.Write(buffer, 0, readBytes);

                    offset += readBytes;
                }

                fileStream.Close();

                _zip.Flush();
                // Finishes this entry so the next PutNextEntry starts a new one.
                _zip.CloseEntry();
            }
            catch (Exception ex)
            {
                Logging.ApplicationLogger.Instance.Log("Failed to add [" + fullPath + "] to archive: " + ex.Message, Logging.ApplicationLogger.Severity.Error);
                if (fileStream != null) { fileStream.Close(); }
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Adds a collection of files to the open archive.
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public bool AddToZipFile(List<FileToAdd> files)
        {
            // Files are added in list order. An exception from one add stops the loop, propagates
            // and skips the completion event.
            if (_zip == null)     
            {
                Logging.ApplicationLogger.Instance.Log("Cannot add files to archive. No archive is open.", Logging.ApplicationLogger.Severity.Warning); 
                return false;
            }

            bool anyFailed = false;

            foreach (FileToAdd file in files)
            {
                if (!AddToZipFile(file.SourceFile, file.RelativePath))
                {
                    anyFailed = true;
                }
            }

            // Raised even when some adds returned false; check the return value for that.
            if (OnMultiFileOperationComplete != null) { OnMultiFileOperationComplete("Finished Adding Files"); }

            return !anyFailed;
        }

        /// <summary>
        /// Extracts all files from an open archive into a destination.
        /// </summary>
        /// <param name="toLocation"></param>
        public void Unzip(string toLocation)
        {
            // Reads the file named by ArchiveName with Password, whether or not an archive is open
            // for writing. All errors are logged, not thrown.
            try
            {
                if (!System.IO.File.Exists(_archive))
                { 
                    Logging.ApplicationLogger.Instance.Log("Cannot unzip [" + _archive + "]. No such file exists.", Logging.ApplicationLogger.Severity.Warning);
                    return; 
                }

                ZipInputStream s = new ZipInputStream(new System.IO.FileStream(_archive, System.IO.FileMode.Open, System.IO.FileAccess.Read));
                s.Password = _pwd;

                // An empty location resolves to the current directory.
                string destinationRoot = System.IO.Path.GetFullPath(string.IsNullOrEmpty(toLocation) ? "." : toLocation);

                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    Logging.ApplicationLogger.Instance.Log("Unzipping [" + theEntry.Name + "]");

                    System.IO.FileInfo fi = new System.IO.FileInfo(System.IO.Path.Combine(toLocation, theEntry.Name));
                    // Entries whose names climb out of the destination, such as "../x.txt", are
                    // skipped, so output lands only under destinationRoot.
                    if (!IsInsideFolder(destinationRoot, fi.FullName))
                    {
                        Logging.ApplicationLogger.Instance.Log("Skipping [" + theEntry.Name + "]. It resolves outside of [" + destinationRoot + "].", Logging.ApplicationLogger.Severity.Warning);
                        continue;
                    }

                    // Creates the parent folder of every entry that is not already on disk.
                    if (!fi.Exists)
                    {
                        // If the source is a directory it will not have an extension so create it so we can dump the files into it.
                        fi.Directory.Create();
                    }

                    // Only file entries get a file written. A folder entry only gets its folder.
                    if (theEntry.IsFile)
                    {
                        System.IO.FileStream streamWriter = System.IO.File.Create(fi.FullName);

                        int size = BLOCK_SIZE;
                        byte[] data = new byte[size];
                        while (true)
                        {
                            // Returns 0 at the end of the current entry, not the end of the
                            // archive.
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    // Raised for every entry that was kept, folder entries included. Skipped
                    // entries do not raise it.
                    if (OnExtractFileFromArchive != null) { OnExtractFileFromArchive(theEntry.Name); }
                }
                s.Close();

                if (OnMultiFileOperationComplete != null) { OnMultiFileOperationComplete("Finished Extracting Files"); }
            }
            catch (Exception ex)
            {
                Logging.ApplicationLogger.Instance.Log("Failed to unzip archive: [" + _archive + "]: " + ex.Message, Logging.ApplicationLogger.Severity.Error);
            }

        }

        private static bool IsInsideFolder(string root, string path)
        {
            // Adding the separator stops a sibling such as "C:\out2" from matching the root
            // "C:\out". Case is ignored, as in Windows paths.
            string prefix = root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? root : root + System.IO.Path.DirectorySeparatorChar;
            return path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets an array of the names of all the compressed files in the archive specified
        /// </summary>
        /// <param name="archive"></param>
        /// <returns></returns>
        public static string[] GetContainedFilenames(string archive, string pwd)
        {
            // Returns an empty array for a missing archive. On a read error it returns the names
            // gathered so far.
            List<string> result = new List<string>();
            try
            {
                if (!System.IO.File.Exists(archive))
                {
                    Logging.ApplicationLogger.Instance.Log("Cannot get info from [" + archive + "]. No such file exists.", Logging.ApplicationLogger.Severity.Warning);
                    return result.ToArray();
                }

                ZipInputStream s = new ZipInputStream(new System.IO.FileStream(archive, System.IO.FileMode.Open, System.IO.FileAccess.Read));
                s.Password = pwd;

                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    result.Add(theEntry.Name);
                }
                s.Close();
            }
            catch (Exception ex)
            {
                Logging.ApplicationLogger.Instance.Log("Failed to get filename info from archive: [" + archive + "]: " + ex.Message, Logging.ApplicationLogger.Severity.Error);
            }

            return result.ToArray();
        }

        #endregion
    }
}
