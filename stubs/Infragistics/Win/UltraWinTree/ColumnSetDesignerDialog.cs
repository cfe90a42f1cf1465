// Stand-in for the commercial WinForms control suite: the design-time dialog that lays out a tree's column
// sets, written from the one designer in this repo that opens it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Lists the tree's column sets and the columns of the chosen one. Sets can be added and deleted; the
    /// changes reach the tree only when the dialog is closed with OK.
    /// </summary>
    public class ColumnSetDesignerDialog : Form
    {
        #region Private Data

        private readonly UltraTree _tree;
        private readonly ListBox _columnSetList = new ListBox();
        private readonly ListBox _columnList = new ListBox();

        #endregion

        #region Constructor

        public ColumnSetDesignerDialog(UltraTree tree)
        {
            _tree = tree;
            Text = "Column Set Layout Designer";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 260);

            Label setsLabel = new Label();
            setsLabel.Text = "Column sets:";
            setsLabel.SetBounds(12, 8, 190, 16);
            Label columnsLabel = new Label();
            columnsLabel.Text = "Columns:";
            columnsLabel.SetBounds(218, 8, 190, 16);
            _columnSetList.SetBounds(12, 26, 190, 160);
            _columnSetList.SelectedIndexChanged += delegate { ShowColumns(); };
            _columnList.SetBounds(218, 26, 190, 160);
            Button add = new Button();
            add.Text = "&Add";
            add.SetBounds(12, 192, 90, 25);
            add.Click += delegate { AddColumnSet(); };
            Button delete = new Button();
            delete.Text = "&Delete";
            delete.SetBounds(112, 192, 90, 25);
            delete.Click += delegate { DeleteColumnSet(); };
            Button ok = new Button();
            ok.Text = "OK";
            ok.SetBounds(238, 226, 80, 25);
            ok.Click += delegate { Apply(); DialogResult = DialogResult.OK; };
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(328, 226, 80, 25);
            Controls.AddRange(new Control[] { setsLabel, columnsLabel, _columnSetList, _columnList, add, delete, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;

            if (tree != null)
            {
                foreach (UltraTreeColumnSet columnSet in tree.ColumnSettings.ColumnSets)
                {
                    _columnSetList.Items.Add(columnSet);
                }
                if (_columnSetList.Items.Count > 0)
                {
                    _columnSetList.SelectedIndex = 0;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when the column set has a column that holds a value rather than a child list.
        /// </summary>
        public static bool HasNonChapteredColumns(UltraTreeColumnSet columnSet)
        {
            if (columnSet == null)
            {
                return false;
            }
            foreach (UltraTreeColumn column in columnSet.Columns)
            {
                if (!column.IsChaptered)
                {
                    return true;
                }
            }
            return false;
        }

        private void ShowColumns()
        {
            _columnList.Items.Clear();
            UltraTreeColumnSet columnSet = _columnSetList.SelectedItem as UltraTreeColumnSet;
            if (columnSet != null)
            {
                foreach (UltraTreeColumn column in columnSet.Columns)
                {
                    _columnList.Items.Add(column);
                }
            }
        }

        private void AddColumnSet()
        {
            UltraTreeColumnSet columnSet = new UltraTreeColumnSet();
            columnSet.Key = "ColumnSet" + (_columnSetList.Items.Count + 1);
            _columnSetList.SelectedIndex = _columnSetList.Items.Add(columnSet);
        }

        private void DeleteColumnSet()
        {
            if (_columnSetList.SelectedIndex >= 0)
            {
                _columnSetList.Items.RemoveAt(_columnSetList.SelectedIndex);
            }
        }

        /// <summary>
        /// Puts the listed column sets into the tree, in the listed order.
        /// </summary>
        private void Apply()
        {
            if (_tree == null)
            {
                return;
            }
            List<UltraTreeColumnSet> columnSets = new List<UltraTreeColumnSet>();
            foreach (UltraTreeColumnSet columnSet in _columnSetList.Items)
            {
                columnSets.Add(columnSet);
            }
            _tree.ColumnSettings.ColumnSets.Clear();
            foreach (UltraTreeColumnSet columnSet in columnSets)
            {
                _tree.ColumnSettings.ColumnSets.Add(columnSet);
            }
        }

        #endregion
    }
}
