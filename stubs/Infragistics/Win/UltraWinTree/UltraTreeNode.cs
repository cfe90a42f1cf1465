// Stand-in for the commercial WinForms control suite's tree node and its collection, written from the callers
// in this repo. Each node is shown through a System.Windows.Forms.TreeNode whose Tag is the node.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// A node of an UltraTree: a key, a text (the key until one is given), child nodes and an Override with
    /// the node's own appearance.
    /// </summary>
    public class UltraTreeNode
    {
        #region Private Data

        private readonly string _key;
        private readonly TreeNode _treeNode;
        private readonly TreeNodesCollection _nodes;
        private Override _override;

        #endregion

        #region Constructors

        public UltraTreeNode(string key)
            : this(key, key)
        {
        }

        public UltraTreeNode(string key, string text)
        {
            _key = key;
            _treeNode = new TreeNode(text);
            _treeNode.Tag = this;
            _nodes = new TreeNodesCollection(_treeNode.Nodes);
        }

        #endregion

        #region Properties

        public string Key
        {
            get { return _key; }
        }

        public string Text
        {
            get { return _treeNode.Text; }
            set { _treeNode.Text = value; }
        }

        public TreeNodesCollection Nodes
        {
            get { return _nodes; }
        }

        /// <summary>
        /// This node's own settings; they take precedence over the tree's.
        /// </summary>
        public Override Override
        {
            get
            {
                if (_override == null)
                {
                    _override = new Override(delegate { Redraw(); });
                }
                return _override;
            }
        }

        internal bool HasOverride
        {
            get { return _override != null; }
        }

        /// <summary>
        /// The collection that holds this node, or null.
        /// </summary>
        internal TreeNodesCollection OwningCollection { get; set; }

        internal TreeNode TreeNode
        {
            get { return _treeNode; }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Repaints the tree showing this node. Appearances may be changed from any thread.
        /// </summary>
        private void Redraw()
        {
            TreeView view = _treeNode.TreeView;
            if (view == null || !view.IsHandleCreated)
            {
                return;
            }
            if (view.InvokeRequired)
            {
                view.BeginInvoke(new MethodInvoker(view.Invalidate));
            }
            else
            {
                view.Invalidate();
            }
        }

        #endregion
    }

    /// <summary>
    /// The child nodes of a tree or of a node. Adding a node that is elsewhere moves it here.
    /// </summary>
    public class TreeNodesCollection : IEnumerable<UltraTreeNode>
    {
        private readonly List<UltraTreeNode> _list = new List<UltraTreeNode>();
        private readonly TreeNodeCollection _shownNodes;

        internal TreeNodesCollection(TreeNodeCollection shownNodes)
        {
            _shownNodes = shownNodes;
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public UltraTreeNode this[int index]
        {
            get { return _list[index]; }
        }

        /// <summary>
        /// Appends the node, first taking it out of the collection that held it (this one included).
        /// </summary>
        public void Add(UltraTreeNode node)
        {
            if (node.OwningCollection != null)
            {
                node.OwningCollection.Remove(node);
            }
            _list.Add(node);
            _shownNodes.Add(node.TreeNode);
            node.OwningCollection = this;
        }

        public bool Contains(UltraTreeNode node)
        {
            return _list.Contains(node);
        }

        /// <summary>
        /// Removes every node.
        /// </summary>
        public void Clear()
        {
            while (_list.Count > 0)
            {
                Remove(_list[_list.Count - 1]);
            }
        }

        internal void Remove(UltraTreeNode node)
        {
            if (_list.Remove(node))
            {
                node.TreeNode.Remove();
                node.OwningCollection = null;
            }
        }

        public IEnumerator<UltraTreeNode> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }

    /// <summary>
    /// Appearance settings of a tree or a node: how nodes are drawn normally, when selected and when the mouse
    /// is over them (HotTracking).
    /// </summary>
    public class Override
    {
        private readonly Infragistics.Win.Appearance _nodeAppearance;
        private readonly Infragistics.Win.Appearance _selectedNodeAppearance;
        private readonly Infragistics.Win.Appearance _hotTrackingNodeAppearance;
        private readonly EventHandler _changed;
        private DefaultableBoolean _hotTracking = DefaultableBoolean.Default;

        internal Override(EventHandler changed)
        {
            _changed = changed;
            _nodeAppearance = Infragistics.Win.Appearance.Attach(null, null, changed);
            _selectedNodeAppearance = Infragistics.Win.Appearance.Attach(null, null, changed);
            _hotTrackingNodeAppearance = Infragistics.Win.Appearance.Attach(null, null, changed);
        }

        public Infragistics.Win.Appearance NodeAppearance
        {
            get { return _nodeAppearance; }
        }

        public Infragistics.Win.Appearance SelectedNodeAppearance
        {
            get { return _selectedNodeAppearance; }
        }

        public Infragistics.Win.Appearance HotTrackingNodeAppearance
        {
            get { return _hotTrackingNodeAppearance; }
        }

        public DefaultableBoolean HotTracking
        {
            get { return _hotTracking; }
            set { _hotTracking = value; _changed(this, EventArgs.Empty); }
        }
    }

    /// <summary>
    /// The nodes a selection change selected.
    /// </summary>
    public class SelectEventArgs : EventArgs
    {
        private readonly ReadOnlyCollection<UltraTreeNode> _newSelections;

        public SelectEventArgs(IList<UltraTreeNode> newSelections)
        {
            _newSelections = new ReadOnlyCollection<UltraTreeNode>(newSelections);
        }

        public ReadOnlyCollection<UltraTreeNode> NewSelections
        {
            get { return _newSelections; }
        }
    }

    public delegate void AfterNodeSelectEventHandler(object sender, SelectEventArgs e);
}
