namespace ArmadilloWizardLib.com.belnetix.services
{

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void UploadSnapshotCompletedEventHandler(object sender, UploadSnapshotCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAGMLicenseExpiryCompletedEventHandler(object sender, GetAGMLicenseExpiryCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAllAGMLicensesCompletedEventHandler(object sender, GetAllAGMLicensesCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAGMLicenseExpiry2CompletedEventHandler(object sender, GetAGMLicenseExpiry2CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAllAGMLicenses2CompletedEventHandler(object sender, GetAllAGMLicenses2CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetCompanysForUserCompletedEventHandler(object sender, GetCompanysForUserCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAllUserAccountsForCompanyCompletedEventHandler(object sender, GetAllUserAccountsForCompanyCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAvailableRemoteAGMsCompletedEventHandler(object sender, GetAvailableRemoteAGMsCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAvailableRemoteAGMs2CompletedEventHandler(object sender, GetAvailableRemoteAGMs2CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAvailableRemoteAGMs3CompletedEventHandler(object sender, GetAvailableRemoteAGMs3CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAvailableRemoteAGMs4CompletedEventHandler(object sender, GetAvailableRemoteAGMs4CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAvailableRemoteAGMs5CompletedEventHandler(object sender, GetAvailableRemoteAGMs5CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void GetAvailableRemoteAGMs6CompletedEventHandler(object sender, GetAvailableRemoteAGMs6CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.7.3062.0")]
    public delegate void CreateAnalyzerRunCompletedEventHandler(object sender, CreateAnalyzerRunCompletedEventArgs e);

}
