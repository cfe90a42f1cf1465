/*
 * Lets the user pick one serial port from a drop-down filled at construction with this machine's
 * port names, sorted by a helper, with the first preselected.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using GarlaRo;
using GarlaRo.Themes;


namespace ArmadilloWizardLib.Dialogs
{
	public partial class COMPortSelectionForm : Form
	{
		#region Properties
		public string SelectedPort
		{
			get { return ComboBox_COMPort.SelectedItem == null ? null : ComboBox_COMPort.SelectedItem.ToString(); }
			set
			{
				// Setting a name that is not in the list is ignored and keeps the current
				// selection.
				if (ComboBox_COMPort.Items.Contains(value))
					ComboBox_COMPort.SelectedItem = value;
			}
		}
		#endregion
		public COMPortSelectionForm()
		{
			InitializeComponent();
			// override dotnet's built in theme support!
			Utility.SetupThemeForInfragisticsControls(this);
			Utility.SetupThemeForWinformsControls(this);

			ComboBox_COMPort.Items.Clear();
			string[] ports = SerialPort.GetPortNames();
			HM_Util.SortComPorts(ref ports);
			ComboBox_COMPort.Items.AddRange(ports);
			if (ports.Length > 0)
				ComboBox_COMPort.SelectedItem = ports[0];
		}
	}
}
