/*
 * Wraps a TcpClient as a serial-port-like link to a network AGM. Connecting is lazy: Send and
 * BeginRead connect only when needed. Reading runs as a chain of asynchronous reads whose callback
 * passes each chunk to DataReceived and then starts the next read. Sending writes ASCII text
 * synchronously. Byte counters and begin/end times are kept per object, and the counters
 * accumulate across reconnects. Read errors surface through NetworkError rather than as
 * exceptions.
 */
#region

using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using WelreRex.Logging;

#endregion

namespace ArmadilloWizardLib.Comm
{
    public class NetworkSerialPort
    {
        /// <summary>
        /// Every constructor replaces this initial client with a new one.
        /// </summary>
        protected TcpClient _tcp = new TcpClient();
        protected string _humanReadableName = "";
        protected IPAddress _IP = null;
        protected int _Port = -1;

        public DateTime ReadingBegins = DateTime.MinValue;
        public DateTime ReadingEnds = DateTime.MinValue;
        public int CountOfBytesRead = 0;

        public DateTime SendingBegins = DateTime.MinValue;
        public DateTime SendingEnds = DateTime.MinValue;
        public int CountOfBytesSent = 0;

        public delegate void DataReceivedHandler(byte[] bytes, int length);

        public event DataReceivedHandler DataReceived;

        public delegate void StringHandler(string s);

        public event StringHandler NetworkError;

        #region Props

        public string HumanReadableName
        {
            get { return _humanReadableName; }
            set { _humanReadableName = value; }
        }

        public IPAddress IP
        {
            get { return _IP; }
        }

        public int Port
        {
            get { return _Port; }
        }

        /// <summary>
        /// A new endpoint is built on each access from the current address and port.
        /// </summary>
        protected IPEndPoint EndPoint
        {
            get { return new IPEndPoint(_IP, _Port); }
        }

        /// <summary>
        /// Uses the name when one is set; otherwise it gives the address, a colon and the port, for
        /// example the address followed by ":4001".
        /// </summary>
        public override string ToString()
        {
            if (_humanReadableName.Length > 0)
                return _humanReadableName;
            return IP.ToString() + ":" + Port.ToString();
        }

        public bool IsConnected
        {
            get { return _tcp.Connected; }
        }

        #endregion

        #region Construction

        public NetworkSerialPort()
        {
            _humanReadableName = "";
            // The default constructor uses an address of four zero bytes and the AGM port
            // constant.
            _IP = new IPAddress(new byte[4]);
            _Port = NetworkAGMInfo.ARMADILLO_AGM_PORT;

            _tcp = new TcpClient();
        }

        public NetworkSerialPort(IPAddress ip, int port)
        {
            _humanReadableName = "";
            _IP = ip;
            _Port = port;

            _tcp = new TcpClient();
        }

        public NetworkSerialPort(string name, IPAddress ip, int port)
        {
            _humanReadableName = name;
            _IP = ip;
            _Port = port;

            _tcp = new TcpClient();
        }
        #endregion

        #region Connect

        public void Connect()
        {
            _Connect();
        }

        /// <summary>
        /// Connects only when not already connected, so Send and BeginRead can call it every time;
        /// the timing fields are stamped only on a real connect. Synchronized, because a polling
        /// thread may Send while OpenPort's BeginRead connects, and a second Connect would fail.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected void _Connect()
        {
            try
            {
                if (!_tcp.Connected)
                {
                    ApplicationLogger.Instance.Log(ToString() + ": Connecting to " + EndPoint.ToString());
                    _tcp.Connect(EndPoint);
                    SendingBegins = DateTime.Now;
                    ReadingBegins = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                // Any connect failure is rethrown as a plain Exception carrying the address and
                // the message.
                throw new Exception("Could not connect to " + IP.ToString() + ": " + ex.Message);
            }
        }
        #endregion

        #region Disconnect

        public void Disconnect()
        {
            _Disconnect();
        }

        protected void _Disconnect()
        {
            try
            {
                // A used TcpClient cannot connect again, even once its connection dropped, so it
                // is closed and a fresh one takes its place; the end times are stamped either way.
                _tcp.Close();
                _tcp = new TcpClient();
                SendingEnds = DateTime.Now;
                ReadingEnds = DateTime.Now;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not disconnect from " + IP.ToString() + ": " + ex.Message);
            }
        }
        #endregion

        #region Read

        /// <summary>
        /// Holds the state for one read chain: the stream and a 2048-byte buffer that every read in
        /// the chain reuses.
        /// </summary>
        protected class Reader
        {
            public const int BUFFER_SIZE = 2048;
            public NetworkSerialPort parent;
            public NetworkStream stream;
            public byte[] buffer = new byte[NetworkSerialPort.Reader.BUFFER_SIZE];

            public Reader(NetworkSerialPort networkSerialPort, NetworkStream networkStream)
            {
                this.parent = networkSerialPort;
                this.stream = networkStream;
            }
        }

        public delegate void EmptyEventHandler();

        public event EmptyEventHandler BytesWereReceived;

        public void BeginRead()
        {
            _BeginRead();
        }

        /// <summary>
        /// Each call starts one more thread and one more read chain on the same connection.
        /// </summary>
        protected void _BeginRead()
        {
            _Connect(); // no effect if the client is already connected

            Thread readerThread = new Thread(_ReadThread);
            readerThread.Name = ToString() + " - Read";
            readerThread.IsBackground = true;
            readerThread.Start();
        }

        /// <summary>
        /// The thread only issues the first BeginRead and then ends; later reads run on the
        /// callback threads. A stream that cannot be read throws on this thread.
        /// </summary>
        protected void _ReadThread()
        {
            if (_tcp == null)
                return;

            NetworkStream stream = _tcp.GetStream();
            if (!stream.CanRead)
                throw new Exception("Could not read from " + IP.ToString());

            NetworkSerialPort.Reader reader = new NetworkSerialPort.Reader(this, stream);

            stream.BeginRead(reader.buffer, 0, NetworkSerialPort.Reader.BUFFER_SIZE, _read, reader);
        }

        /// <summary>
        /// Finishes one read, passes the bytes to DataReceived, adds them to CountOfBytesRead,
        /// raises BytesWereReceived, then starts the next read with the same Reader.
        /// </summary>
        protected void _read(IAsyncResult res)
        {
            try
            {
                Reader reader = (Reader)res.AsyncState;
                NetworkStream stream = reader.stream;

                // A stream that is no longer readable ends the chain without raising NetworkError.
                if (!stream.CanRead)
                    return;

                // Zero bytes means the remote side closed the stream; that ends the loop through
                // NetworkError.
                int bytesRead = stream.EndRead(res); // finish this read command
                if (bytesRead == 0)
                {
                    _Error("Connection closed by " + ToString());
                    return;
                }

                if (bytesRead > 0) // if we received data
                {
                    if (reader.parent.DataReceived != null)
                        reader.parent.DataReceived(reader.buffer, bytesRead); // pass to owner
                    // The count is added after DataReceived has returned, so a handler sees the
                    // total from before this chunk.
                    reader.parent.CountOfBytesRead += bytesRead;
                    if (reader.parent.BytesWereReceived != null)
                        reader.parent.BytesWereReceived();
                }

                // reset!
                stream.BeginRead(reader.buffer, 0, NetworkSerialPort.Reader.BUFFER_SIZE, _read, reader);
            }
            catch (Exception ex)
            {
                // Any exception, for example from a stream closed by Disconnect, ends the chain
                // and is reported only through NetworkError.
                _Error(ex.Message);
            }
        }
        #endregion

        #region Send

        public event EmptyEventHandler BytesWereSent;

        /// <summary>
        /// Connects when needed and writes on the calling thread. ASCII encoding turns any
        /// non-ASCII character, such as "é", into '?', one byte each, so bytesToWrite.Length equals
        /// data.Length.
        /// </summary>
        public void Send(string data)
        {
            _Connect(); // no effect if the client is already connected

            NetworkStream stream = _tcp.GetStream();
            if (!stream.CanWrite)
                throw new Exception("Could not write to " + IP.ToString());

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] bytesToWrite = ascii.GetBytes(data);

            stream.Write(bytesToWrite, 0, bytesToWrite.Length);

            CountOfBytesSent += bytesToWrite.Length;

            if (BytesWereSent != null)
                BytesWereSent();
        }
        #endregion

        /// <summary>
        /// Does nothing when no handler is subscribed, so read errors are then lost silently.
        /// </summary>
        protected void _Error(string s)
        {
            if (NetworkError != null)
                NetworkError(s);
        }
    }
}
