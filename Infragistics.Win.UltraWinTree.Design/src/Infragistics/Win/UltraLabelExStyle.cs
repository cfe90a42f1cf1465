#region Using directives

using System;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Security;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree.Design;

#endregion // Using directives

namespace Infragistics.Win
{
    #region UltraLabelExStyle Enum

    /// <summary>
    /// Specifies styles supported for the <see cref="Infragistics.Win.UltraLabelEx"/> control.
    /// </summary>
    /// <see cref="Infragistics.Win.UltraLabelEx"/>
    /// <see cref="UltraLabelEx.LabelStyle"/>
    internal enum UltraLabelExStyle
    {
        /// <summary>
        /// The <see cref="UltraLabelEx"/> will have default style.
        /// </summary>
        Default = 0,

        /// <summary>
        /// The <see cref="UltraLabelEx"/> will have Office2003OutlookNavPaneCurrentGroupHeader style.
        /// </summary>
        Office2003OutlookNavPaneCurrentGroupHeader = 1,

        /// <summary>
        /// The <see cref="UltraLabelEx"/> will have Office2003OutlookNavPaneGroupHeader style.
        /// </summary>
        Office2003OutlookNavPaneGroupHeader = 2
    }

    #endregion // UltraLabelExStyle Enum
}
