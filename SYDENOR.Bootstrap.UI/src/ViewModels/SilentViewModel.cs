/*
 * Runs a launch action without UI. It polls once a second until detection has finished and the
 * product state is known, then plans the action and polls again until the installation state
 * reports success or failure. An install is skipped when the same or a newer version is already
 * installed. The flags are set only by the bootstrapper event handlers, so ExecuteAsync relies on
 * those events arriving.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SYDENOR.Bootstrap.UI.Models;

namespace SYDENOR.Bootstrap.UI.ViewModels;

public class SilentViewModel
{
    private readonly BootstrapperData _bootstrapperData;
    private readonly LaunchAction _launchAction;
    private ProductInstallationState _productInstallationState;
    private bool _isInitialized;
    private bool _isFinished;

    public SilentViewModel(BootstrapperData bootstrapperData, LaunchAction launchAction)
    {
        _bootstrapperData = bootstrapperData;
        _launchAction = launchAction;

        bootstrapperData.DetectComplete += OnDetectComplete;

        bootstrapperData.ProductInstallationStateChanged.Subscribe(productInstallationState => _productInstallationState = productInstallationState);

        bootstrapperData.InstallationStateChanged.Subscribe(installationState =>
        {
            switch (installationState)
            {
                case InstallationState.Applied:
                case InstallationState.Failed:
                case InstallationState.FailedRollbackCompleted:
                    _isFinished = true;
                    break;
            }
        });
    }

    public async Task ExecuteAsync()
    {
        await WaitUntilInitializedAsync();

        if (_isFinished)
        {
            return;
        }
            
        // Only Install is skipped here; for example, Uninstall still runs against a same-version
        // product.
        if (_launchAction == LaunchAction.Install && _productInstallationState is ProductInstallationState.SameVersionInstalled or ProductInstallationState.NewerVersionInstalled)
        {
            return;
        }
            
        _bootstrapperData.PlanAction(_launchAction);

        await WaitUntilFinishedAsync();
    }

    private void OnDetectComplete(object sender, DetectCompleteEventArgs e)
    {
        _isInitialized = true;
    }

    private async Task WaitUntilInitializedAsync()
    {
        // Keeps waiting while detection has not completed or the product state still holds its
        // Initialized value. It stops early if a failure or completion was already reported.
        while (!_isFinished && (!_isInitialized || _productInstallationState == ProductInstallationState.Initialized))
        {
            await Task.Delay(1000);
        }
    }        
        
    private async Task WaitUntilFinishedAsync()
    {
        while (!_isFinished)
        {
            await Task.Delay(1000);
        }
    }
}
