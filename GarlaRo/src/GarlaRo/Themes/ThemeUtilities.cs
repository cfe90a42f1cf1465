/*
 * Applies the current theme's colors to WinForms and Infragistics controls, and seeds four
 * built-in themes. The two public Setup methods walk a control tree recursively and send each
 * control through an if/else chain to a type-specific private overload. Each overload reads
 * CurrentTheme from the shared static theme manager and falls back to system colors when no theme
 * is set. CreateBaseThemes adds the Earth, Air, Fire and Water themes to a manager when they are
 * missing. UltraButtonCommandExecutor ties an UltraButton's clicks, enabled state and visibility
 * to a Command.
 */
using System.Drawing;
using System;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinProgressBar;
using Infragistics.Win.UltraWinEditors;
using WelreRex.Commands;

namespace GarlaRo.Themes
{
	/// <summary>
	/// Every method here casts the item to UltraButton, so passing any other control throws
	/// InvalidCastException.
	/// </summary>
	public class UltraButtonCommandExecutor : CommandExecutor
	{

		/// <summary>
		/// Hooks Click before calling the base method. Each call adds one more handler, so adding
		/// the same button twice makes one click run its command twice.
		/// </summary>
		public override void InstanceAdded(object item, Command cmd)
		{
			((UltraButton)item).Click += new EventHandler(button_Click);
			base.InstanceAdded(item, cmd);
		}

		public override void Enable(object item, bool bEnable)
		{
			((UltraButton)item).Enabled = bEnable;
		}

		public override void Visible(object item, bool bVisible)
		{
			((UltraButton)item).Visible = bVisible;
		}

		/// <summary>
		/// Looks up the command tied to the clicked button and runs it.
		/// </summary>
		private void button_Click(object sender, EventArgs e)
		{
			GetCommandForInstance(sender).Execute();
		}
	}
	/// <summary>
	/// The theme manager is fetched once, when the class is first used. CurrentTheme is read on
	/// every call, though, so running the setup again after a theme change applies the new colors.
	/// </summary>
	public class Utility
	{
	
		private static ApplicationThemeManager _themeManager = ThemeManagerFactory.GetApplicationThemeManager();


		/// <summary>
		/// Hot tracking is switched on and the hover color is the pressed color, so under a theme
		/// hovering and pressing look the same. Without a theme, hover is ControlDark and pressed
		/// stays Control.
		/// </summary>
		private static void SetupThemeForInfragisticsControl(UltraButton btn)
		{
			btn.HotTracking = true;
			if (_themeManager.CurrentTheme == null)
			{
				btn.HotTrackAppearance.BackColor = SystemColors.ControlDark;
			}
			else
			{
				btn.HotTrackAppearance.BackColor = _themeManager.CurrentTheme.ButtonColorPressed;
			}

			Color backColor = SystemColors.Control;
			Color foreColor = SystemColors.ControlText;
			Color backColorPressed = SystemColors.Control;

			if (_themeManager.CurrentTheme != null)
			{
				backColor = _themeManager.CurrentTheme.ButtonColor;
				foreColor = _themeManager.CurrentTheme.ButtonForeColor;
				backColorPressed = _themeManager.CurrentTheme.ButtonColorPressed;
			}
			btn.BackColor = backColor;
			btn.Appearance.BackColor = backColor;
			btn.Appearance.ForeColor = foreColor;
			btn.PressedAppearance.BackColor = backColorPressed;

		}

		/// <summary>
		/// Check editors take the theme's general BackColor rather than ButtonColor, the same back
		/// color that forms and radio buttons get. Hover uses the pressed button color.
		/// </summary>
		private static void SetupThemeForInfragisticsControl(UltraCheckEditor btn)
		{
		
			if (_themeManager.CurrentTheme == null)
			{
				btn.HotTrackingAppearance.BackColor = SystemColors.ControlDark;
			}
			else
			{
				btn.HotTrackingAppearance.BackColor = _themeManager.CurrentTheme.ButtonColorPressed;
			}
			Color backColor = SystemColors.Control;
			Color foreColor = SystemColors.ControlText;
			Color backColorPressed = SystemColors.Control;

			if (_themeManager.CurrentTheme != null)
			{
				backColor = _themeManager.CurrentTheme.BackColor;
				foreColor = _themeManager.CurrentTheme.ButtonForeColor;
				backColorPressed = _themeManager.CurrentTheme.ButtonColorPressed;
			}
			btn.BackColor = backColor;
			btn.Appearance.BackColor = backColor;
			btn.Appearance.ForeColor = foreColor;
		}

		/// <summary>
		/// Only the header is themed. Under a theme both gradient stops of the hover header get the
		/// pressed color; without a theme only the first stop is set, to ControlDark.
		/// </summary>
		private static void SetupThemeForInfragisticsControl(UltraExpandableGroupBox groupBox)
		{
			groupBox.HotTracking = true;
			if (_themeManager.CurrentTheme == null)
			{
				groupBox.HeaderHotTrackingAppearance.BackColor = SystemColors.ControlDark;
			}
			else
			{
				groupBox.HeaderHotTrackingAppearance.BackColor = _themeManager.CurrentTheme.ButtonColorPressed;
				groupBox.HeaderHotTrackingAppearance.BackColor2 = _themeManager.CurrentTheme.ButtonColorPressed;
			}

			Color backColor = SystemColors.Control;
			Color foreColor = SystemColors.ControlText;

			if (_themeManager.CurrentTheme != null)
			{
				backColor = _themeManager.CurrentTheme.ButtonColor;
				foreColor = _themeManager.CurrentTheme.ButtonForeColor;
			}
			groupBox.HeaderAppearance.BackColor = backColor;
			groupBox.HeaderAppearance.ForeColor = foreColor;
		}

		/// <summary>
		/// Body text uses the button fore color and header text uses the general ForeColor; no back
		/// color is applied.
		/// </summary>
		private static void SetupThemeForInfragisticsControl(UltraGroupBox groupBox)
		{
			Color backColor = SystemColors.Control;
			Color foreColor = SystemColors.ControlText;
			Color forecolor_main = SystemColors.ControlText;

			if (_themeManager.CurrentTheme != null)
			{
				backColor = _themeManager.CurrentTheme.ButtonColor;
				foreColor = _themeManager.CurrentTheme.ButtonForeColor;
				forecolor_main = _themeManager.CurrentTheme.ForeColor;
			}
			groupBox.Appearance.ForeColor = foreColor;
			groupBox.HeaderAppearance.ForeColor = forecolor_main;
		}

		/// <summary>
		/// The fill is a gradient from ProgressBarColorLeft to ProgressBarColorRight, and the empty
		/// track also uses the right color, so the end of the fill matches the track.
		/// </summary>
		private static void SetupThemeForInfragisticsControl(UltraProgressBar progressBar)
		{
			Color foreColor = SystemColors.ControlText;
			Color backColor = SystemColors.Control;
			Color fillColor = SystemColors.Control;
			Color fillColor2 = SystemColors.Control;
			if (_themeManager.CurrentTheme != null)
			{
				foreColor = _themeManager.CurrentTheme.ForeColor;
				backColor = _themeManager.CurrentTheme.ProgressBarColorRight;
				fillColor = _themeManager.CurrentTheme.ProgressBarColorLeft;
				fillColor2 = _themeManager.CurrentTheme.ProgressBarColorRight;
			}
			progressBar.Appearance.ForeColor = foreColor;
			progressBar.FillAppearance.ForeColor = foreColor;
			progressBar.Appearance.BackColor = backColor;
			progressBar.FillAppearance.BackColor = fillColor;
			progressBar.FillAppearance.BackColor2 = fillColor2;
		}

		/// <summary>
		/// Read-only and enabled state are read only at this moment, so toggling ReadOnly or
		/// Enabled later keeps the old color until this runs again. Without a theme both states are
		/// Control.
		/// </summary>
		private static void SetupThemeForInfragisticsControl(UltraNumericEditor numericEditor)
		{
			Color backColor = SystemColors.Control;
			if (_themeManager.CurrentTheme != null)
			{
				if (numericEditor.ReadOnly || ! numericEditor.Enabled)
				{
					backColor = _themeManager.CurrentTheme.DataEntryBackColorReadOnly;
				}
				else
				{
					backColor = _themeManager.CurrentTheme.DataEntryBackColor;
				}
			}
			numericEditor.Appearance.BackColor = backColor;
		}

		/// <summary>
		/// Normal and hot-tracked tabs share one fore color. Without a theme that is HighlightText
		/// on Control, with Highlight on hover.
		/// </summary>
		private static void SetupThemeForInfragisticsControl(UltraTabControl tabControl)
		{
			Color backColorHighlight = SystemColors.Highlight;
			Color backColor = SystemColors.Control;
			Color foreColor = SystemColors.HighlightText;

			if (_themeManager.CurrentTheme != null)
			{
				backColorHighlight = _themeManager.CurrentTheme.ButtonColorPressed;
				backColor = _themeManager.CurrentTheme.BackColor;
				foreColor = _themeManager.CurrentTheme.ButtonForeColor;
			}
			tabControl.Appearance.BackColor = backColor;
			tabControl.HotTrackAppearance.BackColor = backColorHighlight;
			tabControl.HotTrackAppearance.ForeColor = foreColor;
			tabControl.Appearance.ForeColor = foreColor;
		}

		/// <summary>
		/// Selected and hot-tracked nodes share the list highlight pair. The selected border
		/// matches its back color so no separate outline shows, and underlining on hover is turned
		/// off.
		/// </summary>
		private static void SetupThemeForInfragisticsControl(UltraTree tree)
		{
			Color backColor = SystemColors.Window;
			Color foreColor = SystemColors.WindowText;
			Color highLightBackColor = Color.Blue;
			Color highLightForeColor = Color.White;
			if (_themeManager.CurrentTheme != null)
			{
				backColor = _themeManager.CurrentTheme.ListBoxBackColor;
				foreColor = _themeManager.CurrentTheme.ForeColor;
				highLightBackColor = _themeManager.CurrentTheme.ListHighlightBackColor;
				highLightForeColor = _themeManager.CurrentTheme.ListHighlightForeColor;

			}
			tree.Appearance.BackColor = backColor;
			tree.Appearance.ForeColor = foreColor;
			tree.Override.SelectedNodeAppearance.BorderColor = highLightBackColor;
			tree.Override.SelectedNodeAppearance.BackColor = highLightBackColor;
			tree.Override.SelectedNodeAppearance.ForeColor = highLightForeColor;
			tree.Override.HotTracking = DefaultableBoolean.True;
			tree.Override.HotTrackingNodeAppearance.FontData.Underline = DefaultableBoolean.False;
			tree.Override.HotTrackingNodeAppearance.BackColor = highLightBackColor;
			tree.Override.HotTrackingNodeAppearance.ForeColor = highLightForeColor;
		}

		/// <summary>
		/// Only the first test that passes in the chain runs, so a control is styled by at most one
		/// overload. Every child is then visited recursively whether or not the parent matched, so
		/// calling this on a form reaches all nested controls.
		/// </summary>
		public static void SetupThemeForInfragisticsControls(Control c)
		{
			if (HM_Util.IsSubclassOfRawGeneric(typeof(UltraButton), c.GetType()))
			{
				SetupThemeForInfragisticsControl((UltraButton)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(UltraExpandableGroupBox), c.GetType()))
			{
				SetupThemeForInfragisticsControl((UltraExpandableGroupBox)c);

			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(UltraGroupBox), c.GetType()))
			{
				SetupThemeForInfragisticsControl((UltraGroupBox)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(UltraProgressBar), c.GetType()))
			{

				SetupThemeForInfragisticsControl((UltraProgressBar)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(UltraCheckEditor), c.GetType()))
			{
				SetupThemeForInfragisticsControl((UltraCheckEditor)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(UltraNumericEditor), c.GetType()))
			{
				SetupThemeForInfragisticsControl((UltraNumericEditor)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(UltraTabControl), c.GetType()))
			{
				SetupThemeForInfragisticsControl((UltraTabControl)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(UltraTree), c.GetType()))
			{
				SetupThemeForInfragisticsControl((UltraTree)c);
			}
			foreach (Control c2 in c.Controls)
			{
				Utility.SetupThemeForInfragisticsControls(c2);
			}
		}
		private static void SetupThemeForWinformsControl(RadioButton btn)
		{
			Color backColor = SystemColors.Control;
			Color foreColor = SystemColors.ControlText;


			if (_themeManager.CurrentTheme != null)
			{
				backColor = _themeManager.CurrentTheme.BackColor;
				foreColor = _themeManager.CurrentTheme.ForeColor;
			}
			btn.BackColor = backColor;
			btn.ForeColor = foreColor;
		}

		/// <summary>
		/// Labels keep their own back color; only the text color changes.
		/// </summary>
		private static void SetupThemeForWinformsControl(Label label)
		{
			Color foreColor = SystemColors.ControlText;


			if (_themeManager.CurrentTheme != null)
			{
				foreColor = _themeManager.CurrentTheme.ForeColor;
			}
			label.ForeColor = foreColor;
		}

		/// <summary>
		/// Picture boxes are always made transparent, with or without a theme; only the fore color
		/// follows the theme.
		/// </summary>
		private static void SetupThemeForWinformsControl(PictureBox pic)
		{
			Color backColor = Color.Transparent;
			Color foreColor = SystemColors.ControlText;


			if (_themeManager.CurrentTheme != null)
			{
				foreColor = _themeManager.CurrentTheme.ForeColor;
			}
			pic.BackColor = backColor;
			pic.ForeColor = foreColor;
		}

		private static void SetupThemeForWinformsControl(Form form)
		{
			Color backColor = SystemColors.Control;
			Color foreColor = SystemColors.ControlText;


			if (_themeManager.CurrentTheme != null)
			{
				backColor = _themeManager.CurrentTheme.BackColor;
				foreColor = _themeManager.CurrentTheme.ForeColor;
			}
			form.BackColor = backColor;
			form.ForeColor = foreColor;
		}

		/// <summary>
		/// Under a theme, visited and unvisited links both take LinkColor; without a theme they are
		/// blue and brown.
		/// </summary>
		private static void SetupThemeForWinformsControl(LinkLabel link)
		{
				Color linkColor = Color.Blue;
			Color visitedLinkColor = Color.Brown;

			if (_themeManager.CurrentTheme != null)
			{
				linkColor  = _themeManager.CurrentTheme.LinkColor;
				visitedLinkColor  = _themeManager.CurrentTheme.LinkColor;
			}
			link.LinkColor = linkColor;
			link.VisitedLinkColor = visitedLinkColor;
		}

		/// <summary>
		/// Only the back color is set, from ListBoxBackColor or Window.
		/// </summary>
		private static void SetupThemeForWinformsControl(ListBox listbox)
		{
			Color backColor = SystemColors.Window;

			if (_themeManager.CurrentTheme != null)
			{
				backColor = _themeManager.CurrentTheme.ListBoxBackColor;
			}
			listbox.BackColor = backColor;
		}
		private static void SetupThemeForWinformsControl(ListView listview)
		{
		}

		private static void SetupThemeForWinformsControl(ProgressBar bar)
		{
		}

		/// <summary>
		/// Read-only or disabled boxes get DataEntryBackColorReadOnly. The state is read only once,
		/// and without a theme both states use Window.
		/// </summary>
		private static void SetupThemeForWinformsControl(TextBox textbox)
		{
			Color color = SystemColors.Window;
			if (_themeManager.CurrentTheme != null)
			{
				if (textbox.ReadOnly || ! textbox.Enabled)
				{
					color = _themeManager.CurrentTheme.DataEntryBackColorReadOnly;
				}
				else
				{
					color = _themeManager.CurrentTheme.DataEntryBackColor;	
				}
			}
			textbox.BackColor = color;
		}

		private static void SetupThemeForWinformsControl(CheckBox checkbox)
		{
			Color color = SystemColors.Control;
			Color forecolor = SystemColors.ControlText;
			if (_themeManager.CurrentTheme != null)
			{
				color = _themeManager.CurrentTheme.BackColor;
				forecolor = _themeManager.CurrentTheme.ForeColor;
			}
			checkbox.BackColor = color;
			checkbox.ForeColor = forecolor;
		}

		/// <summary>
		/// Combo boxes take the general form colors, not ListBoxBackColor.
		/// </summary>
		private static void SetupThemeForWinformsControl(ComboBox combobox)
		{
			Color backColor = SystemColors.Control;
			Color foreColor = SystemColors.ControlText;

			if (_themeManager.CurrentTheme != null)
			{
				backColor = _themeManager.CurrentTheme.BackColor;
				foreColor = _themeManager.CurrentTheme.ForeColor;
			}
			combobox.BackColor = backColor;
			combobox.ForeColor = foreColor;
		}

		/// <summary>
		/// Uses the same first-match-then-recurse walk as the Infragistics version. LinkLabel is a
		/// WinForms subclass of Label, so keep its test ahead of Label's for link labels to reach
		/// the LinkLabel overload. Form is matched too, so starting from a form sets the form's own
		/// colors before its children's.
		/// </summary>
		public static void SetupThemeForWinformsControls(Control c)
		{
			if (HM_Util.IsSubclassOfRawGeneric(typeof(RadioButton), c.GetType()))
			{
				SetupThemeForWinformsControl((RadioButton)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(Form), c.GetType()))
			{
				SetupThemeForWinformsControl((Form)c);

			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(LinkLabel), c.GetType()))
			{
				SetupThemeForWinformsControl((LinkLabel)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(ProgressBar), c.GetType()))
			{

				SetupThemeForWinformsControl((ProgressBar)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(Label), c.GetType()))
			{
				SetupThemeForWinformsControl((Label)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(PictureBox), c.GetType()))
			{
				SetupThemeForWinformsControl((PictureBox)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(ListBox), c.GetType()))
			{
				SetupThemeForWinformsControl((ListBox)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(TextBox), c.GetType()))
			{
				SetupThemeForWinformsControl((TextBox)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(CheckBox), c.GetType()))
			{
				SetupThemeForWinformsControl((CheckBox)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(ListView), c.GetType()))
			{
				SetupThemeForWinformsControl((ListView)c);
			}
			else if (HM_Util.IsSubclassOfRawGeneric(typeof(ComboBox), c.GetType()))
			{
				SetupThemeForWinformsControl((ComboBox)c);
			}
			foreach (Control c2 in c.Controls)
			{
				Utility.SetupThemeForWinformsControls(c2);
			}
		}

		/// <summary>
		/// Adds each built-in theme only when the manager has none by that name, so repeated calls
		/// create no duplicates and an existing theme with that name is left untouched. Properties
		/// a block doesn't set stay as a fresh ApplicationTheme has them; Air and Water, for
		/// example, set no ForeColor.
		/// </summary>
		public static void CreateBaseThemes(ApplicationThemeManager mgr)
		{
			if (mgr.GetTheme("Earth") == null)
			{
				ApplicationTheme theme;
				theme = new ApplicationTheme();
				theme.Name = "Earth";
				theme.BackColor = Color.PaleGoldenrod;
				theme.ForeColor = Color.Black;
				theme.MenuBackTopColor = Color.PaleGoldenrod;
				theme.MenuBackBottomColor = Color.DarkKhaki;
				theme.MenuForeColor = Color.Black;
				theme.ChartColorBottom = Color.YellowGreen;
				theme.ChartColorTop = Color.LemonChiffon;
				theme.ProgressBarColorLeft = Color.Firebrick;
				theme.ProgressBarColorRight = Color.BurlyWood;
				theme.ButtonColor = Color.LightYellow;
				theme.ButtonColorPressed = Color.DarkGoldenrod;
				theme.InfoPaneColor = Color.AliceBlue;
				theme.JobNodeHighlight = Color.AliceBlue;
				theme.JobNodeForeColor = Color.Black;
				theme.SiteNodeHighlight = Color.Transparent;
				theme.SiteNodeForeColor = Color.ForestGreen;
				theme.PassNodeHighlight = Color.Transparent;
				theme.PassNodeForeColor = Color.Firebrick;
				theme.PassInfoNodeHighlight = Color.Transparent;
				theme.PassInfoNodeForeColor = Color.DarkSlateGray;
				theme.AGMNodeHighlight = Color.Transparent;
				theme.AGMNodeForeColor = Color.MediumBlue;
				theme.ListHighlightBackColor = Color.DarkGoldenrod;
				theme.ListHighlightForeColor = Color.Black;
				theme.DetectedPassLineColor = Color.Goldenrod;
				theme.SelectedPassLineColor = Color.Black;
				theme.ListBoxProgressColor = Color.Maroon;
				theme.ListBoxBackColor = Color.Beige;
				theme.AttentionColor = Color.Red;
				theme.ZoomBoxColor = Color.Red;
				theme.GraphMFLZColor = Color.Purple;
				theme.GraphAntColor3 = Color.Orange;
				mgr.Add(theme);
			}
			// Air and Water set DataEntryBackColorReadOnly. Earth and Fire leave it unset, and
			// read-only text boxes and numeric editors show whatever that leaves.
			if (mgr.GetTheme("Air") == null)
			{
				ApplicationTheme theme;
				theme = new ApplicationTheme();
				theme.Name = "Air"; 
				theme.BackColor = Color.MintCream;
				theme.MenuBackTopColor = Color.WhiteSmoke;
				theme.MenuBackBottomColor = Color.PowderBlue;
				theme.ButtonColor = Color.LightSkyBlue;
				theme.ButtonColorPressed = Color.AliceBlue;
				theme.InfoPaneColor = Color.LightYellow;
				theme.ProgressBarColorLeft = Color.SkyBlue;
				theme.ProgressBarColorRight = Color.WhiteSmoke;
				theme.ListHighlightBackColor = Color.LightSkyBlue;
				theme.ListHighlightForeColor = Color.Black;
				theme.DetectedPassLineColor = Color.SkyBlue;
				theme.SelectedPassLineColor = Color.Black;
				theme.ChartColorBottom = Color.PowderBlue;
				theme.ChartColorTop = Color.AliceBlue;
				theme.AttentionColor = Color.Red;
				theme.ZoomBoxColor = Color.DarkBlue;
				theme.DataEntryBackColorReadOnly = Color.Azure;
				mgr.Add(theme);
			}

			// Fire is the only built-in theme that sets LinkColor and InfoPaneTextColor.
			if (mgr.GetTheme("Fire") == null)
			{
				ApplicationTheme theme;
				theme = new ApplicationTheme();
				theme.Name = "Fire";
				theme.BackColor = Color.Gold;
				theme.ForeColor = Color.Brown;
				theme.MenuBackTopColor = Color.Orange;
				theme.MenuBackBottomColor = Color.Gold;
				theme.MenuForeColor = Color.Brown;
				theme.ButtonColor = Color.IndianRed;
				theme.ButtonColorPressed = Color.Goldenrod;
				theme.ProgressBarColorLeft = Color.DarkRed;
				theme.ProgressBarColorRight = Color.PaleGoldenrod;
				theme.ListHighlightBackColor = Color.Goldenrod;
				theme.ListHighlightForeColor = Color.Black;
				theme.DetectedPassLineColor = Color.SteelBlue;
				theme.SelectedPassLineColor = Color.Black;
				theme.ChartColorBottom = Color.BlanchedAlmond;
				theme.ChartColorTop = Color.Wheat;
				theme.AttentionColor = Color.Blue;
				theme.ListBoxBackColor = Color.PaleGoldenrod;
				theme.ZoomBoxColor = Color.DarkRed;
				theme.LinkColor = Color.Black;
				theme.InfoPaneColor = Color.LightYellow;
				theme.InfoPaneTextColor = Color.BlanchedAlmond;
				theme.GraphAntColor = Color.Chocolate;
				theme.GraphAntColor2 = Color.HotPink;
				theme.GraphAntColor3 = Color.Crimson;
				mgr.Add(theme);
			}
			// Water uses LightSkyBlue for both BackColor and ButtonColor, so buttons and
			// expandable group box headers share the form's background color.
			if (mgr.GetTheme("Water") == null)
			{
				ApplicationTheme theme;
				theme = new ApplicationTheme();
				theme.Name = "Water";
				theme.BackColor = Color.LightSkyBlue;
				theme.MenuBackTopColor = Color.WhiteSmoke;
				theme.MenuBackBottomColor = Color.LightSeaGreen;
				theme.ButtonColor = Color.LightSkyBlue;
				theme.ButtonColorPressed = Color.LightSeaGreen;
				theme.InfoPaneColor = Color.PowderBlue;
				theme.ProgressBarColorLeft = Color.LightBlue;
				theme.ProgressBarColorRight = Color.LightSeaGreen;
				theme.ListHighlightBackColor = Color.LightSeaGreen;
				theme.ListHighlightForeColor = Color.Black;
				theme.DetectedPassLineColor = Color.SteelBlue;
				theme.SelectedPassLineColor = Color.Black;
				theme.ChartColorBottom = Color.CadetBlue;
				theme.ChartColorTop = Color.AliceBlue;
				theme.AttentionColor = Color.Red;
				theme.ListBoxBackColor = Color.LightBlue;
				theme.DataEntryBackColorReadOnly = Color.CadetBlue;
				mgr.Add(theme);
			}
		}
	}
}
