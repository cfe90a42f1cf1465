// Stand-in for the completion arguments of the com.belnetix web-service proxies' asynchronous calls, named by
// the *CompletedEventHandler delegates in ArmadilloWizardLib/src/ArmadilloWizardLib/com/belnetix/services. No caller reads a result.
using System;
using System.ComponentModel;

namespace ArmadilloWizardLib.com.belnetix.services
{
    /// <summary>
    /// None of these classes has a Result property. The classes the web-service proxy generator
    /// makes for calls that return a value expose it as Result, which raises the call's error or
    /// cancellation before giving the value.
    /// </summary>
    public class UploadSnapshotCompletedEventArgs : AsyncCompletedEventArgs
    {
        public UploadSnapshotCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAGMLicenseExpiryCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAGMLicenseExpiryCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAllAGMLicensesCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAllAGMLicensesCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAGMLicenseExpiry2CompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAGMLicenseExpiry2CompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAllAGMLicenses2CompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAllAGMLicenses2CompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetCompanysForUserCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetCompanysForUserCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAllUserAccountsForCompanyCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAllUserAccountsForCompanyCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAvailableRemoteAGMsCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAvailableRemoteAGMsCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAvailableRemoteAGMs2CompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAvailableRemoteAGMs2CompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAvailableRemoteAGMs3CompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAvailableRemoteAGMs3CompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAvailableRemoteAGMs4CompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAvailableRemoteAGMs4CompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAvailableRemoteAGMs5CompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAvailableRemoteAGMs5CompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAvailableRemoteAGMs6CompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAvailableRemoteAGMs6CompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class CreateAnalyzerRunCompletedEventArgs : AsyncCompletedEventArgs
    {
        public CreateAnalyzerRunCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }
}

namespace ArmadilloWizardLib.com.belnetix.services.ArmadilloAuthentication
{
    public class GetAuthenticationTokenCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAuthenticationTokenCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class ValidateTokenCompletedEventArgs : AsyncCompletedEventArgs
    {
        public ValidateTokenCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAuthenticationToken2CompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAuthenticationToken2CompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }
}

namespace ArmadilloWizardLib.com.belnetix.services.LiveViewerService
{
    public class AddAGMStatusCompletedEventArgs : AsyncCompletedEventArgs
    {
        public AddAGMStatusCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class RegisterInstallationCompletedEventArgs : AsyncCompletedEventArgs
    {
        public RegisterInstallationCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }
}
