/*
 * Backs the change page, where the user picks a maintenance action. The action lives in
 * MainViewModel.PreLaunchAction, which the confirm and finish pages also read. Reading
 * LaunchAction while it is unset stores Repair there as the default those pages then see.
 */
using SYDENOR.Bootstrap.UI.Models;
using SYDENOR.Bootstrap.UI.ViewModels.Base;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;


namespace SYDENOR.Bootstrap.UI.ViewModels
{
    public class ChangeViewModel : ViewModelBase, ISetupContent
    {
        private readonly MainViewModel _mainViewModel;

        public LaunchAction LaunchAction
        {
            get
            {
                if (_mainViewModel.PreLaunchAction == null)
                {
                    var action = LaunchAction.Repair;
                    _mainViewModel.PreLaunchAction = action;
                    return action;
                }

                return _mainViewModel.PreLaunchAction.Value;
            }
            set
            {
                // Writes to the shared MainViewModel, so the choice carries over to the later
                // pages.
                _mainViewModel.PreLaunchAction = value;
                OnPropertyChanged(nameof(LaunchAction));
            }
        }

        public SetupContentType Type => SetupContentType.Change;

        public ChangeViewModel(MainViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
        }
    }

}
