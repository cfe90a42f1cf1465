using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Configuration;

using ArmadilloWizardLib.com.belnetix.services;
using ArmadilloWizardLib.Dialogs;

using WelreRex;
using WelreRex.Logging;

using NMEAToolkit;
using NMEAToolkit.Commands;

namespace ArmadilloWizardLib.Comm
{
	/// <summary>
	/// Manager for units reached over TCP, found through the web service or added by address.
	/// </summary>
	public class AGMNetworkManager : AGMManager
	{
		protected const int		TIMEOUT_RX_DATA			= 20000;
		/// <summary>
		/// appSettings key of the address UserChooseAGM offers first.
		/// </summary>
		public const string		SETTING_DEFAULT_IP		= "AGMNetworkDefaultIP";

 

		private Thread	_threadAutoDetect	= null;
		private bool		_keepDetecting		= true;

		public AGMNetworkManager()
		{
			SortList				= false            ;
			_AllowPortSelection		= true             ;
			_SupportsRefresh		= true             ;
			_StartsWithRefresh     	= true             ;
			_Message_NoAGMsFound	= "No Remote AGMs were discovered.";
		}

		public override bool OpenPort(AGMInfo agm)
		{
			// validate input
			if (agm == null)
			{
				ApplicationLogger.Instance.Log("Failed to open agm. No agm passed in.", ApplicationLogger.Severity.Error);
				return false;
			}
			// An exact type match is required, so a subclass of NetworkAGMInfo is also rejected.
			if (agm.GetType() != typeof(NetworkAGMInfo))
			{
				ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to open agm. Not of Network AGM Type", ApplicationLogger.Severity.Error);
				return false;
			}

			NetworkAGMInfo		ragm = null;
			// try to open the port
			try
			{
				ragm = (NetworkAGMInfo) agm;

				// wire up the events we need to process
				ragm.DataReceived += new NetworkAGMInfo.DataHandler(remoteAGM_DataReceived);
				ragm.ErrorOccurred += new NetworkAGMInfo.MessageHandler(remoteAGM_ErrorOccurred);

				// Handlers are attached before reading begins so no early data or error is missed.
				ragm.networkPort.BeginRead();
			}
			catch (Exception e)
			{
				ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to open agm: " + e.Message, ApplicationLogger.Severity.Error);
				// ragm is null only if the cast failed, and then nothing was wired.
				if (ragm != null)
				{
					// unwire the events
					ragm.DataReceived -= new NetworkAGMInfo.DataHandler(remoteAGM_DataReceived);
					ragm.ErrorOccurred -= new NetworkAGMInfo.MessageHandler(remoteAGM_ErrorOccurred);
				}

				return false;
			}
			// all done
			return true;
		}

		private void remoteAGM_ErrorOccurred(NetworkAGMInfo agm, string s)
		{
			ApplicationLogger.Instance.Log(agm.AGMName + ": Error: " + s, ApplicationLogger.Severity.Error);
		}

		private void remoteAGM_DataReceived(NetworkAGMInfo agm, byte[] data, int len)
		{
			// Data is only filtered for empty reads here; parsing happens in NetworkAGMInfo.
			if (len <= 0) return;
		}
		public override bool ClosePort(AGMInfo agm)
		{
			// validate input
			if (agm == null)
			{
				ApplicationLogger.Instance.Log("Failed to close agm. No agm passed in.", ApplicationLogger.Severity.Error);
				return false;
			}
			if (agm.GetType() != typeof(NetworkAGMInfo))
			{
				ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to close agm. Not of Network AGM Type", ApplicationLogger.Severity.Error);
				return false;
			}

			// put the AGM back into normal mode and close the port
			try
			{
				NetworkAGMInfo ragm = (NetworkAGMInfo) agm;
				// The stream-off command only goes to connected ports; a unit whose connection
				// dropped is still disconnected and unwired.
				if (ragm.networkPort.IsConnected)
				{
					// Streaming is turned off before disconnecting so the unit goes back to normal
					// mode.
					// The STREAMSTAT reply sets evtSetStreamDone, not evtResponseReceived, so this
					// send does not wait for it.
					SetStream sscmd = new SetStream(SetStream.STREAM_TYPE.STREAM_AGM_DATA, false);
					SendCommand(ragm, sscmd.Sentence, false);
				}

				ragm.networkPort.Disconnect();

				// unwire the events
				ragm.DataReceived -= new NetworkAGMInfo.DataHandler(remoteAGM_DataReceived);
				ragm.ErrorOccurred -= new NetworkAGMInfo.MessageHandler(remoteAGM_ErrorOccurred);
			}
			catch (Exception e)
			{
				ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to close agm: " + e.Message, ApplicationLogger.Severity.Error);
				return false;
			}
			return true;
		}
		public override bool Refresh()
		{
			base.Refresh();

			// Copied first because RemoveAGM takes each unit out of AGMList while it is being
			// walked; discovery then adds the units found again.
			List<AGMInfo> lsaved = new List<AGMInfo>();
			foreach (AGMInfo ainfo in AGMList)
			{
				lsaved.Add(ainfo);
			}

			foreach (AGMInfo agm in lsaved)
			{
				RemoveAGM((NetworkAGMInfo) agm);
			}

			return StartAGMDiscovery();
		}

		public override bool UserChooseAGM()
		{
			using (Form_EnterIP dlgEnterIP = new Form_EnterIP())
			{
				// The address offered comes from the AGMNetworkDefaultIP setting when it is set.
				string defaultIP	= ConfigurationManager.AppSettings[SETTING_DEFAULT_IP];
				dlgEnterIP.IP		= System.Net.IPAddress.Parse(String.IsNullOrEmpty(defaultIP) ? "203.0.113.10" : defaultIP);
				dlgEnterIP.Port		= NetworkAGMInfo.ARMADILLO_AGM_PORT;
				DialogResult res	= dlgEnterIP.ShowDialog();
				if (res != DialogResult.OK) return false;

				System.Net.IPAddress	ip		= dlgEnterIP.IP;
				int						port	= dlgEnterIP.Port;

				// search for a pre-existing AGM connection
				foreach (NetworkAGMInfo agm in AGMList)
				{
					// object.Equals handles a null IP and compares IPAddress by value, not
					// reference.
					if (object.Equals(agm.networkPort.IP, ip) && agm.networkPort.Port == port)
					{
						// found a match, nothing to do.
						return true;
					}
				}

				NetworkAGMInfo		new_agm	= new NetworkAGMInfo(new NetworkSerialPort(ip, port));
				AddDetectedAGM(new_agm);

				// Connecting and entering config mode can block, so they run off the UI thread.
				Thread		thread = new Thread(new ParameterizedThreadStart(_ConnectTo));
				thread.IsBackground	= true;
				thread.Name			= "Connect to " + new_agm.AGMName;
				thread.Start(new_agm);
			}

			return true;
		}


		protected void _ConnectTo(object oAGM)
		{
			NetworkAGMInfo agm = (NetworkAGMInfo) oAGM;
			OpenPort(agm);
			// Runs even if OpenPort failed; OpenPort only logs and returns false.
			SetConfigMode(agm);
		}

		public void AddDetectedAGM(NetworkAGMInfo agm)
		{
			if (agm == null) return;
			// Cached before the event so handlers see the unit already in the list.
			AddAGMToCache(agm);
			OnAGMDetected(this, agm);
		}

		public void RemoveAGM(NetworkAGMInfo agm)
		{
			if (agm == null) return;
			// Closed before removal so the stream-off command still goes to a known unit.
			ClosePort(agm);
			RemoveAGMFromCache(agm);
			OnAGMLost(this, agm);
		}

		protected void _AutoDetectAGM()
		{
			// The outer finally makes sure discovery-completed fires even if logging or the
			// service call throws.
			try
			{
				try
				{
					ApplicationLogger.Instance.Log("Retrieving Remote AGM information from database");

					RemoteArmadilloService	svc	= new RemoteArmadilloService();
					RemoteAGM4[]	ragms		= svc.GetAvailableRemoteAGMs4();

					foreach (RemoteAGM4 ragm in ragms)
					{
						// A unit with a bad IP or port is skipped alone instead of ending the
						// whole discovery.
						try
						{
							NetworkAGMInfo	agm	= new NetworkAGMInfo(
								new NetworkSerialPort(ragm.Description, System.Net.IPAddress.Parse(ragm.IP), ragm.Port),
								ragm.AGMNumber);
							AddDetectedAGM(agm);
						}
						catch (Exception e)
						{
							ApplicationLogger.Instance.Log("Failed to create RemoteAGM: " + e.Message, ApplicationLogger.Severity.Error);
						}
					}
					// done
				}
				catch (Exception e)
				{
					ApplicationLogger.Instance.Log("Auto-Detect AGMs error: " + e.Message + ": \n" + e.StackTrace, ApplicationLogger.Severity.Error);
				}
			}
			finally
			{
				// Cleared before completion is raised, so a later StartAGMDiscovery runs again.
				_threadAutoDetect = null;
				OnAGMDiscoveryCompleted(this);
			}
		}

		public override bool StartAGMDiscovery()
		{
			if (_threadAutoDetect != null) return true; // already detecting

			base.StartAGMDiscovery();

			_keepDetecting		= true;
			_threadAutoDetect	= new Thread(new ThreadStart(_AutoDetectAGM));
			_threadAutoDetect.Name = "Remote AGM Discovery";
			_threadAutoDetect.IsBackground	= true;
			_threadAutoDetect.Start();
			return true;
		}
		public override bool StopAGMDiscovery()
		{
			// A local copy, since the discovery thread clears the field when it ends.
			Thread thread = _threadAutoDetect;
			if (thread == null) return true; // not running

			_keepDetecting = false;
			while (thread.IsAlive) Thread.Sleep(100);
			return base.StopAGMDiscovery();
		}
		protected bool _SendCommand(NetworkAGMInfo agm, byte[] cmd, bool waitForResponse)
		{
			if (agm == null) return false;

			bool			fok		= true;
			ASCIIEncoding	ascii	= new ASCIIEncoding();
			string			scmd	= ascii.GetString(cmd);

			string			log		= agm.AGMName + ": " + agm.networkPort.ToString()
								+ ": Sending Command: " + scmd;

			// Line breaks are flattened so each command logs on a single line.
			log = log.Replace('\n', ' ').Replace('\r', ' ');
			ApplicationLogger.Instance.Log(log);

			// raise command sent event
			OnNMEACommandSent(agm, scmd);

			try
			{
				// Reset before sending so a response left over from an earlier command cannot
				// satisfy this wait.
				agm.evtResponseReceived.Reset();
				agm.networkPort.Send(scmd);
			}
			catch (Exception e)
			{
				ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to send to remote agm: " + e.Message, ApplicationLogger.Severity.Error);
				return false;
			}

			if (fok & waitForResponse)
			{
				// False after TIMEOUT_RX_DATA (20 seconds) with no response.
				fok = agm.evtResponseReceived.WaitOne(TIMEOUT_RX_DATA, false);
			}
			return fok;
		}

		public override bool SendCommand(AGMInfo agm, byte[] cmd, bool waitForResponse)
		{
			// A direct cast, so passing any other AGMInfo type throws InvalidCastException.
			return _SendCommand((NetworkAGMInfo) agm, cmd, waitForResponse);
		}
	}
}
