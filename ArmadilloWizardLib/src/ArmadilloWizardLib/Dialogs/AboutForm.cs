using System;
using System.Windows.Forms;
using GarlaRo.Themes;

namespace ArmadilloWizardLib.Dialogs
{
    public partial class AboutForm : Form
    {
        protected string            _CompanyName     = "RenbeDex Inc.";
        protected string            _ApplicationName = "Application";
        protected string            _Version         = "1.0.0.0";

        public AboutForm()
        {
            InitializeComponent();
            Utility.SetupThemeForInfragisticsControls(this);
            Utility.SetupThemeForWinformsControls(this);

            // The year is formatted as four digits, so in 2014 the line reads "© 2010-2014 "
            // followed by the company name.
            LinkLabel_Website.Text = "© 2010-" + DateTime.Now.Year.ToString("0000") + " " + _CompanyName;
        }

        public string CompanyName
        {
            get {
                return _CompanyName;
            }
            set {
                _CompanyName = value;
                LinkLabel_Website.Text = "© 2010-" + DateTime.Now.Year.ToString("0000") + " " + _CompanyName;
            }
        }

        public string ApplicationName
        {
            get {
                return _ApplicationName;
            }
            set {
                _ApplicationName = value;
            }
        }

        public string Version
        {
            get {
                return _Version;
            }
            set {
                _Version = value;
            }
        }

        /// <summary>
        /// The labels are read here rather than in the setters, so ApplicationName and Version must
        /// be set before the form is shown.
        /// </summary>
        private void AboutForm_Shown(object sender, EventArgs e)
        {
            Label_Version.Text      = "Version " + Version;
            Label_SoftwareName.Text = ApplicationName;

            this.Text = "About " + ApplicationName;
        }

        private void LinkLabel_Website_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.productsite.example/");
        }
    }
}
