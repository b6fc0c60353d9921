/*
 * Supplies the localized question shown on the confirm page, chosen by the action in
 * MainViewModel.PreLaunchAction. The class raises no change notifications, so Text is read when
 * the view binds to it.
 */
using SYDENOR.Bootstrap.UI.Models;
using SYDENOR.Bootstrap.UI.Properties;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace SYDENOR.Bootstrap.UI.ViewModels
{
    public class ConfirmViewModel : ISetupContent
    {
        private readonly MainViewModel _mainViewModel;

        public string Text
        {
            get
            {
                if (_mainViewModel.PreLaunchAction != null)
                {
                    switch (_mainViewModel.PreLaunchAction.Value)
                    {
                        case LaunchAction.Uninstall:
                            return LocalizationResource.SetupContentConfirmUninstallText;
                        case LaunchAction.Install:
                            return LocalizationResource.SetupContentConfirmInstallText;
                        case LaunchAction.Modify:
                            return LocalizationResource.SetupContentConfirmModifyText;
                        case LaunchAction.Repair:
                            return LocalizationResource.SetupContentConfirmRepairText;
                    }
                }

                // Reached when no action is set, or for any action other than the four named, such
                // as Layout. Both cases give empty text.
                return string.Empty;
            }
        }

        public SetupContentType Type => SetupContentType.Confirm;

        public ConfirmViewModel(MainViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
        }
    }
}
