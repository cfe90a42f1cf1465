// Stand-in for the commercial WinForms control suite: the base of its controls' Windows Forms designers,
// written from the one designer in this repo that derives from it.
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace Infragistics.Win
{
    /// <summary>
    /// Design-time behaviour shared by the controls' designers: that of ControlDesigner.
    /// </summary>
    public class UltraControlDesigner : ControlDesigner
    {
        /// <summary>
        /// Whether the control comes from a base form, as the host's inheritance service tells (not inherited
        /// without one). Read by Inherited; Mono's ControlDesigner does not answer it itself.
        /// </summary>
        protected override InheritanceAttribute InheritanceAttribute
        {
            get
            {
                IInheritanceService service = GetService(typeof(IInheritanceService)) as IInheritanceService;
                return service == null ? System.ComponentModel.InheritanceAttribute.Default : service.GetInheritanceAttribute(Component);
            }
        }
    }
}
