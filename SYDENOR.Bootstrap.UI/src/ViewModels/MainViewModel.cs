/*
 * Drives the interactive setup wizard by swapping the current page view model between Welcome,
 * Change, SelectFeatures, Confirm, Progress and Finish. The first page appears only once detection
 * completes. After that, the Back and Next commands move between pages according to the detected
 * product state and the chosen launch action. Reaching Progress plans that action on the shared
 * bootstrapper data. Installation state changes pushed from that data either shut the UI down on
 * success or show the Finish page on failure.
 */
using System;
using System.Windows.Input;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SYDENOR.Bootstrap.UI.Models;
using SYDENOR.Bootstrap.UI.Properties;
using SYDENOR.Bootstrap.UI.Utils;
using SYDENOR.Bootstrap.UI.ViewModels.Base;

namespace SYDENOR.Bootstrap.UI.ViewModels;

public class MainViewModel : ViewModelBase
{
    private readonly BootstrapperData _bootstrapperData;
    private ISetupContent _setupContent;
    private string _nextActionText;
    private InstallationState _installState;
    private ProductInstallationState _productInstallationState;

    public string Title => _bootstrapperData.DisplayName;
        
    /// <summary>
    /// Stays null until the SelectFeatures page defaults it to Install or the Change page sets it.
    /// It decides the Change→next branch, the Confirm button caption and the action that gets
    /// planned.
    /// </summary>
    public LaunchAction? PreLaunchAction { get; set; }

    public ISetupContent SetupContent
    {
        get => _setupContent;
        set => SetField(ref _setupContent, value);
    }

    public string NextActionText
    {
        get => _nextActionText;
        set => SetField(ref _nextActionText, value);
    }

    public InstallationState InstallationState
    {
        get => _installState;
        set => SetField(ref _installState, value);
    }
        
    public ProductInstallationState ProductInstallationState
    {
        get => _productInstallationState;
        set => SetField(ref _productInstallationState, value);
    }

    public ICommand CommandBack { get; }
    public ICommand CommandNext { get; }
    public ICommand CommandExit { get; }
        
    public MainViewModel(BootstrapperData bootstrapperData)
    {
        _bootstrapperData = bootstrapperData;

        // Without this handler no page is ever set, and the Back and Next commands stay disabled
        // because SetupContent is null.
        _bootstrapperData.DetectComplete += OnDetectComplete;

        _bootstrapperData.ProductInstallationStateChanged.Subscribe(productInstallationState => ProductInstallationState = productInstallationState);
            
        _bootstrapperData.InstallationStateChanged.Subscribe(installationState =>
        {
            // Assigned before the switch so bindings and CommandExit's can-execute check see the
            // new state even when the process then shuts down.
            InstallationState = installationState;

            switch (installationState)
            {
                case InstallationState.Applied:
                    // A successful apply closes the UI at once without showing the Finish page.
                    // Only the two failure states lead to Finish.
                    Exit();
                    break;
                case InstallationState.Failed:
                case InstallationState.FailedRollbackCompleted:
                    ChangeContent(SetupContentType.Finish);
                    break;
            }
        });
            
        // Back is offered only on pages that have a predecessor. Welcome, Progress and Finish have
        // none, so it is disabled there.
        CommandBack = new RelayCommand(_ => Back(), _ => SetupContent?.Type is SetupContentType.Change or SetupContentType.SelectFeatures or SetupContentType.Confirm);
        CommandNext = new RelayCommand(_ => Next(), _ => SetupContent?.Type is SetupContentType.Welcome or SetupContentType.Change or SetupContentType.SelectFeatures or SetupContentType.Confirm);
        // Exiting is blocked only while the plan is being applied, so it stays available on every
        // wizard page, and even on Finish.
        CommandExit = new RelayCommand(_ => Exit(), _ => InstallationState != InstallationState.Applying);
    }

    private void Back()
    {
        switch (SetupContent.Type)
        {
            case SetupContentType.Change:
            case SetupContentType.SelectFeatures:
                ChangeContent(SetupContentType.Welcome);
                break;
            case SetupContentType.Confirm:
                // Returns to whichever page Next came from. A new or upgrade install came through
                // SelectFeatures and a same-version one through Change. For any other detected
                // state the page stays as it is.
                if (_bootstrapperData.ProductInstallationState is ProductInstallationState.NotInstalled or ProductInstallationState.OlderVersionInstalled)
                {
                    ChangeContent(SetupContentType.SelectFeatures);
                }
                else if (_bootstrapperData.ProductInstallationState is ProductInstallationState.SameVersionInstalled)
                {
                    ChangeContent(SetupContentType.Change);
                }
                break;
        }
    }

    private void Next()
    {
        switch (SetupContent.Type)
        {
            case SetupContentType.Welcome:
                if (_bootstrapperData.ProductInstallationState is ProductInstallationState.NotInstalled or ProductInstallationState.OlderVersionInstalled)
                {
                    ChangeContent(SetupContentType.SelectFeatures);
                }
                else if (_bootstrapperData.ProductInstallationState == ProductInstallationState.SameVersionInstalled)
                {
                    ChangeContent(SetupContentType.Change);
                }
                break;
                    
            case SetupContentType.Change:
                // Modify sends the user back through feature selection before confirming, while
                // the other actions chosen on the Change page go straight to Confirm.
                ChangeContent(PreLaunchAction == LaunchAction.Modify ? SetupContentType.SelectFeatures : SetupContentType.Confirm);
                break;
                    
            case SetupContentType.SelectFeatures:
                ChangeContent(SetupContentType.Confirm);
                break;
                    
            case SetupContentType.Confirm:
                ChangeContent(SetupContentType.Progress);
                break;
        }

        // Only the Confirm→Progress step plans anything. Every other move just swaps pages. When
        // no action was ever chosen, the enum's default value is planned.
        if (SetupContent.Type == SetupContentType.Progress)
        {
            PlanAction(PreLaunchAction.GetValueOrDefault());
        }
    }
        
    private void Exit()
    {
        CustomBootstrapper.Dispatcher.InvokeShutdown();
    }

    private void ChangeContent(SetupContentType targetContentType)
    {
        switch (targetContentType)
        {
            case SetupContentType.Welcome:
                SetupContent = new WelcomeViewModel(_bootstrapperData);
                break;
            case SetupContentType.Change:
                SetupContent = new ChangeViewModel(this);
                break;
            case SetupContentType.SelectFeatures:
                SetupContent = new SelectFeaturesViewModel(this, _bootstrapperData);
                break;
            case SetupContentType.Confirm:
                SetupContent = new ConfirmViewModel(this);
                break;
            case SetupContentType.Progress:
                SetupContent = new ProgressViewModel(_bootstrapperData);
                break;
            case SetupContentType.Finish:
                SetupContent = new FinishViewModel(this, _bootstrapperData);
                break;
        }

        // Must run after SetupContent is replaced, because the caption depends on the new page's
        // type.
        NextActionText = GetNextActionText();
    }
        
    private string GetNextActionText()
    {
        if (PreLaunchAction.HasValue)
        {
            switch (PreLaunchAction.Value)
            {
                // For example, with PreLaunchAction set to Uninstall the Confirm page shows the
                // Remove caption. On every other page, or with no action chosen, the caption falls
                // through to Next.
                case LaunchAction.Install when SetupContent.Type == SetupContentType.Confirm:
                    return LocalizationResource.ButtonInstall;
                case LaunchAction.Uninstall when SetupContent.Type == SetupContentType.Confirm:
                    return LocalizationResource.ButtonRemove;
                case LaunchAction.Modify when SetupContent.Type == SetupContentType.Confirm:
                    return LocalizationResource.ButtonModify;
                case LaunchAction.Repair when SetupContent.Type == SetupContentType.Confirm:
                    return LocalizationResource.ButtonRepair;
            }
        }
            
        return LocalizationResource.ButtonNext;
    }

    private void PlanAction(LaunchAction launchAction)
    {
        _bootstrapperData.PlanAction(launchAction);
    }

    private void OnDetectComplete(object sender, DetectCompleteEventArgs e)
    {
        // Every completed detection resets the wizard to a fresh Welcome page.
        ChangeContent(SetupContentType.Welcome);
    }
}
