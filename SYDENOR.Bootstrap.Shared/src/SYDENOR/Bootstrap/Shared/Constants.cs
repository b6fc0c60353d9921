/*
 * Collects the fixed identifiers, display titles, folder names and installer package file names
 * used across bootstrap code, all as compile-time strings. Several values repeat the same version
 * number in different forms, so a version bump must edit every matching string together.
 */
namespace SYDENOR.Bootstrap.Shared {
    public static class Constants {
        /// <summary>
        /// GUID-formatted identifier strings, one for the bundle and one per component; they are
        /// stored as strings, so callers needing a Guid must parse them.
        /// </summary>
        public const string UpgradeCodeBundle = "d66af14b-ba4c-4161-8e0c-66ef2ce2c999";
        public const string UpgradeCodeApp = "18ba1d40-0697-44e4-9388-11afc931cf2c";
        public const string UpgradeCodeFaxPrinter = "bf07f77c-76e9-4131-8cf1-d988888a5998";
        public const string UpgradeCodeOutlookAddIn = "3bd736d3-208c-4353-92d9-c3dbaf7fb352";

        public const string TitleApp = "CYTEREN App";
        public const string TitleFaxPrinter = "CYTEREN App Fax Printer";
        public const string TitleOutlookAddIn = "CYTEREN App Outlook Add-In";
        public const string TitleTapi = "TAPI Integration";
        public const string TitleUpdater = "CYTEREN Updater";
        public const string CompanyName = "CYTEREN GmbH";
        /// <summary>
        /// Each folder name is a single path segment without separators, so callers join them into
        /// full paths.
        /// </summary>
        public const string AppCompanyDir = "CYTEREN";
        public const string AppDir = "WinApp";
        public const string FaxPrinterCompanyDir = "MAYComputer";
        public const string FaxPrinterDir = "eDocPrintPro";
        public const string FaxPrinterPluginsDir = "Plugins";
        public const string OutlookAddInDir = "OutlookAddIn";
        public const string AppExe = "CYTEREN App.exe";
        /// <summary>
        /// Each package file name is paired with a display name for the same installer, and both
        /// carry the same version number where one appears.
        /// </summary>
        public const string DotNetFxRuntimePackageName = "NDP472-KB4054530-x86-x64-AllOS-ENU.exe";
        public const string DotNetFxRuntimeDisplayName = ".NET Framework 4.7.2";
        public const string DotNetRuntimePackageName = "windowsdesktop-runtime-10.0.8-win-x64.exe";
        public const string DotNetRuntimeDisplayName = "Microsoft Windows Desktop Runtime - 10.0.8 (x64)";
        public const string AspDotNetRuntimePackageName = "aspnetcore-runtime-10.0.8-win-x64.exe";
        public const string AspDotNetRuntimeDisplayName = "Microsoft ASP.NET Core - 10.0.8 (x64)";
        public const string WebView2RuntimePackageName = "MicrosoftEdgeWebView2RuntimeInstallerX64.exe";
        public const string WebView2RuntimeDisplayName = "Microsoft Edge WebView2 Runtime";
        public const string GhostScriptPackageName = "gs10.05.1x64.msi";
        public const string GhostScriptDisplayName = "Ghostscript 10.05.1 for Windows (64 bit) AGPL Release";
        public const string DocPrintProPackageName = "eDocPrintPro_x64_v5.8.5.0.exe";
        public const string DocPrintProDisplayName = "eDocPrintPro v5.8.5 free";
        public const string TapiPackageName = "SolvaRia.Tsp_v1.0.57.msi";
        public const string TapiPackageDisplayName = "TAPI Integration v1.0.57";
        public const string UpdaterPackageName = "CYTEREN.Updater_v1.2.0.0.msi";
        public const string UpdaterPackageDisplayName = "CYTEREN Updater v1.2.0.0";
        /// <summary>
        /// Each required version equals the version inside its package file name (10.05.1 and 5.8.5
        /// appear in both), so changing one without the other leaves them out of step.
        /// </summary>
        public const string RequiredGhostScriptVersion = "10.05.1";
        public const string RequiredDocPrintProVersion = "5.8.5";
        public const string BuildDirectory = "build";
        /// <summary>
        /// Target framework moniker whose 10.0 matches the major version of the runtime packages
        /// above.
        /// </summary>
        public const string BuildFramework = "net10.0-windows10.0.19041";
    }
}
