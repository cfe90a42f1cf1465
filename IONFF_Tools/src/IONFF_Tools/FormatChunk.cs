using System;

namespace IONFF_Tools
{
    /// <summary>
    /// Layout of a SLICES record: each slice starts with a time stamp of TimeStampSizeOnDisk bytes,
    /// then the series back to back.
    /// </summary>
    public class FormatChunk
    {
        public UInt32 TimeStampSizeOnDisk;
    }
}
