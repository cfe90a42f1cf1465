using System.Drawing;
using System.Globalization;
using System.Resources;

namespace GarlaRo.Properties
{
    /// <summary>
    /// Strongly typed access to the images in Resources.resx (embedded as GarlaRo.Properties.Resources).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("GarlaRo.Properties.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }

        /// <summary>Overrides the current UI culture for lookups through this class.</summary>
        internal static CultureInfo Culture { get; set; }

        internal static Bitmap Error
        {
            get { return (Bitmap)ResourceManager.GetObject("Error", Culture); }
        }

        internal static Bitmap Warning
        {
            get { return (Bitmap)ResourceManager.GetObject("Warning", Culture); }
        }

        internal static Bitmap Info
        {
            get { return (Bitmap)ResourceManager.GetObject("Info", Culture); }
        }
    }
}
