// Stand-in for the outside Bluetooth library's event arguments, handler and exception types.
using System;

namespace Franson.BlueTools
{
    public delegate void BlueToolsEventHandler(object sender, BlueToolsEventArgs eventArgs);

    public class BlueToolsEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Names the device an event is about.
    /// </summary>
    public class DiscoveryEventArgs : BlueToolsEventArgs
    {
        private readonly Device _discovery;

        public DiscoveryEventArgs(Device discovery)
        {
            _discovery = discovery;
        }

        public Device Discovery
        {
            get { return _discovery; }
        }
    }

    public enum ErrorCode
    {
        NoException,
        ErrorCodeSdpDiscoveryFailed
    }

    public class BlueToolsException : Exception
    {
        private readonly ErrorCode _errorCode;

        public BlueToolsException(ErrorCode errorCode, string message)
            : base(message)
        {
            _errorCode = errorCode;
        }

        public ErrorCode ErrorCode
        {
            get { return _errorCode; }
        }
    }
}
