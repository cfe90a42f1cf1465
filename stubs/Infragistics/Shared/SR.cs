// Stand-in for the commercial WinForms control suite: the lookup of its design-time texts, written from the
// callers in this repo. The texts are in strings.resx beside this file.
using System.Resources;

namespace Infragistics.Shared
{
    /// <summary>
    /// The design-time texts (verbs, smart-tag items, prompts), by name.
    /// </summary>
    public static class SR
    {
        private static readonly ResourceManager _resources = new ResourceManager("Infragistics.Win.UltraWinTree.Design.strings", typeof(SR).Assembly);

        /// <summary>
        /// The text of that name, or null if there is none.
        /// </summary>
        public static string GetString(string name)
        {
            return _resources.GetString(name);
        }
    }
}
