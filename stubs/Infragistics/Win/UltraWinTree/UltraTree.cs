// Stand-in for the commercial WinForms control suite's tree control, on a System.Windows.Forms.TreeView with
// drawn node text, written from the callers in this repo.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// A tree of UltraTreeNode. Node text is drawn with, in order of precedence: the selected or hot-tracking
    /// appearance of the tree's Override, the node's own Override.NodeAppearance, the tree's
    /// Override.NodeAppearance, then the tree's Appearance. AfterSelect reports the newly selected node.
    /// Bound to a DataSource, the tree shows a node per row (the text of its first field, and the rows of its
    /// child lists below it) and makes an auto-generated column set per list.
    /// </summary>
    [Designer("Infragistics.Win.UltraWinTree.Design.UltraTreeDesigner, Infragistics.Win.UltraWinTree.Design")]
    public class UltraTree : Control, ISupportInitialize, ITreeDesignInfo
    {
        #region Private Data

        private readonly TreeView _treeView;
        private readonly TreeNodesCollection _nodes;
        private readonly Override _override;
        private Infragistics.Win.Appearance _appearance;
        private readonly ColumnSettings _columnSettings = new ColumnSettings();
        private object _dataSource;
        private string _dataMember = "";
        private ViewStyle _viewStyle = ViewStyle.Standard;
        private NodeConnectorStyle _nodeConnectorStyle = NodeConnectorStyle.Dotted;
        private bool _initializing;
        private bool _bound;

        #endregion

        #region Events

        public event AfterNodeSelectEventHandler AfterSelect;

        private EventHandler _beforeDataSourceChanged;

        event EventHandler ITreeDesignInfo.BeforeDataSourceChanged
        {
            add { _beforeDataSourceChanged += value; }
            remove { _beforeDataSourceChanged -= value; }
        }

        #endregion

        #region Constructor

        public UltraTree()
        {
            _treeView = new TreeView();
            _treeView.Dock = DockStyle.Fill;
            _treeView.HideSelection = false;
            _treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
            _treeView.DrawNode += new DrawTreeNodeEventHandler(OnDrawNode);
            _treeView.AfterSelect += new TreeViewEventHandler(OnTreeViewAfterSelect);
            _treeView.MouseMove += new MouseEventHandler(OnTreeViewMouseMove);
            Controls.Add(_treeView);

            _nodes = new TreeNodesCollection(_treeView.Nodes);
            _override = new Override(delegate { ApplyOverride(); });
            _appearance = Infragistics.Win.Appearance.Attach(null, null, OnAppearanceChanged);
        }

        #endregion

        #region Properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeNodesCollection Nodes
        {
            get { return _nodes; }
        }

        public Infragistics.Win.Appearance Appearance
        {
            get { return _appearance; }
            set { _appearance = Infragistics.Win.Appearance.Attach(_appearance, value, OnAppearanceChanged); OnAppearanceChanged(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Settings for every node of the tree.
        /// </summary>
        [Browsable(false)]
        public Override Override
        {
            get { return _override; }
        }

        /// <summary>
        /// The list, or the source of lists (with DataMember), the nodes come from.
        /// </summary>
        [AttributeProvider(typeof(IListSource))]
        [DefaultValue(null)]
        [Category("Data")]
        [Description("The data source whose rows the tree shows as nodes.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                if (value == _dataSource)
                {
                    return;
                }
                if (_beforeDataSourceChanged != null)
                {
                    _beforeDataSourceChanged(this, EventArgs.Empty);
                }
                _dataSource = value;
                Bind();
            }
        }

        [Editor("System.Windows.Forms.Design.DataMemberListEditor, System.Design", typeof(UITypeEditor))]
        [DefaultValue("")]
        [Category("Data")]
        [Description("The list of the data source the tree shows.")]
        public string DataMember
        {
            get { return _dataMember; }
            set
            {
                _dataMember = value ?? "";
                Bind();
            }
        }

        [Category("Data")]
        [Description("The column sets of the bound lists.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColumnSettings ColumnSettings
        {
            get { return _columnSettings; }
        }

        [DefaultValue(ViewStyle.Standard)]
        [Category("Appearance")]
        [Description("How the tree shows its nodes.")]
        public ViewStyle ViewStyle
        {
            get { return _viewStyle; }
            // In this stub ViewStyle is only stored and has no effect on how the nodes are shown,
            // unlike the real control, where changing the view style changes how the tree lays out
            // its nodes.
            set { _viewStyle = value; }
        }

        [DefaultValue(NodeConnectorStyle.Dotted)]
        [Category("Appearance")]
        [Description("The lines that join nodes to their parents.")]
        public NodeConnectorStyle NodeConnectorStyle
        {
            get { return _nodeConnectorStyle; }
            set
            {
                _nodeConnectorStyle = value;
                // This stub honours only None, by hiding the TreeView's lines; every other style
                // shows the TreeView's own lines. The real control draws the connectors in the
                // chosen style.
                _treeView.ShowLines = (value != NodeConnectorStyle.None);
            }
        }

        #endregion

        #region ISupportInitialize

        public void BeginInit()
        {
            _initializing = true;
            _treeView.BeginUpdate();
        }

        public void EndInit()
        {
            _initializing = false;
            Bind();
            _treeView.EndUpdate();
        }

        #endregion

        #region Data Binding

        /// <summary>
        /// Rebuilds the nodes from the data source. Nodes added by code stay while no data source is or was set.
        /// </summary>
        private void Bind()
        {
            if (_initializing || (_dataSource == null && !_bound))
            {
                return;
            }
            _treeView.BeginUpdate();
            try
            {
                _nodes.Clear();
                _bound = (_dataSource != null);
                if (_bound)
                {
                    object list = ListBindingHelper.GetList(_dataSource, _dataMember);
                    string key = _dataMember.Length > 0 ? _dataMember : ListBindingHelper.GetListName(list, null);
                    AddRows(_nodes, list as IEnumerable, ListBindingHelper.GetListItemProperties(list), key);
                }
            }
            finally
            {
                _treeView.EndUpdate();
            }
        }

        /// <summary>
        /// Adds a node per row, with the rows of the row's child lists below it.
        /// </summary>
        private void AddRows(TreeNodesCollection nodes, IEnumerable rows, PropertyDescriptorCollection fields, string key)
        {
            UltraTreeColumnSet columnSet = _columnSettings.ColumnSetForList(key, fields);
            if (rows == null)
            {
                return;
            }
            foreach (object row in rows)
            {
                UltraTreeNode node = new UltraTreeNode(null, "");
                nodes.Add(node);
                foreach (PropertyDescriptor field in fields)
                {
                    if (!UltraTreeColumn.IsChildList(field.PropertyType))
                    {
                        if (node.Text.Length == 0) node.Text = Convert.ToString(field.GetValue(row));
                        continue;
                    }
                    object childList = ListBindingHelper.GetList(field.GetValue(row));
                    AddRows(node.Nodes, childList as IEnumerable, ListBindingHelper.GetListItemProperties(childList), field.Name);
                }
            }
        }

        #endregion

        #region Event Handlers

        private void OnTreeViewAfterSelect(object sender, TreeViewEventArgs e)
        {
            UltraTreeNode node = e.Node == null ? null : e.Node.Tag as UltraTreeNode;
            if (node != null && AfterSelect != null)
            {
                // In this stub NewSelections always holds exactly the one node the TreeView
                // selected. The real control can select several nodes at once and reports every
                // newly selected node.
                AfterSelect(this, new SelectEventArgs(new UltraTreeNode[] { node }));
            }
        }

        /// <summary>
        /// Shows the cursor of the node under the mouse.
        /// </summary>
        private void OnTreeViewMouseMove(object sender, MouseEventArgs e)
        {
            TreeNode treeNode = _treeView.GetNodeAt(e.Location);
            UltraTreeNode node = treeNode == null ? null : treeNode.Tag as UltraTreeNode;
            Cursor cursor = Pick(node, delegate (Infragistics.Win.Appearance a) { return a.Cursor; }, null);
            _treeView.Cursor = cursor ?? Cursors.Default;
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            _treeView.BackColor = _appearance.BackColor.IsEmpty ? SystemColors.Window : _appearance.BackColor;
            _treeView.ForeColor = _appearance.ForeColor.IsEmpty ? SystemColors.WindowText : _appearance.ForeColor;
        }

        private void ApplyOverride()
        {
            _treeView.HotTracking = (_override.HotTracking == DefaultableBoolean.True);
            _treeView.Invalidate();
        }

        private void OnDrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            UltraTreeNode node = e.Node.Tag as UltraTreeNode;
            if (node == null || e.Bounds.IsEmpty)
            {
                e.DrawDefault = true;
                return;
            }
            bool selected = (e.State & TreeNodeStates.Selected) != 0;
            bool hot = (e.State & TreeNodeStates.Hot) != 0 && _override.HotTracking == DefaultableBoolean.True;
            Infragistics.Win.Appearance state = selected ? _override.SelectedNodeAppearance : hot ? _override.HotTrackingNodeAppearance : null;

            Color back = Pick(node, delegate (Infragistics.Win.Appearance a) { return a.BackColor; }, state);
            Color fore = Pick(node, delegate (Infragistics.Win.Appearance a) { return a.ForeColor; }, state);
            Color border = Pick(node, delegate (Infragistics.Win.Appearance a) { return a.BorderColor; }, state);
            DefaultableBoolean underline = Pick(node, delegate (Infragistics.Win.Appearance a) { return a.FontData.Underline; }, state);
            if (back.IsEmpty && selected) back = SystemColors.Highlight;
            if (fore.IsEmpty) fore = selected && back == SystemColors.Highlight ? SystemColors.HighlightText : _treeView.ForeColor;

            Rectangle bounds = e.Bounds;
            if (!back.IsEmpty)
            {
                using (Brush brush = new SolidBrush(back))
                {
                    e.Graphics.FillRectangle(brush, bounds);
                }
            }
            Font font = e.Node.NodeFont ?? _treeView.Font;
            TextFormatFlags flags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
            TextRenderer.DrawText(e.Graphics, e.Node.Text, font, bounds, fore, flags);
            if (underline == DefaultableBoolean.True)
            {
                // Drawn as a line: not every text renderer underlines an underlined font.
                Size size = TextRenderer.MeasureText(e.Graphics, e.Node.Text, font, bounds.Size, flags);
                int y = bounds.Y + (bounds.Height + size.Height) / 2 - 1;
                using (Pen pen = new Pen(fore))
                {
                    e.Graphics.DrawLine(pen, bounds.X, y, bounds.X + size.Width - 1, y);
                }
            }
            if (!border.IsEmpty)
            {
                using (Pen pen = new Pen(border))
                {
                    e.Graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The first setting that is set, looking at the state appearance (selected or hot), the node's own
        /// appearance, then the tree's node appearance.
        /// </summary>
        private T Pick<T>(UltraTreeNode node, Func<Infragistics.Win.Appearance, T> get, Infragistics.Win.Appearance state)
        {
            Infragistics.Win.Appearance[] chain = {
                state,
                node != null && node.HasOverride ? node.Override.NodeAppearance : null,
                _override.NodeAppearance };
            foreach (Infragistics.Win.Appearance a in chain)
            {
                if (a == null) continue;
                T value = get(a);
                if (!IsUnset(value)) return value;
            }
            return default(T);
        }

        private static bool IsUnset(object value)
        {
            return value == null
                || (value is Color && ((Color)value).IsEmpty)
                || (value is DefaultableBoolean && (DefaultableBoolean)value == DefaultableBoolean.Default);
        }

        #endregion
    }
}
