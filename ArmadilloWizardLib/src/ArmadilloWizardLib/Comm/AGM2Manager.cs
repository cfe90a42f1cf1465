/*
 * Tracks units and connects them. ConnectToAGM opens a unit's port and subscribes the manager's
 * raisers to its packet, received and sent events, so manager subscribers get every connected
 * unit's traffic with the unit as sender; DisconnectFromAGM undoes this. _connectedAGMs records
 * which units are wired, apart from the AGMs and SelectedAGMs lists. Refresh only sets a flag,
 * which AGMDiscoveryCompleted clears after raising its event.
 */
using System;
using System.Collections.Generic;


using WelreRex;
using WelreRex.Logging;

namespace ArmadilloWizardLib.Comm
{
	#region AGM2Manager

	public abstract class AGM2Manager : IDisposable
	{
		#region AGM2Manager Events
		public event AGM2ManagerHandler OnAGMDiscoveryStarted;
		protected void AGM2ManagerHandler(AGM2Manager sender)
		{
			if (OnAGMDiscoveryStarted != null) OnAGMDiscoveryStarted(sender);
		}


		public event AGM2ManagerHandler OnAGMDiscoveryCompleted;
		protected void AGMDiscoveryCompleted(AGM2Manager sender)
		{
			if (OnAGMDiscoveryCompleted != null) OnAGMDiscoveryCompleted(sender);
			// Cleared after the handlers run, so during a refresh the user asked for they still
			// read UserInitiatedRefresh as true.
			_userInitiatedRefresh = false;
		}

		public event AGM2Handler OnAGMDetected;
		protected void AGMDetected(AGM2Info agm)
		{
			if (OnAGMDetected != null) OnAGMDetected(agm);
		}

		public event AGM2Handler OnAGMLost;
		protected void AGMLost(AGM2Info agm)
		{
			if (OnAGMLost != null) OnAGMLost(agm);
		}

		public event AGM2DataHandler OnDataReceived;
		protected void DataReceived(AGM2Info agm, byte[] buf, int len)
		{
			if (OnDataReceived != null) OnDataReceived(agm, buf, len);
		}

		public event AGM2DataHandler OnDataSent;
		protected void DataSent(AGM2Info agm, byte[] buf, int len)
		{
			if (OnDataSent != null) OnDataSent(agm, buf, len);
		}

		public event AGM2DataPacketReceivedHandler OnDataPacket;
		protected void DataPacketReceived(AGM2Info agm, DataPacket dp)
		{
			if (OnDataPacket != null) OnDataPacket(agm, dp);
		}


		#endregion

		#region Dispose Stuff
		/// <summary>
		/// Clears only the selection; AGMs and the connected units are left as they are.
		/// </summary>
		public virtual void Dispose()
		{
			SelectedAGMs.Clear();
		}

		#endregion

		#region AGM2Manager Properties
		public virtual bool SupportsRefresh { get { return false; } }

		public virtual bool StartsWithRefresh { get { return false; } }
		bool _userInitiatedRefresh = false;
		public bool UserInitiatedRefresh { get { return _userInitiatedRefresh; } }
		#endregion

		#region AGM2Manager Members
		public void ConnectToAGM(AGM2Info agm)
		{
			// Only units not already connected get opened and wired, listed in AGMs or not, so a
			// unit is never subscribed twice.
			if (!_connectedAGMs.Contains(agm))
			{
				agm.OpenPort();
				// The result of OpenPort is not used; IsOpen decides. The throw comes before any
				// wiring, so a unit that failed to open gets no handlers and stays out of
				// _connectedAGMs.
				if (!agm.IsOpen) throw new Exception("Port was not successfully opened.");
				agm.OnDataPacket += new AGM2DataPacketReceivedHandler(DataPacketReceived);
				agm.OnDataReceived += new AGM2DataHandler(DataReceived);
				agm.OnDataSent += new AGM2DataHandler(DataSent);
				_connectedAGMs.Add(agm);
			}
		}

		public void DisconnectFromAGM(AGM2Info agm)
		{
			// Unwiring runs only for units that ConnectToAGM connected.
			if (_connectedAGMs.Remove(agm))
			{
				// A new delegate to the same instance method compares equal to the one added, so
				// these remove the handlers that ConnectToAGM attached.
				agm.OnDataPacket -= new AGM2DataPacketReceivedHandler(DataPacketReceived);
				agm.OnDataReceived -= new AGM2DataHandler(DataReceived);
				agm.OnDataSent -= new AGM2DataHandler(DataSent);
				agm.ClosePort();
				// By this point the unit is already out of _connectedAGMs and unwired, so the
				// exception leaves no subscriptions behind.
				if (agm.IsOpen) throw new Exception("Failed to close port.");
			}
		}

		public void Refresh()
		{
			_userInitiatedRefresh = true;
		}

		public void Initialize()
		{
			SelectedAGMs.Clear();

		}

	 

		public List<AGM2Info> SelectedAGMs = new List<AGM2Info>();
		public List<AGM2Info> AGMs = new List<AGM2Info>();
		List<AGM2Info> _connectedAGMs = new List<AGM2Info>();

		
		#endregion

	}

	#endregion
}
