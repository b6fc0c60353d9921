using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SYDENOR.Bootstrap.UI;

// Burn's managed host loads the assembly named in BootstrapperCore.config and creates the class
// this attribute names.
[assembly: BootstrapperApplication(typeof(CustomBootstrapper))]
