/*
 * Holds a connection record's name, NAP, SAP, service name and service channel number, and
 * compares two records by their values. The == and != operators settle the reference and null
 * cases first, then defer to Equals.
 */
using System;

namespace ArmadilloWizardLib.Wizard_Controllers
{
    public class BTConnectionInfo
    {
        public String Name = "";
        public int NAP = 0;
        public int SAP = 0;
        public String ServiceName = "";
        public int ServiceChannelNumber = 0;

        public BTConnectionInfo(String name, int nap, int sap, String serviceName, int serviceChannelNumber)
        {
            Name = name;
            NAP = nap;
            SAP = sap;
            ServiceName = serviceName;
            ServiceChannelNumber = serviceChannelNumber;
        }

        public bool Equals(BTConnectionInfo obj)
        {
            // Name and ServiceName are compared case-insensitively by upper-casing both sides, so
            // "abc" matches "ABC"; NAP, SAP and the channel number must match exactly.
            if (obj.Name.ToUpper() == this.Name.ToUpper()
                && obj.NAP == this.NAP
                && obj.SAP == this.SAP
                && obj.ServiceChannelNumber == this.ServiceChannelNumber
                && obj.ServiceName.ToUpper() == ServiceName.ToUpper())
                return true;
            else
                return false;
        }

        public static bool operator ==(BTConnectionInfo a, BTConnectionInfo b)
        {
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }
            // Casting to object makes these checks plain reference comparisons rather than calling
            // this operator again; two nulls already returned true above.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(BTConnectionInfo a, BTConnectionInfo b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
