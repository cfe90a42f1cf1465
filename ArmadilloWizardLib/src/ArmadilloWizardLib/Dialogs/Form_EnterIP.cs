using System;
using System.Net;
using System.Windows.Forms;
using GarlaRo.Themes;


namespace ArmadilloWizardLib.Dialogs
{
	/// <summary>
	/// Asks for the address and TCP port of a network AGM. OK is enabled only while the address
	/// text is a valid IP address.
	/// </summary>
	public partial class Form_EnterIP : Form
	{
		#region Properties
		public IPAddress IP
		{
			// Null while the text is not a valid address; OK cannot be pressed then.
			get
			{
				IPAddress ip;
				return IPAddress.TryParse(TextBox_IP.Text.Trim(), out ip) ? ip : null;
			}
			set { TextBox_IP.Text = (value == null) ? "" : value.ToString(); }
		}

		public int Port
		{
			get { return (int)NumericUpDown_Port.Value; }
			set { NumericUpDown_Port.Value = value; }
		}
		#endregion
		public Form_EnterIP()
		{
			InitializeComponent();
			// override dotnet's built in theme support!
			Utility.SetupThemeForInfragisticsControls(this);
			Utility.SetupThemeForWinformsControls(this);

			Button_OK.Enabled = false;
		}

		private void TextBox_IP_TextChanged(object sender, EventArgs e)
		{
			Button_OK.Enabled = (IP != null);
		}
	}
}
