/*
 * Shows apply progress by listening to the shared bootstrapper events from the moment this page is
 * created. Each package start updates the displayed package name, and each progress event replaces
 * the overall percentage.
 */
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SYDENOR.Bootstrap.UI.Models;
using SYDENOR.Bootstrap.UI.Properties;
using SYDENOR.Bootstrap.UI.ViewModels.Base;

namespace SYDENOR.Bootstrap.UI.ViewModels;

public class ProgressViewModel : ViewModelBase, ISetupContent
{
    private readonly BootstrapperData _bootstrapperData;
    private string _currentPackage;
    private int _overallPercentage;

    public string CurrentPackage
    {
        get => _currentPackage;
        set => SetField(ref _currentPackage, value);
    }

    public int OverallPercentage
    {
        get => _overallPercentage;
        set => SetField(ref _overallPercentage, value);
    }
        
    public SetupContentType Type => SetupContentType.Progress;
        
    public ProgressViewModel(BootstrapperData bootstrapperData)
    {
        _bootstrapperData = bootstrapperData;
            
        bootstrapperData.ExecutePackageBegin += OnExecutePackageBegin;
        bootstrapperData.Progress += OnProgress;
    }
        
    private void OnExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
    {
        // Looks up the display name by matching the package id against the bundle's package list.
        // For an id not in the list, the previous name is left shown.
        var package = _bootstrapperData.BundlePackages.FirstOrDefault(package => package.Package.Equals(e.PackageId));
        if (package == null)
        {
            return;
        }
            
        CurrentPackage = package.DisplayName;
    }
        
    private void OnProgress(object sender, ProgressEventArgs e)
    {
        OverallPercentage = e.OverallPercentage;
    }
}
