/*
 * Supplies the closing message of the finish page. An error text gathered in BootstrapperData
 * takes precedence over everything else; otherwise the message matches the action in
 * MainViewModel.PreLaunchAction.
 */
using SYDENOR.Bootstrap.UI.Models;
using SYDENOR.Bootstrap.UI.Properties;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace SYDENOR.Bootstrap.UI.ViewModels
{
    public class FinishViewModel : ISetupContent
    {
        private readonly MainViewModel _mainViewModel;
        private readonly BootstrapperData _bootstrapperData;

        public string Text
        {
            get
            {
                // A failed run shows the error itself, whatever action was chosen.
                if (!string.IsNullOrEmpty(_bootstrapperData.ErrorMessage))
                {
                    return _bootstrapperData.ErrorMessage;
                }

                if (_mainViewModel.PreLaunchAction != null)
                {
                    switch (_mainViewModel.PreLaunchAction.Value)
                    {
                        case LaunchAction.Uninstall:
                            return LocalizationResource.SetupContentFinishRemoveText;
                        case LaunchAction.Modify:
                            return LocalizationResource.SetupContentFinishModifyText;
                        case LaunchAction.Repair:
                            return LocalizationResource.SetupContentFinishRepairText;
                    }
                }

                // Used for Install, and also when no action is set or it is any other action, such
                // as Layout.
                return LocalizationResource.SetupContentFinishInstallText;
            }
        }

        public SetupContentType Type => SetupContentType.Finish;

        public FinishViewModel(MainViewModel mainViewModel, BootstrapperData bootstrapperData)
        {
            _mainViewModel = mainViewModel;
            _bootstrapperData = bootstrapperData;
        }
    }
}
