/*
 * Reads the wizard name and the starting communication method from the arguments, sets up the
 * themes and picks Earth. It then hosts one wizard controller in a modal AGMBatchForm and prints
 * the AGMs that were chosen. The exit code is 0 when the dialog closes with OK, 1 for any other
 * result and 2 for an unknown wizard name.
 */
using System;
using System.Drawing;
using System.IO;
using System.Media;
using System.Windows.Forms;

using GarlaRo.Themes;

using ArmadilloWizardLib.Comm;
using ArmadilloWizardLib.Dialogs;
using ArmadilloWizardLib.Wizard_Controllers;
using ArmadilloWizardLib.Wizard_Pages;

namespace ArmadilloWizardExample
{
    /// <summary>
    /// The host program's part: load the themes, open an AGMBatchForm with the wizard named by the
    /// first argument and report what the wizard chose.
    ///
    ///   ArmadilloWizardExample.exe hibernate|summary|headset|agm2 [remote|bluetooth|usb]
    ///
    /// The second argument is the communication method the wizard starts with (the one a host
    /// would remember from the last run); it defaults to remote.
    /// </summary>
    static class Program
    {
        const string APPLICATION_NAME = "ArmadilloWizardExample";

        [STAThread]
        static int Main(string[] args)
        {
            // A missing first argument becomes the empty string, which falls through to the usage
            // message and exit code 2.
            string wizard = (args.Length > 0 ? args[0].ToLowerInvariant() : "");
            Panel_CommunicationSelection.CommunicationMethod commMethod = Panel_CommunicationSelection.CommunicationMethod.Remote;
            if (args.Length > 1)
            {
                // The match ignores case, so "USB" and "usb" both parse. An unknown name makes
                // Enum.Parse throw ArgumentException before any window opens.
                commMethod = (Panel_CommunicationSelection.CommunicationMethod)Enum.Parse(typeof(Panel_CommunicationSelection.CommunicationMethod), args[1], true);
            }

            Application.EnableVisualStyles();

            // Themes
            ApplicationThemeManager themeManager = ThemeManagerFactory.GetApplicationThemeManager();
            Utility.CreateBaseThemes(themeManager);
            themeManager.CurrentTheme = themeManager.GetTheme("Earth");

            // This status cache is passed to the three first-generation controllers. The agm2
            // controller gets neither the cache file nor the application name.
            string cacheFile = Path.Combine(Path.GetTempPath(), APPLICATION_NAME + " AGM Status.txt");
            Size monitorSize = new Size(600, 400);
            Point monitorLoc = new Point(40, 40);

            // Both the player and the form are disposed when Main returns, and that includes the
            // early return after the usage message.
            using (SoundPlayer sound = new SoundPlayer())
            using (AGMBatchForm form = new AGMBatchForm())
            {
                switch (wizard)
                {
                    case "hibernate":
                        // Only the hibernate wizard takes a closing sound, read from a resource
                        // embedded in this assembly.
                        UnmanagedMemoryStream endSound = (UnmanagedMemoryStream)typeof(Program).Assembly.GetManifestResourceStream("ArmadilloWizardExample.Done.wav");
                        form.WizardController = new HibernateAGMsController(form.Panel_WizardPage, sound, monitorSize, monitorLoc, endSound, commMethod, APPLICATION_NAME, cacheFile);
                        break;
                    case "summary":
                        form.WizardController = new GetAGMSummaryController(form.Panel_WizardPage, sound, monitorSize, monitorLoc, commMethod, APPLICATION_NAME, cacheFile);
                        break;
                    case "headset":
                        form.WizardController = new ConnectToBTHeadsetController(form.Panel_WizardPage, sound, monitorSize, monitorLoc, commMethod, APPLICATION_NAME, cacheFile);
                        break;
                    case "agm2":
                        // This wizard sets WizardController2 rather than WizardController, so its
                        // results are printed by the second branch below.
                        form.WizardController2 = new AGM2Controller(form.Panel_WizardPage, sound, monitorSize, monitorLoc, commMethod);
                        break;
                    default:
                        Console.Error.WriteLine("usage: ArmadilloWizardExample hibernate|summary|headset|agm2 [remote|bluetooth|usb]");
                        return 2;
                }

                DialogResult result = form.ShowDialog();
                Console.WriteLine("Result: " + result);

                // What the wizard chose
                if (form.WizardController != null && form.WizardController.AGMManager != null)
                {
                    // Each case above sets only one of the two controllers, and WizardController
                    // is checked first.
                    foreach (AGMInfo agm in form.WizardController.AGMManager.SelectedAGMs)
                    {
                        Console.WriteLine("AGM: " + agm.AGMName);
                    }
                }
                else if (form.WizardController2 != null && form.WizardController2.AGMManager != null)
                {
                    foreach (AGM2Info agm in form.WizardController2.AGMManager.SelectedAGMs)
                    {
                        Console.WriteLine("AGM2: " + agm.ToString());
                    }
                }

                // Any result other than OK, such as Cancel, gives exit code 1.
                return (result == DialogResult.OK ? 0 : 1);
            }
        }
    }
}
