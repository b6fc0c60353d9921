/*
 * Builds the x64 fax printer MSI. Build creates the feature, builds the project with
 * CreateProject, applies per-machine install, upgrade and signing options, and writes the package
 * under ..\build. CreateFeatures must run first, because ApplyProjectOptions reads
 * _featureFaxPrinter as the default feature.
 */
using System;
using WixSharp;
using WixSharp.CommonTasks;
using SYDENOR.Bootstrap.Shared;

namespace SYDENOR.Bootstrap.Products
{
    public static partial class FaxPrinterProduct
    {
        static Feature _featureFaxPrinter;

        public static string Build()
        {
            CreateFeatures();
            var project = CreateProject();
            ApplyProjectOptions(project);
            // With a FriendlyAppVersion of 1.2 the package is written to
            // ..\build\CYTEREN_Fax_Printer_1.2_x64.msi, and the returned string is whatever
            // BuildMsi reports.
            return project.BuildMsi($"..\\build\\CYTEREN_Fax_Printer_{VersionUtils.FriendlyAppVersion}_x64.msi");
        }
        static void CreateFeatures()
        {
            _featureFaxPrinter = new WixSharp.Feature("CYTEREN App Fax Printer", true, false);
        }

        static void ApplyProjectOptions(Project project)
        {
            // Signs the custom action assembly once the WiX source has been generated, before it
            // is compiled into the package.
            project.WixSourceGenerated += doc =>
            {
                Program.SignCustomActionAssembly();
            };

            project.Media.Clear();

            project.DefaultFeature = _featureFaxPrinter;
            project.Version = VersionUtils.AppVersion;

            project.UpgradeCode = new Guid(Constants.UpgradeCodeFaxPrinter);
            project.InstallScope = InstallScope.perMachine;
            project.InstallPrivileges = InstallPrivileges.elevated;
            project.Platform = Platform.x64;

            project.MajorUpgrade = new MajorUpgrade
            {
                DowngradeErrorMessage = $"A newer version of this software is already installed."
            };

            project.ControlPanelInfo.Manufacturer = "CYTEREN GmbH";

            project.LicenceFile = "Resources/LicenseDocument.rtf";

            project.PreserveTempFiles = true;
        }


    }
}
