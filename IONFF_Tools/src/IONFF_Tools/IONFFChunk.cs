/*
 * Decodes the pieces of an IONFF file: a chunk reads its header from a stream and then seeks past
 * its payload, and the other classes turn raw payload bytes into typed data. PASINFOChunk reads a
 * 1024-byte block whose first 32-bit integer is a bitmask of triggered sensors.
 * SeriesDescriptionList splits a byte array into 64-byte series descriptors and gives each one its
 * byte offset within a slice. SITEINFO walks variable-length key/value records. AGMData builds one
 * SliceSeries per descriptor, with offsets that start after the slice timestamp.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace IONFF_Tools
{
    public class IONFFChunk
    {
        protected IONFFChunkHeader _Header;
        protected IONFFChunks _Chunks;

        public IONFFChunk(Stream pStream)
        {
            try
            {
                _Header = new IONFFChunkHeader(pStream);
            }
            catch (Exception)
            {
                throw;
            }
            // The check runs before the seek below, so a zero-size SLICES chunk is treated as
            // running to the end of the stream.
            if ((_Header.Label.Label == "SLICES") && (_Header.PayloadSize == 0))
            {
                // some sentinels have zero in here
                _Header.PayloadSize = (UInt64) (pStream.Length - pStream.Position);
            }
            // The stream is left at the start of the next chunk whether or not the payload was
            // read, which is what lets the file reader loop over chunks back to back.
            pStream.Position = (long) (_Header.PayloadStart + _Header.PayloadSize);
        }
        public IONFFChunkHeader Header
        {
            get { return _Header; }
        }

        public IONFFChunks Chunks
        {
            get { return _Chunks; }
        }

        public override string ToString()
        {
            if (_Header != null)
            {
                return _Header.Label.Label;
            }
            else
            {
                return base.ToString();
            }
        }
    }

    public class PASINFOChunk
    {
        public enum AGM_SENSOR
        {
            AMR = 1,
            ANTHORZ = 2,
            ANTVERT = 4,
            ANTEXT = 8,
            GEOINT = 16,
            GEOEXT = 32,
        };

        public const int Size = 1024;

        public PASINFOChunk(Byte[] PASINFOBytes)
        {
            if (PASINFOBytes.Length != Size)
            {
                throw new Exception("Length of pasinfo struct should be " + Size);
            }
            // Each enum value is a single bit, so a mask of 5 yields AMR and ANTVERT. Bits outside
            // the six defined flags are ignored.
            Int32 intsTriggered = BitConverter.ToInt32(PASINFOBytes, 0);
            foreach (AGM_SENSOR s in Enum.GetValues(typeof(AGM_SENSOR)))
            {
                if ((intsTriggered & (Int32) s) != 0)
                {
                    SensorsTriggered.Add(s);
                }
            }
        }

        public List<AGM_SENSOR> SensorsTriggered = new List<AGM_SENSOR>();
    }

    public class SeriesChunk
    {
        public String Category;
        public String Name;
        public UInt32 BytesPerSample;
        public UInt32 SamplesPerSlice;
        public UInt32 AggregateType;
        public UInt32 AggregateParameter;
        public UInt32 ByteOffsetIntoSlice; // Offset of the start of this series within a slice.
        public const int Size = 64;
    
        public SeriesChunk(Byte[] pBytes, int pOffset)
        {
            // Category and Name are fixed 16-byte fields that end at the first zero byte. Each
            // byte becomes one char directly, with no text decoding.
            for (int i = pOffset;(i< pOffset + 16) && (pBytes[i]>0);i++)
            {
                Category += ((char) pBytes[i]).ToString();
            }
            for (int i = pOffset+16; (i< pOffset + 32) && (pBytes[i]>0);i++)
            {
                Name += ((char) pBytes[i]).ToString();
            }
            // The four 32-bit fields sit at offsets 32 to 44. Bytes 48 to 63 of the 64-byte record
            // are not read, and ByteOffsetIntoSlice is left for the list to fill in.
            BytesPerSample = BitConverter.ToUInt32(pBytes, pOffset + 32);
            SamplesPerSlice = BitConverter.ToUInt32(pBytes, pOffset + 36);
            AggregateType = BitConverter.ToUInt32(pBytes, pOffset + 40);
            AggregateParameter = BitConverter.ToUInt32(pBytes, pOffset + 44);
        }

    }

    public class SeriesDescriptionList : List<SeriesChunk>
    {
        /// <summary>
        /// Returns the first series whose Name matches exactly, or null if none does.
        /// </summary>
        public SeriesChunk this[String idx]
        {
            get
            {
                foreach (SeriesChunk i in this)
                {
                    if (idx == i.Name)
                    {
                        return i;
                    }
                }
                return null;
            }
        }
        public SeriesDescriptionList(Byte[] pBytes)
        {
            if (pBytes.Length % SeriesChunk.Size > 0)
            {
                throw new Exception("pBytes must be a multiple of " + SeriesChunk.Size);
            }
            // Offsets here start at zero, so they exclude any timestamp. For example, a first
            // series of 10 samples at 4 bytes each is at offset 0, and the next series is at 40.
            UInt32 byteTracker = 0;
            for (int i = 0; i < pBytes.Length; i += SeriesChunk.Size)
            {
                SeriesChunk c = new SeriesChunk(pBytes, i);
                c.ByteOffsetIntoSlice = byteTracker;
                //the next series starts after this series. 
                byteTracker += c.SamplesPerSlice * c.BytesPerSample;
                Add(c);
            }
        }
    }

    public class SITEINFO : List<SITEINFOPiece>
    {
        public SITEINFOPiece this[String idx]
        {
            get
            {
                foreach (SITEINFOPiece i in this)
                {
                    if (idx == i.Key)
                    {
                        return i;
                    }
                }
                return null;
            }
        }
        public SITEINFO(Byte[] pBytes)
        {
            int len = pBytes.Length;
            int pos;
            int i = 0;
            // Each record is an 8-byte key field, a 32-bit value length at +8, and the value
            // starting at +16. Bytes +12 to +15 are not read. A record is only attempted while
            // more than 16 bytes remain.
            while (i + 16 < len) // start of key + leader
            {
                String key = "";
                String value = "";
                int startOfIteration = i;
                for (pos = i; (pos < i+8) && (pBytes[pos] != 0); pos++) 
                {
                   key  += ((char) pBytes[pos]).ToString();
                }
                // Parsing stops at the first empty key or at a length that overruns the array.
                // Entries already added are kept and no error is raised.
                if (key.Length ==0 || key.Length > 8)
                {
                    return; // Bad SITEINFO?
                }
                i = startOfIteration + 8;
                int valueLen = (int) BitConverter.ToUInt32(pBytes, i);
                i = startOfIteration + 16;
                if (valueLen > len-i) // bytes left in array
                {
                    return;
                }
                for (pos = i; (pos < i+ valueLen) && (pBytes[pos] != 0); pos++) 
                {
                   value  += ((char) pBytes[pos]).ToString();
                }
                Add(new SITEINFOPiece(key,value));
                // The next entry starts at the end of the declared length, or one byte past where
                // the value stopped if that is further (a terminator after a full-length value).
                i = Math.Max(pos + 1, i + valueLen); // skip the terminator and any padding
            }
        }
    }

    public class SITEINFOPiece
    {
        internal String Key;
        public String Value;
        public SITEINFOPiece(String pKey, String pValue)
        {
            Key = pKey;
            Value = pValue;
        }
    }
    public class AGMData : List<SliceSeries>
    {
        BinaryReader _File;

        public AGMData(FormatChunk pFormat, SeriesDescriptionList pSeriesList, BinaryReader pFile, int pDataStart, int pDataSize)
            :base()
        {
            // Unlike SeriesDescriptionList, these offsets begin after the timestamp, so each
            // SliceSeries offset counts from the very start of a slice.
            uint byteCounter = pFormat.TimeStampSizeOnDisk;
            foreach (SeriesChunk chunk in pSeriesList)
            {
                Add(new SliceSeries(chunk, byteCounter));
                byteCounter += chunk.BytesPerSample * chunk.SamplesPerSlice;
            }
            _File = pFile;
        }
        /// <summary>
        /// Looks a series up by its descriptor Name. It returns the first match as a list of ints,
        /// or null.
        /// </summary>
        public List<int> this[String idx]
        {
            get
            {
                foreach (SliceSeries i in this)
                {
                    if (i.Description.Name == idx)
                    {
                        return i;
                    }
                }
                return null;
            }
        }
    }
    public class SliceSeries : List<int>
    {
        private SeriesChunk _SeriesDesc;
        public SeriesChunk Description
        {
            get { return _SeriesDesc; }
        }

        // from start of that slice
        private uint _ByteOffsetIntoChunk;

        public SliceSeries(SeriesChunk pSerChunk, uint pByteOffset) 
        {
            _SeriesDesc = pSerChunk;
            _ByteOffsetIntoChunk = pByteOffset;
        }
    }

    class TimeStampChunk
    {
        public TimeStampChunk()
        {
        }
    }
}
