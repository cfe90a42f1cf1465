// Stand-in for the outside Bluetooth library's Service, RemoteService and ServiceType: a device's serial-port
// service, whose Stream is a TCP stream to the device on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Franson.BlueTools
{
    public enum ServiceType
    {
        RFCOMM,
        SerialPort,
        AudioSource
    }

    public class Service
    {
        private readonly ServiceType _serviceType;

        internal Service(ServiceType serviceType)
        {
            _serviceType = serviceType;
        }

        public ServiceType ServiceType
        {
            get { return _serviceType; }
        }
    }

    /// <summary>
    /// A service of a remote device. Stream gives the open stream to the device, or a new one once
    /// the last was closed.
    /// </summary>
    public class RemoteService : Service
    {
        private readonly RemoteDevice _device;
        private DeviceStream _stream;

        internal RemoteService(RemoteDevice device, ServiceType serviceType)
            : base(serviceType)
        {
            _device = device;
        }

        public Stream Stream
        {
            get
            {
                lock (this)
                {
                    if (_stream == null || _stream.IsClosed)
                        _stream = new DeviceStream(_device);
                    return _stream;
                }
            }
        }
    }

    /// <summary>
    /// The serial stream to a device: a TCP connection to 127.0.0.1:port, made at first use.
    /// Length is the number of bytes waiting to be read.
    /// </summary>
    internal class DeviceStream : Stream
    {
        private readonly RemoteDevice _device;
        private TcpClient _client;
        private NetworkStream _stream;
        private bool _closed;

        public DeviceStream(RemoteDevice device)
        {
            _device = device;
        }

        public bool IsClosed
        {
            get { return _closed; }
        }

        /// <summary>
        /// Connects on first use; a device that does not answer raises the device's Error event
        /// and throws an IOException.
        /// </summary>
        private NetworkStream _Open()
        {
            lock (this)
            {
                if (_closed)
                    throw new ObjectDisposedException(_device.Name + " stream");
                if (_stream == null)
                {
                    TcpClient client = new TcpClient();
                    try
                    {
                        client.Connect(IPAddress.Loopback, _device.Port);
                    }
                    catch (SocketException ex)
                    {
                        client.Close();
                        _device.OnError();
                        throw new IOException(_device.Name + ": could not connect the serial port: " + ex.Message, ex);
                    }
                    _client = client;
                    _stream = client.GetStream();
                }
                return _stream;
            }
        }

        public override bool CanRead
        {
            get { return !_closed; }
        }

        public override bool CanWrite
        {
            get { return !_closed; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override long Length
        {
            get
            {
                _Open();
                return _client.Available;
            }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _Open().Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _Open().Write(buffer, offset, count);
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            lock (this)
            {
                _closed = true;
                if (_client != null)
                    _client.Close();
            }
            base.Dispose(disposing);
        }
    }
}
