/*
 * Supplies the welcome page: a localized title with the bundle's display name inserted into the
 * format string, a fixed localized body, and the Welcome type used for navigation.
 */
using SYDENOR.Bootstrap.UI.Models;
using SYDENOR.Bootstrap.UI.Properties;

namespace SYDENOR.Bootstrap.UI.ViewModels;

public class WelcomeViewModel : ISetupContent
{
    private readonly BootstrapperData _bootstrapperData;

    public string Title => string.Format(LocalizationResource.SetupContentWelcomeTitle, _bootstrapperData.DisplayName);

    public string Content => LocalizationResource.SetupContentWelcomeText;
    
    public SetupContentType Type => SetupContentType.Welcome;

    public WelcomeViewModel(BootstrapperData bootstrapperData)
    {
        _bootstrapperData = bootstrapperData;
    }
}
