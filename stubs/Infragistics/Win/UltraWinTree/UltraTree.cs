// Stand-in for the commercial WinForms control suite's tree control, on a System.Windows.Forms.TreeView with
// drawn node text, written from the callers in this repo.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// A tree of UltraTreeNode. Node text is drawn with, in order of precedence: the selected or hot-tracking
    /// appearance of the tree's Override, the node's own Override.NodeAppearance, the tree's
    /// Override.NodeAppearance, then the tree's Appearance. AfterSelect reports the newly selected node.
    /// </summary>
    public class UltraTree : Control, ISupportInitialize
    {
        #region Private Data

        private readonly TreeView _treeView;
        private readonly TreeNodesCollection _nodes;
        private readonly Override _override;
        private Infragistics.Win.Appearance _appearance;

        #endregion

        #region Events

        public event AfterNodeSelectEventHandler AfterSelect;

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

        #endregion

        #region ISupportInitialize

        public void BeginInit()
        {
            _treeView.BeginUpdate();
        }

        public void EndInit()
        {
            _treeView.EndUpdate();
        }

        #endregion

        #region Event Handlers

        private void OnTreeViewAfterSelect(object sender, TreeViewEventArgs e)
        {
            UltraTreeNode node = e.Node == null ? null : e.Node.Tag as UltraTreeNode;
            if (node != null && AfterSelect != null)
            {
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
            using (Font drawFont = underline == DefaultableBoolean.True ? new Font(font, font.Style | FontStyle.Underline) : null)
            {
                TextRenderer.DrawText(e.Graphics, e.Node.Text, drawFont ?? font, bounds, fore, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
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
