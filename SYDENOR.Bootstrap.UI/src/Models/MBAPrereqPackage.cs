using System.Xml.Linq;

namespace SYDENOR.Bootstrap.UI.Models;

/// <summary>
/// A WixMbaPrereqInformation entry of BootstrapperApplicationData.xml: a package that only the
/// prerequisite host installs (the .NET Framework), not one of the bundle's own packages.
/// </summary>
public class MBAPrereqPackage
{
    public string PackageId { get; }

    public MBAPrereqPackage(XElement element)
    {
        PackageId = element.Attribute("PackageId")?.Value;
    }
}
