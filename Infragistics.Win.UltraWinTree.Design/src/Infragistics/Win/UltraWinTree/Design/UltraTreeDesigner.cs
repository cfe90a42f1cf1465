#region Using directives

using System;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.Collections.Generic;

using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.Design;

#endregion // Using directives

namespace Infragistics.Win.UltraWinTree.Design
{
	/// <summary>
	/// Provides custom design-time behavior for the <see cref="Infragistics.Win.UltraWinTree.UltraTree"/> control.
	/// </summary>
	public class UltraTreeDesigner : Infragistics.Win.UltraControlDesigner
	{
		internal const string DESIGNER_REG_KEY = "Software\\Infragistics\\UltraWinTree";
		private bool verbsAdded = false;
		private System.ComponentModel.Design.DesignerVerb verbLoadSaveConfiguration;
		private System.ComponentModel.Design.DesignerVerb verbColumnSetDesigner;
		private System.ComponentModel.Design.DesignerActionListCollection actionLists;

		#region Base Class Overrides

		#region Verbs

		/// <summary>
		/// Gets the design-time actions verbs supported a component (overridden).
		/// </summary>
		public override System.ComponentModel.Design.DesignerVerbCollection Verbs
		{
			get
			{
				DesignerVerbCollection coll = base.Verbs;
			
				// Verbs are added to the base collection only once. The flag is set only when the
				// collection exists, so a null collection is tried again on the next get.
				if ( !verbsAdded)
				{
					if (null != coll) 
					{
						// Only an UltraTree gets the load/save and column-set layout verbs. Other
						// components still mark the verbs as added so the check is not repeated.
						if (this.Component is Infragistics.Win.UltraWinTree.UltraTree)
						{
							verbLoadSaveConfiguration = new DesignerVerb ( SR.GetString("DesigntimeVerbLoadSaveConfiguration"),  new EventHandler(this.LoadSaveConfiguration) );
							coll.Add( verbLoadSaveConfiguration );
						
							verbColumnSetDesigner = new DesignerVerb ( SR.GetString("DesigntimeVerbColumnSetLayoutDesigner"),  new EventHandler(this.OnColumnSetLayoutDesignerClick) );
							coll.Add( verbColumnSetDesigner );
						}
					

						verbsAdded = true;
					}
				}

				// The enabled state is refreshed on every get, because the Inherited status may
				// not be settled when the verb is first created.
				SetVerbsEnabledStatus( this.Component as UltraTree );

				return coll;
			}
		}

		#endregion //Verbs

		/// <summary>
		/// Initializes the designer with the specified component (overridden).
		/// </summary>
		/// <param name="component">The IComponent to associate the designer with</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize (component);

			UltraTree tree = component as UltraTree;
			// The tree is read with "as" here, so a non-tree component skips the event hookup
			// below.
			SetVerbsEnabledStatus( tree );

			if ( null != tree )
			{
                // Fire an event when data source is about to change, so we can prompt
                // the user whether to keep the columnsets or delete them.
                //
				((ITreeDesignInfo)tree).BeforeDataSourceChanged += new EventHandler(this.OnTreeBeforeDataSourceChanged);
			}
		}

		/// <summary>
		/// Releases the unmanaged resources used by the ComponentDesigner and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
            // Removing a fresh delegate for the same target and method detaches the handler
            // attached in Initialize. Without this, the tree would keep calling into a disposed
            // designer.
            if (this.Control is ITreeDesignInfo )
                ((ITreeDesignInfo)this.Control).BeforeDataSourceChanged -= new EventHandler(this.OnTreeBeforeDataSourceChanged);
            
            base.Dispose (disposing);
		}

		#region PostFilterProperties

		/// <summary>
		/// Called after the design time method, PostFilterProperties, finishes processing the set of properties for the designer's component. Allows the designer to modify the set of properties being exposed through the TypeDescriptor.
		/// </summary>
		/// <param name="properties">The properties dictionary</param>
		protected override void PostFilterProperties( System.Collections.IDictionary properties )
		{
			UltraTree tree = this.Component as UltraTree;

			bool hasDataSource = ( null != tree.DataSource );
            
            if ( hasDataSource )
			{
				// A bound tree gets its nodes from the data source, so Nodes is hidden from the
				// property grid while DataSource is set.
				properties.Remove("Nodes");
			}
			
			// Removal happens before the base call, so the base filtering works on the reduced
			// set.
			base.PostFilterProperties( properties );
		}

		#endregion // PostFilterProperties

		#endregion // Base Class Overrides

		private void LoadSaveConfiguration(object sender, EventArgs e)
		{
			try
			{
				// The tree is passed with "as", so a non-tree control gives the dialog null. Any
				// failure while building or showing the dialog is swallowed.
				using ( LoadSaveDialog dialog = new LoadSaveDialog( this.Control as UltraTree ) )
				{
					ShowDialog( dialog );
				}
			}
			catch( Exception )
			{
			}
		}

		#region OnColumnSetLayoutDesignerClick
		
		private void OnColumnSetLayoutDesignerClick(object sender, EventArgs e)
		{
			IDesignerHost designer_host = GetService(typeof(IDesignerHost)) as IDesignerHost;
			// No transaction is opened without a designer host. In that case no change
			// notifications are sent either, and the dialog's edits are applied directly.
			DesignerTransaction change_transation = null != designer_host ? designer_host.CreateTransaction(SR.GetString("UltraTreeDesignerTransaction_ModifyColumnsetLayout")) : null;
			IComponentChangeService comp_chg_service = null != change_transation ? GetService(typeof(IComponentChangeService)) as IComponentChangeService : null;
			DialogResult dlgres = DialogResult.None;

			try
			{
				if (null != comp_chg_service)
				{
					// The change notifications are raised inside the open transaction, before the
					// dialog opens, so the host records the tree as modified. Canceling the
					// transaction afterwards then rolls back whatever the dialog changed.
					comp_chg_service.OnComponentChanging(this.Control, null);
					comp_chg_service.OnComponentChanged(this.Control, null, null, null);
				}
			
				// Disposal ends the dialog before the transaction is committed or canceled, so the
				// dialog's result is known first.
				using ( ColumnSetDesignerDialog dialog = new ColumnSetDesignerDialog( this.Control as UltraTree ) )
				{
					 dlgres = ShowDialog( dialog );
				}

				if (null != change_transation)
				{
					// Any result other than OK, including Cancel and closing the window, discards
					// the edits made in the dialog.
					if (dlgres != DialogResult.OK)
						change_transation.Cancel();
					else
						change_transation.Commit();
				}
			}
			catch
			{
				// Any exception, including one thrown while the dialog is showing, cancels the
				// transaction so no partial column-set edit is left behind.
				if (null != change_transation)
					change_transation.Cancel();
			}
		}

		#endregion //OnColumnSetLayoutDesignerClick
		
		#region ShowDialog
		
		/// <summary>
		/// IUIService lets the designer environment parent and theme the dialog. Without it, the
		/// dialog is shown modally over the control.
		/// </summary>
		private DialogResult ShowDialog( Form frm )
		{
			IUIService iuiSvc = this.GetService( typeof( IUIService ) ) as IUIService;
			if (null != iuiSvc)
				return iuiSvc.ShowDialog( frm );

			return frm.ShowDialog( this.Control );
		}

		#endregion //ShowDialog
		
		private void SetVerbsEnabledStatus( UltraTree tree )
		{
			// When this runs before the Verbs getter has created the verb, as it can from
			// Initialize, it does nothing. The getter applies the status later.
			if (null == verbLoadSaveConfiguration)
				return;

			if ( null == tree )
				return;

			// Loading a saved layout over an inherited tree is not offered, because the inherited
			// settings come from the base form.
			verbLoadSaveConfiguration.Enabled = !this.Inherited;
		}

		/// <summary>
		/// Returns true as soon as the root set or any column set has a column that is not
		/// chaptered. An empty ColumnSets collection falls back to the root result alone.
		/// </summary>
		private bool HasAtLeastOneColumn( UltraTree tree )
		{
			if ( ColumnSetDesignerDialog.HasNonChapteredColumns( tree.ColumnSettings.RootColumnSet ) )
				return true;

			foreach ( UltraTreeColumnSet cs in tree.ColumnSettings.ColumnSets )
			{
				if ( ColumnSetDesignerDialog.HasNonChapteredColumns( cs ) )
					return true;
			}

			return false;
		}

        #region OnTreeBeforeDataSourceChanged

        private void OnTreeBeforeDataSourceChanged(object sender, EventArgs e)
        {
            UltraTree tree = this.Control as UltraTree;
            if (null != tree)
            {
			    // Prompt the user if any of the non-root columnsets have auto-generated
			    // columns to automatically delete these columnsets before changing the 
			    // data source, in a similar fashion to how data columns are automatically
			    // deleted when data source is changed at design time.
			    //
			    int numAutoGenColumnSets = 0;
			    foreach ( UltraTreeColumnSet colSet in tree.ColumnSettings.ColumnSets )
				    if ( colSet.IsAutoGenerated )
					    numAutoGenColumnSets++;

			    // We just need to check for numAutoGenColumnSets > 0 for checking
			    // if we need to prompt. Even root column set, if auto-generated 
			    // columns exist, those are destroyed when a new data source 
			    // is assigned.
			    //
			    if ( numAutoGenColumnSets > 0 )
			    {
				    IUIService uiService = this.GetService( typeof( System.Windows.Forms.Design.IUIService ) ) as System.Windows.Forms.Design.IUIService;
				    // The IDE's dialog owner is preferred so the message box is modal to the
				    // designer window. The control itself is the fallback owner.
				    IWin32Window dialogOwner = null == uiService ? this.Control : uiService.GetDialogOwnerWindow( );

				    string message = SR.GetString( "UltraTreeDesigner_ClearColumnsetsMessage" );
				    string caption = SR.GetString( "UltraTreeDesigner_ClearColumnsetsTitle" );
				    if ( DialogResult.Yes == MessageBox.Show( dialogOwner, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) )
				    {
					    // Remove the auto-generated columnsets.
					    //
					    ColumnSetsCollection colSets = tree.ColumnSettings.ColumnSets;
					    for ( int i = colSets.Count - 1; i >= 0; i-- )
						    if ( colSets[i].IsAutoGenerated )
							    colSets.RemoveAt( i );					
				    }
			    }
            }
        }

        #endregion // OnTreeBeforeDataSourceChanged
        
        #region Action Lists

        #region ActionLists Override

        /// <summary>
        /// Gets the designer action lists supported by the control.
        /// </summary>
        public override System.ComponentModel.Design.DesignerActionListCollection ActionLists
        {
            get
            {
                // The list is built once and cached. The items themselves are rebuilt by
                // CreateActionItems, so the EditNodes item still tracks the current DataSource.
                if (this.actionLists == null)
                {
                    this.actionLists = new DesignerActionListCollection();
                    this.actionLists.Add(new UltraTreeDesigner.UltraTreeActionList(this.Control as UltraTree));
                }
                return this.actionLists;
            }
        }

        #endregion // ActionLists Override

        #region UltraTreeActionList Class

        /// <summary>
        /// Provides the design-time actions to be exposed for a <see cref="UltraTree"/> control.
        /// </summary>
        public class UltraTreeActionList : UltraActionListBase<UltraTree>
        {
            #region Constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="UltraTreeActionList"/> class.
            /// </summary>
            /// <param name="product">The <see cref="UltraTree"/> instance for which to create the actions.</param>
            public UltraTreeActionList(UltraTree product)
                : base(product)
            {
            }
            #endregion Constructor

            #region CreateActionItems

            /// <summary>
            /// Creates and returns the design-time action items for the control.
            /// </summary>
            /// <param name="actionItems">Indicates the designer returning the action items.</param>
            protected override void CreateActionItems(DesignerActionItemCollection actionItems)
			{
				actionItems.Add( new DesignerActionPropertyItem("DataSource", SR.GetString("UltraTreeActionList_P_DataSource_DisplayName"), this.GetCategory("DataSource"), this.GetDescription("DataSource")));
				actionItems.Add( new DesignerActionPropertyItem("DataMember", SR.GetString("UltraTreeActionList_P_DataMember_DisplayName"), this.GetCategory("DataMember"), this.GetDescription("DataMember")));
				actionItems.Add( new DesignerActionPropertyItem("Dock", SR.GetString("UltraTreeActionList_P_Dock_DisplayName"), this.GetCategory("Dock"), this.GetDescription("Dock")));
				actionItems.Add( new DesignerActionPropertyItem("ViewStyle", SR.GetString("UltraTreeActionList_P_ViewStyle_DisplayName"), this.GetCategory("ViewStyle"), this.GetDescription("ViewStyle")));
				actionItems.Add( new DesignerActionPropertyItem("NodeConnectorStyle", SR.GetString("UltraTreeActionList_P_NodeConnectorStyle_DisplayName"), this.GetCategory("NodeConnectorStyle"), this.GetDescription("NodeConnectorStyle")));
				// Matches the property filter: the nodes editor is offered only when the tree is
				// unbound.
				if (null == this.Product.DataSource)
				{
					actionItems.Add( new DesignerActionMethodItem(this, "EditNodes", SR.GetString("UltraTreeActionList_M_EditNodes_DisplayName"), this.GetCategory("Nodes"), SR.GetString("UltraTreeActionList_M_EditNodes_Description")));
				}
				actionItems.Add( new DesignerActionMethodItem(this, "EditColumnSets", SR.GetString("UltraTreeActionList_M_EditColumnSets_DisplayName"), this.GetCategory("ColumnSettings"), SR.GetString("UltraTreeActionList_M_EditColumnSets_Description")));
            }

            #endregion // CreateActionItems

            #region Properties

            /// <summary>
            /// Gets or sets the <see cref="UltraTree"/>'s DataSource.
            /// </summary>
            [AttributeProvider(typeof(IListSource))]
            public object DataSource
            {
                get { return this.GetReferenceTypeValue<object>("DataSource"); }
                set { this.SetValue("DataSource", value, true); }
            }

            /// <summary>
            /// Gets or sets the <see cref="UltraTree"/>'s DataMember.
            /// </summary>
			[Editor("System.Windows.Forms.Design.DataMemberListEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
            public string DataMember
            {
                get { return this.GetReferenceTypeValue<string>("DataMember"); }
                set { this.SetValue("DataMember", value); }
            }

            /// <summary>
            /// Gets or sets the <see cref="UltraTree"/>'s Dock property.
            /// </summary>
			public System.Windows.Forms.DockStyle Dock
            {
                get { return this.GetValueTypeValue<System.Windows.Forms.DockStyle>("Dock"); }
                set { this.SetValue("Dock", value); }
            }

			/// <summary>
            /// Gets or sets the <see cref="UltraTree"/>'s ViewStyle.
            /// </summary>
			public Infragistics.Win.UltraWinTree.ViewStyle ViewStyle
            {
                get { return this.GetValueTypeValue<Infragistics.Win.UltraWinTree.ViewStyle>("ViewStyle"); }
                set { this.SetValue("ViewStyle", value); }
            }

			/// <summary>
            /// Gets or sets the <see cref="UltraTree"/>'s NodeConnectorStyle.
            /// </summary>
			public Infragistics.Win.UltraWinTree.NodeConnectorStyle NodeConnectorStyle
            {
                get { return this.GetValueTypeValue<Infragistics.Win.UltraWinTree.NodeConnectorStyle>("NodeConnectorStyle"); }
                set { this.SetValue("NodeConnectorStyle", value); }
            }

            #endregion // Properties

            #region Methods

            /// <summary>
            /// Invokes the Nodes Editor.
            /// </summary>
            public void EditNodes()
            {
                this.ShowUITypeEditor("Nodes");
            }

            /// <summary>
            /// Invokes the Columnset Editor.
            /// </summary>
            public void EditColumnSets()
            {
                this.ShowUITypeEditor("ColumnSettings_ColumnSets");
            }

            #endregion
        }

        #endregion // UltraTreeActionList Class

        #endregion // Action Lists
		
		#region InitializeNewComponent

		/// <summary>
		/// Invoked when a new component is created and is being initialized.
		/// </summary>
		/// <param name="defaultValues">An IDictionary containing the default values for the control.</param>
		public override void InitializeNewComponent(System.Collections.IDictionary defaultValues)
		{
			base.InitializeNewComponent(defaultValues);
		}

		#endregion // InitializeNewComponent
    }

    /// <summary>
	/// Event handler for the <see cref="ColumnSelected"/> event.
	/// </summary>
	internal delegate void ColumnSelectedEventHandler( object sender, ColumnSelectedEventArgs e );

	/// <summary>
	/// Event handler for the <see cref="InitializeDragCursor"/> event.
	/// </summary>
	internal delegate void InitializeDragCursorEventHandler( object sender, InitializeDragCursorEventArgs e );
}
