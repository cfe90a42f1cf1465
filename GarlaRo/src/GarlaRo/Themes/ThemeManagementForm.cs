/*
 * Lets the user add, copy, rename, recolour and delete the themes held by an
 * ApplicationThemeManager, with OK or Apply committing the edits and Cancel rolling them back. The
 * constructor wires the command buttons and menu items, snapshots the theme list as copies, fills
 * the sorted list box and builds one colour panel per settings property. Selecting a theme loads
 * its colours into those panels by reflection on property names, and a panel edit writes the
 * colour back to the theme the same way and passes it to the manager. Saving deletes the files of
 * themes removed since the last save, saves every listed theme and retakes the snapshot; closing
 * with Cancel rebuilds the manager from that snapshot.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;

using InfragisticsWinGridUtility;
using Infragistics.Win.Misc;
using Infragistics.Win;

using GarlaRo.Dialogs;
using GarlaRo.XMLUtilities;
using WelreRex.Commands;

namespace GarlaRo.Themes
{
	public class ThemeManagementForm : System.Windows.Forms.Form
	{
         /// <summary>
         /// Event data pairing a colour property name with its new colour value.
         /// </summary>
         public class ColorChangeEvent : EventArgs
         {
             private string _colorName;
             private Color _colorValue;

             public string ColorName { get { return _colorName; } }
             public Color ColorValue { get { return _colorValue; } }

             public ColorChangeEvent(string colorName, Color colorValue)
             {
                 _colorName = colorName;
                 _colorValue = colorValue;
             }
         }

         public event EventHandler ThemeChanged;
         public event EventHandler ColorChange;

         /// <summary>
         /// Settings whose names select the theme properties shown as colour panels; each
         /// property's DefaultValue is reused to hold the colour currently shown for it.
         /// </summary>
         protected SettingsPropertyCollection _propertySettings;

		 /// <summary>
		 /// The manager whose theme list and current theme this form edits in place; Cancel
		 /// restores both from _originalThemeList and _originalThemeName.
		 /// </summary>
		 protected ApplicationThemeManager _themeMgr = ThemeManagerFactory.GetApplicationThemeManager();

		 /// <summary>
		 /// One colour panel per settings property, filled once by _UpdateProperties; keys are
		 /// compared by reference, so lookups by name go through _GetThemeSetting.
		 /// </summary>
		 protected Dictionary<ThemeSetting, Panel_Color> _listProperties = new Dictionary<ThemeSetting, Panel_Color>();

		 /// <summary>
		 /// Drives the Apply button; set by edits and deletes and cleared only in
		 /// _SaveChangesToThemeList.
		 /// </summary>
		 private bool _themesAreDirty = false;
		 /// <summary>
		 /// Kept by name, not by object, because Cancel adds fresh copies to the manager and must
		 /// find the current theme among them by name.
		 /// </summary>
		 private string _originalThemeName;
		 /// <summary>
		 /// Snapshot taken at open and after each save; Cancel rebuilds the manager from it.
		 /// </summary>
		 private List<ApplicationTheme> _originalThemeList = new List<ApplicationTheme>();
		 /// <summary>
		 /// Themes deleted since the last save, whose files go at the next save.
		 /// </summary>
		 private List<ApplicationTheme> _deletedThemes = new List<ApplicationTheme>();

		 protected CommandManager _cmdMgr;

         /// <summary>
         /// True until the constructor finishes, so colour panels set up during construction do not
         /// write back into the theme.
         /// </summary>
         bool _initializing = true;
         /// <summary>
         /// Number for the next default theme name; NewThemeHandler moves it past names already
         /// taken.
         /// </summary>
         int _newThemeCount = 1;

         /// <summary>
         /// Draws the theme list entries, which the designer sets to owner-drawn variable mode.
         /// </summary>
         ListBoxRenderer listboxRenderer = new ListBoxRenderer();

         /// <summary>
         /// Wraps a settings property so the panels can be sorted by property name; CompareTo uses
         /// culture-sensitive string comparison of the names.
         /// </summary>
         protected class ThemeSetting : IComparable<ThemeSetting>
         {
             public SettingsProperty Property;

             public ThemeSetting(SettingsProperty property)
             {
                 Property = property;
             }

             public override string ToString()
             {
                 if (Property == null)
                     return "null";

                 return Property.Name;
             }

             public int CompareTo(ThemeSetting obj)
             {
                 return Property.Name.CompareTo(obj.Property.Name);
             }
         }


		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer SplitContainer;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox ListBox_Themes;
		private System.Windows.Forms.Panel Panel_Header;
		private System.Windows.Forms.TextBox TextBox_ThemeName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ContextMenuStrip ContextMenu_Theme;
		private System.Windows.Forms.ToolStripMenuItem MenuItem_NewTheme;
		private System.Windows.Forms.ToolStripMenuItem MenuItem_CopyTheme;
		private System.Windows.Forms.ToolStripMenuItem MenuItem_DeleteTheme;
		private System.Windows.Forms.GroupBox GroupBox_Colors;
		private System.Windows.Forms.Panel ScrollPanel_Colors;
		private UltraButton Button_DeleteTheme;
		private UltraButton Button_Copy;
		private UltraButton Button_NewTheme;
		private UltraButton Button_Apply;
		private UltraButton Button_Cancel;
		private UltraButton BUtton_OK;


        
         /// <summary>
         /// Order matters: the designer controls must exist before commands bind to them, and
         /// _propertySettings must be set before _Initialize, whose call to _UpdateProperties
         /// builds a panel for each of its properties.
         /// </summary>
         public ThemeManagementForm(SettingsPropertyCollection properties)
         {
             InitializeComponent();

             _InitializeCommandManager();

             _propertySettings = properties;

             _Initialize(_themeMgr.CurrentTheme);
             _UpdateControlColors();

             ListBox_Themes.DrawItem += new DrawItemEventHandler(listboxRenderer.ListBox_Custom_DrawItem);

             //The panel widths seem wrong here.  This is a total kludge, but it seems to fix the problem.
             SplitContainer.Panel2MinSize = this.MinimumSize.Width - SplitContainer.Panel1MinSize - SplitContainer.SplitterWidth - (this.Size.Width - this.ClientSize.Width);

			//make sure our form updates colors when theme changes outside of form
			 _themeMgr.ThemeChanged += new ThemeChangedHandler(OnThemeChanged);

             _initializing = false;
         }	

		/// <summary>
		/// Recolours the form whenever the manager reports a theme change; the argument is not read
		/// because _UpdateControlColors reads CurrentTheme.
		/// </summary>
		protected void OnThemeChanged(ApplicationTheme newTheme)
		{
			_UpdateControlColors();
		}
		 
        /// <summary>
        /// Snapshots the manager, lists its themes and selects selectedTheme, falling back to the
        /// manager's first theme when it is null, or to the list box's first entry when it is not
        /// listed. With no themes it returns at once, leaving the snapshot empty and no colour
        /// panels built.
        /// </summary>
        protected void _Initialize(ApplicationTheme selectedTheme)
        {
			//no themes loaded yet, we probably need to initialize
			//themes with XML file or initialize without themes
			if (_themeMgr.ThemeList.Count == 0)
				return;

            _CopyThemeList(_themeMgr.ThemeList);
            // Read before the null fallback below, so a form opened with no current theme
            // remembers null.
            _originalThemeName = _themeMgr.CurrentTheme?.Name;

            if (selectedTheme == null)
            {
                _themeMgr.CurrentTheme = _themeMgr.ThemeList[0];
                selectedTheme = _themeMgr.CurrentTheme;
            }

            // The list box is sorted, so its indexes need not match ThemeList indexes.
            ListBox_Themes.Items.Clear();
            foreach (ApplicationTheme theme in _themeMgr.ThemeList)
            {
                ListBox_Themes.Items.Add(theme);
            }

            // Builds the panels on the first call; the selection below runs SelectedIndexChanged,
            // which fills them again, while _initializing keeps OnColorChange from writing those
            // values back.
            _UpdateProperties(selectedTheme);

            // After a colour edit the current theme is the manager's unlisted copy; select the
            // listed theme of that name instead.
            selectedTheme = _themeMgr.GetTheme(selectedTheme.Name) ?? selectedTheme;

            //it seems like we should be able to reach this point and ListBox_ThemesSelectedIndex Chanded did not get called.
            if (ListBox_Themes.Items.Contains(selectedTheme))
            {
                // Changing the selection raises SelectedIndexChanged, which makes this theme the
                // manager's CurrentTheme.
                ListBox_Themes.SelectedItem = selectedTheme;
            }
            else
            {
                if (ListBox_Themes.Items.Count > 0)
                {
                    ListBox_Themes.SelectedIndex = 0;
                }
                else
                {
                    // With no entries the selection is already empty and may not change, so the
                    // handler is called directly to clear the header and disable the editors.
                    ListBox_Themes.SelectedItem = null;
                    ListBox_Themes_SelectedIndexChanged(this, null);
                }
            }
        }

		public ApplicationTheme SelectedTheme
        {
            get { return (ApplicationTheme)ListBox_Themes.SelectedItem; }
        }

		/// <summary>
		/// Setting the text also runs TextBox_ThemeName_TextChanged whenever the shown name
		/// changes.
		/// </summary>
		protected void _UpdateHeader(ApplicationTheme theme)
		{
			if (theme == null)
			{
				TextBox_ThemeName.Text = "";
				return;
			}

			TextBox_ThemeName.Text = theme.Name;
		}
		
		/// <summary>
		/// Linear scan by property name, returning null when no panel was built for that name.
		/// </summary>
		protected ThemeSetting _GetThemeSetting(string propertyName)
		{
			foreach(ThemeSetting thS in _listProperties.Keys)
			{
				if(thS.Property.Name == propertyName)
					return thS;
			}

			return null;
		}

		protected ApplicationTheme _GetSelectedTheme()
		{
			if (ListBox_Themes.SelectedItem == null)
				return null;

			return (ApplicationTheme)ListBox_Themes.SelectedItem;
		}

		/// <summary>
		/// Disables name editing and the colour panels when no theme is selected.
		/// </summary>
		protected void _EnableControls(bool b)
		{
			TextBox_ThemeName.Enabled = b;
			ScrollPanel_Colors.Enabled = b;
		}

		/// <summary>
		/// Builds the panels only while _listProperties is empty, then, for a non-null theme, reads
		/// each property of the same name from the theme by reflection. With a null theme the
		/// panels keep their previous colours.
		/// </summary>
		protected void _UpdateProperties(ApplicationTheme theme)
		{
			if(_listProperties.Count == 0)
			{
				List<ThemeSetting> sorted = new List<ThemeSetting>();
				ScrollPanel_Colors.Controls.Clear();
				int top = 0;
				
				//initialize theme settings list
				foreach (SettingsProperty prop in _propertySettings)
				{
					ThemeSetting thSetting = new ThemeSetting(prop);
					sorted.Add(thSetting);
				}
				
				// Sorts by property name so the panels are stacked alphabetically.
				sorted.Sort();
				
				foreach(ThemeSetting thS in sorted)
				{
					Panel_Color pColor = new Panel_Color();
					pColor.PropertyName = thS.Property.Name;
					pColor.ColorChange += new EventHandler(OnColorChange);
					pColor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
					pColor.Width = ScrollPanel_Colors.ClientSize.Width;
					// Stacks panels top to bottom: with panels 25 pixels high the tops are 0, 25
					// and 50.
					pColor.Top = top;
					top += pColor.Height;
					ScrollPanel_Colors.Controls.Add(pColor);
					// Once _listProperties is non-empty, later calls skip building the panels.
					_listProperties[thS] = pColor;
				}
				
				
			}	
		
			
			//set properties for selected theme
			if(theme != null)
			{
				foreach(ThemeSetting thS in _listProperties.Keys)
				{
					PropertyInfo pI = theme.GetType().GetProperty(thS.Property.Name);
					// A setting with no matching theme property shows as Transparent.
					if (pI == null)
						thS.Property.DefaultValue = Color.Transparent;
					else
						thS.Property.DefaultValue = pI.GetValue(theme, null);
					// Each matching theme property must return a Color, since the unboxing cast
					// fails on any other type or on null.
					_listProperties[thS].PropertyColor = (Color)thS.Property.DefaultValue;
				}
			}
		}

		
		
		/// <summary>
		/// Takes the form's colours from the manager's current theme; with no current theme the
		/// existing colours stay, and the Infragistics controls are themed either way.
		/// </summary>
		private void _UpdateControlColors()
		{
			if (_themeMgr.CurrentTheme != null)
			{
				BackColor = _themeMgr.CurrentTheme.BackColor;
				ForeColor = _themeMgr.CurrentTheme.ForeColor;
				ListBox_Themes.BackColor = _themeMgr.CurrentTheme.ListBoxBackColor;
			}

			Utility.SetupThemeForInfragisticsControls(this);
		}

		/// <summary>
		/// Replaces the snapshot with what Copy() returns for each theme, in the manager's order.
		/// </summary>
		private void _CopyThemeList(List<ApplicationTheme> originalList)
		{
			_originalThemeList.Clear();
			foreach (ApplicationTheme theme in originalList)
			{
				_originalThemeList.Add(theme.Copy());
			}
		}

        /// <summary>
        /// Binds each command to its buttons and menu items: the execute handler runs on activation
        /// and the update handler sets cmd.Enabled. The UltraButton executor is registered by type
        /// name so the command manager can drive the Infragistics buttons.
        /// </summary>
        private void _InitializeCommandManager()
        {
            _cmdMgr = new CommandManager();
            _cmdMgr.RegisterCommandExecutor("Infragistics.Win.Misc.UltraButton", new UltraButtonCommandExecutor());

            _cmdMgr.Commands.Add(new Command("ApplyChanges", new Command.ExecuteHandler(ApplyChangesHandler), new Command.UpdateHandler(ApplyChangesUpdateHandler)));
            _cmdMgr.Commands["ApplyChanges"].CommandInstances.Add(new Object[] { Button_Apply });

            _cmdMgr.Commands.Add(new Command("NewTheme", new Command.ExecuteHandler(NewThemeHandler), new Command.UpdateHandler(NewThemeUpdateHandler)));
            _cmdMgr.Commands["NewTheme"].CommandInstances.Add(new Object[] { this.Button_NewTheme, this.MenuItem_NewTheme });

            _cmdMgr.Commands.Add(new Command("DeleteTheme", new Command.ExecuteHandler(DeleteThemeHandler), new Command.UpdateHandler(DeleteThemeUpdateHandler)));
            _cmdMgr.Commands["DeleteTheme"].CommandInstances.Add(new Object[] { this.MenuItem_DeleteTheme, this.Button_DeleteTheme });

            _cmdMgr.Commands.Add(new Command("CopyTheme", new Command.ExecuteHandler(CopyThemeHandler), new Command.UpdateHandler(CopyThemeUpdateHandler)));
            _cmdMgr.Commands["CopyTheme"].CommandInstances.Add(new Object[] { this.MenuItem_CopyTheme, this.Button_Copy });
        }

        #region Command Handlers

        /// <summary>
        /// Example: with _newThemeCount at 1 and NEW THEME 1 taken, the loop yields NEW THEME 2 and
        /// the count ends at 3. Selecting the new entry makes it current through
        /// SelectedIndexChanged.
        /// </summary>
        public void NewThemeHandler(Command cmd)
        {
            string newthemename = "NEW THEME " + _newThemeCount.ToString();
            // The manager skips a name it already has, so the number moves past taken names.
            while (_themeMgr.GetTheme(newthemename) != null)
                newthemename = "NEW THEME " + (++_newThemeCount).ToString();
            ApplicationTheme newTheme = new ApplicationTheme();
            newTheme.Name = newthemename;
            _themeMgr.Add(newTheme);
            ListBox_Themes.Items.Add(newTheme);
            ListBox_Themes.SelectedItem = newTheme;
            TextBox_ThemeName.SelectAll();
            TextBox_ThemeName.Focus();
            _newThemeCount++;
        }

        public void NewThemeUpdateHandler(Command cmd)
        {
            cmd.Enabled = true;
        }



        /// <summary>
        /// Acts only after the user answers Yes, then selects the entry at the removed index, or
        /// the last entry when the removed one was last.
        /// </summary>
        public void DeleteThemeHandler(Command cmd)
        {
            MessageForm mFrm = new MessageForm();
            if (mFrm.ShowYesNo(this, "Delete Theme", "Are you sure you'd like to permenantly delete this theme?", MessageForm.MessageFormType.Warning) != DialogResult.Yes)
                return;

            ApplicationTheme deletedTheme = _GetSelectedTheme();
            _themeMgr.Remove(deletedTheme);
            // The theme file is deleted at OK or Apply, so Cancel can still restore it.
            _deletedThemes.Add(deletedTheme);
            _themesAreDirty = true;

            // The index is read before removal so the neighbour that moves into it can be
            // selected.
            int index = ListBox_Themes.Items.IndexOf(deletedTheme);
            ListBox_Themes.Items.Remove(deletedTheme);

            // Example: removing index 2 of three entries leaves two, so index is clamped to 1;
            // removing the only entry clamps it to -1.
            if (index > (ListBox_Themes.Items.Count - 1))
                index = ListBox_Themes.Items.Count - 1;

            if (index == -1)
            {
                // Nothing is left to select, so the header is cleared and the editors disabled
                // directly.
                _UpdateHeader(null);
                _EnableControls(false);
            }
            else
                ListBox_Themes.SelectedIndex = index;
        }

        public void DeleteThemeUpdateHandler(Command cmd)
        {
            // Delete needs a selection; SelectedIndex is -1 when nothing is selected.
            cmd.Enabled = ((ListBox_Themes.Items.Count > 0) && (ListBox_Themes.SelectedIndex > -1));
        }



        /// <summary>
        /// Names the copy by prefixing until the name is free: if Copy of Default is taken, Copy of
        /// Copy of Default is tried next. The copy becomes current both through the selection and
        /// directly.
        /// </summary>
        public void CopyThemeHandler(Command cmd)
        {
            ApplicationTheme selectedTheme = _GetSelectedTheme();
            string copyName = "Copy of " + selectedTheme.Name;
            while (_themeMgr.GetTheme(copyName) != null)
                copyName = "Copy of " + copyName;
            ApplicationTheme newTheme = selectedTheme.Copy(copyName);
            _themeMgr.Add(newTheme);
            ListBox_Themes.Items.Add(newTheme);
            ListBox_Themes.SelectedItem = newTheme;
            _themeMgr.CurrentTheme = newTheme;
            TextBox_ThemeName.SelectAll();
            TextBox_ThemeName.Focus();
        }

        public void CopyThemeUpdateHandler(Command cmd)
        {
            cmd.Enabled = ListBox_Themes.SelectedItems.Count > 0;
        }

		/// <summary>
		/// Returns true in every case. The snapshot and original name are retaken afterwards, so a
		/// later Cancel returns to this saved state rather than to the state at opening.
		/// </summary>
		private bool _SaveChangesToThemeList()
		{
			// Deleted files go first, so a theme that has since taken a deleted name is written.
			foreach (ApplicationTheme theme in _deletedThemes)
			{
				theme.DeleteFile();
			}
			_deletedThemes.Clear();

			foreach (ApplicationTheme theme in _themeMgr.ThemeList)
			{
				theme.Save();
			}
			
			_CopyThemeList(_themeMgr.ThemeList);
			_originalThemeName = _themeMgr.CurrentTheme?.Name;
			_themesAreDirty = false;

			return true;
		}
		
        public void ApplyChangesHandler(Command cmd)
        {
			_SaveChangesToThemeList();
        }

        public void ApplyChangesUpdateHandler(Command cmd)
        {
			// Apply is enabled only after a colour or name edit or a delete, and disabled again by a
			// save.
			cmd.Enabled = _themesAreDirty;
        }
		
        #endregion

		#region Event Handlers

		/// <summary>
		/// Blocks re-entry while a selection is applied, and tells OnColorChange to ignore panel
		/// updates made during it.
		/// </summary>
		bool _indexchanging = false;
        /// <summary>
        /// Loads the selected theme, or none, into the header and panels, then makes it the
        /// manager's current theme and recolours the form.
        /// </summary>
        private void ListBox_Themes_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if(_indexchanging)
                return;
            
            _indexchanging = true;
            
            ApplicationTheme theme = _GetSelectedTheme();
            _UpdateHeader(theme);
            _UpdateProperties(theme);
            _EnableControls(theme != null);
            _themeMgr.CurrentTheme = theme;
            _UpdateControlColors();
            _indexchanging = false;
        }
		
		/// <summary>
		/// Rejects typed characters that HM_File does not accept in file names, plus period and
		/// backslash, by marking the key handled and playing the exclamation sound; backspace
		/// always passes.
		/// </summary>
		private void TextBox_ThemeName_KeyPress(object sender, KeyPressEventArgs e)
		{
			//allow backpace
			if (e.KeyChar == (char)Keys.Back)
				return;

			//make sure char is valid
			bool charOK = HM_File.IsValidFilenameChar(e.KeyChar);

			//periods and backslashes are not allowed either
			string invalidChars = ".\\";
			foreach(char c in invalidChars)
			{
		        // Stops checking once the character is already rejected.
		        if(!charOK) break;
				if(e.KeyChar == c)
					charOK = false;
			}
		   
		   //if char is invalid, play a sound and eat keystroke
		   if(!charOK)
		   {
				e.Handled = true;
				System.Media.SystemSounds.Exclamation.Play();
		   }
		}

        /// <summary>
        /// Renames the selected theme object in place as the user types.
        /// </summary>
        private void TextBox_ThemeName_TextChanged(object sender, EventArgs e)
        {
            ApplicationTheme theme = _GetSelectedTheme();

            // An empty name cannot be saved, so the theme keeps its last name until one is typed.
            if (theme != null && TextBox_ThemeName.Text != "")
            {
                theme.Name = TextBox_ThemeName.Text;
                _themesAreDirty = true;
            }
        }




        /// <summary>
        /// Ignores changes raised while panels are filled from a theme. Otherwise it stores the
        /// colour in the setting's DefaultValue, writes it to the selected theme's property of the
        /// same name by reflection and forwards it to the manager; a name with no theme property
        /// changes only the setting.
        /// </summary>
        public void OnColorChange(object sender, EventArgs e)
        {
            if (_initializing ||  _indexchanging)
                return;

            //first, set value on settings obj.
            Panel_Color pColor = (Panel_Color)sender;
            _GetThemeSetting(pColor.PropertyName).Property.DefaultValue = pColor.PropertyColor;

            ApplicationTheme theme = _GetSelectedTheme();
            if (theme != null)
            {
                PropertyInfo pI = theme.GetType().GetProperty(pColor.PropertyName);
                if (pI != null)
                {
                    pI.SetValue(theme, pColor.PropertyColor, null);
                    _themesAreDirty = true;
                    _themeMgr.ChangeColor(pColor.PropertyName, pColor.PropertyColor);
                }
            }
        }

		#endregion

		#region Form Events
		
		private void Button_OK_Click(object sender, System.EventArgs e)
		{
			ApplyChangesHandler(null);
		}

        /// <summary>
        /// Cancel rebuilds the manager from copies of the snapshot, which also brings back themes
        /// deleted since the last save because their files are removed only on save. Any other
        /// DialogResult saves.
        /// </summary>
        private void ThemeManagementForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // ----  CANCELLED, SODNT SAVE ANYTHING ----
            if (this.DialogResult == DialogResult.Cancel)
            {
                _themeMgr.Clear();
                foreach (ApplicationTheme theme in _originalThemeList)
                {
                    _themeMgr.Add(theme.Copy());
                }
                // The current theme is found by name among the restored copies.
                _themeMgr.CurrentTheme = _themeMgr.GetTheme(_originalThemeName);
            }
            // ----  IF NOT CANCELLED, SAVE AND APPLY ----
            else
            {
                _SaveChangesToThemeList();
   
                //now save to disk
				foreach (ApplicationTheme theme in _themeMgr.ThemeList)
				{
					theme.Save();
				}
            }
        }
        #endregion
		
		/// <summary>
		/// The handler removal matches the one added in the constructor because delegates compare
		/// equal by target and method.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				_themeMgr.ThemeChanged -= new ThemeChangedHandler(OnThemeChanged);
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThemeManagementForm));
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            this.SplitContainer = new System.Windows.Forms.SplitContainer();
            this.Button_DeleteTheme = new Infragistics.Win.Misc.UltraButton();
            this.Button_Copy = new Infragistics.Win.Misc.UltraButton();
            this.Button_NewTheme = new Infragistics.Win.Misc.UltraButton();
            this.label1 = new System.Windows.Forms.Label();
            this.ListBox_Themes = new System.Windows.Forms.ListBox();
            this.ContextMenu_Theme = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MenuItem_NewTheme = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItem_CopyTheme = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItem_DeleteTheme = new System.Windows.Forms.ToolStripMenuItem();
            this.GroupBox_Colors = new System.Windows.Forms.GroupBox();
            this.ScrollPanel_Colors = new System.Windows.Forms.Panel();
            this.Panel_Header = new System.Windows.Forms.Panel();
            this.TextBox_ThemeName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.Button_Apply = new Infragistics.Win.Misc.UltraButton();
            this.Button_Cancel = new Infragistics.Win.Misc.UltraButton();
            this.BUtton_OK = new Infragistics.Win.Misc.UltraButton();
            this.SplitContainer.Panel1.SuspendLayout();
            this.SplitContainer.Panel2.SuspendLayout();
            this.SplitContainer.SuspendLayout();
            this.ContextMenu_Theme.SuspendLayout();
            this.GroupBox_Colors.SuspendLayout();
            this.Panel_Header.SuspendLayout();
            this.SuspendLayout();
            // 
            // SplitContainer
            // 
            this.SplitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SplitContainer.Cursor = System.Windows.Forms.Cursors.Default;
            this.SplitContainer.Location = new System.Drawing.Point(1, 1);
            this.SplitContainer.Name = "SplitContainer";
            // 
            // SplitContainer.Panel1
            // 
            this.SplitContainer.Panel1.BackColor = System.Drawing.Color.Transparent;
            this.SplitContainer.Panel1.Controls.Add(this.Button_DeleteTheme);
            this.SplitContainer.Panel1.Controls.Add(this.Button_Copy);
            this.SplitContainer.Panel1.Controls.Add(this.Button_NewTheme);
            this.SplitContainer.Panel1.Controls.Add(this.label1);
            this.SplitContainer.Panel1.Controls.Add(this.ListBox_Themes);
            this.SplitContainer.Panel1MinSize = 210;
            // 
            // SplitContainer.Panel2
            // 
            this.SplitContainer.Panel2.BackColor = System.Drawing.Color.Transparent;
            this.SplitContainer.Panel2.Controls.Add(this.GroupBox_Colors);
            this.SplitContainer.Panel2.Controls.Add(this.Panel_Header);
            this.SplitContainer.Size = new System.Drawing.Size(559, 253);
            this.SplitContainer.SplitterDistance = 210;
            this.SplitContainer.SplitterWidth = 5;
            this.SplitContainer.TabIndex = 9;
            // 
            // Button_DeleteTheme
            // 
            this.Button_DeleteTheme.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            appearance1.Image = ((object)(resources.GetObject("appearance1.Image")));
            this.Button_DeleteTheme.Appearance = appearance1;
            this.Button_DeleteTheme.Location = new System.Drawing.Point(144, 222);
            this.Button_DeleteTheme.Name = "Button_DeleteTheme";
            this.Button_DeleteTheme.Size = new System.Drawing.Size(63, 23);
            this.Button_DeleteTheme.SupportThemes = false;
            this.Button_DeleteTheme.TabIndex = 38;
            this.Button_DeleteTheme.Text = "Delete";
            // 
            // Button_Copy
            // 
            this.Button_Copy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            appearance2.Image = ((object)(resources.GetObject("appearance2.Image")));
            this.Button_Copy.Appearance = appearance2;
            this.Button_Copy.Location = new System.Drawing.Point(77, 222);
            this.Button_Copy.Name = "Button_Copy";
            this.Button_Copy.Size = new System.Drawing.Size(63, 23);
            this.Button_Copy.SupportThemes = false;
            this.Button_Copy.TabIndex = 37;
            this.Button_Copy.Text = "Copy";
            // 
            // Button_NewTheme
            // 
            this.Button_NewTheme.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            appearance3.Image = ((object)(resources.GetObject("appearance3.Image")));
            this.Button_NewTheme.Appearance = appearance3;
            this.Button_NewTheme.Location = new System.Drawing.Point(9, 222);
            this.Button_NewTheme.Name = "Button_NewTheme";
            this.Button_NewTheme.Size = new System.Drawing.Size(63, 23);
            this.Button_NewTheme.SupportThemes = false;
            this.Button_NewTheme.TabIndex = 36;
            this.Button_NewTheme.Text = "New";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Current Themes:";
            // 
            // ListBox_Themes
            // 
            this.ListBox_Themes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ListBox_Themes.ContextMenuStrip = this.ContextMenu_Theme;
            this.ListBox_Themes.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.ListBox_Themes.FormattingEnabled = true;
            this.ListBox_Themes.Location = new System.Drawing.Point(9, 18);
            this.ListBox_Themes.Name = "ListBox_Themes";
            this.ListBox_Themes.Size = new System.Drawing.Size(199, 192);
            this.ListBox_Themes.Sorted = true;
            this.ListBox_Themes.TabIndex = 2;
            this.ListBox_Themes.SelectedIndexChanged += new System.EventHandler(this.ListBox_Themes_SelectedIndexChanged);
            // 
            // ContextMenu_Theme
            // 
            this.ContextMenu_Theme.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuItem_NewTheme,
            this.MenuItem_CopyTheme,
            this.MenuItem_DeleteTheme});
            this.ContextMenu_Theme.Name = "ContextMenu_Theme";
            this.ContextMenu_Theme.Size = new System.Drawing.Size(117, 70);
            // 
            // MenuItem_NewTheme
            // 
            this.MenuItem_NewTheme.Name = "MenuItem_NewTheme";
            this.MenuItem_NewTheme.Size = new System.Drawing.Size(116, 22);
            this.MenuItem_NewTheme.Text = "New";
            // 
            // MenuItem_CopyTheme
            // 
            this.MenuItem_CopyTheme.Name = "MenuItem_CopyTheme";
            this.MenuItem_CopyTheme.Size = new System.Drawing.Size(116, 22);
            this.MenuItem_CopyTheme.Text = "Copy";
            // 
            // MenuItem_DeleteTheme
            // 
            this.MenuItem_DeleteTheme.Name = "MenuItem_DeleteTheme";
            this.MenuItem_DeleteTheme.Size = new System.Drawing.Size(116, 22);
            this.MenuItem_DeleteTheme.Text = "Delete";
            // 
            // GroupBox_Colors
            // 
            this.GroupBox_Colors.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.GroupBox_Colors.Controls.Add(this.ScrollPanel_Colors);
            this.GroupBox_Colors.Location = new System.Drawing.Point(6, 52);
            this.GroupBox_Colors.Name = "GroupBox_Colors";
            this.GroupBox_Colors.Size = new System.Drawing.Size(329, 199);
            this.GroupBox_Colors.TabIndex = 6;
            this.GroupBox_Colors.TabStop = false;
            // 
            // ScrollPanel_Colors
            // 
            this.ScrollPanel_Colors.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ScrollPanel_Colors.AutoScroll = true;
            this.ScrollPanel_Colors.Location = new System.Drawing.Point(6, 11);
            this.ScrollPanel_Colors.Name = "ScrollPanel_Colors";
            this.ScrollPanel_Colors.Size = new System.Drawing.Size(317, 182);
            this.ScrollPanel_Colors.TabIndex = 0;
            // 
            // Panel_Header
            // 
            this.Panel_Header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Panel_Header.Controls.Add(this.TextBox_ThemeName);
            this.Panel_Header.Controls.Add(this.label2);
            this.Panel_Header.Location = new System.Drawing.Point(3, 3);
            this.Panel_Header.Name = "Panel_Header";
            this.Panel_Header.Size = new System.Drawing.Size(340, 46);
            this.Panel_Header.TabIndex = 5;
            // 
            // TextBox_ThemeName
            // 
            this.TextBox_ThemeName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TextBox_ThemeName.Location = new System.Drawing.Point(105, 12);
            this.TextBox_ThemeName.Name = "TextBox_ThemeName";
            this.TextBox_ThemeName.Size = new System.Drawing.Size(226, 20);
            this.TextBox_ThemeName.TabIndex = 2;
            this.TextBox_ThemeName.TextChanged += new System.EventHandler(this.TextBox_ThemeName_TextChanged);
            this.TextBox_ThemeName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBox_ThemeName_KeyPress);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Theme Name:";
            // 
            // Button_Apply
            // 
            this.Button_Apply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_Apply.Location = new System.Drawing.Point(477, 266);
            this.Button_Apply.Name = "Button_Apply";
            this.Button_Apply.Size = new System.Drawing.Size(75, 23);
            this.Button_Apply.SupportThemes = false;
            this.Button_Apply.TabIndex = 13;
            this.Button_Apply.Text = "&Apply";
            // 
            // Button_Cancel
            // 
            this.Button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Button_Cancel.Location = new System.Drawing.Point(396, 266);
            this.Button_Cancel.Name = "Button_Cancel";
            this.Button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.Button_Cancel.SupportThemes = false;
            this.Button_Cancel.TabIndex = 12;
            this.Button_Cancel.Text = "&Cancel";
            // 
            // BUtton_OK
            // 
            this.BUtton_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BUtton_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BUtton_OK.Location = new System.Drawing.Point(315, 266);
            this.BUtton_OK.Name = "BUtton_OK";
            this.BUtton_OK.Size = new System.Drawing.Size(75, 23);
            this.BUtton_OK.SupportThemes = false;
            this.BUtton_OK.TabIndex = 11;
            this.BUtton_OK.Text = "&OK";
            // 
            // ThemeManagementForm
            // 
            this.AcceptButton = this.BUtton_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Button_Cancel;
            this.ClientSize = new System.Drawing.Size(562, 301);
            this.Controls.Add(this.Button_Apply);
            this.Controls.Add(this.Button_Cancel);
            this.Controls.Add(this.BUtton_OK);
            this.Controls.Add(this.SplitContainer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(570, 330);
            this.Name = "ThemeManagementForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Manage Themes";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ThemeManagementForm_FormClosing);
            this.SplitContainer.Panel1.ResumeLayout(false);
            this.SplitContainer.Panel1.PerformLayout();
            this.SplitContainer.Panel2.ResumeLayout(false);
            this.SplitContainer.ResumeLayout(false);
            this.ContextMenu_Theme.ResumeLayout(false);
            this.GroupBox_Colors.ResumeLayout(false);
            this.Panel_Header.ResumeLayout(false);
            this.Panel_Header.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
