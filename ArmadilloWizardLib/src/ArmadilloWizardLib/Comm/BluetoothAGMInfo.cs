/*
 * Holds one Bluetooth AGM's device and runs its receive loop. OpenPort starts a background thread
 * that polls the device's serial service stream, reads whatever is waiting into one shared buffer
 * and raises BluetoothDataReceived. The constructor wires that event to _ProcessData, which parses
 * the data as NMEA in the two command modes. ClosePort stops the loop by clearing the open flag
 * and aborting the thread, then closes the serial stream.
 */
#region

using System;
using Franson.BlueTools;
using WelreRex.Logging;
using System.Threading;
using System.IO;

#endregion

namespace ArmadilloWizardLib.Comm
{
    public class BluetoothAGMInfo : AGMInfo
    {
        public Device bluetoothDevice;

        /// <summary>
        /// One buffer is reused for every read, so handlers must use only the first _BytesToRead
        /// bytes and finish before the next read overwrites them.
        /// </summary>
        public byte[] m_AsynchReadBuffer = new byte[AGMManager.DOWNLOAD_BUF_SIZE];
        public int _BytesToRead;

        private bool _portOpen;
        private Thread readThread;

        public event BluetoothDataReceivedEventHandler BluetoothDataReceived;

        /// <summary>
        /// The device name becomes AGMName, which is the value AGMBluetoothManager.GetDeviceInfo
        /// matches against.
        /// </summary>
        public BluetoothAGMInfo(Device dev)
        {
            bluetoothDevice = dev;
            AGMName = dev.Name;

            BluetoothDataReceived += new BluetoothDataReceivedEventHandler(_ProcessData);
        }

        public void readCallback(IAsyncResult result)
        {
        }

        #region Port Operations

        public bool PortOpen
        {
            get { return _portOpen; }
        }

        /// <summary>
        /// Calling this again while the port is open has no effect. After a first start, it blocks
        /// for 500 ms before returning.
        /// </summary>
        public bool OpenPort()
        {
            if (!_portOpen)
            {
                _portOpen = true;
                readThread = new Thread(_ReadData);
                readThread.Name = "BT - ReadData From " + AGMName;
                readThread.IsBackground = true;
                readThread.Start();
                Thread.Sleep(500);
            }
            return true;
        }

        /// <summary>
        /// Returns false in every case. Failures while closing the stream are swallowed.
        /// </summary>
        public bool ClosePort()
        {
            if (_portOpen)
            {
                _portOpen = false;
                readThread.Abort();
                readThread = null;
                Thread.Sleep(100);
                try
                {
                    RemoteDevice device = (RemoteDevice)bluetoothDevice;
                    if (device.Services.Length > 0)
                    {
                        RemoteService service = AGMBluetoothManager.GetSerialService(device);
                        service.Stream.Close();
                    }
                }
                catch (Exception)
                {
                }
            }

            return false;
        }
        #endregion Port Operations

        #region Data Processing

        /// <summary>
        /// Only FILE_TRANSFER_REQUEST and NMEA_COMMANDS modes are parsed; data in any other mode is dropped.
        /// </summary>
        protected void _ProcessData(byte[] buffer, int len)
        {
            RemoteService service = AGMBluetoothManager.GetSerialService((RemoteDevice)bluetoothDevice);
            
            switch (dataMode)
            {
                case DATA_MODE.FILE_TRANSFER_REQUEST:
                case DATA_MODE.NMEA_COMMANDS:
                     _PacketToString(buffer, len);
                    _ParseNMEAData(buffer, len);
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Thread Methods

        /// <summary>
        /// Each pass looks up the serial service again and reads only when the stream reports
        /// waiting bytes; otherwise it sleeps 100 ms. The first exception, including a missing
        /// service, ends the loop. On exit the stream is closed whether the loop stopped on
        /// ClosePort or on an error.
        /// </summary>
        private void _ReadData()
        {
            bool error = false;
            while (_portOpen && !error)
            {
                try
                {
                    RemoteService service = AGMBluetoothManager.GetSerialService((RemoteDevice)bluetoothDevice);
                    if (service.Stream.Length > 0)
                    {
                        _BytesToRead = service.Stream.Read(m_AsynchReadBuffer, 0, m_AsynchReadBuffer.Length);
                        if (BluetoothDataReceived != null)
                            BluetoothDataReceived(m_AsynchReadBuffer, _BytesToRead);
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLogger.Instance.Log(AGMName + ": Failed to readData: " + ex.Message, ApplicationLogger.Severity.ERROR);
                    error = true;
                }
            }
            try
            {
                RemoteService service = AGMBluetoothManager.GetSerialService((RemoteDevice)bluetoothDevice);
                service.Stream.Close();
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.Log(AGMName + ": Failed to close readData stream: " + ex.Message, ApplicationLogger.Severity.ERROR);
            }
        }
        #endregion
    }
}
