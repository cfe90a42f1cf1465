/*
 * Hosts an UltraTree on a DesignSurface whose root is a Form and checks what its UltraTreeDesigner
 * offers: two verbs, the smart-tag items, and what binding through the smart tag does to
 * properties, nodes and column sets. Each test builds its own surface and creates the tree through
 * the designer host, so the tree is sited and gets its designer. The tests then read verbs, action
 * items, TypeDescriptor properties and the tree's nodes. Data-source changes go through
 * SetDataSourceAnswering, which clicks the designer's column-set prompt if it appears and reports
 * whether it did.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinTree.Design;
using Xunit;

namespace ArmadilloWizard.Tests.Designer
{
    /// <summary>
    /// The UltraTree's designer on a DesignSurface, the Windows Forms designer host: the surface finds the
    /// designer through the tree's [Designer] attribute. The data-source prompt is a real message box under
    /// Xvfb, answered by a Forms timer, which also ticks inside the box's modal loop.
    /// </summary>
    public class UltraTreeDesignerTests
    {
        #region Data

        public class Marker
        {
            public string Name { get; set; }
        }

        public class Run
        {
            public string Name { get; set; }
            public List<Marker> Markers { get; set; }
        }

        public class Pig
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Two runs, the first with two markers and the second with an empty list, so binding
        /// yields two root nodes and only the first gets child nodes.
        /// </summary>
        private static List<Run> Runs()
        {
            return new List<Run>
            {
                new Run { Name = "Run 1", Markers = new List<Marker> { new Marker { Name = "HM-0001" }, new Marker { Name = "HM-0002" } } },
                new Run { Name = "Run 2", Markers = new List<Marker>() }
            };
        }

        #endregion

        #region Helpers

        /// <summary>
        /// CreateComponent sites the tree in the surface's container, which is what lets
        /// GetDesigner return its designer. The tree is also added to the root form's controls so
        /// it has a parent.
        /// </summary>
        private static UltraTree CreateTree(DesignSurface surface, out UltraTreeDesigner designer)
        {
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            UltraTree tree = (UltraTree)host.CreateComponent(typeof(UltraTree));
            ((Form)host.RootComponent).Controls.Add(tree);
            designer = (UltraTreeDesigner)host.GetDesigner(tree);
            return tree;
        }

        private static UltraTreeDesigner.UltraTreeActionList SmartTag(UltraTreeDesigner designer)
        {
            // Single throws unless the designer exposes exactly one action list of this type, so a
            // missing or duplicated list fails the test here.
            return designer.ActionLists.OfType<UltraTreeDesigner.UltraTreeActionList>().Single();
        }

        private static List<string> ItemNames(UltraTreeDesigner designer)
        {
            // Items come back in the designer's sorted order. Anything that is not a property item
            // is cast as a method item, so any other item kind would throw InvalidCastException.
            return SmartTag(designer).GetSortedActionItems().Cast<DesignerActionItem>()
                .Select(i => i is DesignerActionPropertyItem ? ((DesignerActionPropertyItem)i).MemberName : ((DesignerActionMethodItem)i).MemberName)
                .ToList();
        }

        /// <summary>
        /// Sets the tree's DataSource through the smart tag. The designer's message box, if it shows meanwhile,
        /// is answered with the given button; returns whether it showed.
        /// </summary>
        private static bool SetDataSourceAnswering(UltraTreeDesigner designer, object dataSource, string answer)
        {
            bool asked = false;
            using (Timer timer = new Timer { Interval = 50 })
            {
                // Ticks every 50 ms, also while the setter is blocked in the message box's modal
                // loop; ticks before the box is visible find nothing and return.
                timer.Tick += delegate
                {
                    // The box is picked by its caption, read from the same resource string the
                    // designer uses, so other open forms are ignored.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == SR.GetString("UltraTreeDesigner_ClearColumnsetsTitle"));
                    if (box == null)
                        return;
                    // Stopping before the click keeps a later tick from clicking a second box or
                    // the same one again.
                    timer.Stop();
                    asked = true;
                    // Mnemonic ampersands are stripped so "No" matches a caption such as "&No";
                    // Single throws if no button, or more than one, matches.
                    box.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == answer).PerformClick();
                };
                timer.Start();
                // If no prompt shows, the setter returns before any tick finds a box, and asked
                // stays false when the timer is disposed.
                SmartTag(designer).DataSource = dataSource;
            }
            return asked;
        }

        #endregion

        [Fact]
        public void DesignSurfaceGivesTheTreeItsDesignerWithVerbsAndSmartTagItems()
        {
            using (DesignSurface surface = new DesignSurface(typeof(Form)))
            {
                UltraTreeDesigner designer;
                CreateTree(surface, out designer);

                // Verb captions are compared against the resource strings, so the test holds in
                // whatever language those load.
                Assert.Equal(new[] { SR.GetString("DesigntimeVerbLoadSaveConfiguration"), SR.GetString("DesigntimeVerbColumnSetLayoutDesigner") },
                    designer.Verbs.Cast<DesignerVerb>().Select(v => v.Text));
                Assert.All(designer.Verbs.Cast<DesignerVerb>(), v => Assert.True(v.Enabled));
                // Exact order: the five property items first, then the two editor methods.
                Assert.Equal(new[] { "DataSource", "DataMember", "Dock", "ViewStyle", "NodeConnectorStyle", "EditNodes", "EditColumnSets" }, ItemNames(designer));
            }
        }

        [Fact]
        public void BindingThroughTheSmartTagHidesNodesAndTheNodesEditor()
        {
            using (DesignSurface surface = new DesignSurface(typeof(Form)))
            {
                UltraTreeDesigner designer;
                UltraTree tree = CreateTree(surface, out designer);
                Assert.NotNull(TypeDescriptor.GetProperties(tree)["Nodes"]);

                Assert.False(SetDataSourceAnswering(designer, Runs(), "No"));

                // Once bound, the designer removes Nodes from the tree's properties and removes
                // the EditNodes smart-tag item.
                Assert.Null(TypeDescriptor.GetProperties(tree)["Nodes"]);
                Assert.DoesNotContain("EditNodes", ItemNames(designer));
                // Root node text comes from Run.Name and child nodes from each run's Markers list;
                // Run 2's empty list gives it none.
                Assert.Equal(new[] { "Run 1", "Run 2" }, tree.Nodes.Select(n => n.Text));
                Assert.Equal(new[] { "HM-0001", "HM-0002" }, tree.Nodes[0].Nodes.Select(n => n.Text));
            }
        }

        /// <summary>
        /// A new data source asks whether to delete the auto-generated column sets only when there are some;
        /// Yes deletes them (the new source then makes its own), No keeps them; user-made sets always stay.
        /// </summary>
        [Theory]
        [InlineData(false, null, "Layout,Pig")]
        [InlineData(true, "Yes", "Layout,Pig")]
        [InlineData(true, "No", "Layout,Run,Markers,Pig")]
        public void ChangingTheDataSourceOffersToDeleteAutoGeneratedColumnSets(bool bound, string answer, string expectedKeys)
        {
            using (DesignSurface surface = new DesignSurface(typeof(Form)))
            {
                UltraTreeDesigner designer;
                UltraTree tree = CreateTree(surface, out designer);
                // A user-made column set, which no answer may remove.
                tree.ColumnSettings.ColumnSets.Add(new UltraTreeColumnSet { Key = "Layout" });
                // Binding Runs generates column sets keyed Run and Markers, which the next change
                // of source then offers to delete.
                if (bound)
                    SetDataSourceAnswering(designer, Runs(), "No");

                // When no prompt is expected, answer is null and "No" is passed only so the helper
                // has a button text to match.
                bool asked = SetDataSourceAnswering(designer, new List<Pig> { new Pig { Name = "Pig 7" } }, answer ?? "No");

                Assert.Equal(bound, asked);
                // Trace for Yes: Layout, Run and Markers exist before the change; Run and Markers
                // are deleted; the Pig source then adds Pig, giving Layout,Pig.
                Assert.Equal(expectedKeys, string.Join(",", tree.ColumnSettings.ColumnSets.Select(c => c.Key)));
                Assert.Equal(new[] { "Pig 7" }, tree.Nodes.Select(n => n.Text));
            }
        }
    }
}
