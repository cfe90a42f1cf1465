/*
 * Tests cover the theme subsystem against the single shared manager. They check that a saved theme
 * file loads back with every colour and that a file with an unrecognised version is refused. They
 * also check that the manager merges theme files with the four base themes and raises change
 * events, that the appliers colour real controls, and that the list-box renderer draws a selected
 * row. ThemeTestBase empties the manager and points it at a new temporary folder before each test,
 * then empties it and deletes that folder afterwards. No theme, current selection or change
 * handler from one test is left for the next.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarlaRo.Themes;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinProgressBar;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTree;
using Xunit;

namespace ArmadilloWizard.Tests.GarlaRo
{
    /// <summary>
    /// Every theme test works on the one process-wide manager, which the wizard tests' host also sets up, so
    /// they run in the wizard tests' collection ("AGMDevice"), one at a time with them. Each starts from an
    /// empty manager whose themes live in a fresh temporary folder.
    /// </summary>
    public abstract class ThemeTestBase : IDisposable
    {
        protected readonly ApplicationThemeManager Mgr = ThemeManagerFactory.GetApplicationThemeManager();
        /// <summary>
        /// The "N" format writes the GUID as 32 hex digits with no hyphens, so each test instance
        /// gets a folder name no other run has used.
        /// </summary>
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "garlaro-themes-" + Guid.NewGuid().ToString("N"));

        protected ThemeTestBase()
        {
            Directory.CreateDirectory(Dir);
            // The reset has to cover all three pieces of shared state. A ThemeChanged handler left
            // by an earlier test would otherwise still fire here and change the counts that test
            // asserts.
            Mgr.Clear();
            Mgr.CurrentTheme = null;
            Mgr.ThemeChanged = null;
            // The trailing separator gives the folder in the same form the tests later expect on
            // every theme's FullPath.
            Mgr.SetFullPath(Dir + Path.DirectorySeparatorChar);
        }

        public void Dispose()
        {
            // The manager is emptied before the folder goes, so no later test sees themes whose
            // files have been deleted.
            Mgr.Clear();
            Mgr.CurrentTheme = null;
            Directory.Delete(Dir, true);
        }

        protected string FileOf(string name)
        {
            // FileOf is the path at which a theme with this name is expected to be saved in the
            // test folder, and where the tests look for it again.
            return Path.Combine(Dir, name + ApplicationTheme.DEFAULT_EXT);
        }
    }

    public class ThemeTests : ThemeTestBase
    {
        private static PropertyInfo[] ColorProperties
        {
            // Reflection picks up every public Color property, so a colour added to
            // ApplicationTheme is round-tripped here without any change to the test.
            get { return typeof(ApplicationTheme).GetProperties().Where(p => p.PropertyType == typeof(Color)).ToArray(); }
        }

        // "New Theme" is also ThemeData's default name, which once left such a file without a FileName.
        [Theory]
        [InlineData("Night")]
        [InlineData("New Theme")]
        public void SavedThemeLoadsBackFromItsFileWithEveryColour(string name)
        {
            ApplicationTheme theme = new ApplicationTheme();
            theme.Name = name;
            theme.FullPath = Dir + Path.DirectorySeparatorChar;
            int i = 0;
            // Operands are evaluated left to right, so i++ yields the old value before 2*i and 3*i
            // see the new one. The first property gets (0,2,3), the second (1,4,6), and so on,
            // which makes every colour distinct and catches swapped fields.
            foreach (PropertyInfo p in ColorProperties)
                p.SetValue(theme, Color.FromArgb(255, i++, 2 * i % 256, 3 * i % 256), null);
            theme.Save();
            // A successful Save leaves the theme clean, and the Dirty check on the loaded copy
            // shows that loading does not mark it changed either.
            Assert.False(theme.Dirty);

            // The theme is rebuilt from its file alone. Its Name therefore has to come from the
            // file, for the default name as well.
            ApplicationTheme loaded = new ApplicationTheme(FileOf(name));
            loaded.Load();

            Assert.Equal(name, loaded.Name);
            Assert.False(loaded.Dirty);
            foreach (PropertyInfo p in ColorProperties)
                Assert.Equal(p.GetValue(theme, null), p.GetValue(loaded, null));
        }

        [Fact]
        public void LoadRefusesAnUnknownVersion()
        {
            // The file holds nothing but one serialised integer, a version that Load does not
            // accept.
            using (FileStream s = File.Create(FileOf("Odd")))
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(s, 4);

            // Assert.Throws matches the exact type, so Load must throw System.Exception itself
            // rather than a subclass.
            Exception ex = Assert.Throws<Exception>(() => new ApplicationTheme(FileOf("Odd")).Load());
            // The message names the theme by its file name without the extension.
            Assert.StartsWith("Deserialize Theme [Odd]", ex.Message);
        }

        [Fact]
        public void ManagerLoadsFilesAddsBaseThemesAndSwitchesColours()
        {
            ApplicationTheme night = new ApplicationTheme();
            night.Name = "Night";
            night.FullPath = Dir + Path.DirectorySeparatorChar;
            night.BackColor = Color.Navy;
            night.Save();

            // The file that does not exist is skipped without an exception, and loading also adds
            // the four base themes.
            Mgr.LoadThemes(new[] { FileOf("Night"), FileOf("Missing") });
            // The names are sorted so the check does not depend on the order in which the manager
            // lists them.
            Assert.Equal(new[] { "Air", "Earth", "Fire", "Night", "Water" }, Mgr.ThemeList.Select(t => t.Name).OrderBy(n => n));
            Assert.Equal(Color.Navy, Mgr.GetTheme("Night").BackColor);
            Assert.Equal(Color.Blue, Mgr.GetTheme("Fire").AttentionColor);
            Assert.Null(Mgr.GetTheme("Missing"));

            // Base themes and names already listed are not added twice; Add gives the manager's folder.
            Utility.CreateBaseThemes(Mgr);
            // The second "Night" has no FullPath of its own. The manager keeps its already-listed
            // Night and discards this one.
            ApplicationTheme other = new ApplicationTheme();
            other.Name = "Night";
            Mgr.Add(other);
            Assert.Equal(5, Mgr.ThemeList.Count);
            Assert.DoesNotContain(Mgr.ThemeList, t => ReferenceEquals(t, other));
            Assert.All(Mgr.ThemeList, t => Assert.Equal(Dir + Path.DirectorySeparatorChar, t.FullPath));

            int changes = 0;
            // ThemeChanged is assigned, not added to, so this replaces any earlier handler.
            Mgr.ThemeChanged = delegate(ApplicationTheme t) { changes++; };
            ApplicationTheme fire = Mgr.GetTheme("Fire");
            Mgr.CurrentTheme = fire;
            // Setting the same theme a second time raises no event, which leaves the count at one.
            Mgr.CurrentTheme = fire;
            Assert.Equal(1, changes);

            // ChangeColor installs a new copy of the current theme with the colour changed and
            // raises the event. The original Fire instance keeps its old colour.
            Mgr.ChangeColor("BackColor", Color.Red);
            Assert.Equal(2, changes);
            Assert.NotSame(fire, Mgr.CurrentTheme);
            Assert.Equal("Fire", Mgr.CurrentTheme.Name);
            Assert.Equal(Color.Red, Mgr.CurrentTheme.BackColor);
            Assert.NotEqual(Color.Red, fire.BackColor);

            // An unknown property name changes nothing, raises no event and does not throw.
            Mgr.ChangeColor("NoSuchColour", Color.Red);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void AppliersColourStandInAndWinFormsControlsFromTheCurrentTheme()
        {
            Utility.CreateBaseThemes(Mgr);
            ApplicationTheme fire = Mgr.GetTheme("Fire");

            using (Form form = new Form())
            {
                UltraButton button = new UltraButton();
                UltraGroupBox group = new UltraGroupBox();
                UltraProgressBar bar = new UltraProgressBar();
                UltraCheckEditor check = new UltraCheckEditor();
                UltraTree tree = new UltraTree();
                UltraTabControl tabs = new UltraTabControl();
                Label label = new Label();
                LinkLabel link = new LinkLabel();
                TextBox readOnlyBox = new TextBox { ReadOnly = true };
                PictureBox picture = new PictureBox();
                // The label and the read-only box sit inside the group box, so the appliers are
                // only seen reaching them if they walk down into child controls.
                group.Controls.Add(label);
                group.Controls.Add(readOnlyBox);
                form.Controls.AddRange(new Control[] { button, group, bar, check, tree, tabs, link, picture });

                Mgr.CurrentTheme = fire;
                // Both appliers are run, and the assertions that follow cover controls from each
                // set.
                Utility.SetupThemeForInfragisticsControls(form);
                Utility.SetupThemeForWinformsControls(form);

                Assert.Equal(fire.BackColor, form.BackColor);
                Assert.Equal(fire.ButtonColor, button.Appearance.BackColor);
                Assert.Equal(fire.ButtonColorPressed, button.HotTrackAppearance.BackColor);
                Assert.Equal(fire.ForeColor, group.HeaderAppearance.ForeColor);
                Assert.Equal(fire.ProgressBarColorLeft, bar.FillAppearance.BackColor);
                Assert.Equal(fire.BackColor, check.Appearance.BackColor);
                Assert.Equal(fire.ListBoxBackColor, tree.Appearance.BackColor);
                Assert.Equal(fire.ListHighlightBackColor, tree.Override.SelectedNodeAppearance.BackColor);
                Assert.Equal(fire.BackColor, tabs.Appearance.BackColor);
                Assert.Equal(fire.ForeColor, label.ForeColor);
                Assert.Equal(fire.LinkColor, link.LinkColor);
                Assert.Equal(fire.DataEntryBackColorReadOnly, readOnlyBox.BackColor);
                // The picture box is made transparent rather than given a theme colour.
                Assert.Equal(Color.Transparent, picture.BackColor);

                // With no theme every control falls back to the system colours.
                Mgr.CurrentTheme = null;
                Utility.SetupThemeForInfragisticsControls(form);
                Utility.SetupThemeForWinformsControls(form);
                Assert.Equal(SystemColors.Control, button.Appearance.BackColor);
                Assert.Equal(SystemColors.Window, readOnlyBox.BackColor);
                Assert.Equal(Color.Blue, link.LinkColor);
            }
        }

        [Fact]
        public void ListBoxRendererDrawsTheSelectedRowOfANoSelectionListInReadableText()
        {
            // The "NoSelection" tag is the marker the renderer checks for on this list.
            using (ListBox list = new ListBox { Tag = "NoSelection" })
            using (Bitmap row = new Bitmap(120, 16))
            using (Graphics g = Graphics.FromImage(row))
            {
                list.Items.Add("HM-0001");
                // The draw handler is called directly on a bitmap-backed Graphics, with row 0 in
                // the Selected state, so no window or message loop is needed.
                new ListBoxRenderer().ListBox_Custom_DrawItem(list, new DrawItemEventArgs(g, list.Font, new Rectangle(0, 0, 120, 16), 0, DrawItemState.Selected));

                // The bottom-right corner stays white: the selected row keeps a plain background
                // instead of a highlight fill.
                Assert.Equal(Color.White.ToArgb(), row.GetPixel(119, 15).ToArgb());
                // Each index i maps to x = i % 120 and y = i / 120; for example, 125 is (5,1).
                // Finding one dark pixel shows that text was drawn in a colour readable on white.
                Assert.Contains(Enumerable.Range(0, 120 * 16), i => row.GetPixel(i % 120, i / 120).GetBrightness() < 0.5f);
            }
        }
    }
}
