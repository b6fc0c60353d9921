using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace SYDENOR.Bootstrap.UI.Models;

/// <summary>
/// A WixPackageProperties entry of BootstrapperApplicationData.xml with its detected state, its
/// MSI features and the state the wizard requests for it.
/// </summary>
public class BundlePackage
{
    public string Package { get; }

    public string DisplayName { get; }

    public List<PackageFeature> Features { get; } = new List<PackageFeature>();

    public PackageFeature RootFeature { get; set; }

    public PackageState State { get; set; }

    /// <summary>
    /// Null leaves planning to the action-based defaults.
    /// </summary>
    public RequestState? RequestedInstallState { get; set; }

    public BundlePackage(XElement element)
    {
        Package = element.Attribute("Package")?.Value;
        DisplayName = element.Attribute("DisplayName")?.Value ?? string.Empty;
    }
}
