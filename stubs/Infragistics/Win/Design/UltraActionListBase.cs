// Stand-in for the commercial WinForms control suite: the base of its controls' smart-tag action lists,
// written from the one action list in this repo that derives from it.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Infragistics.Win.Design
{
    /// <summary>
    /// A smart-tag action list for one control (Product). Derived lists add their items in CreateActionItems
    /// and read and write the control's properties through the helpers here, which go through the
    /// properties' descriptors, so the designer host sees every change (undo, dirty state).
    /// </summary>
    public abstract class UltraActionListBase<T> : DesignerActionList where T : class, IComponent
    {
        #region Private Data

        private readonly T _product;

        #endregion

        #region Constructor

        protected UltraActionListBase(T product)
            : base(product)
        {
            _product = product;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The control this list acts on.
        /// </summary>
        public T Product
        {
            get { return _product; }
        }

        #endregion

        #region DesignerActionList

        /// <summary>
        /// Builds the items anew on each call, so they follow the control's current state.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            CreateActionItems(items);
            return items;
        }

        protected abstract void CreateActionItems(DesignerActionItemCollection actionItems);

        #endregion

        #region Property Helpers

        /// <summary>
        /// The category of a property of the control, as the property grid shows it.
        /// </summary>
        protected string GetCategory(string propertyName)
        {
            object owner;
            PropertyDescriptor property = FindProperty(propertyName, out owner);
            return property == null ? null : property.Category;
        }

        /// <summary>
        /// The description of a property of the control, as the property grid shows it.
        /// </summary>
        protected string GetDescription(string propertyName)
        {
            object owner;
            PropertyDescriptor property = FindProperty(propertyName, out owner);
            return property == null ? null : property.Description;
        }

        protected T2 GetReferenceTypeValue<T2>(string propertyName) where T2 : class
        {
            object owner;
            PropertyDescriptor property = FindProperty(propertyName, out owner);
            return (T2)property.GetValue(owner);
        }

        protected T2 GetValueTypeValue<T2>(string propertyName) where T2 : struct
        {
            object owner;
            PropertyDescriptor property = FindProperty(propertyName, out owner);
            return (T2)property.GetValue(owner);
        }

        protected void SetValue(string propertyName, object value)
        {
            SetValue(propertyName, value, false);
        }

        /// <summary>
        /// Sets a property of the control. With refresh, the property grid and the smart-tag panel are built
        /// again, for a change that alters which properties and items there are.
        /// </summary>
        protected void SetValue(string propertyName, object value, bool refresh)
        {
            object owner;
            PropertyDescriptor property = FindProperty(propertyName, out owner);
            property.SetValue(owner, value);
            if (refresh)
            {
                TypeDescriptor.Refresh(_product);
                DesignerActionUIService actionUI = GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                if (actionUI != null)
                {
                    actionUI.Refresh(_product);
                }
            }
        }

        /// <summary>
        /// Opens the editor of a property of the control, as the property grid's "..." button does. A name with
        /// '_' reaches a property of a property ("ColumnSettings_ColumnSets"). Nothing happens for a property
        /// without an editor.
        /// </summary>
        protected void ShowUITypeEditor(string propertyName)
        {
            object owner;
            PropertyDescriptor property = FindProperty(propertyName, out owner);
            UITypeEditor editor = property == null ? null : property.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
            if (editor == null)
            {
                return;
            }
            EditorContext context = new EditorContext(this, owner, property);
            IComponentChangeService changes = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (changes != null)
            {
                changes.OnComponentChanging(_product, null);
            }
            object oldValue = property.GetValue(owner);
            object newValue = editor.EditValue(context, context, oldValue);
            if (newValue != oldValue && !property.IsReadOnly)
            {
                property.SetValue(owner, newValue);
            }
            if (changes != null)
            {
                changes.OnComponentChanged(_product, null, null, null);
            }
        }

        /// <summary>
        /// The descriptor of a property of the control, or of one of its properties' properties for a name
        /// with '_'; owner is the object that has it. Null when there is no such property.
        /// </summary>
        private PropertyDescriptor FindProperty(string propertyName, out object owner)
        {
            owner = _product;
            PropertyDescriptor property = null;
            foreach (string part in propertyName.Split('_'))
            {
                if (property != null)
                {
                    owner = property.GetValue(owner);
                }
                property = owner == null ? null : TypeDescriptor.GetProperties(owner)[part];
                if (property == null)
                {
                    return null;
                }
            }
            return property;
        }

        #endregion

        #region EditorContext Class

        /// <summary>
        /// What a property editor is given: the property, and the services to show its dialog or drop-down.
        /// </summary>
        private class EditorContext : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            private readonly UltraActionListBase<T> _list;
            private readonly object _instance;
            private readonly PropertyDescriptor _property;
            private Form _dropDown;

            public EditorContext(UltraActionListBase<T> list, object instance, PropertyDescriptor property)
            {
                _list = list;
                _instance = instance;
                _property = property;
            }

            public IContainer Container
            {
                get { return _list.Component.Site == null ? null : _list.Component.Site.Container; }
            }

            public object Instance
            {
                get { return _instance; }
            }

            public PropertyDescriptor PropertyDescriptor
            {
                get { return _property; }
            }

            public void OnComponentChanged()
            {
            }

            public bool OnComponentChanging()
            {
                return true;
            }

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IWindowsFormsEditorService))
                {
                    return this;
                }
                return _list.GetService(serviceType);
            }

            public DialogResult ShowDialog(Form dialog)
            {
                IUIService ui = _list.GetService(typeof(IUIService)) as IUIService;
                return ui != null ? ui.ShowDialog(dialog) : dialog.ShowDialog();
            }

            public void DropDownControl(Control control)
            {
                using (_dropDown = new Form())
                {
                    _dropDown.FormBorderStyle = FormBorderStyle.None;
                    _dropDown.ShowInTaskbar = false;
                    _dropDown.StartPosition = FormStartPosition.Manual;
                    _dropDown.Location = Cursor.Position;
                    _dropDown.ClientSize = control.Size;
                    _dropDown.Deactivate += delegate { CloseDropDown(); };
                    control.Dock = DockStyle.Fill;
                    _dropDown.Controls.Add(control);
                    _dropDown.ShowDialog();
                    _dropDown.Controls.Remove(control);
                }
                _dropDown = null;
            }

            public void CloseDropDown()
            {
                if (_dropDown != null)
                {
                    _dropDown.DialogResult = DialogResult.OK;
                }
            }
        }

        #endregion
    }
}
