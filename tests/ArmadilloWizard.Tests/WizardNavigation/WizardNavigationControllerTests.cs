/*
 * Checks how WizardNavigationController switches panes, using a subclass that registers three
 * blank user controls as its panes. Each test starts the wizard and drives it with next, previous,
 * jump, finish and cancel calls. After each step it asks which single pane is visible and what the
 * Next and Previous states and events report.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using IxreNia.WizardNavigation;
using Xunit;

namespace ArmadilloWizard.Tests.WizardNavigation
{
    public class WizardNavigationControllerTests
    {
        /// <summary>
        /// The override registers three fresh panes in order, so index 0 is the first pane shown
        /// and index 2 the last.
        /// </summary>
        private class ThreePanes : WizardNavigationController
        {
            public UserControl[] Panes;

            public ThreePanes(Control parent) : base(parent) { }

            protected override void _SetupController()
            {
                Panes = new UserControl[] { new UserControl(), new UserControl(), new UserControl() };
                foreach (UserControl pane in Panes)
                    _AddPane(pane);
            }

            /// <summary>
            /// Exposes the protected WizardIsDone so a test can finish the wizard from outside.
            /// </summary>
            public void Finish() { WizardIsDone(); }

            /// <summary>
            /// Returns the index of the one visible pane, or -1 when none is visible; the assert
            /// fails the test if two panes are visible at once.
            /// </summary>
            public int Shown()
            {
                int shown = -1;
                for (int i = 0; i < Panes.Length; i++)
                {
                    if (Panes[i].Visible)
                    {
                        Assert.Equal(-1, shown);
                        shown = i;
                    }
                }
                return shown;
            }
        }

        [Fact]
        public void NextAndPrevWalkThePanesAndStopAtTheEnds()
        {
            ThreePanes w = new ThreePanes(new Panel());
            List<string> nextEvents = new List<string>();
            // Logs each UpdateNext raise as visible/enabled, one entry per StartWizard and
            // NextPane call: enabled on panes 0 and 1, and disabled on the last pane and on the
            // ignored extra step.
            w.UpdateNext += (v, e) => nextEvents.Add(v + "/" + e);

            w.StartWizard();
            Assert.Equal(0, w.Shown());
            Assert.False(w.PrevVisible);
            Assert.True(w.NextEnabled);

            w.NextPane();
            Assert.Equal(1, w.Shown());
            Assert.True(w.PrevVisible && w.PrevEnabled);

            w.NextPane();
            w.NextPane();   // already on the last pane
            Assert.Equal(2, w.Shown());
            Assert.Same(w.Panes[2], w.currentPane);
            Assert.True(w.NextVisible);
            Assert.False(w.NextEnabled);
            Assert.Equal(new[] { "True/True", "True/True", "True/False", "True/False" }, nextEvents);

            w.PrevPane();
            w.PrevPane();
            w.PrevPane();   // already on the first pane
            Assert.Equal(0, w.Shown());
            Assert.False(w.PrevVisible);
        }

        [Fact]
        public void JumpsDoneFlagAndRestart()
        {
            ThreePanes w = new ThreePanes(null);
            w.StartWizard();

            w.currentPane = new UserControl();   // not a pane: ignored
            Assert.Equal(0, w.Shown());
            w.JumpToPane(w.Panes[2]);
            Assert.Equal(2, w.Shown());
            w.JumpToPane(new UserControl());     // hides every pane, index kept
            Assert.Equal(-1, w.Shown());
            Assert.Same(w.Panes[2], w.currentPane);

            bool doneSeen = false;
            // Reading IsWizardDone inside the handler shows the flag is already set when
            // WizardDone fires.
            w.WizardDone += () => doneSeen = w.IsWizardDone;
            w.Finish();
            Assert.True(doneSeen);

            w.StartWizard();
            Assert.False(w.IsWizardDone);
            Assert.Equal(0, w.Shown());
            w.Cancel();
            Assert.Equal(-1, w.Shown());
        }
    }
}
