/*
 * Backs the feature-selection page. Each checkbox property reads and writes a 1/0 flag on the
 * shared bootstrapper data. When the planned action is Modify, a checkbox also marks the matching
 * bundle packages as requested present or absent, and the fax printer option toggles three
 * packages together. The constructor decides which options are selectable and makes sure the main
 * wizard has a launch action.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SYDENOR.Bootstrap.UI.Models;

namespace SYDENOR.Bootstrap.UI.ViewModels;

public class SelectFeaturesViewModel : ISetupContent
{
    private readonly BootstrapperData _bootstrapperData;

    public bool InstallTapi
    {
        // Only a stored value of exactly 1 reads as checked; any other value reads as unchecked.
        get => _bootstrapperData.InstallTapi == 1;
        set
        {
            _bootstrapperData.InstallTapi = value ? 1 : 0;
            ChangePackageRequestedStateDuringModify("TAPI Integration", value);
        }
        
    }
    
    public bool InstallFaxPrinter
    {
        get => _bootstrapperData.InstallFaxPrinter == 1;
        set
        {
            _bootstrapperData.InstallFaxPrinter = value ? 1 : 0;
            ChangePackageRequestedStateDuringModify("CYTEREN App Fax Printer", value);
            ChangePackageRequestedStateDuringModify("Ghostscript 10.05.1 for Windows (64 bit) AGPL Release", value);
            ChangePackageRequestedStateDuringModify("eDocPrintPro v5.8.5 free", value);
        }
    }
        
    public bool InstallOutlookAddIn
    {
        get => _bootstrapperData.InstallOutlookAddIn == 1;
        set
        {
            _bootstrapperData.InstallOutlookAddIn = value ? 1 : 0;
            ChangePackageRequestedStateDuringModify("CYTEREN App Outlook Add-In", value);
        }
    }

    public bool InstallUpdater
    {
        get => _bootstrapperData.InstallUpdater == 1;
        set
        {
            _bootstrapperData.InstallUpdater = value ? 1 : 0;
            ChangePackageRequestedStateDuringModify("CYTEREN Updater", value);
        }
    }

    public bool IsUpdaterSelectable { get; set; }
    
    public bool IsFaxPrinterSelectable { get; set; }
    
    public bool IsOutlookAddInSelectable { get; set; }
    
    /// <summary>
    /// Null when no package has a root feature named "CYTEREN App"; SingleOrDefault throws if more
    /// than one does.
    /// </summary>
    public List<PackageFeature> Features => _bootstrapperData.BundlePackages.SingleOrDefault(x => x.RootFeature?.DisplayName == "CYTEREN App")?.RootFeature.Features;

    public SetupContentType Type => SetupContentType.SelectFeatures;
        
    public SelectFeaturesViewModel(MainViewModel mainViewModel, BootstrapperData bootstrapperData)
    {
        _bootstrapperData = bootstrapperData;
        
        // The updater option is locked once an updater is already present, and the fax printer and
        // Outlook options are locked on Arm64.
        IsUpdaterSelectable = !bootstrapperData.IsUpdaterPresent;
        IsFaxPrinterSelectable = !bootstrapperData.IsArm64;
        IsOutlookAddInSelectable = !bootstrapperData.IsArm64;
        
        // Defaults to Install only when no action was chosen yet, so arriving here from the Change
        // page with Modify keeps Modify.
        mainViewModel.PreLaunchAction = mainViewModel.PreLaunchAction ?? LaunchAction.Install;
    }

    private void ChangePackageRequestedStateDuringModify(string packageName, bool installPackage)
    {
        // During install or other actions only the 1/0 flags change, and package request states
        // are left untouched.
        if (_bootstrapperData.PlannedAction != LaunchAction.Modify)
        {
            return;
        }
        
        // Matches by substring of the display name. No match leaves every package alone, and more
        // than one match makes SingleOrDefault throw. A match is requested Present when checked
        // and Absent when unchecked.
        var package = _bootstrapperData.BundlePackages.SingleOrDefault(x => x.DisplayName.Contains(packageName));
        if (package == null)
        {
            return;
        }
        
        package.RequestedInstallState = installPackage ? RequestState.Present : RequestState.Absent;
    }
}
