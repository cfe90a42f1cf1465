/*
 * A wizard page that lists AGM units as they are reported, lets the user pick some of them, and
 * animates a spinner while a search runs. Callers on any thread use StartAGMDetection,
 * StopAGMDetection, AddAGMToListBox and RemoveAGMFromListBox, which marshal onto the UI thread
 * with Invoke. Every added unit is kept in _agms, while the list box shows only the units that
 * pass the optional name-prefix filter. _FilterList rebuilds the list from _agms, and a unit's
 * AGMInfoChanged event comes back in through RefreshAGM. A command manager drives the Select All
 * check box and the context menu, and the selection handler enforces MaxSelectedItems before it
 * raises SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using GarlaRo.Themes;
using ArmadilloWizardLib.Comm;
using WelreRex;

namespace ArmadilloWizardLib.Wizard_Pages
{
    public partial class Panel_ChooseAGMs : UserControl
    {
        /// <summary>
        /// Holds every unit added, including units the filter hides, so _FilterList can show them
        /// again later; each entry carries exactly one AGMInfoChanged subscription, added in
        /// AddAGMToListBox and removed in RemoveAGMFromListBox.
        /// </summary>
        List<AGMInfo> _agms = new List<AGMInfo>();
        ApplicationTheme _currentTheme = null;
        public ApplicationTheme CurrentTheme
        {
            set
            {
                // A null theme skips the Infragistics theming, and the spinner then falls back to
                // the Earth images.
                _currentTheme = value;
                _UpdateControlColors();
            }
        }

        public enum DETECTION_MODE
        {
            SEARCHING,
            DONE_SEARCHING,
        }

        private DETECTION_MODE _PanelMode = DETECTION_MODE.SEARCHING;
        public DETECTION_MODE PanelMode
        {
            get { return _PanelMode; }
            set
            {
                _PanelMode = value;
                _UpdateUI();
            }
        }

        private AGMManager _agmManager;
        public AGMManager agmManager
        {
            get { return _agmManager; }
            set
            {
                _agmManager = value;
                // The value is dereferenced here, so assigning null throws a
                // NullReferenceException.
                ListBox_DetectedAGMs.Sorted = _agmManager.SortList;
            }
        }

        public event EventHandler SelectionChanged;
        public event EventHandler DiscoveryFinished;
        public event EventHandler ForgetAGMs;

        ListBoxRenderer listboxRenderer = new ListBoxRenderer();

        /// <summary>
        /// Controls only whether the Forget menu item and its separator show; _UpdateUI reads it.
        /// </summary>
        protected bool _rememberAGMs = false;
        public bool RememberAGMs
        {
            set
            {
                _rememberAGMs = value;
                _UpdateUI();
            }
        }

        /// <summary>
        /// int.MaxValue means no limit on how many units may be selected.
        /// </summary>
        protected int _MaxSelectedItems = int.MaxValue;

        protected Panel_CommunicationSelection.CommunicationMethod _CommMethod;
        public Panel_CommunicationSelection.CommunicationMethod CommMethod
        {
            set
            {
                _CommMethod = value;
            }
        }

        /// <summary>
        /// create and size the Panel.
        ///  </summary>
        public Panel_ChooseAGMs()
        {
            // Must run first, because _Initialize and the command setup use the controls that
            // InitializeComponent creates.
            InitializeComponent();
            _Initialize();

            // Assigning PanelMode runs _UpdateUI, so the searching label and image show from the
            // start; the timer is not enabled here, so the spinner does not animate until a Start
            // method runs.
            _InitializeCommandManager();

            PanelMode = DETECTION_MODE.SEARCHING;
        }

        /// <summary>
        /// The list is owner-drawn, so nothing shows until the renderer draws its items.
        /// </summary>
        private void _Initialize()
        {
            ListBox_DetectedAGMs.DrawItem += new DrawItemEventHandler(listboxRenderer.ListBox_Custom_DrawItem);
        }

        private void _InitializeCommandManager()
        {
            cmdMgr = new WelreRex.Commands.CommandManager();
            // Each command is tied to its UI items through CommandInstances, so the Select All
            // check box and the Select All menu item share one command and one Checked state.
            cmdMgr.Commands.Add(new WelreRex.Commands.Command("SelectAllAGMs",
                new WelreRex.Commands.Command.ExecuteHandler(SelectAllAGMsHandler),
                new WelreRex.Commands.Command.UpdateHandler(UpdateSelectAllAGMsHandler)));
            cmdMgr.Commands["SelectAllAGMs"].CommandInstances.Add(new object[] { Checkbox_SelectAllAGMs, ContextMenuItem_SelectAllAGMs });
            cmdMgr.Commands.Add(new WelreRex.Commands.Command("ClearAGMSelections",
                new WelreRex.Commands.Command.ExecuteHandler(ClearAGMSelectionsHandler),
                new WelreRex.Commands.Command.UpdateHandler(UpdateClearAGMSelectionsHandler)));
            cmdMgr.Commands["ClearAGMSelections"].CommandInstances.Add(new object[] { ContextMenuItem_ClearAGMSelections });
            cmdMgr.Commands.Add(new WelreRex.Commands.Command("ForgetAGMs",
                new WelreRex.Commands.Command.ExecuteHandler(ForgetAGMSelectionsHandler),
                new WelreRex.Commands.Command.UpdateHandler(UpdateForgetAGMSelectionsHandler)));
            cmdMgr.Commands["ForgetAGMs"].CommandInstances.Add(new object[] { ContextMenuItem_ForgetAGMs });
        }

        public void SelectAllAGMsHandler(WelreRex.Commands.Command cmd)
        {
            // Acts as a toggle: Checked is kept true by UpdateSelectAllAGMsHandler only while
            // every item is selected, so a second use of Select All clears the selection.
            if (!cmd.Checked)
            {
                for (int i = 0; i < ListBox_DetectedAGMs.Items.Count; i++)
                {
                    ListBox_DetectedAGMs.SetSelected(i, true);
                }
            }
            else
            {
                ClearAGMSelectionsHandler(cmd);
            }
        }
        public void UpdateSelectAllAGMsHandler(WelreRex.Commands.Command cmd)
        {
            // With an empty list, the command is disabled and unchecked, so Select All cannot show
            // as checked for zero items.
            if (ListBox_DetectedAGMs.Items.Count == 0)
            {
                cmd.Enabled = false;
                cmd.Checked = false;
            }
            else
            {
                cmd.Enabled = true;
                // See if all entries are already checked
                cmd.Checked = ListBox_DetectedAGMs.SelectedIndices.Count == ListBox_DetectedAGMs.Items.Count;
            }
        }
        public void ClearAGMSelectionsHandler(WelreRex.Commands.Command cmd)
        {
            for (int i = 0; i < ListBox_DetectedAGMs.Items.Count; i++)
            {
                ListBox_DetectedAGMs.SetSelected(i, false);
            }
        }
        public void UpdateClearAGMSelectionsHandler(WelreRex.Commands.Command cmd)
        {
            cmd.Enabled = ListBox_DetectedAGMs.SelectedIndices.Count > 0;
        }

        public void ForgetAGMSelectionsHandler(WelreRex.Commands.Command cmd)
        {
            // Raised before any items are removed, so subscribers can still read the units in
            // SelectedItems.
            if (ForgetAGMs != null)
            {
                ForgetAGMs(this);
            }

            // The selection is copied first, because removing items changes SelectedItems while it
            // is being enumerated.
            List<AGMInfo> selected = new List<AGMInfo>();
            foreach (object o in ListBox_DetectedAGMs.SelectedItems)
            {
                selected.Add((AGMInfo)o);
            }
            foreach (AGMInfo info in selected)
            {
                RemoveAGMFromListBox(info);
            }
        }
        public void UpdateForgetAGMSelectionsHandler(WelreRex.Commands.Command cmd)
        {
            cmd.Enabled = ListBox_DetectedAGMs.SelectedIndices.Count > 0;
        }

        private void _UpdateUI()
        {
            // Searching mode shows only the spinner and its label, and done mode shows only the
            // hints and the Select All box.
            Label_Searching.Visible = (PanelMode == DETECTION_MODE.SEARCHING);
            Image_Refreshing.Visible = (PanelMode == DETECTION_MODE.SEARCHING);

            Label_Selection2.Visible = (PanelMode == DETECTION_MODE.DONE_SEARCHING);
            Label_Selection3.Visible = (PanelMode == DETECTION_MODE.DONE_SEARCHING);
            Checkbox_SelectAllAGMs.Visible = (PanelMode == DETECTION_MODE.DONE_SEARCHING);

            ContextMenuItem_Line1.Visible = _rememberAGMs;
            ContextMenuItem_ForgetAGMs.Visible = _rememberAGMs;
        }

        private void _UpdateControlColors()
        {
            if (_currentTheme == null) return;

            Utility.SetupThemeForInfragisticsControls(this);
        }
        private void Timer_AGMDetection_Tick(object sender, EventArgs e)
        {
            // Tag holds the next frame index; it begins as the string "0" from the designer and
            // later holds a number, and Convert.ToUInt16 accepts both.
            UInt16 image_index = Convert.ToUInt16(Timer_AGMDetection.Tag);
            int numimages = 0;
            // The theme name picks the image set; a null theme or any other name uses the Earth
            // set.
            if (_currentTheme != null && _currentTheme.Name == "Fire")
            {
                Image_Refreshing.Image = ImageList_Timer_Fire.Images[image_index];
                numimages = ImageList_Timer_Fire.Images.Count;
            }
            else if (_currentTheme != null && (_currentTheme.Name == "Air" || _currentTheme.Name == "Water"))
            {
                Image_Refreshing.Image = ImageList_Timer_Air_Water.Images[image_index];
                numimages = ImageList_Timer_Air_Water.Images.Count;
            }
            else
            {
                Image_Refreshing.Image = ImageList_Timer_Earth.Images[image_index];
                numimages = ImageList_Timer_Earth.Images.Count;
            }
            // The index wraps at the end of the set: with eight images, index 7 is shown and then
            // stored as 0.
            image_index++;
            if (image_index == numimages) image_index = 0;
            Timer_AGMDetection.Tag = image_index;
        }

        /// <summary>
        /// Gets or sets the maximum number of selected items in the DetectedAGMs listbox.
        /// </summary>
        /// <remarks>
        /// Clients must add event handlers to update the SelectedAGMs display. 
        /// </remarks>
        public int MaxSelectedItems
        {
            get { return _MaxSelectedItems; }
            set
            {
                // Negative values are ignored and the old limit stays. A value of 1 switches the
                // list to single selection. A value of 0 keeps multi-selection, but the selection
                // handler then trims every pick away.
                if (value < 0)
                    return;
                _MaxSelectedItems = value;
                if (_MaxSelectedItems == 1)
                {
                    ListBox_DetectedAGMs.SelectionMode = SelectionMode.One;
                }
                else
                {
                    ListBox_DetectedAGMs.SelectionMode = SelectionMode.MultiExtended;
                }
            }
        }

        /// <summary>
        /// If client requests a maximum selection number, allow control clicking but ensure the # selections
        ///  is equal to or less than the max.
        ///  </summary>
        private void ListBox_DetectedAGMs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // max never exceeds the current count, so the loop runs only when the limit is below
            // the count. For example, with a limit of 2 and three selected indices, the third
            // entry of SelectedIndices is removed, leaving two.
            int max = Math.Min(MaxSelectedItems, ListBox_DetectedAGMs.SelectedIndices.Count);
            while (max < ListBox_DetectedAGMs.SelectedIndices.Count)
                ListBox_DetectedAGMs.SelectedIndices.Remove(ListBox_DetectedAGMs.SelectedIndices[max]);
            Label_SelectedAGMs.Text = "# AGMs Selected: " + ListBox_DetectedAGMs.SelectedItems.Count.ToString();

            if (SelectionChanged != null)
                SelectionChanged(this);
        }

        public delegate void EmptyInvoke();
        public void StartAGMDetection()
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks until the UI thread has run the call, so the timer and controls
                // are only touched on that thread.
                this.Invoke(new EmptyInvoke(StartAGMDetection));
                return;
            }
            Timer_AGMDetection.Enabled = true;
            base.Cursor = Cursors.WaitCursor;
            PanelMode = DETECTION_MODE.SEARCHING;
            _UpdateUI();
        }

        public void StopAGMDetection()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EmptyInvoke(StopAGMDetection));
                return;
            }
            Timer_AGMDetection.Enabled = false;
            // Resetting the index and then ticking once shows the first frame and leaves Tag at 1.
            Timer_AGMDetection.Tag = 0;
            Timer_AGMDetection_Tick(this, null);
            base.Cursor = Cursors.Default;
            PanelMode = DETECTION_MODE.DONE_SEARCHING;
            _UpdateUI();

            // Only this method raises DiscoveryFinished; StopAGMSearch does not.
            if (DiscoveryFinished != null)
                DiscoveryFinished(this);
        }

        public delegate void AGMInvoke(AGMInfo agm);
        public void AddAGMToListBox(AGMInfo agm)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new AGMInvoke(AddAGMToListBox), agm);
                return;
            }

            // The check keeps a repeat add from subscribing the handler twice.
            if (!_agms.Contains(agm))
            {
                _agms.Add(agm);
				agm.AGMInfoChanged += new AGMEventHandler(agm_AGMInfoChanged);
            }

            // The filter is a case-insensitive prefix test done by upper-casing both sides; a unit
            // that fails it stays tracked in _agms but is not listed.
            if (CheckBox_FilterAGMs.Checked && !(agm.AGMName.ToUpper().StartsWith(textBox_PreFilter.Text.ToUpper())))
            {
                return;
            }

            ListBox_DetectedAGMs.Items.Add(agm);
        }

        public void RemoveAGMFromListBox(AGMInfo agm)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new AGMInvoke(RemoveAGMFromListBox), agm);
                return;
            }

            // The list removal happens whether or not the unit is tracked. Unsubscribing with a
            // new delegate works because delegates for the same method on the same target compare
            // equal.
            ListBox_DetectedAGMs.Items.Remove(agm);
            if (_agms.Contains(agm))
            {
                _agms.Remove(agm);
				agm.AGMInfoChanged -= new AGMEventHandler(agm_AGMInfoChanged);
            }
        }

		private void agm_AGMInfoChanged(object sender)
		{
			RefreshAGM((AGMInfo)sender);
		}

        /// <summary>
        /// Adds a tracked unit only if it is not listed yet and passes the filter when the filter
        /// is on; listed or unknown units are left as they are. Invoke is used because
        /// AGMInfoChanged may be raised off the UI thread, while the UI thread changes _agms.
        /// </summary>
        public void RefreshAGM(AGMInfo agm)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new AGMInvoke(RefreshAGM), agm);
                return;
            }
            foreach (AGMInfo a in _agms)
            {
                if (a == agm)
                {
                    if (!CheckBox_FilterAGMs.Checked && !ListBox_DetectedAGMs.Items.Contains(a))
                    {
                        // The code is already on the UI thread here, so Invoke runs
                        // AddAGMToListBox at once; the unit is already in _agms, so only the list
                        // box changes.
                        this.Invoke(new AGMInvoke(AddAGMToListBox), a);
                        return;
                    }
                    else if (CheckBox_FilterAGMs.Checked && !ListBox_DetectedAGMs.Items.Contains(a))
                    {
                        if (!(agm.AGMName.ToUpper().StartsWith(textBox_PreFilter.Text.ToUpper())))
                        {
                            return;
                        }
                        this.Invoke(new AGMInvoke(AddAGMToListBox), a);
                        return;
                    }
                    break;
                }
            }
        }

        public void SelectAGM(AGMInfo agm)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new AGMInvoke(SelectAGM), agm);
                return;
            }
            // Setting SelectedItem goes through the selection handler, which updates the count
            // label and raises SelectionChanged.
            ListBox_DetectedAGMs.SelectedItem = agm;
        }

        public delegate void CursorInvoke(Cursor c);
        public void ChangeCursor(Cursor c)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new CursorInvoke(ChangeCursor), c);
                return;
            }
            base.Cursor = c;
        }

        /// <summary>
        /// Unlike StartAGMDetection, this does not marshal to the UI thread, so it must be called
        /// from that thread.
        /// </summary>
        public void StartAGMSearch()
        {
            Timer_AGMDetection.Enabled = true;
            base.Cursor = Cursors.WaitCursor;
            PanelMode = DETECTION_MODE.SEARCHING;
            _UpdateUI();
        }

        /// <summary>
        /// Same steps as StopAGMDetection but without Invoke and without raising DiscoveryFinished;
        /// it must be called on the UI thread.
        /// </summary>
        public void StopAGMSearch()
        {
            Timer_AGMDetection.Enabled = false;
            Timer_AGMDetection.Tag = 0;
            Timer_AGMDetection_Tick(this, null);
            base.Cursor = Cursors.Default;
            PanelMode = DETECTION_MODE.DONE_SEARCHING;
            _UpdateUI();
        }

        private void _FilterList()
        {
            // Look for all things that begin with the text in PreFilter
            ListBox_DetectedAGMs.Items.Clear();
            // Rebuilding from _agms drops the current selection. An empty prefix matches every
            // name, because StartsWith with an empty string is true.
            foreach (AGMInfo agm in _agms)
            {
                if (!CheckBox_FilterAGMs.Checked
                    || agm.AGMName.ToUpper().StartsWith(textBox_PreFilter.Text.ToUpper()))
                {
                    ListBox_DetectedAGMs.Items.Add(agm);
                }
            }
        }
        private void textBox_PreFilter_TextChanged(object sender, EventArgs e)
        {
            _FilterList();
        }

        private void CheckBox_FilterAGMs_CheckedChanged(object sender, EventArgs e)
        {
            // The prefix box is editable only while filtering is on; the list is rebuilt either
            // way, so unchecking shows every tracked unit.
            textBox_PreFilter.Enabled = CheckBox_FilterAGMs.Checked;
            textBox_PreFilter.ReadOnly = !CheckBox_FilterAGMs.Checked;
            _FilterList();
        }

        private void Button_ChoosePort_Click(object sender, EventArgs e)
        {
            // The button starts hidden in the designer, and this needs agmManager to have been
            // set.
            this.agmManager.UserChooseAGM();
        }
    }
}
