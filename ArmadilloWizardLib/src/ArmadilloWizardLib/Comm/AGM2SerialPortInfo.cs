using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using WelreRex.Logging;
using WelreRex.CircularBuffer;

namespace ArmadilloWizardLib.Comm
{
    /// <summary>
    /// Provides a communication layer to Serial Port-based AGM2s.
    /// </summary>
    public class AGM2SerialPortInfo : AGM2Info
    {
        #region Protected Constants

        // time to wait for a read thread to finish (ms)
        private const int TIMEOUT_FINISH = 3000;

        // max buf size always at least 2048 bytes
        // per AGM specification (the in-memory buffer on the AGM is at least 2048 bytes)
        private const int MAX_BUF_SIZE = 2048;

        #endregion

        #region Constants

        /// <summary>
        /// The baud rate for serial-port AGMs.
        /// </summary>
        public const int BAUD_RATE = 115200;
        /// <summary>
        /// Wether there is a parity bit.
        /// </summary>
        public const Parity PARITY = Parity.None;
        /// <summary>
        /// The number of data bits per byte sent.
        /// </summary>
        public const int DATA_BITS = 8;
        /// <summary>
        /// The stop bits setting used for the port.
        /// </summary>
        public const StopBits STOP_BITS = StopBits.One;

        /// <summary>
        /// The size of the packet data that gets sent.
        /// </summary>
        private const int HMPACKET_SIZE = 22;
        /// <summary>
        /// The number of channels sent by the AGM.
        /// </summary>
        private const int HMPACKET_NUMCHANNELS = 9;
        /// <summary>
        /// The sample rate of the AGM2 (samples per second).
        /// </summary>
        public const int AGM2_SAMPLE_RATE = 256;
        #endregion

        /// <summary>
        /// Not used.
        /// </summary>
        protected int _ctr;

        #region Protected Members

        /// <summary>
        /// The Serial Port that is connected to the AGM.
        /// </summary>
        protected SerialPort _port;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the SerialPort object from this class.
        /// </summary>
        public SerialPort Port { get { return _port; } }

        /// <summary>
        /// Gets whether the port is opened.
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                if (_port == null)
                    return false;

                return _port.IsOpen;
            }
        }
        #endregion

        #region Protected Members

        private bool _readFinish = false;
        private Thread _processThread;
        private Thread _readThread;
        /// <summary>
        /// Holds the bytes the read thread puts in and the process thread takes out. It starts at
        /// 2048 bytes and is only grown by _ProcessBytes.
        /// </summary>
        private CircularBuffer<byte> _processBuffer = new CircularBuffer<byte>(MAX_BUF_SIZE);

        protected object lock_Receive = new object();
        #endregion

        #region Events

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the AGM2SerialPortInfo class.
        /// </summary>
        /// <param name="portName">The COM name of the port to use for communication, e.g. "COM5"</param>
        public AGM2SerialPortInfo(string portName)
            : base()
        {
            // This overload leaves out STOP_BITS, so SerialPort keeps its default stop bits.
            _port = new SerialPort(portName, BAUD_RATE, PARITY, DATA_BITS);
            AGMName = "Unknown AGM";
        }

        /// <summary>
        /// Creates a new instance of the AGM2SerialPortInfo class.
        /// </summary>
        /// <param name="portName">The COM name of the port to use for communication, e.g. "COM5"</param>
        /// <param name="agmName">The name of this AGM2.</param>
        public AGM2SerialPortInfo(string portName, string agmName)
            : base()
        {
            _port = new SerialPort(portName, BAUD_RATE, PARITY, DATA_BITS, STOP_BITS);
            AGMName = agmName;
        }

        /// <summary>
        /// Creates a new instance of the AGM2SerialPortInfo class.
        /// </summary>
        /// <param name="port">The SerialPort object that was previously constructed (does not verify data
        /// rates, partiy, etc).</param>
        public AGM2SerialPortInfo(SerialPort port)
            : base()
        {
            _port = port;
            AGMName = "Unknown AGM";
        }

        /// <summary>
        /// Creates a new instance of the AGM2SerialPortInfo class.
        /// </summary>
        /// <param name="port">The SerialPort object that was previously constructed (does not verify data
        /// rates, partiy, etc).</param>
        /// <param name="agmName">The name of this AGM2.</param>
        public AGM2SerialPortInfo(SerialPort port, string agmName)
            : base()
        {
            _port = port;
            AGMName = agmName;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Opens the port if it is not already open.
        /// </summary>
        /// <returns>Whether the port was successfully opened.</returns>
        public override bool OpenPort()
        {
            // A null port throws rather than returning false. A failure in Open, attaching events
            // or starting the threads returns false.
            if (_port == null) throw new Exception("Cannot open port. Port is not set up.");

            if (!_port.IsOpen || _readThread == null)
            {
                try
                {
                    if (!_port.IsOpen) _port.Open();
                    _AttachEvents();
                    // Starts the read and process threads when the port was closed or was handed
                    // in open with none running, so calling this twice does not start a second pair.
                    _StartReading();
                }
                catch (Exception ex)
                {
                    ApplicationLogger.Instance.Log("Failed to open port: " + _port.PortName + ": " + ex.Message,
                        ApplicationLogger.Severity.Error);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Closes the port if it is not already closed.
        /// </summary>
        public override void ClosePort()
        {
            ApplicationLogger.Instance.Log(ToString() + ": Closing Port");
            if (_port == null) throw new Exception("Cannot close port. Port is not set up.");

            if (_port.IsOpen)
            {
                // Closing the port first lets the read thread's blocked or pending port calls end,
                // then the threads are stopped, if OpenPort started them.
                _port.Close();
                _DetachEvents();
                if (_readThread != null) _StopReading();
            }
        }

        /// <summary>
        /// Sends the specified data across the serial port. Typically, it is better to 
        /// use either the Send() or SendFast() functions as those functions create
        /// properly formatted AGM commands. If raw data is required, this function can
        /// be used.
        /// </summary>
        /// <param name="bytes">The data to send.</param>
        public override void SendData(byte[] bytes)
        {
            // Writes the bytes as given, with no framing or CRC added.
            _port.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Describes the serial port information.
        /// </summary>
        /// <returns>The text name of the port info.</returns>
        public override string ToString()
        {
            string ret = AGMName;
            if (AGMName.Length > 0)
                ret += ": ";
            ret += Port.PortName;

            return ret;
        }
        #endregion

        #region Protected Functions

        /// <summary>
        /// Attach various serial port events.
        /// </summary>
        protected void _AttachEvents()
        {
            if (_port == null) return;

            _port.DataReceived += new SerialDataReceivedEventHandler(_port_DataReceived);
            _port.ErrorReceived += new SerialErrorReceivedEventHandler(_port_ErrorReceived);
            _port.PinChanged += new SerialPinChangedEventHandler(_port_PinChanged);
        }

        /// <summary>
        /// Detach various serial port events.
        /// </summary>
        protected void _DetachEvents()
        {
            if (_port == null) return;

            // Removing works with a new delegate because delegates to the same method on the same
            // instance are equal.
            _port.DataReceived -= new SerialDataReceivedEventHandler(_port_DataReceived);
            _port.ErrorReceived -= new SerialErrorReceivedEventHandler(_port_ErrorReceived);
            _port.PinChanged -= new SerialPinChangedEventHandler(_port_PinChanged);
        }

        /// <summary>
        /// Packets are 22 bytes: a 4-byte tick count, 8 two-byte samples at 4..19, and a CRC over
        /// bytes 0..19 stored in the last 2 bytes. When the incoming bytes would not fit, the
        /// buffer capacity is doubled once, for example 2048 to 4096.
        /// </summary>
        protected void _ProcessBytes(byte[] buf, int len)
        {
            DataReceived(buf, len);

            if (_processBuffer.Size + len > _processBuffer.Capacity)
            {
                ApplicationLogger.Instance.Log("Doubling buffer capacity to " + (_processBuffer.Capacity * 2).ToString() + " bytes");
                _processBuffer.Capacity *= 2;
            }

            if (_processBuffer.Put(buf, 0, len) != len)
            {
                ApplicationLogger.Instance.Log(ToString() + ": Processing Bytes - Failed to put all bytes in buffer. Clearing Buffer.",
                    ApplicationLogger.Severity.Warning);
                _processBuffer.Clear();
                return;
            }

            // Re-syncs by dropping one byte at a time until the first 22 bytes pass the CRC check.
            while (_processBuffer.Size >= HMPACKET_SIZE)
            {
                byte[] probe = new byte[HMPACKET_SIZE];
                _processBuffer.CopyTo(0, probe, 0, HMPACKET_SIZE);

                if (CRC.VerifyCRC(probe, HMPACKET_SIZE - 2))
                    break;  // we found a packet

                if (_processBuffer.Size > 0)
                    _processBuffer.Skip(1); 
            }

            if (_processBuffer.Size < HMPACKET_SIZE)
                return;

            try
            {
                while (_processBuffer.Size >= HMPACKET_SIZE)
                {
                    byte[] bufData = _processBuffer.Get(HMPACKET_SIZE);

                    if (CRC.VerifyCRC(bufData, HMPACKET_SIZE - 2))
                    {
                        uint time = BitConverter.ToUInt32(bufData, 0);
                        // Ticks run at 256 per second, so each tick is 1000/256 = 3.90625 ms. For
                        // example, 512 ticks is 2000 ms.
                        double time_ms = time * (1000.0 / 256.0);
                        DateTime timestamp = new DateTime(2011, 12, 13, 15, 45, 0);
                        timestamp = timestamp.AddMilliseconds(time_ms);

                        DataPacket p = new DataPacket();
                        p.Time = timestamp;
                        // Only 8 channels are read here, because 9 two-byte channels would run
                        // into the CRC bytes at 20..21.
                        int numCh = HMPACKET_NUMCHANNELS - 1;
                        int ptr = 4;
                        for (int i = 0; i < numCh; i++)
                        {
                            ushort sample = BitConverter.ToUInt16(bufData, ptr);
                            ptr += 2;
                            p.Channels.Add(new DataPoint("Channel " + (i + 1).ToString(), sample));
                        }
                        try
                        {
                            // Exceptions from the subscribers are swallowed so one bad handler
                            // does not stop parsing.
                            DataPacketReceived(p);
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.Log("Failed to parse data packet: " + ex.Message + ": " + ex.StackTrace, ApplicationLogger.Severity.Error);
            }
        }
        #endregion

        #region Serial Port Events

        /// <summary>
        /// Occurs when a PIN status change occurs on the serial port.
        /// </summary>
        private void _port_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Occurs when data is received from the serial port.
        /// </summary>
        private void _port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            
        }

        /// <summary>
        /// Occurs when the serial port receives an error.
        /// </summary>
        private void _port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            ErrorOccurred(e.EventType.ToString());
        }
        #endregion

        /// <summary>
        /// Requires exactly 22 bytes. Only 8 channels are read, because 9 two-byte channels would
        /// run into the CRC bytes at 20..21.
        /// </summary>
        private DataPacket _ConvertToDataPacket(byte[] bufData)
        {
            if (bufData.Length != HMPACKET_SIZE) 
                throw new Exception("Invalid byte length to convert to DataPacket");

            uint time = BitConverter.ToUInt32(bufData, 0);
            double time_ms = time * (1000.0 / 256.0);
            DateTime timestamp = new DateTime(2011, 12, 13, 15, 45, 0);
            timestamp = timestamp.AddMilliseconds(time_ms);

            DataPacket p = new DataPacket();
            p.Time = timestamp;
            int ptr = 4;
            for (int i = 0; i < HMPACKET_NUMCHANNELS - 1; i++)
            {
                ushort sample = BitConverter.ToUInt16(bufData, ptr);
                p.Channels.Add(new DataPoint("Channel " + (i + 1).ToString(), sample));
                ptr += 2;
            }

            return p;
        }

        /// <summary>
        /// Consumer loop: it checks the CRC on the first 22 buffered bytes, drops 1 byte on a
        /// mismatch to regain sync, and otherwise takes the whole packet. It polls until
        /// _readFinish is set.
        /// </summary>
        private void _Process()
        {
            try
            {
                byte[] bufData = new byte[HMPACKET_SIZE];
                while (!_readFinish)
                {
                    try
                    {
                        if (_processBuffer.Size >= HMPACKET_SIZE)
                        {
                            _processBuffer.CopyTo(0, bufData, 0, HMPACKET_SIZE);

                            if (!CRC.VerifyCRC(bufData, HMPACKET_SIZE - 2))
                            {
                                ApplicationLogger.Instance.Log("Failed CRC. Skipping 1 byte. Size: " + _processBuffer.Size.ToString(),
                                    ApplicationLogger.Severity.Debug);
                                _processBuffer.Skip(1); // possible that we are off-sync
                                continue;
                            }

                            // Removes the packet before it is decoded, so a failure in a handler
                            // never makes the same bytes get delivered again.
                            _processBuffer.Skip(HMPACKET_SIZE);
                            DataPacket p = _ConvertToDataPacket(bufData);
                            DataPacketReceived(p);
                        }
                    }
                    catch (Exception ex)
                    {
                        ApplicationLogger.Instance.Log("Process Thread: " + ex.Message + ", " + ex.StackTrace, ApplicationLogger.Severity.Error);
                    }
                }
                
                ApplicationLogger.Instance.Log(AGMName + ": Done processing.");
            }
            catch (Exception ex)
            {
                if (!_readFinish)
                {
                    ApplicationLogger.Instance.Log(ToString() + ": Process: " + ex.Message + ": " + ex.StackTrace, ApplicationLogger.Severity.Error);
                    ErrorOccurred(ex.Message);
                }
            }
        }
        
        /// <summary>
        /// The main reading thread.
        /// </summary>
        private void _Read()
        {
            try
            {
                byte[] buf = new byte[MAX_BUF_SIZE];
                while (!_readFinish)
                {
                    try
                    {
                        if (_port.BytesToRead > 0)
                        {
                            int read = _port.Read(buf, 0, Math.Min(MAX_BUF_SIZE, _port.BytesToRead));
                            // Raw bytes are reported before buffering, so listeners see them even
                            // when they are then dropped.
                            DataReceived(buf, read);

                            if (_processBuffer.Size + read > _processBuffer.Capacity)
                                ApplicationLogger.Instance.Log("Lost data. Buffer is full.", ApplicationLogger.Severity.Warning);
                            else
                            {
                                if (_processBuffer.Put(buf, 0, read) != read)
                                {
                                    ApplicationLogger.Instance.Log(ToString() + ": Reading Bytes - Failed to put all bytes in buffer. Clearing Buffer.",
                                        ApplicationLogger.Severity.Warning);
                                    _processBuffer.Clear();
                                }
                            }
                        }
                    }
                    catch (Exception ex) { ApplicationLogger.Instance.Log("Read Thread: " + ex.Message, ApplicationLogger.Severity.Error); }
                }
                
                ApplicationLogger.Instance.Log(AGMName + ": Done reading.");
            }
            catch (Exception ex)
            {
                if (!_readFinish)
                {
                    ApplicationLogger.Instance.Log(ToString() + ": Read: " + ex.Message + ": " + ex.StackTrace, ApplicationLogger.Severity.Error);
                    ErrorOccurred(ex.Message);
                }
            }
        }

        /// <summary>
        /// Starts the threads that read and process data from the AGM2.
        /// </summary>
        protected void _StartReading()
        {
            _readFinish = false;
            _processThread = new Thread(_Process); 
                // Background threads do not keep the process alive if they are never stopped.
                _processThread.IsBackground = true;
            _processThread.Name = ToString() + ": Process";
            _processThread.Start();
            _readThread = new Thread(_Read); 
                _readThread.IsBackground = true;
            _readThread.Name = ToString() + ": Read";
            _readThread.Start();
        }

        /// <summary>
        /// Stops the threads that read and process data from the AGM2.
        /// </summary>
        protected void _StopReading()
        {
            _readFinish = true;
            int ctr = 0;

            ApplicationLogger.Instance.Log(AGMName + ": Stopping Read Thread");

            while (_readThread.IsAlive)
            {
                Thread.Sleep(10);
                ctr += 10;

                if (ctr > TIMEOUT_FINISH)
                    _readThread.Abort();
            }
            _readThread = null;

            ctr = 0;
            ApplicationLogger.Instance.Log(AGMName + ": Stopping Processing Thread");

            while (_processThread.IsAlive)
            {
                Thread.Sleep(10);
                ctr += 10;

                if (ctr > TIMEOUT_FINISH)
                    _processThread.Abort();
            }
            _processThread = null;
        }
    }
}
