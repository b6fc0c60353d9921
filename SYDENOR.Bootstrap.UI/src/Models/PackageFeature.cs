using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace SYDENOR.Bootstrap.UI.Models;

/// <summary>
/// A WixPackageFeatureInfo entry of BootstrapperApplicationData.xml: one MSI feature of a package,
/// placed in its package's feature tree.
/// </summary>
public class PackageFeature
{
    /// <summary>
    /// msidbFeatureAttributesUIDisallowAbsent: the UI may not offer to remove the feature.
    /// </summary>
    private const int UIDisallowAbsent = 16;

    public string Feature { get; }

    public string PackageId { get; }

    public string ParentId { get; }

    public string DisplayName { get; }

    public int Level { get; }

    public bool IsAbsentAllowed { get; }

    public FeatureState State { get; set; }

    /// <summary>
    /// Null leaves planning to the action-based defaults.
    /// </summary>
    public FeatureState? RequestedState { get; set; }

    public BundlePackage Package { get; set; }

    public PackageFeature Parent { get; set; }

    public List<PackageFeature> Features { get; } = new List<PackageFeature>();

    public PackageFeature(XElement element)
    {
        Feature = element.Attribute("Feature")?.Value;
        PackageId = element.Attribute("Package")?.Value;
        ParentId = element.Attribute("Parent")?.Value;
        DisplayName = element.Attribute("Title")?.Value;
        int.TryParse(element.Attribute("Level")?.Value, out var level);
        Level = level;
        int.TryParse(element.Attribute("Attributes")?.Value, out var attributes);
        IsAbsentAllowed = (attributes & UIDisallowAbsent) == 0;
    }
}
