namespace GarlaRo.Themes
{
    /// <summary>
    /// Manage the theming software
    /// </summary>
    public static class ThemeManagerFactory
    {
        /// <summary>
        /// This always returns the single shared manager instance.
        /// </summary>
        public static ApplicationThemeManager GetApplicationThemeManager()
        {
            return ApplicationThemeManager.Instance;
        }
    }
}
