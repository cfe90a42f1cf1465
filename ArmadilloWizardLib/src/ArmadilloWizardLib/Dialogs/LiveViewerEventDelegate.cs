/*
 * Declares a property-changed handler signature taking a sender and EventArgs.
 */
using System;


namespace ArmadilloWizardLib.Dialogs
{
    public delegate void PropChangedEventType(Object Sender, EventArgs e);
}
