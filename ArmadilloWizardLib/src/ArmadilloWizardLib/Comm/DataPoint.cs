/*
 * Pairs a channel label with one unsigned 16-bit sample, and the constructor sets both public
 * fields.
 */
namespace ArmadilloWizardLib.Comm
{
    public class DataPoint
    {
        public string ChannelName = "";
        public ushort Value;

        public DataPoint(string channel_name, ushort val)
        {
            ChannelName = channel_name;
            Value = val;
        }
    }
}
