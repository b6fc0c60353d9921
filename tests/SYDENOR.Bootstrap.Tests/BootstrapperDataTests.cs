/*
 * Calls BootstrapperData's plan and apply handlers directly with hand-built Burn event arguments,
 * then checks the state and result it records. Each test gets a fresh instance over an application
 * whose Run does nothing. The static constructor writes the bundle manifest before any instance is
 * built.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SYDENOR.Bootstrap.UI;
using SYDENOR.Bootstrap.UI.Models;

namespace SYDENOR.Bootstrap.Tests;

/// <summary>010's model of Burn's plan and apply (no WPF, no engine): the result the bundle quits with.</summary>
public class BootstrapperDataTests
{
    const int InstallFailure = unchecked((int)0x80070643);

    [Fact]
    public void BundleQuitsWithTheStatusOfAFailedPlanOrOfTheApply()
    {
        // A failed plan on its own, with no apply afterwards, already marks the state Failed and
        // keeps the failure code as the result.
        var failedPlan = Data();
        failedPlan.OnPlanComplete(new PlanCompleteEventArgs(InstallFailure));
        Assert.Equal((InstallationState.Failed, InstallFailure), (failedPlan.InstallationState, failedPlan.Result));

        var failedApply = Data();
        failedApply.OnApplyComplete(new ApplyCompleteEventArgs(InstallFailure, ApplyRestart.None));
        Assert.Equal((InstallationState.Failed, InstallFailure), (failedApply.InstallationState, failedApply.Result));

        var applied = Data();
        // A zero status counts as success, giving state Applied and result 0.
        applied.OnApplyComplete(new ApplyCompleteEventArgs(0, ApplyRestart.None));
        Assert.Equal((InstallationState.Applied, 0), (applied.InstallationState, applied.Result));
    }

    [Theory]
    [InlineData(LaunchAction.Modify, RequestState.None)]
    [InlineData(LaunchAction.Uninstall, RequestState.Absent)]
    public void APackageKeptOnModifyIsStillRemovedOnUninstall(LaunchAction action, RequestState planned)
    {
        var data = Data();
        // The package is already present and not requested for change, so planning it shows
        // whether the model keeps it or removes it.
        data.BundlePackages.Add(new BundlePackage(new System.Xml.Linq.XElement("WixPackageProperties",
            new System.Xml.Linq.XAttribute("Package", "Updater"), new System.Xml.Linq.XAttribute("DisplayName", "CYTEREN Updater")))
            { State = PackageState.Present, RequestedInstallState = RequestState.None });
        data.PlannedAction = action;

        var e = new PlanPackageBeginEventArgs("Updater", RequestState.Present);
        data.OnPlanPackageBegin(e);

        // The handler rewrites the requested state on the event arguments: None leaves the package
        // in place on Modify, and Absent removes it on Uninstall.
        Assert.Equal(planned, e.State);
    }

    /// <summary>The manifest of a bundle without packages, which Burn writes beside the assembly.</summary>
    static BootstrapperDataTests() => File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "BootstrapperApplicationData.xml"),
        "<BootstrapperApplicationData xmlns='http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData'><WixBundleProperties DisplayName='CYTEREN' /></BootstrapperApplicationData>");

    static BootstrapperData Data() => new(new Engineless());

    sealed class Engineless : BootstrapperApplication
    {
        protected override void Run()
        {
        }
    }
}
