/*
 * Device record for an AGM reached through a serial port. It holds the SerialPort, writes raw
 * bytes to it, and routes received bytes by the current data mode.
 */
using System.IO.Ports;
using System.Text;
using WelreRex.Logging;

namespace ArmadilloWizardLib.Comm
{
    public class USBAGMInfo : AGMInfo
    {
        
        protected ASCIIEncoding encoding = new ASCIIEncoding();
        public SerialPort serialPort;
        public USBAGMInfo(SerialPort comPort) : base()
        {

            serialPort = comPort;
            
            // Placeholder name built from the port, for example "Unknown AGM: COM4" for COM4.
            AGMName = "Unknown AGM: " + serialPort.PortName;
        }

        public override void Cleanup()
        {
        }
        /// <summary>
        /// Logs a warning when the port is closed but still calls Write, and SerialPort.Write on a
        /// closed port throws InvalidOperationException to the caller.
        /// </summary>
        protected void _SendBytes(byte[] byteCmd)
        {
            
            if (!serialPort.IsOpen)
                ApplicationLogger.Instance.Log(AGMName + ": Failed to write byte " + byteCmd + " as serialPort is not open.", ApplicationLogger.Severity.WARNING);
            if( !serialPort.RtsEnable ) serialPort.RtsEnable = true;
            serialPort.Write(byteCmd, 0, byteCmd.Length);



        }

        protected void _SendResponse(byte response)
        {
            byte[] c = new byte[1];
            c[0] = response;
            _SendBytes(c);
        }

        

        /// <summary>
        /// Command and file-transfer-request modes send the bytes to the NMEA parser. File-transfer
        /// mode passes the whole buffer on as a file packet. Any other mode drops the bytes.
        /// </summary>
        public void DataReceived(byte[] buf)
        {
            switch (dataMode)
            {
                case DATA_MODE.NMEA_COMMANDS:
                case DATA_MODE.FILE_TRANSFER_REQUEST:
                    {
                        _ParseNMEAData(buf, buf.Length);
                        break;
                             
                    }
                case DATA_MODE.FILE_TRANSFER:
                    {
                        OnFilePacketReceived(buf, buf.Length);
                        break;
                    }
                    
            }
                    
        } 
	}
}
