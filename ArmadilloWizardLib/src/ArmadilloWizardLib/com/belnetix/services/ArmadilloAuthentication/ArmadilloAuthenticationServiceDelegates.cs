namespace ArmadilloWizardLib.com.belnetix.services.ArmadilloAuthentication
{

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAuthenticationTokenCompletedEventHandler(object sender, GetAuthenticationTokenCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void ValidateTokenCompletedEventHandler(object sender, ValidateTokenCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAuthenticationToken2CompletedEventHandler(object sender, GetAuthenticationToken2CompletedEventArgs e);
}
