/*
 * Drives the GarlaRo dialogs as a user would. It covers MessageForm in OK, yes/no and non-modal
 * status use, and ThemeManagementForm creating, renaming, copying, deleting, applying and
 * cancelling themes held by the base class's manager. RunModal shows a form with ShowDialog and
 * runs a script on the UI thread once the form is visible; AnswerMessageForm clicks the first
 * visible MessageForm from a timer. Both depend on the modal loop pumping messages, so posted
 * calls and timer ticks run while ShowDialog is blocked.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GarlaRo.Dialogs;
using GarlaRo.Themes;
using Xunit;

namespace ArmadilloWizard.Tests.GarlaRo
{
    /// <summary>
    /// The dialogs run modally under Xvfb and are driven through their own controls: a script posted once the
    /// dialog shows, and a Forms timer that answers a message box, since it also ticks inside the nested modal loop.
    /// </summary>
    public class DialogTests : ThemeTestBase
    {
        private static T Find<T>(Control root, string name) where T : Control
        {
            // Searches all descendants and takes the first match; a missing control throws
            // IndexOutOfRangeException and a wrong type throws InvalidCastException.
            return (T)root.Controls.Find(name, true)[0];
        }

        private static void Click(Control root, string name)
        {
            Find<Button>(root, name).PerformClick();
        }

        /// <summary>Clicks the named button of the first message box that shows.</summary>
        private static Timer AnswerMessageForm(string buttonName)
        {
            // The caller owns the returned timer and disposes it, which also stops it if no box
            // ever showed.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                MessageForm box = Application.OpenForms.OfType<MessageForm>().FirstOrDefault(f => f.Visible);
                if (box == null)
                    return;
                // Stopped before the click so only one box is answered.
                timer.Stop();
                Click(box, buttonName);
            };
            timer.Start();
            return timer;
        }

        private static DialogResult RunModal(Form form, Action script)
        {
            Exception error = null;
            // BeginInvoke from Shown defers the script until the form is visible and its modal
            // loop is pumping, so the script's clicks act on a live dialog.
            form.Shown += delegate
            {
                form.BeginInvoke((MethodInvoker)delegate
                {
                    // A failing assertion is stored and the dialog is closed by setting
                    // DialogResult. The error is rethrown once ShowDialog returns, so the test
                    // fails with the script's exception.
                    try { script(); }
                    catch (Exception ex) { error = ex; form.DialogResult = DialogResult.Cancel; }
                });
            };
            DialogResult result = form.ShowDialog();
            if (error != null)
                throw new Exception("Dialog script failed: " + error.Message, error);
            return result;
        }

        /// <summary>
        /// In yes/no mode Button_OK answers No; in OK-only mode it answers OK.
        /// </summary>
        [Theory]
        [InlineData(false, "Button_OK", DialogResult.OK)]
        [InlineData(true, "Button_Yes", DialogResult.Yes)]
        [InlineData(true, "Button_OK", DialogResult.No)]
        public void MessageFormReturnsTheAnswerOfTheClickedButton(bool yesNo, string buttonName, DialogResult expected)
        {
            using (MessageForm box = new MessageForm())
            using (Timer answer = AnswerMessageForm(buttonName))
            {
                DialogResult result = yesNo
                    ? box.ShowYesNo(null, "Delete Theme", "Delete?", MessageForm.MessageFormType.Warning)
                    : box.Show(null, "Error", "Failed", MessageForm.MessageFormType.OK);

                Assert.Equal(expected, result);
                // The title argument becomes the form's caption.
                Assert.Equal(yesNo ? "Delete Theme" : "Error", box.Text);
            }
        }

        [Fact]
        public void MessageFormShowsAStatusCalledFromAWorkerThread()
        {
            bool check = Control.CheckForIllegalCrossThreadCalls;
            // With the check on, touching a control from the worker thread throws, so the calls
            // below pass only if MessageForm moves that work onto the UI thread.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                using (MessageForm box = new MessageForm())
                {
                    box.ShowNoModal(null, "AGM Detection", "Searching", MessageForm.MessageFormType.Info);
                    Exception error = null;
                    System.Threading.Thread worker = new System.Threading.Thread(delegate()
                    {
                        try
                        {
                            box.ShowNoModal(null, "AGM Detection", "No AGMs found", MessageForm.MessageFormType.Info);
                            box.ShowStatus(null, "AGM Detection", "Searching again", MessageForm.MessageFormType.Info, false);
                        }
                        catch (Exception ex) { error = ex; }
                    });
                    worker.Start();
                    // The UI thread keeps pumping messages while it waits, so any work the form
                    // hands to it can run while the worker is still alive.
                    while (!worker.Join(10))
                        Application.DoEvents();

                    Assert.Null(error);
                    // The label shows the last status set from the worker.
                    Assert.Equal("Searching again", Find<Label>(box, "Label_Message").Text);
                }
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = check;
            }
        }

        private static SettingsPropertyCollection ColourSettings()
        {
            // Two Color settings defaulting to Color.Empty; SetColour expects exactly one colour
            // panel per property name.
            SettingsPropertyCollection settings = new SettingsPropertyCollection();
            foreach (string name in new[] { "BackColor", "ForeColor" })
                settings.Add(new SettingsProperty(name) { PropertyType = typeof(Color), DefaultValue = Color.Empty });
            return settings;
        }

        private static void SetColour(Form form, string property, Color colour)
        {
            Find<Control>(form, "ScrollPanel_Colors").Controls.OfType<Panel_Color>().Single(p => p.PropertyName == property).PropertyColor = colour;
        }

        private void Select(Form form, string themeName)
        {
            // Assigns the manager's own theme object, so it must be the same instance the list
            // holds.
            Find<ListBox>(form, "ListBox_Themes").SelectedItem = Mgr.GetTheme(themeName);
        }

        [Fact]
        public void ThemeFormNewCopyRenameDeleteApplyAndOkReachTheFiles()
        {
            // The themes used below, Earth, Water, Air and Fire, are expected to exist after this
            // load.
            Mgr.LoadThemes(new string[0]);
            Mgr.CurrentTheme = Mgr.GetTheme("Earth");

            using (ThemeManagementForm form = new ThemeManagementForm(ColourSettings()))
            {
                DialogResult result = RunModal(form, delegate
                {
                    TextBox name = Find<TextBox>(form, "TextBox_ThemeName");

                    // Rename Water, then give an earlier-listed theme Water's old name.
                    Select(form, "Water");
                    name.Text = "Sea";
                    Select(form, "Earth");
                    // Earth can take the name Water only because renaming Water to Sea has already
                    // freed it.
                    name.Text = "Water";

                    Click(form, "Button_NewTheme");
                    // A new theme gets a numbered default name and becomes the selected theme.
                    Assert.Equal("NEW THEME 1", form.SelectedTheme.Name);
                    name.Text = "Lava";
                    SetColour(form, "BackColor", Color.Red);

                    Select(form, "Air");
                    Click(form, "Button_Copy");
                    // Copy names the copy "Copy of" plus the source name and makes it the current
                    // theme.
                    Assert.Equal("Copy of Air", Mgr.CurrentTheme.Name);

                    Select(form, "Fire");
                    // The delete asks for confirmation; the timer answers Yes from inside that
                    // box's modal loop.
                    using (AnswerMessageForm("Button_Yes"))
                        Click(form, "Button_DeleteTheme");
                    Assert.Null(Mgr.GetTheme("Fire"));

                    // Raises Application.Idle so any Idle handlers run before Apply, as they would
                    // between user actions.
                    Application.RaiseIdle(EventArgs.Empty);
                    Click(form, "Button_Apply");
                    Assert.True(File.Exists(FileOf("Sea")));
                    Assert.True(File.Exists(FileOf("Water")));

                    // The form's OK button is named BUtton_OK, and Find matches that name exactly.
                    Click(form, "BUtton_OK");
                });
                Assert.Equal(DialogResult.OK, result);
            }

            // After OK: Earth's file now carries the name Water and Water's the name Sea, Fire's
            // file is gone, and Air, Copy of Air and Lava were written.
            Assert.Equal(new[] { "Air", "Copy of Air", "Lava", "Sea", "Water" },
                Directory.GetFiles(Dir).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n));
            ApplicationTheme lava = new ApplicationTheme(FileOf("Lava"));
            lava.Load();
            // The colour set on the new theme's panel was saved to Lava's file.
            Assert.Equal(Color.Red, lava.BackColor);
        }

        [Fact]
        public void ThemeFormReopensOnTheCurrentThemeAndCancelRestoresTheLastSave()
        {
            Mgr.LoadThemes(new string[0]);
            Mgr.CurrentTheme = Mgr.GetTheme("Earth");

            using (ThemeManagementForm form = new ThemeManagementForm(ColourSettings()))
            {
                RunModal(form, delegate
                {
                    Click(form, "Button_NewTheme");
                    Select(form, "Fire");
                    SetColour(form, "BackColor", Color.Red);
                    Click(form, "BUtton_OK");
                });
            }
            // OK makes the theme selected at closing the current one.
            Assert.Equal("Fire", Mgr.CurrentTheme.Name);

            using (ThemeManagementForm form = new ThemeManagementForm(ColourSettings()))
            {
                DialogResult result = RunModal(form, delegate
                {
                    Assert.Equal("Fire", form.SelectedTheme.Name);
                    Assert.Equal("Fire", Mgr.CurrentTheme.Name);

                    // The second session's new theme must be a listed one, and an empty name is not taken.
                    Click(form, "Button_NewTheme");
                    // The first session's new theme was NEW THEME 1, so numbering continues at 2,
                    // and the new theme is the same object the manager lists.
                    Assert.Same(form.SelectedTheme, Mgr.GetTheme("NEW THEME 2"));
                    // Clearing the name and moving on must not leave the theme with an empty name;
                    // it is still found as NEW THEME 2 after Cancel.
                    Find<TextBox>(form, "TextBox_ThemeName").Text = "";
                    Select(form, "Fire");
                    Application.RaiseIdle(EventArgs.Empty);
                    Click(form, "Button_Apply");

                    SetColour(form, "BackColor", Color.Blue);
                    // Colour edits apply to the current theme at once, before any save.
                    Assert.Equal(Color.Blue, Mgr.CurrentTheme.BackColor);
                    Select(form, "Water");
                    using (AnswerMessageForm("Button_Yes"))
                        Click(form, "Button_DeleteTheme");
                    // Cancel undoes everything since the last Apply, here the Blue colour and the
                    // deletion of Water.
                    Click(form, "Button_Cancel");
                });
                Assert.Equal(DialogResult.Cancel, result);
            }

            Assert.Same(Mgr.GetTheme("Fire"), Mgr.CurrentTheme);
            Assert.Equal(Color.Red, Mgr.CurrentTheme.BackColor);
            Assert.True(File.Exists(FileOf("NEW THEME 2")));
            Assert.NotNull(Mgr.GetTheme("Water"));
            Assert.True(File.Exists(FileOf("Water")));
            // No ThemeChanged handler is left attached once both forms have closed.
            Assert.Null(Mgr.ThemeChanged);
        }
    }
}
