using System;
using System.IO;

namespace GarlaRo
{
    /// <summary>
    /// File name helpers.
    /// </summary>
    public static class HM_File
    {
        /// <summary>False for a character this system does not allow in a file name.</summary>
        public static bool IsValidFilenameChar(char c)
        {
            return Array.IndexOf(Path.GetInvalidFileNameChars(), c) < 0;
        }
    }
}
