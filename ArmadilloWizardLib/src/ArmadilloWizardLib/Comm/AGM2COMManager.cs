using WelreRex.Logging;

namespace ArmadilloWizardLib.Comm
{
    /// <summary>
    /// A communications class for AGM2s
    /// </summary>
    public class AGM2COMManager: AGM2Manager
    {
        #region Constructor

        public AGM2COMManager()
            : base()
        {
        }
        #endregion
    }
}
