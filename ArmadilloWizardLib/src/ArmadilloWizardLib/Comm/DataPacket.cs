/*
 * Carries one timestamped set of channel samples and formats it as a single text line for display
 * or logging.
 */
using System;
using System.Collections.Generic;

namespace ArmadilloWizardLib.Comm
{
    public class DataPacket
    {
        public override string ToString()
        {
            string ret = Time.ToString("yyyy-MM-dd hh:mm:ss.fff") + ": ";
            string channels = "";
            foreach (DataPoint p in Channels)
            {
                if (channels.Length > 0)
                {
                    channels += ", ";
                }
                // Pads each value to at least two digits and separates the values with commas, so
                // values 7 and 123 give 07, 123.
                channels += string.Format("{0:00}", p.Value);
            }
            ret += channels;
            return ret;
        }

        public DateTime Time = DateTime.MinValue;
        public List<DataPoint> Channels = new List<DataPoint>();
    }
}
