namespace SYDENOR.Bootstrap.UI.Models;

/// <summary>
/// The pages of the setup wizard.
/// </summary>
public enum SetupContentType
{
    Welcome,
    Change,
    SelectFeatures,
    Confirm,
    Progress,
    Finish
}
