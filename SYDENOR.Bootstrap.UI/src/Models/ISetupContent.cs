namespace SYDENOR.Bootstrap.UI.Models;

/// <summary>
/// A view model shown as one page of the wizard.
/// </summary>
public interface ISetupContent
{
    SetupContentType Type { get; }
}
