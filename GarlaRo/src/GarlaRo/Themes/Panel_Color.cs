using System;
using System.Drawing;
using System.Windows.Forms;

namespace GarlaRo.Themes
{
    /// <summary>
    /// Designer for one of the overridable color properties of the Theme class
    /// </summary>
    public partial class Panel_Color : UserControl
    {
        #region COMPONENT EVENT
        /// <summary>
        /// Handles the action to be taken when the color combo box has changed values
        /// </summary>
        public EventHandler ColorChange;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor
        /// </summary>
        public Panel_Color()
        {
            //Initialize components
            InitializeComponent();

            //Add a hook to the color chosen event of the combo box
            //  This allows the parent to handle when the user has changed the color
            this.ComboBox_Color.SelectedIndexChanged += new EventHandler(this.OnColorChange);

        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Gets/sets the color picker label text
        /// </summary>
        public string PropertyName
        {
            get
            {
                return this.Label_PropertyName.Text;
            }
            set
            {
                // The label sizes itself to its text from x 6, so text wider than about 143 pixels
                // runs into the combo box at x 149.
                this.Label_PropertyName.Text = value;
            }
        }

        /// <summary>
        /// Gets/sets the selected color
        /// </summary>
        public Color PropertyColor
        {
            get
            {
                return this.ComboBox_Color.Color;
            }
            set
            {
                this.ComboBox_Color.Color = value;
            }
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Raises the ColorChange event for objects that are listening for this event
        /// </summary>
        /// <param name="sender">Object raising the color change (Always the ComboBox_Color object)</param>
        /// <param name="e">Event Arguments (unused)</param>
        public void OnColorChange(object sender, EventArgs e)
        {
            // ColorChange is null until a handler is attached, and invoking a null delegate would
            // throw, so a selection made with no listener is silently ignored.
            if (this.ColorChange != null)
            {
                // The panel, not the combo box, is passed as sender, so listeners can tell which
                // color setting changed.
                this.ColorChange(this, e);
            }
        }
        #endregion
    }
}
