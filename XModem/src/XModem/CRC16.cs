using SabreTools.Hashing.Checksum;

namespace XModem
{
    /// <summary>
    /// CRC-16/XMODEM (polynomial 0x1021, initial value 0, no reflection, no final XOR), the check
    /// XModem frames carry high byte first.
    /// </summary>
    public class CRC16
    {
        /// <summary>
        /// CRC of len bytes of buf from index; "123456789" gives 0x31C3.
        /// </summary>
        public static ushort CRC16_ccitt(byte[] buf, int index, int len)
        {
            using (Crc crc = new Crc(StandardDefinitions.CRC16_XMODEM))
            {
                byte[] crcBytes = crc.ComputeHash(buf, index, len);
                // The hash comes back low byte first.
                return (ushort)(crcBytes[0] | (crcBytes[1] << 8));
            }
        }
    }
}
