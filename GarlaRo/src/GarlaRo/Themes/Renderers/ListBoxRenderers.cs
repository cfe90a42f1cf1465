/*
 * Owner-draw rendering for list and combo items. ExceptionRenderItem and ProgressListBoxRenderItem
 * override Render: each paints its background into the given bounds and may hand back a new text
 * brush through the ref parameter, which the caller then draws text with.
 * MyComboBoxRenderer.DrawItem matches the DrawItem event signature and expects sender to be a
 * ComboBox. It paints each item itself, using colors from the theme manager's current theme or
 * from fixed defaults.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GarlaRo.Themes.Renderers
{
	/// <summary>
	/// List item that shows an exception's message on a solid row, red with white text unless other
	/// colors are given.
	/// </summary>
	public class ExceptionRenderItem : ListBoxRenderItem
	{

		private System.Exception _exception;
		private string _exceptionText = "";
		private Color _backColor = Color.Red;
		private Color _foreColor = Color.White;

		public string ExceptionText
		{ 
			get { return _exceptionText; }
			set { _exceptionText = value; }
		}

		public ExceptionRenderItem(System.Exception e)
		{
			_exception = e;
			_exceptionText = e.Message;
		}

		public ExceptionRenderItem(System.Exception e, Color backColor, Color foreColor)
		{
			_exception = e;
			_exceptionText = e.Message;
			_backColor = backColor;
			_foreColor = foreColor;
		}

		/// <summary>
		/// Fills all of the bounds with the back color, then replaces textBrush with a new brush in
		/// the fore color so that the caller's text drawing uses it.
		/// </summary>
		public override void Render(Graphics g, Rectangle bounds, ref Brush textBrush)
		{

			using (SolidBrush b = new SolidBrush(_backColor))
			{
				g.FillRectangle(b, bounds);
			}

			textBrush = new SolidBrush(_foreColor);

		}

		/// <summary>
		/// Falls back to base.ToString() when there is no exception or the text has been set empty.
		/// </summary>
		public override string ToString()
		{
			if (_exception == null || _exceptionText.Length == 0)
				return base.ToString();
			return _exceptionText;
		}

	}

	public class MyComboBoxRenderer
	{
		protected ApplicationThemeManager _themeManager = ThemeManagerFactory.GetApplicationThemeManager();

		public MyComboBoxRenderer()
		{

		}

		/// <summary>
		/// Index -1 means there is no item to draw, so it returns at once. Colors start from fixed
		/// defaults, take the current theme's values when a theme is set, and switch to the
		/// highlight pair if the item is hot-tracked, focused or selected.
		/// </summary>
		public void DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index < 0)
				return;

			ComboBox cb = (ComboBox)sender;
			string format = cb.FormatString;
			Color foreColor = Color.Black;
			Color backColor = Color.White;
			Color backColorHighlight = Color.Blue;
			Color foreColorHighlight = Color.White;

			if (_themeManager.CurrentTheme != null)
			{
				backColorHighlight = _themeManager.CurrentTheme.ListHighlightBackColor;
				foreColorHighlight = _themeManager.CurrentTheme.ListHighlightForeColor;
				backColor = _themeManager.CurrentTheme.ListBoxBackColor;
				foreColor = _themeManager.CurrentTheme.ForeColor;
			}

			if ((e.State & DrawItemState.HotLight) == DrawItemState.HotLight)
			{
				backColor = backColorHighlight;
				foreColor = foreColorHighlight;
			}
			else if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
			{
				backColor = backColorHighlight;
				foreColor = foreColorHighlight;
			}
			else if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
			{
				backColor = backColorHighlight;
				foreColor = foreColorHighlight;
			}

			using (SolidBrush b = new SolidBrush(backColor))
			{
				e.Graphics.FillRectangle(b, e.Bounds);
			}

			// FormatString is applied only when it is non-empty and the item's exact runtime type
			// is DateTime; every other item is drawn with its ToString text.
			string _text = cb.Items[e.Index].ToString();
			if (format.Length > 0)
			{
				if (cb.Items[e.Index].GetType() == typeof(DateTime))
				{
					_text = ((DateTime)cb.Items[e.Index]).ToString(format);
				}
			}

			using (Brush b = new SolidBrush(foreColor))
			{
				e.Graphics.DrawString(_text, e.Font, b, e.Bounds, StringFormat.GenericDefault);
			}
		
		}
	}

	/// <summary>
	/// Shows progress as a bar: the left fraction of the row is filled and the rest goes to the
	/// base rendering.
	/// </summary>
	public class ProgressListBoxRenderItem : ColoredString
	{

		private double _percent;
		private Color _selectedTextColor = Color.White;
		private Color _selectedHighlightColor = Color.Black;
		public Color SelectedTextColor
		{
			get { return _selectedTextColor; }
			set { _selectedTextColor = value; }
		}
		public Color SelectedHighlightColor
		{
			get { return _selectedHighlightColor; }
			set { _selectedHighlightColor = value; }
		}
		public double Percent
		{
			get { return _percent; }
			set { _percent = value; }
		}

		/// <summary>
		/// Percent is a fraction of the row width, capped at the full width. With width 200 and
		/// Percent 0.25, the fill is 50 wide and the remainder starts 50 pixels in and is 150 wide.
		/// Percent 1.5 gives 300, which is capped to 200 and leaves a zero-width remainder.
		/// </summary>
		public override void Render(Graphics g, Rectangle bounds, ref Brush textBrush)
		{

			Rectangle filledRect = bounds;
			filledRect.Width = (int)Math.Min(bounds.Width, (bounds.Width * _percent));

			Rectangle remainderRect = bounds;
			remainderRect.Width = bounds.Width - filledRect.Width; // the remainder
			remainderRect.X = filledRect.Left + filledRect.Width;


			// Color.Transparent acts as an off switch here, skipping the fill or keeping the
			// caller's brush.
			if (_selectedHighlightColor != Color.Transparent)
			{
				using (SolidBrush b = new SolidBrush(_selectedHighlightColor))
				{
					g.FillRectangle(b, filledRect);
				}
			}
			if (_selectedTextColor != Color.Transparent)
			{
				textBrush = new SolidBrush(_selectedTextColor);

			}

			// The base rendering gets only the unfilled remainder and the brush that may have been
			// replaced.
			base.Render(g, remainderRect, ref textBrush);
		}
	}
}
