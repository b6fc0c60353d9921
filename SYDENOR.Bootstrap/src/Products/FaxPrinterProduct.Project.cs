using WixSharp;
using SYDENOR.Bootstrap.Shared;

namespace SYDENOR.Bootstrap.Products
{
    public static partial class FaxPrinterProduct
    {
        /// <summary>
        /// Puts the fax plug-in into the Plugins folder of eDocPrintPro, which the bundle installs
        /// first and whose eDocPrintProUtil.exe the custom actions run from INSTALLDIR: the spooler
        /// is started and the printer added on install, and the printer is removed on uninstall.
        /// </summary>
        static Project CreateProject()
        {
            return new Project(Constants.TitleFaxPrinter + " " + VersionUtils.FriendlyAppVersion,
                new MediaTemplate() { EmbedCab = true },
                new InstallDir($@"%ProgramFiles64Folder%\{Constants.FaxPrinterCompanyDir}\{Constants.FaxPrinterDir}",
                    new Dir(Constants.FaxPrinterPluginsDir, new Files(_featureFaxPrinter, @"../../FaxPrinter/*.*"))
                ),
                new ManagedAction(CustomActions.CustomActions.CA_StartPrinterSpoolerService, Return.check, When.Before, Step.InstallFinalize, _featureFaxPrinter.BeingInstall()),
                new ManagedAction(CustomActions.CustomActions.CA_AddFaxPrinter, Return.check, When.After, Step.InstallFinalize, _featureFaxPrinter.BeingInstall()),
                new ManagedAction(CustomActions.CustomActions.CA_RemoveFaxPrinter, Return.ignore, When.After, Step.InstallInitialize, new Condition("REMOVE=\"ALL\""))
            );
        }
    }
}
