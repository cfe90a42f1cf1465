using System.Drawing;
using System.Globalization;
using System.Resources;

namespace ArmadilloWizardLib.Properties
{
    /// <summary>
    /// Strongly typed access to the images in Resources.resx (embedded as
    /// ArmadilloWizardLib.Properties.Resources). Each property returns a new Bitmap.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("ArmadilloWizardLib.Properties.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }

        /// <summary>Overrides the current UI culture for lookups through this class.</summary>
        internal static CultureInfo Culture { get; set; }

        internal static Bitmap Full_Armadillo_Semi_Transparent
        {
            get { return (Bitmap)ResourceManager.GetObject("Full_Armadillo_Semi_Transparent", Culture); }
        }

        internal static Bitmap bullet_ball_edge
        {
            get { return (Bitmap)ResourceManager.GetObject("bullet_ball_edge", Culture); }
        }

        internal static Bitmap bullet_ball_glass_pink
        {
            get { return (Bitmap)ResourceManager.GetObject("bullet_ball_glass_pink", Culture); }
        }

        internal static Bitmap bullet_ball_glass_green
        {
            get { return (Bitmap)ResourceManager.GetObject("bullet_ball_glass_green", Culture); }
        }

        internal static Bitmap bullet_ball_glass_yellow
        {
            get { return (Bitmap)ResourceManager.GetObject("bullet_ball_glass_yellow", Culture); }
        }
    }
}
