/*
 * Wraps one NetworkSerialPort as a unit. Each constructor subscribes to the port's data, error and
 * byte-count events and re-raises them as this object's own events, with itself as sender.
 * Received bytes go first to DataReceived subscribers and are then routed by the inherited
 * dataMode to NMEA parsing or to file-packet handling.
 */
using WelreRex.Logging;

using NMEAToolkit;
using NMEAToolkit.Commands;

namespace ArmadilloWizardLib.Comm
{
	public class NetworkAGMInfo : AGMInfo
	{
		/// <summary>
		/// AGMNetworkManager's address dialog offers this as the default port.
		/// </summary>
		public const int ARMADILLO_AGM_PORT = 8888;

		#region member variables

		protected NetworkSerialPort _port;

		#endregion

		#region events
		public delegate void		DataHandler(NetworkAGMInfo agm, byte[] data, int len);

		public event DataHandler	DataReceived;

		public delegate void		MessageHandler(NetworkAGMInfo agm, string s);
		public event MessageHandler	ErrorOccurred;

		public delegate void		EmptyEventHandler(NetworkAGMInfo agm);
		public event EmptyEventHandler BytesReceived;
		public event EmptyEventHandler BytesSent;
		#endregion
		public NetworkSerialPort	networkPort			{ get { return _port; } }
		public int					TransferReadyTimeout{ get { return 20000; } }



		public NetworkAGMInfo(NetworkSerialPort port)
		{
			_port	= port;
			// Used when no name is given; ToString then shows this name ahead of the port.
			AGMName = "Unknown AGM";

			_port.DataReceived		+= new NetworkSerialPort.DataReceivedHandler(_port_DataReceived);
			_port.NetworkError		+= new NetworkSerialPort.StringHandler(_port_NetworkError);
			_port.BytesWereReceived	+= new NetworkSerialPort.EmptyEventHandler(_port_BytesWereReceived);
			_port.BytesWereSent		+= new NetworkSerialPort.EmptyEventHandler(_port_BytesWereSent);
		}

		private void _port_BytesWereSent()
		{
			if (BytesSent != null) BytesSent(this);
		}

		private void _port_BytesWereReceived()
		{
			if (BytesReceived != null) BytesReceived(this);
		}

		public NetworkAGMInfo(NetworkSerialPort port, string agmName)
		{
			_port	= port;
			AGMName = agmName;

			_port.DataReceived			+= new NetworkSerialPort.DataReceivedHandler(_port_DataReceived);
			_port.NetworkError			+= new NetworkSerialPort.StringHandler(_port_NetworkError);
			_port.BytesWereReceived		+= new NetworkSerialPort.EmptyEventHandler(_port_BytesWereReceived);
			_port.BytesWereSent			+= new NetworkSerialPort.EmptyEventHandler(_port_BytesWereSent);
		}


		public override void Cleanup()
		{
			// Only the error and data subscriptions are removed; the byte-count relays stay
			// attached to the port.
			_port.NetworkError		-= new NetworkSerialPort.StringHandler(_port_NetworkError);  
			_port.DataReceived		-= new NetworkSerialPort.DataReceivedHandler(_port_DataReceived);
		}

		private void _port_NetworkError(string s)
		{
			ApplicationLogger.Instance.Log(((_port == null)? "Network AGM" : _port.ToString()) + ": Network Error: " + s, ApplicationLogger.Severity.Error);
			if (ErrorOccurred != null) ErrorOccurred(this, s);
		}
		private void _port_DataReceived(byte[] bytes, int length)
		{
			if (DataReceived != null) DataReceived(this, bytes, length);
			// A FILE_TRANSFER_REQUEST still reads NMEA text, and any mode not listed gets no
			// handling beyond the event above.
			switch (dataMode)
			{
				case DATA_MODE.FILE_TRANSFER_REQUEST:
				case DATA_MODE.NMEA_COMMANDS:
					_ParseNMEAData(bytes, length);
					break;
				case DATA_MODE.FILE_TRANSFER : OnFilePacketReceived(bytes, length); break;
			}
		}
		public override string ToString()
		{
			string s = AGMName;
			// Example: an empty AGMName gives just the port text, while "Unknown AGM" gives
			// "Unknown AGM: " followed by the port text.
			if (AGMName.Length > 0) s += ": ";
			s += networkPort.ToString();

			return s;
		}
	}

}
