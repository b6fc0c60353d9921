namespace SYDENOR.Bootstrap.UI.Models;

/// <summary>
/// What detection found of the product. The order is a rank: related-bundle detection only moves
/// the state upwards (compared with &lt;), so Unknown sits below every detected state.
/// </summary>
public enum ProductInstallationState
{
    Initialized,
    Unknown,
    NotInstalled,
    OlderVersionInstalled,
    SameVersionInstalled,
    /// <summary>
    /// Detect-begin reports this bundle itself as installed, which is the same version.
    /// </summary>
    Installed = SameVersionInstalled,
    NewerVersionInstalled
}
