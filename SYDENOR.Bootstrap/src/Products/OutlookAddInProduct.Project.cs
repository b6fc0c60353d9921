using WixSharp;
using SYDENOR.Bootstrap.Shared;

namespace SYDENOR.Bootstrap.Products
{
    public partial class OutlookAddInProduct
    {
        /// <summary>
        /// Installs the add-in's build output without its debugging symbols; adxregistrator.exe from
        /// INSTALLDIR registers the add-in on install and unregisters it on uninstall.
        /// </summary>
        static Project CreateProject()
        {
            return new Project(Constants.TitleOutlookAddIn + " " + VersionUtils.FriendlyAppVersion,
                new MediaTemplate() { EmbedCab = true },
                new InstallDir($@"%ProgramFiles64Folder%\{Constants.AppCompanyDir}\{Constants.OutlookAddInDir}",
                    new Files(_featureOutlookAddIn, $"../../{Constants.OutlookAddInDir}/*.*", ProductFilterOutlookAddIn())
                ),
                new ManagedAction(CustomActions.CustomActions.CA_RegisterOutlookAddIn, Return.check, When.After, Step.InstallFinalize, _featureOutlookAddIn.BeingInstall()),
                new ManagedAction(CustomActions.CustomActions.CA_UnregisterOutlookAddIn, Return.ignore, When.After, Step.InstallInitialize, new Condition("REMOVE=\"ALL\""))
            );
        }
    }
}
