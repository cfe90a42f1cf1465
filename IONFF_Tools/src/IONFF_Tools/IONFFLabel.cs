using System;
using System.IO;

namespace IONFF_Tools
{
    /// <summary>
    /// An 8-byte tag padded with zero bytes, e.g. "IONFF" or "SLICES".
    /// </summary>
    public class IONFFLabel
    {
        public const int Size = 8;

        protected String _Label = "";
        /// <summary>
        /// The tag without its zero padding.
        /// </summary>
        public String Label
        {
            get { return _Label; }
        }

        public IONFFLabel(Stream pStream)
        {
            byte[] tBytes = new byte[Size];
            if (pStream.Read(tBytes, 0, Size) != Size)
            {
                throw new IONFFFormatException("Insufficient bytes in stream for a label");
            }
            for (int i = 0; (i < Size) && (tBytes[i] > 0); i++)
            {
                _Label += ((char) tBytes[i]).ToString();
            }
        }
    }
}
