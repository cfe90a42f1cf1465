// Stand-in for the commercial WinForms control suite: the design-time dialog that saves a tree's layout to a
// file and loads it back, written from the one designer in this repo that opens it.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Saves the tree's layout (view style, connector style and column sets) to an XML file, or loads one
    /// into the tree.
    /// </summary>
    public class LoadSaveDialog : Form
    {
        #region Private Data

        private readonly UltraTree _tree;

        #endregion

        #region Constructor

        public LoadSaveDialog(UltraTree tree)
        {
            _tree = tree;
            Text = "Load/Save Configuration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 110);

            Label label = new Label();
            label.Text = "Save the tree's layout to a file, or load a saved layout into the tree.";
            label.SetBounds(12, 12, 296, 40);
            Button save = new Button();
            save.Text = "&Save...";
            save.SetBounds(12, 72, 90, 25);
            save.Click += delegate { SaveWithDialog(); };
            Button load = new Button();
            load.Text = "&Load...";
            load.SetBounds(112, 72, 90, 25);
            load.Click += delegate { LoadWithDialog(); };
            Button close = new Button();
            close.Text = "Close";
            close.DialogResult = DialogResult.Cancel;
            close.SetBounds(218, 72, 90, 25);
            Controls.AddRange(new Control[] { label, save, load, close });
            CancelButton = close;
        }

        #endregion

        #region Save and Load

        private void SaveWithDialog()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Tree layout (*.xml)|*.xml";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Save(_tree, dialog.FileName);
                }
            }
        }

        private void LoadWithDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Tree layout (*.xml)|*.xml";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Load(_tree, dialog.FileName);
                    DialogResult = DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// Writes the tree's layout to a file.
        /// </summary>
        public static void Save(UltraTree tree, string path)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("TreeLayout");
            doc.AppendChild(root);
            root.SetAttribute("ViewStyle", tree.ViewStyle.ToString());
            root.SetAttribute("NodeConnectorStyle", tree.NodeConnectorStyle.ToString());
            root.AppendChild(WriteColumnSet(doc, "RootColumnSet", tree.ColumnSettings.RootColumnSet));
            foreach (UltraTreeColumnSet columnSet in tree.ColumnSettings.ColumnSets)
            {
                root.AppendChild(WriteColumnSet(doc, "ColumnSet", columnSet));
            }
            doc.Save(path);
        }

        /// <summary>
        /// Replaces the tree's layout with the one in a file written by Save. Changes go through the designer's
        /// change service when the tree is on a design surface.
        /// </summary>
        public static void Load(UltraTree tree, string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(tree);
            properties["ViewStyle"].SetValue(tree, Enum.Parse(typeof(ViewStyle), root.GetAttribute("ViewStyle")));
            properties["NodeConnectorStyle"].SetValue(tree, Enum.Parse(typeof(NodeConnectorStyle), root.GetAttribute("NodeConnectorStyle")));

            IComponentChangeService changes = tree.Site == null ? null : tree.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (changes != null)
            {
                changes.OnComponentChanging(tree, properties["ColumnSettings"]);
            }
            tree.ColumnSettings.ColumnSets.Clear();
            foreach (XmlElement element in root.ChildNodes)
            {
                UltraTreeColumnSet columnSet = element.Name == "RootColumnSet" ? tree.ColumnSettings.RootColumnSet : new UltraTreeColumnSet();
                ReadColumnSet(element, columnSet);
                if (element.Name == "ColumnSet")
                {
                    tree.ColumnSettings.ColumnSets.Add(columnSet);
                }
            }
            if (changes != null)
            {
                changes.OnComponentChanged(tree, properties["ColumnSettings"], null, null);
            }
        }

        private static XmlElement WriteColumnSet(XmlDocument doc, string name, UltraTreeColumnSet columnSet)
        {
            XmlElement element = doc.CreateElement(name);
            element.SetAttribute("Key", columnSet.Key ?? "");
            element.SetAttribute("IsAutoGenerated", columnSet.IsAutoGenerated ? "1" : "0");
            foreach (UltraTreeColumn column in columnSet.Columns)
            {
                XmlElement c = doc.CreateElement("Column");
                c.SetAttribute("Key", column.Key);
                c.SetAttribute("IsChaptered", column.IsChaptered ? "1" : "0");
                element.AppendChild(c);
            }
            return element;
        }

        private static void ReadColumnSet(XmlElement element, UltraTreeColumnSet columnSet)
        {
            columnSet.Key = element.GetAttribute("Key");
            columnSet.IsAutoGenerated = element.GetAttribute("IsAutoGenerated") == "1";
            columnSet.Columns.Clear();
            foreach (XmlElement c in element.ChildNodes)
            {
                columnSet.Columns.Add(new UltraTreeColumn(c.GetAttribute("Key"), c.GetAttribute("IsChaptered") == "1"));
            }
        }

        #endregion
    }
}
