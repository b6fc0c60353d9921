/*
 * Builds the x64 Outlook add-in MSI in the same sequence as the fax printer package, then adds
 * registry keys so that Outlook loads the add-in. Build calls CreateFeatures first because
 * ApplyProjectOptions and ApplyRegKeys both attach to _featureOutlookAddIn. The registry keys are
 * installed and removed together with that feature.
 */
using System;
using WixSharp;
using WixSharp.CommonTasks;
using SYDENOR.Bootstrap.Shared;

namespace SYDENOR.Bootstrap.Products
{
    public partial class OutlookAddInProduct
    {
        static Feature _featureOutlookAddIn;

        public static string Build()
        {
            CreateFeatures();
            var project = CreateProject();
            ApplyProjectOptions(project);
            ApplyRegKeys(project);
            return project.BuildMsi($"..\\build\\CYTEREN_Outlook_AddIn_{VersionUtils.FriendlyAppVersion}_x64.msi");
        }

        static void CreateFeatures()
        {
            _featureOutlookAddIn = new WixSharp.Feature("CYTEREN App Outlook Add-In", true, false);
        }

        /// <summary>
        /// A filter that can be used to selectively exclude/include files from the packing in WiX project.
        /// Excludes pdb files.
        /// </summary>
        static System.Predicate<string> ProductFilterOutlookAddIn()
        {
            // Keeps every path that does not end in ".pdb". The check is case-sensitive, so a file
            // named "AddIn.PDB" would still be packed.
            return (path) =>
            {
                return (!path.EndsWith(".pdb"));
            };
        }

        static void ApplyProjectOptions(Project project)
        {
            project.WixSourceGenerated += doc =>
            {
                Program.SignCustomActionAssembly();
            };

            project.Media.Clear();

            project.DefaultFeature = _featureOutlookAddIn;
            project.Version = VersionUtils.AppVersion;

            // The upgrade code links successive versions so that MajorUpgrade replaces an older
            // install. Installing a version older than the one already present shows the downgrade
            // message instead.
            project.UpgradeCode = new Guid(Constants.UpgradeCodeOutlookAddIn);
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

        static void ApplyRegKeys(Project project)
        {
            // Registers the add-in for 64-bit Outlook in the native registry view. A LoadBehavior
            // of 3 makes Outlook load the add-in at startup.
            project.AddRegKey(new RegKey(_featureOutlookAddIn, RegistryHive.LocalMachine,
                @"SOFTWARE\Microsoft\Office\Outlook\Addins\Cyteren.OutlookAddIn.AddinModule",
                new RegValue("FriendlyName", "CYTEREN App Outlook Add-In"),
                new RegValue("Description", "CYTEREN App Outlook Add-In"),
                new RegValue("LoadBehavior", 3),
                new RegValue("CommandLineSafe", 0)
                ));
            // The same values under WOW6432Node let 32-bit Outlook on 64-bit Windows find the
            // add-in. Keep these values in step with the key above when changing either one.
            project.AddRegKey(new RegKey(_featureOutlookAddIn, RegistryHive.LocalMachine,
                @"SOFTWARE\WOW6432Node\Microsoft\Office\Outlook\Addins\Cyteren.OutlookAddIn.AddinModule",
                new RegValue("FriendlyName", "CYTEREN App Outlook Add-In"),
                new RegValue("Description", "CYTEREN App Outlook Add-In"),
                new RegValue("LoadBehavior", 3),
                new RegValue("CommandLineSafe", 0)
                ));
        }
    }
}
