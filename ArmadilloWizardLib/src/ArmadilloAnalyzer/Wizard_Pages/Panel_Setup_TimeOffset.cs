/*
 * Exposes the offset in hours of the single time-offset panel it hosts, passing every read and
 * write straight through.
 */
using System.Windows.Forms;

namespace ArmadilloAnalyzer.Wizard_Pages
{
    public partial class Panel_Setup_TimeOffset : System.Windows.Forms.UserControl 
    {
        public double OffsetHours { get { return panel_TimeOffset.OffsetHours; } set { panel_TimeOffset.OffsetHours = value; } }
        
        public Panel_Setup_TimeOffset()
        {
            InitializeComponent();
        }
    }
}
