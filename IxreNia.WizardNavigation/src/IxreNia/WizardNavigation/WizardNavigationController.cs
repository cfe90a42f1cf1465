/*
 * Provides a base class for wizard-style dialogs that switches between a list of UserControl panes
 * hosted in one parent control. Subclasses add panes in _SetupController, and the order they are
 * added in sets the navigation order. NextPane, PrevPane, JumpToPane and the currentPane setter
 * each choose a target index in nextPaneIndex and then call _UpdateUI. _UpdateUI shows only the
 * target pane, commits it as currentPaneIndex and works out the Next and Prev button states.
 * Button states are stored in public fields and raised as events, so the hosting form can mirror
 * them on its own buttons without the controller knowing those buttons.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace IxreNia.WizardNavigation
{
    /// <summary>
    /// Inside this namespace, the simple name EventHandler resolves to this one-argument delegate
    /// rather than System.EventHandler.
    /// </summary>
    public delegate void EventHandler(object sender);
    public delegate void StringEventHandler(object sender, string s);

    /// <summary>
    /// StartWizard must be called after construction to show the first pane, because the
    /// constructor only registers panes.
    /// </summary>
    public abstract class WizardNavigationController
    {
        #region Enums and Delegates

        #region Delegates
        public delegate void UpdateNextHandler( bool visible, bool enabled );
        public delegate void UpdatePrevHandler( bool visible, bool enabled );
        public delegate void WizardDoneHandler();
        public delegate void RequestEventHandler( DialogResult res );
        public delegate void UpdateCancelHandler( bool visible, bool enabled );
        public delegate void UpdateRefreshHandler( bool visible, bool enabled );
        public delegate void UpdateStringHandler( string s );
        #endregion

        #endregion

        #region Events
        public event UpdateNextHandler UpdateNext;
        public event UpdateStringHandler UpdateNextText;
        public event UpdatePrevHandler UpdatePrev;
        public event UpdateCancelHandler UpdateCancel;
        public event UpdateRefreshHandler UpdateRefresh;
        public event RequestEventHandler RequestFormClose;
        public event WizardDoneHandler WizardDone;
        public event StringEventHandler ChangeNextText;
        /// <summary>
        /// Raises ChangeNextText with this controller as sender, and does nothing when no handler
        /// is attached.
        /// </summary>
        public void _ChangeNextText( string s )
        {
            if(ChangeNextText != null)
            {
                ChangeNextText( this, s );
            }
        }
        #endregion

        #region Variables 
        protected Control paneParent;
        protected bool _IsWizardDone;

        /// <summary>
        /// These public flags hold the last state pushed through the Update*State methods and start
        /// as true, so they read as visible and enabled until a state method runs.
        /// </summary>
        public bool NextEnabled = true;
        public bool NextVisible = true;
        public bool PrevEnabled = true;
        public bool PrevVisible = true;
        public bool CancelEnabled = true;
        public bool CancelVisible = true;
        public bool RefreshEnabled = true;
        public bool RefreshVisible = true;
        #endregion

        #region Internal Variables/Indexing Stuff
        /* Indexing stuff. i.e. here is where we figure out what pane we are working with and switching between 
        */
        protected List<UserControl> navigationPanes = new List<UserControl>();
        /// <summary>
        /// A value of -1 means no pane has been shown yet, and StartWizard resets it to -1 so
        /// NextPane lands on index 0.
        /// </summary>
        protected int currentPaneIndex = -1; // this is where we are at, the selected pane
        /// <summary>
        /// This index only lives for one _UpdateUI call, which resets it to -1 at the end.
        /// </summary>
        protected int nextPaneIndex = -1; // this is where we are going
        #endregion

        #region constructor
        public WizardNavigationController( Control parent )
        {

            this.paneParent = parent;
            // This abstract call runs during base construction, before any derived constructor
            // body, so _SetupController cannot rely on state set there.
            _SetupController();
            
        }
        #endregion

        protected abstract void _SetupController(); // add the panes here

        #region Pane Access Methods

        #region Pane Stuff
        public UserControl currentPane 
        { 
            get
            {
                // An index of -1, or one left past the end after _RemovePane, yields null instead
                // of throwing.
                if(currentPaneIndex < 0 || currentPaneIndex > this.navigationPanes.Count-1)
                {
                    return null;
                }
                else
                {
                    return navigationPanes[currentPaneIndex];
                }
            }
            set
            {
                // A pane not in the list gives -1, and then the assignment is silently ignored
                // without touching the UI.
                int index = GetIndexOfPane(value);
                if(index >= 0)
                {
                    this.nextPaneIndex = index;
                    _UpdateUI();
                }
            }
        }

        public int lastPaneIndex 
        { 
            get
            {
                // With no panes this is -1.
                return navigationPanes.Count-1;
            }
        }

        public int GetIndexOfPane(UserControl pane)
        {
            int index = -1;
            if(this.navigationPanes.Contains(pane))
            {
                index = this.navigationPanes.IndexOf(pane);
            }
            return index;
        }
        
        #endregion

        #region State Access

        public bool IsWizardDone
        {
            get
            {
                return _IsWizardDone;
            }
            set
            {
                _IsWizardDone = value;
            }
        }
        #endregion Access


        #endregion


        #region Pane Navigation Methods

        protected void _AddPane(UserControl pane)
        {
            // The parent is assigned even when paneParent is null, but sizing to ClientSize needs
            // a non-null parent.
            pane.Parent = paneParent;
            if(paneParent != null)
            {
                pane.Size = paneParent.ClientSize;
            }
            // Anchoring all four sides makes the pane stretch with the parent after this initial
            // sizing.
            pane.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top);
            navigationPanes.Add(pane);
        }
        protected void _RemovePane(UserControl pane)
        {
            // Indices are not adjusted, so currentPaneIndex can end up pointing at a different
            // pane or past the end.
            navigationPanes.Remove(pane);
        }

        public virtual void NextPane()
        {
            // With three panes, lastPaneIndex is 2: from index 1 the target is 2, and from index 2
            // the target stays 2, so the last pane is simply re-shown.
            if(currentPaneIndex != lastPaneIndex)
            {
                nextPaneIndex = currentPaneIndex+1;
            }
            else nextPaneIndex = currentPaneIndex;
            this._UpdateUI(); // Which will do all the hard stuff
            // generally you will be overloading it here and then calling base.NextPane(); at the end
        }

        public virtual void PrevPane()
        {
            // At index 0 the target stays 0. From the initial -1 the target becomes -2, which
            // _UpdateUI treats as out of range, so every pane is hidden.
            if(currentPaneIndex != 0)
            {
                nextPaneIndex = currentPaneIndex - 1;
            }
            else nextPaneIndex = currentPaneIndex;
            _UpdateUI();
        }

        public virtual void JumpToPane(UserControl pane)
        {
            // IndexOf returns -1 for an unknown pane, so _UpdateUI hides every pane and leaves
            // currentPaneIndex unchanged.
            nextPaneIndex = navigationPanes.IndexOf(pane);
            _UpdateUI();
        }

        public virtual void Cancel() 
        {
            StopWizard();
        }

        public virtual void Refresh() {}
        #endregion
        #region private UI Funcs
        protected virtual void _UpdateUI()
        {
            // base._UpdateUI should always be called after anything you do, so things appear correctly
                // show hide panes
            #region pane visibility
            for(int i=0;i<navigationPanes.Count;i++)
            {
                // Visibility follows nextPaneIndex and not currentPaneIndex, so calling _UpdateUI
                // without first setting a target hides all panes.
                navigationPanes[i].Visible = (i == nextPaneIndex);
            }
            if(nextPaneIndex >= 0 && nextPaneIndex < navigationPanes.Count)
            {
                navigationPanes[nextPaneIndex].BringToFront();
                // The current index only changes for an in-range target.
                currentPaneIndex = nextPaneIndex;
            }
            #endregion
                // handle panel updating (next, prev)
            #region Update UI
            if(currentPaneIndex == (navigationPanes.Count-1))
            {
                // On the last pane Next stays visible but is disabled, and on every other pane it
                // is enabled.
                this.UpdateNextState(true,false);
            }
            else
            {
                this.UpdateNextState(true,true);
            }
            // Prev is shown and enabled from index 1 up to the last pane and hidden at 0 or -1. An
            // index past the end matches neither branch, so Prev keeps its previous state.
            if(currentPaneIndex <= (navigationPanes.Count-1) && currentPaneIndex > 0)
            {
                this.UpdatePrevState(true,true);
            }else if(currentPaneIndex <= 0)
            {
                UpdatePrevState(false,false);
            }
            #endregion 

            // Clearing the target forces every navigation call to choose a new one before the next
            // update.
            this.nextPaneIndex = -1;
        
        }


        protected void UpdateNextState(bool visible, bool enabled)
        {
            this.NextEnabled = enabled;
            this.NextVisible = visible;
            if(UpdateNext != null)
            {
                UpdateNext(visible,enabled);
            }
        }
        /// <summary>
        /// Does the same as the two-argument overload and also raises UpdateNextText with the given
        /// caption.
        /// </summary>
        protected void UpdateNextState(bool visible, bool enabled, string text)
        {
            this.NextEnabled = enabled;
            this.NextVisible = visible;
            if(UpdateNext != null)
            {
                UpdateNext(visible,enabled);
            }
            if(this.UpdateNextText != null)
            {
                UpdateNextText(text);
            }
            
        }
        protected void UpdatePrevState(bool visible, bool enabled)
        {
            this.PrevEnabled = enabled;
            this.PrevVisible = visible;
            if(UpdatePrev != null)
            {
                UpdatePrev(visible,enabled);
            }
        }
        protected void UpdateCancelState(bool visible, bool enabled)
        {
            this.CancelEnabled = enabled;
            this.CancelVisible = visible;
            if(UpdateCancel != null)
            {
                UpdateCancel(visible, enabled);
            }
        }
        protected void UpdateRefreshState(bool visible, bool enabled)
        {
            this.RefreshEnabled = enabled;
            this.RefreshVisible = visible;
            if(UpdateRefresh != null)
            {
                UpdateRefresh(visible, enabled);
            }
        }

        /// <summary>
        /// Asks the host form to close with the given result; the controller does not close any
        /// form itself.
        /// </summary>
        protected virtual void RequestCloseControllerForm(DialogResult res)
        {
            if(RequestFormClose != null)
            {
                RequestFormClose(res);
            }
        }
        protected void WizardIsDone()
        {
            // The flag is set before WizardDone fires, so handlers already see IsWizardDone as
            // true.
            this.IsWizardDone = true;
            if(WizardDone != null)
            {
                WizardDone();
            }
        }

        #endregion

        #region core wizard stuff
        #region stopping, starting, stuff
        /// <summary>
        /// Only hides the panes; it neither sets IsWizardDone nor raises any button or close
        /// events.
        /// </summary>
        public virtual void StopWizard() // make sure all childs know we're game over
        {
            foreach(UserControl pane in navigationPanes)
            {
                pane.Visible = false;
            }
        }

        public virtual void StartWizard()
        {
            IsWizardDone = false;
            // With no panes, only the done flag is reset and nothing is shown.
            if(navigationPanes.Count > 0)
            {
                currentPaneIndex = -1;
                this.NextPane();
            }
        }
        /// <summary>
        /// Empty hook for subclasses to release their own resources.
        /// </summary>
        public virtual void Cleanup() // if you need to cleanup your object specificly
        {

        }
        #endregion
        #endregion
    } // class WizardNavigationController
}
