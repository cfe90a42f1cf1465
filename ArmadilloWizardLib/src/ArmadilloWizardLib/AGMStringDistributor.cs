/*
 * Pairs a StringDistributor with one AGMInfo, stored in a private field that the constructor sets
 * and a read-write property exposes.
 */
using ArmadilloWizardLib.Comm;
using NMEAToolkit;

namespace ArmadilloWizardLib
{
    public class AGMStringDistributor : StringDistributor
    {
        private AGMInfo _agm;

        /// <summary>
        /// Constructor. Initializes the given AGM.
        /// </summary>
        public AGMStringDistributor(AGMInfo agm) 
        {
            // Assigns through the property setter, which stores the value without any null check.
            this.agm = agm;
        }

        public AGMInfo agm
        {
            get
            {
                return _agm;
            }
            set
            {
                _agm = value;
            }
        }

    }
}
