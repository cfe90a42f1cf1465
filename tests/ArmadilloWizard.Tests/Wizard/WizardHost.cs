using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using GarlaRo.Themes;

using ArmadilloWizardLib.Dialogs;

namespace ArmadilloWizard.Tests.Wizard
{
    /// <summary>
    /// Runs UI test bodies on an STA thread with the base themes loaded (as the example program
    /// does) and drives an AGMBatchForm through its buttons, which run the form's commands.
    /// </summary>
    public static class WizardHost
    {
        public const int TIMEOUT = 30000;

        /// <summary>
        /// The hibernate wizard ends with a sound. With no sound card, Mono plays it on a device
        /// that never takes a sample, so the thread-pool thread playing it spins at full CPU until
        /// the process ends, and the pool stops adding the threads that deliver the units' replies.
        /// ALSA is pointed at a silent device (asound-null.conf beside this file) instead.
        /// </summary>
        static WizardHost()
        {
            string conf = Path.Combine("tests", "ArmadilloWizard.Tests", "Wizard", "asound-null.conf");
            string assembly = new Uri(typeof(WizardHost).Assembly.CodeBase).LocalPath;
            for (DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(assembly)); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, conf)))
                {
                    Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", Path.Combine(dir.FullName, conf));
                    return;
                }
            }
            throw new FileNotFoundException(conf + " was not found above the test assembly.");
        }

        /// <summary>
        /// Runs body on a new STA thread and rethrows what it threw.
        /// </summary>
        public static void Run(Action body)
        {
            Exception error = null;
            Thread thread = new Thread(delegate()
            {
                try
                {
                    ApplicationThemeManager themes = ThemeManagerFactory.GetApplicationThemeManager();
                    Utility.CreateBaseThemes(themes);
                    themes.CurrentTheme = themes.GetTheme("Earth");
                    body();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(4 * TIMEOUT))
            {
                thread.Abort();
                throw new TimeoutException("The UI test did not end.");
            }
            if (error != null)
                throw new Exception("UI test failed: " + error.Message, error);
        }

        /// <summary>
        /// Pumps messages until the condition holds; fails after the timeout.
        /// </summary>
        public static void WaitFor(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddMilliseconds(TIMEOUT);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Timed out waiting for: " + what);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Waits until the form's button ("Button_Next", "Button_Prev", "Button_Cancel",
        /// "Button_Refresh") is enabled, then clicks it.
        /// </summary>
        public static void Click(Form form, string button)
        {
            Button b = Field<Button>(form, button);
            // The buttons follow the commands' update handlers, which the command manager runs
            // when the application goes idle; DoEvents does not go idle, so it is run here.
            object commands = Field<object>(form, "cmdMgr");
            MethodInfo idle = commands.GetType().GetMethod("_OnIdle", BindingFlags.Instance | BindingFlags.NonPublic);
            WaitFor(delegate()
            {
                idle.Invoke(commands, new object[] { null, EventArgs.Empty });
                return b.Enabled && b.Visible;
            }, button + " enabled");
            b.PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// A non-public field of the object (or of its base classes).
        /// </summary>
        public static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        /// <summary>
        /// Every control of type T under root.
        /// </summary>
        public static List<T> Find<T>(Control root) where T : Control
        {
            List<T> found = new List<T>();
            foreach (Control c in root.Controls)
            {
                if (c is T)
                    found.Add((T)c);
                found.AddRange(Find<T>(c));
            }
            return found;
        }
    }
}
