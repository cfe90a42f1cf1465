/*
 * Declares handler delegates taking a sender, or a sender plus a string.
 */
namespace ArmadilloWizardLib.Wizard_Pages
{
    public delegate void EventHandler(object sender);
    public delegate void StringEventHandler(object sender, string s);

}
