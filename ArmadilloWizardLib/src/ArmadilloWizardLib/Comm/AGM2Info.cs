/*
 * Base for one connected unit. Subclasses open, close and send over their own port, and call the
 * protected raisers to pass received bytes, sent bytes, errors and packets to subscribers, with
 * the unit as sender. The nested CRC helper checks a two-byte checksum stored right after a data
 * block.
 */
using WelreRex;

namespace ArmadilloWizardLib.Comm
{
	public abstract class AGM2Info
	{
		#region AGM2Info Events
		public event AGM2DataHandler OnDataReceived;
		protected void DataReceived(byte[] bytes, int len)
		{
			if (OnDataReceived != null) OnDataReceived(this, bytes, len);
		}

		public event AGM2DataHandler OnDataSent;
		protected void DataSent(byte[] bytes, int len)
		{
			if (OnDataSent != null) OnDataSent(this, bytes, len);
		}

		public event AGM2MessageHandler OnErrorOccurred;
		protected void ErrorOccurred(string error)
		{
			if (OnErrorOccurred != null) OnErrorOccurred(this, error);
		}

		public event AGM2DataPacketReceivedHandler OnDataPacket;
		protected void DataPacketReceived(DataPacket data)
		{
			if (OnDataPacket != null) OnDataPacket(this, data);
		}
		#endregion

		#region AGM2Info Properties

		/// <summary>
		/// Returns false unless overridden, and AGM2Manager.ConnectToAGM throws when this is still
		/// false after OpenPort.
		/// </summary>
		public virtual bool IsOpen { get { return false; } }
		public virtual string AGMName { get { return _AGMName; } set { _AGMName = value; } }
		protected string _AGMName = "";
		#endregion

		#region AGM2Info Members

		public abstract bool OpenPort();
		public abstract void ClosePort();


		public abstract void SendData(byte[] bytes);
		#endregion
		public class CRC
		{

			#region CRC helper functions

			/// <summary>
			/// Folds in one byte as two 4-bit steps, low nibble first; each step indexes the
			/// 16-entry table and shifts the running value right by 4.
			/// </summary>
			protected static uint calcCRC(uint crc, byte c)
			{
				crc = crctable[(c^crc) & 15] ^ (crc >> 4);
				crc = crctable[((c >> 4) ^ crc) & 15] ^ (crc >> 4);
				return crc;
			}

			public static bool VerifyCRC(byte[] buff, int lenData)
			{
				// Example: lenData 4 needs at least 6 bytes. Bytes 0-3 are folded starting from
				// 0xFFFF, the result is inverted, and its low and high bytes must equal buff[4]
				// and buff[5].
				if (buff.Length < (lenData + 2)) return false;

				uint crc = 0xFFFF;

				for (int ii = 0; ii < lenData; ii++)
				{
					crc = calcCRC(crc, buff[ii]);
				}
				crc = crc ^ 0xFFFF;

				uint crc_low = ((crc) & 0x00FF);
				uint crc_high = ((crc >> 8) & 0x00FF);

				return ((crc_low == buff[lenData]) && (crc_high == buff[lenData + 1]));
			}
			static ushort[] crctable = new ushort[] {
            0x0000, 0x1081, 0x2102, 0x3183, 0x4204, 0x5285, 0x6306, 0x7387,
        0x8408, 0x9489, 0xA50A, 0xB58B, 0xC60C, 0xD68D, 0xE70E, 0xF78F
			};
			#endregion // CRC helper functions
		}

	}
}
