/*
 * Builds the x64 MSI for the desktop app with WixSharp and returns the path of the built package.
 * Build runs in a fixed order. CreateFeatures must come first because CreateProject, the per-file
 * handler and every registry key read the static feature fields, which are null until it runs.
 * CreateProject lays out the files, the type library and the custom action schedule.
 * ApplyProjectOptions sets upgrade, scope and platform data and hooks post-processing of the
 * generated WiX source. ApplyRegKeys adds URL protocol, IM provider and COM registrations, all
 * under the main feature. Every path in those keys points at the executable through the AppExe
 * file id.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using WixSharp;
using WixSharp.CommonTasks;
using SYDENOR.Bootstrap.CustomActions;
using SYDENOR.Bootstrap.Shared;

namespace SYDENOR.Bootstrap.Products
{
    public static class AppProduct
    {
        #region Public Methods

        public static string Build()
        {
            // Assigns the static feature fields. Everything after this line depends on them being
            // set.
            CreateFeatures();

            var project = CreateProject();
            ApplyProjectOptions(project);
            ApplyRegKeys(project);

            // The output path is relative to the current working directory, and the file name
            // embeds FriendlyAppVersion.
            return project.BuildMsi("..\\build\\CYTEREN_" + VersionUtils.FriendlyAppVersion + "_x64.msi");
        }

        #endregion
        #region Private Methods

        private static void CreateFeatures()
        {
            // WixSharp's (name, isEnabled, allowChange) form. The app and headset group are on and
            // cannot be deselected. The four vendor features below are on by default but can be
            // turned off.
            _featureApp = new Feature("CYTEREN App", true, false);
            _featureHeadsets = new Feature("Headset Integration", true, false);
            _featureJabra = new Feature("Jabra", "Additionally you may install Jabra Direct.", true, true);
            _featurePlantronics = new Feature("Poly / Plantronics", "Requires Plantronics Hub for Windows", true, true);
            _featureEpos = new Feature("EPOS / Sennheiser", "Additionally you may install EPOS Connect™.", true, true);
            _featureYealink = new Feature("Yealink", "Additionally you may install  Yealink USB Connect.", true, true);
            // Builds the tree: app, then the headset group, then the four vendor features. Files
            // moved into a vendor feature by OnProcessApp follow that feature's selection.
            _featureHeadsets.Add(_featureJabra, _featurePlantronics, _featureEpos, _featureYealink);
            _featureApp.Add(_featureHeadsets);
        }

        static Project CreateProject()
        {
            // IS_ARM64 defaults to "0". If the detection action does not set it (that action is
            // Return.ignore), the type library below is still installed.
            return new Project("CYTEREN App " + VersionUtils.FriendlyAppVersion,
                new MediaTemplate() { EmbedCab = true },
                new Property("IS_ARM64", "0"),
                new InstallDir(@"%ProgramFiles64Folder%\CYTEREN\WinApp",
                    new Files(_featureApp, @"../../winclient/build/Release/net10.0-windows10.0.19041/*.*", ProductFilterApp())
                    {
                        OnProcess = OnProcessApp()
                    },
                    new Dir("neonapp", new Files(_featureApp, @"../../NeonApp/*.*")),
                    new File(_featureApp, "../../lib/lyncsdk/lync2013.tlb", new TypeLib
                    {
                        Id = new Guid("{B9AA1F11-F480-4054-A84E-B5D9277E40A8}"),
                        Advertise = true,
                        Description = "Unified Collaboration API 1.0 Type Library",
                        Language = 0,
                        MajorVersion = 1,
                        MinorVersion = 0
                    })
                    {
                        // Installed only when CA_DetectArm64 has left IS_ARM64 at "0". On ARM64
                        // machines this file and its type library registration are skipped.
                        Condition = new Condition("IS_ARM64 = \"0\"")
                    }
                ),
                new ManagedAction(CustomActions.CustomActions.CA_KillAppAndNeon, Return.check, When.After, Step.LaunchConditions, Condition.Always, Sequence.InstallUISequence),
                new ManagedAction(CustomActions.CustomActions.CA_KillAppAndNeon, Return.check, When.Before, Step.RemoveExistingProducts, Condition.Always, Sequence.InstallExecuteSequence),
                new ManagedAction(CustomActions.CustomActions.CA_CopyMsiLog, Return.ignore, When.After, Step.InstallFinalize, Condition.Always, Sequence.InstallExecuteSequence),
                new ManagedAction(CustomActions.CustomActions.CA_RunAsDesktopUser, Return.ignore, When.After, Step.InstallFinalize, _featureApp.BeingInstall()),
                new ManagedAction(CustomActions.CustomActions.CA_DetectArm64, Return.ignore, When.Before, Step.LaunchConditions, Condition.Always)
            );
        }

        /// <summary>
        /// Called once per harvested file. The first matching branch wins. Files matching no branch
        /// keep _featureApp.
        /// </summary>
        static Action<File> OnProcessApp()
        {
            return file =>
            {
                string name = file.Name.PathGetFileName();
                string dir = file.Name.PathGetDirName();
                if (name.SameAs("CYTEREN App.exe"))
                    ApplyCyterenOptions(file);
                else if (name.SameAs("libjabra.dll"))
                    file.Feature = _featureJabra;
                else if (name.SameAs("YealinkUsbSDK.dll") || name.SameAs("libyealinkusbsdk.dll"))
                    file.Feature = _featureYealink;
                else if (name.SameAs("Interop.Plantronics.dll"))
                    file.Feature = _featurePlantronics;
                else if (dir.Contains("\\epos"))
                    file.Feature = _featureEpos;
            };
        }

        /// <summary>
        /// The null guard turns a call without a file into a no-op.
        /// </summary>
        static void ApplyCyterenOptions(File cyterenFile)
        {
            if (cyterenFile == null)
                return;

            cyterenFile.Id = IdAppExe; // required value in RegValues
            // One exception covers all firewall profiles and any scope. IgnoreFailure keeps a
            // firewall error from failing the install.
            cyterenFile.FirewallExceptions = new FirewallException[]
            {
                new FirewallException()
                {
                    Name = "CYTEREN App",
                    IgnoreFailure = true,
                    Profile = FirewallExceptionProfile.all,
                    Scope = FirewallExceptionScope.any,
                }
            };
            // These shortcuts are the ones that PreventRemoveShortcuts keeps from being removed by
            // the RemoveShortcuts action.
            cyterenFile.Shortcuts = new FileShortcut[]
            {
                new FileShortcut("CYTEREN App", "%Desktop%"),
                new FileShortcut("CYTEREN App", "%ProgramMenu%")
            };
        }

        static System.Predicate<string> ProductFilterApp()
        {
            // The check is a case-sensitive suffix test, so only lowercase ".pdb" is excluded.
            return path => !path.EndsWith(".pdb"); // debugging symbols
        }

        static void ApplyProjectOptions(Project project)
        {
            // Both WixSourceGenerated handlers run after the WiX source is generated. The
            // RemoveShortcuts edit is subscribed first, then the signing call.
            PreventRemoveShortcuts(project);
            project.WixSourceGenerated += _ =>
            {
                Program.SignCustomActionAssembly();
            };

            project.Media.Clear(); // automatically created via attributes
            project.DefaultFeature = _featureApp;
            project.Version = VersionUtils.AppVersion;
            // MajorUpgrade finds older installs through this code, so it has to stay the same
            // across versions.
            project.UpgradeCode = new Guid(Constants.UpgradeCodeApp);
            project.InstallScope = InstallScope.perMachine;
            project.InstallPrivileges = InstallPrivileges.elevated;
            project.Platform = Platform.x64;
            // An installed newer version blocks the install with this message. Older versions are
            // removed through RemoveExistingProducts, which CA_KillAppAndNeon precedes.
            project.MajorUpgrade = new MajorUpgrade
            {
                DowngradeErrorMessage = "A newer version of this software is already installed."
            };
            project.ControlPanelInfo.Manufacturer = "CYTEREN GmbH";
            project.LicenceFile = "Resources/LicenseDocument.rtf";
            // Keeps the intermediate WiX files after the build.
            project.PreserveTempFiles = true;
        }

        static void PreventRemoveShortcuts(Project project)
        {
            // Adds <RemoveShortcuts>0</RemoveShortcuts> to the execute sequence. The element text
            // is the action's condition, and "0" is false, so shortcut removal never runs. If no
            // sequence element exists, the null-conditional adds nothing.
            project.WixSourceGenerated += xDoc =>
            {
                var installExecSeq = xDoc.FindFirst("InstallExecuteSequence");
                installExecSeq?.Add(new XElement("RemoveShortcuts", "0"));
            };
        }

        static void ApplyRegKeys(Project project)
        {
            ApplyProtocolsRegKeys(project);
            ApplyImProviderRegKeys(project);
        }

        static void ApplyProtocolsRegKeys(Project project) // CYTEREN Desktop Integration protocols
        {
            // Every key belongs to _featureApp and is removed with it. [#AppExe] resolves at
            // install time to the full path of the file whose Id is AppExe.
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.LocalMachine,
                @"SOFTWARE\Clients\Internet Call\CYTEREN\shell\open\command",
                new RegValue("", @"""[#AppExe]"" /PHONENUMBER=""%1""")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.LocalMachine,
                @"SOFTWARE\Clients\Internet Call\CYTEREN\Capabilities",
                new RegValue("ApplicationName", "CYTEREN"),
                new RegValue("ApplicationDescription", "CYTEREN"),
                new RegValue("ApplicationIcon", @"""[#AppExe]"",0")
            ));
            // callto, tel, phone and sip share one handler name, while neonapp gets its own.
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.LocalMachine,
                @"SOFTWARE\Clients\Internet Call\CYTEREN\Capabilities\URLAssociations",
                new RegValue("callto", "cyteren.callto"),
                new RegValue("tel", "cyteren.callto"),
                new RegValue("phone", "cyteren.callto"),
                new RegValue("sip", "cyteren.callto"),
                new RegValue("neonapp", "cyteren.neonapp")
            ));
            // An empty "URL Protocol" value is the Windows marker that turns a key into a URL
            // protocol handler. The same pattern repeats for neonapp.
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.LocalMachine,
                @"SOFTWARE\Clients\Internet Call\CYTEREN\Protocols\callto",
                new RegValue("", "URL:CallTo Protocol"),
                new RegValue("URL Protocol", ""),
                new RegValue("EditFlags", 0x00000002)
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.LocalMachine,
                @"SOFTWARE\Clients\Internet Call\CYTEREN\Protocols\callto\DefaultIcon",
                new RegValue("", @"""[#AppExe]"",0")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.LocalMachine,
                @"SOFTWARE\Clients\Internet Call\CYTEREN\Protocols\callto\shell\open\command",
                new RegValue("", @"""[#AppExe]"" /PHONENUMBER=""%1""")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.LocalMachine,
                @"SOFTWARE\Clients\Internet Call\CYTEREN\Protocols\neonapp",
                new RegValue("", "URL:NEON Videomeeting Protocol"),
                new RegValue("URL Protocol", ""),
                new RegValue("EditFlags", 0x00000002)
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.LocalMachine,
                @"SOFTWARE\Clients\Internet Call\CYTEREN\Protocols\neonapp\DefaultIcon",
                new RegValue("", @"""[#AppExe]"",0")
            ));
            // This is the only handler that passes the URL through /NEONURL. The call protocols
            // use /PHONENUMBER.
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.LocalMachine,
                @"SOFTWARE\Clients\Internet Call\CYTEREN\Protocols\neonapp\shell\open\command",
                new RegValue("", @"""[#AppExe]"" /NEONURL=""%1""")
            ));
            // Points the RegisteredApplications entry at the Capabilities key written above, so
            // Windows can list the app's URL associations.
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.LocalMachine,
                @"SOFTWARE\RegisteredApplications",
                new RegValue("CYTEREN", @"SOFTWARE\Clients\Internet Call\CYTEREN\Capabilities")
            ));
        }

        static void ApplyImProviderRegKeys(Project project) // Presence IMProvider
        {
            // The same IM provider entry is written to both the 64-bit and the Wow6432Node
            // registry views, so both 32-bit and 64-bit processes find it.
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.LocalMachine,
                @"SOFTWARE\IM Providers\Cyteren",
                new RegValue("GUID", "{42ADB043-9002-4F88-9A22-6B069870C494}"),
                new RegValue("ProcessName", "CYTEREN App.exe"),
                new RegValue("FriendlyName", "CYTEREN App"),
                new RegValue("ApplicationIcon", @"""[#AppExe]"",0")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.LocalMachine,
                @"SOFTWARE\Wow6432Node\IM Providers\Cyteren",
                new RegValue("GUID", "{42ADB043-9002-4F88-9A22-6B069870C494}"),
                new RegValue("ProcessName", "CYTEREN App.exe"),
                new RegValue("FriendlyName", "CYTEREN App"),
                new RegValue("ApplicationIcon", @"""[#AppExe]"",0")
            ));
            // Versioned and version-independent ProgIDs both point to the same CLSID, and the
            // CLSID's ProgID keys point back. Keep the GUID identical in every key.
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"CyterenUcc.UCOfficeIntegration",
                new RegValue("", "UCOfficeIntegration Class")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"CyterenUcc.UCOfficeIntegration\CLSID",
                new RegValue("", "{42ADB043-9002-4F88-9A22-6B069870C494}")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"CyterenUcc.UCOfficeIntegration\CurVer",
                new RegValue("", "CyterenUcc.UCOfficeIntegration.1")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"CyterenUcc.UCOfficeIntegration.1",
                new RegValue("", "UCOfficeIntegration Class")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"CyterenUcc.UCOfficeIntegration.1\CLSID",
                new RegValue("", "{42ADB043-9002-4F88-9A22-6B069870C494}")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}",
                new RegValue("AppID", "{52760442-9CE2-45B7-B8FD-AACBFC8FDEA0}")
            ));
            // LocalServer32 makes COM start the executable as an out-of-process server for this
            // class.
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\LocalServer32",
                new RegValue("", @"""[#AppExe]""")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\ProgID",
                new RegValue("", "CyterenUcc.UCOfficeIntegration.1")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\Programmable"
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\TypeLib",
                new RegValue("", "{B9AA1F11-F480-4054-A84E-B5D9277E40A8}")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\Version",
                new RegValue("", "1.0")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\VersionIndependentProgID",
                new RegValue("", "CyterenUcc.UCOfficeIntegration")
            ));
           // RunAs "Interactive User" makes COM start the server in the logged-on user's session,
           // not in the caller's context.
           project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"AppID\{52760442-9CE2-45B7-B8FD-AACBFC8FDEA0}",
                new RegValue("RunAs", "Interactive User")
            ));
            // Repeats the CLSID and AppID registration under Wow6432Node with identical values,
            // for 32-bit COM clients.
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"Wow6432Node\CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}",
                new RegValue("AppID", "{52760442-9CE2-45B7-B8FD-AACBFC8FDEA0}")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"Wow6432Node\CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\LocalServer32",
                new RegValue("", @"""[#AppExe]""")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"Wow6432Node\CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\ProgID",
                new RegValue("", "CyterenUcc.UCOfficeIntegration.1")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"Wow6432Node\CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\Programmable"
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"Wow6432Node\CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\TypeLib",
                new RegValue("", "{B9AA1F11-F480-4054-A84E-B5D9277E40A8}")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"Wow6432Node\CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\Version",
                new RegValue("", "1.0")
            ));
            project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"Wow6432Node\CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\VersionIndependentProgID",
                new RegValue("", "CyterenUcc.UCOfficeIntegration")
            ));
           project.AddRegKey(new RegKey(_featureApp, RegistryHive.ClassesRoot,
                @"Wow6432Node\AppID\{52760442-9CE2-45B7-B8FD-AACBFC8FDEA0}",
                new RegValue("RunAs", "Interactive User")
            ));
        }

        /// <summary>
        /// This id is what [#AppExe] refers to in every registry value above. ApplyCyterenOptions
        /// assigns it to the executable.
        /// </summary>
        private static readonly Id IdAppExe = new Id("AppExe");
        /// <summary>
        /// These fields stay null until CreateFeatures runs.
        /// </summary>
        private static Feature _featureApp;
        private static Feature _featureHeadsets;
        private static Feature _featureJabra;
        private static Feature _featurePlantronics;
        private static Feature _featureEpos;
        private static Feature _featureYealink;

        #endregion
    }
}
