using System.Windows.Forms;
using WelreRex;

/// @file ThemeHandler.cs contains definitions to handle different User Interface themes.

namespace GarlaRo.Themes
{
    /// <summary>Signature of function to handle re-theming the UI.</summary>
    public delegate void ThemeChangedHandler(ApplicationTheme newTheme);
} // end of namespace GarlaRo.Themes
