namespace ArmadilloWizardLib.com.belnetix.services.LiveViewerService
{

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void AddAGMStatusCompletedEventHandler(object sender, AddAGMStatusCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void RegisterInstallationCompletedEventHandler(object sender, RegisterInstallationCompletedEventArgs e);

}
