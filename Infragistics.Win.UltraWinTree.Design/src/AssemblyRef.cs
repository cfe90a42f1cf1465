#region Using directives


#endregion // Using directives

internal class AssemblyRef
{
    public	const	string		BaseResourceName        = "Infragistics.Win.UltraWinTree.Design.strings";

	private	const	string		AssemblyPrefix          = "Infragistics";

    /// <summary>
    /// Concatenated at compile time into "Infragistics.Win.UltraWinTree.v6.1.Design"; the prefix and
    /// segments must stay constants for this to remain a constant.
    /// </summary>
    internal const string AssemblyName = AssemblyPrefix + ".Win.UltraWinTree" + ".v6.1" + ".Design";

    /// <summary>
    /// Shares AssemblyPrefix, so changing the prefix renames both name and product.
    /// </summary>
    internal const string AssemblyProduct = AssemblyPrefix + ".Win.UltraWinTree";
	
    internal const string AssemblyDescriptionBase = "Infragistics UltraTree control designer library";

	internal const string Configuration = "Release";				

    internal const string ProductTitleSuffix = "";			
}
