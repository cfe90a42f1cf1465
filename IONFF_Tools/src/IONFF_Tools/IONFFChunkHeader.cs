using System;
using System.Collections.Generic;
using System.IO;

namespace IONFF_Tools
{
    /// <summary>
    /// The 16 bytes in front of each chunk: an 8-byte label, then a UInt64 payload size.
    /// </summary>
    public class IONFFChunkHeader
    {
        protected IONFFLabel _Label;
        protected UInt64 _PayloadSize;
        protected UInt64 _PayloadStart;
        protected List<String> _Errors = new List<string>();

        public IONFFChunkHeader(Stream pStream)
        {
            _Label = new IONFFLabel(pStream);

            byte[] tBytes = new byte[8];
            if (pStream.Read(tBytes, 0, 8) != 8)
            {
                throw new IONFFFormatException("Insufficient bytes in stream for the size of chunk " + _Label.Label);
            }
            _PayloadSize = BitConverter.ToUInt64(tBytes, 0);
            _PayloadStart = (UInt64) pStream.Position;
            // A payload that runs past the end of the stream is recorded, not thrown; the walk of
            // the chunks ends there.
            if (_PayloadSize > (UInt64) pStream.Length - _PayloadStart)
            {
                _Errors.Add("Chunk " + _Label.Label + " payload size " + _PayloadSize + " runs past the end of the file");
            }
        }

        public IONFFLabel Label
        {
            get { return _Label; }
        }

        public UInt64 PayloadSize
        {
            get { return _PayloadSize; }
            set { _PayloadSize = value; }
        }

        /// <summary>
        /// Stream position of the first payload byte, right after this header.
        /// </summary>
        public UInt64 PayloadStart
        {
            get { return _PayloadStart; }
        }

        public List<String> Errors
        {
            get { return _Errors; }
        }
    }
}
