/*
 * Reads an IONFF container from a stream. It checks for the leading IONFF label, reads and checks
 * the 8-byte size field, and reads the file-type label. It then builds chunks one after another
 * until the stream ends. Problems it can recover from are gathered in Errors instead of being
 * thrown. The class is abstract, and it keeps the stream so that Close can release it later.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace IONFF_Tools
{
    public abstract class IONFFFile
    {
        protected IONFFLabel _IonFF;
        protected UInt64 _Size;
        protected IONFFLabel _FileTypeLabel;
        protected IONFFChunks _Chunks;
        public IONFFChunks Chunks
        {
            get { return _Chunks; }
        }
        protected List<String> _Errors = new List<string>();
        public List<String> Errors
        {
            get { return _Errors; }
        }
        public String FileName = "";
        protected Stream _Stream;

        public IONFFFile(Stream pStream)
        {
            _Stream = pStream;

            FileName = "";

            _IonFF = new IONFFLabel(pStream);
            if (_IonFF.Label != "IONFF")
            {
                throw new IONFFFormatException("Didn't find IONFF tag at beginning of file");
            }

            byte[] tBytes = new byte[8];
            if (pStream.Read(tBytes, 0, 8) != 8)
            {
                throw new IONFFFormatException("Insufficent bytes in stream");
            }
            _Size = BitConverter.ToUInt64(tBytes, 0);
            // The size is expected to equal the stream length minus 16. On a mismatch, the error
            // is recorded and the computed size replaces the stored one, so parsing continues.
            if ((long)_Size != (pStream.Length-16))
            {
                _Errors.Add("Bad IONFF size field: " + _Size);
                _Size = (UInt64) (pStream.Length - 16);
            }

            _FileTypeLabel = new IONFFLabel(pStream);

            _Chunks = new IONFFChunks();
            // This loop relies on each IONFFChunk constructor leaving Position at the next chunk
            // header. Exceptions from reading a header are not caught here.
            while (pStream.Position < pStream.Length)
            {
                IONFFChunk tChunk = new IONFFChunk(pStream);
                // Header errors are copied up so that callers see every problem from one list.
                foreach (String error in tChunk.Header.Errors)
                {
                    _Errors.Add(error);
                }
                _Chunks.Add(tChunk);
            }
        }

        public void Close()
        {
            // Close does nothing when there is no stream, and it swallows any exception from
            // closing.
            if (_Stream != null)
            {
                try
                {
                    _Stream.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
