// Stand-in for WixSharp's Project (not served here), written from 005's callers. BuildMsi writes the
// WiX v3 source of the package; compiling it to an MSI needs the Windows WiX tools and is not done here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace WixSharp
{
    public class Project : WixEntity
    {
        public Project(string name, params WixEntity[] items)
        {
            Name = name;
            Items = new List<WixEntity>(items);
        }

        public string Name { get; }
        public List<WixEntity> Items { get; }
        public List<Media> Media { get; } = new List<Media> { new Media() };
        public List<RegKey> RegKeys { get; } = new List<RegKey>();
        /// <summary>The feature of the tree's root; features that entities name are added to it.</summary>
        public Feature DefaultFeature { get; set; }
        public Version Version { get; set; } = new Version(1, 0, 0);
        public Guid? UpgradeCode { get; set; }
        public InstallScope InstallScope { get; set; }
        public InstallPrivileges InstallPrivileges { get; set; }
        public Platform Platform { get; set; }
        public MajorUpgrade MajorUpgrade { get; set; }
        public ControlPanelInfo ControlPanelInfo { get; } = new ControlPanelInfo();
        /// <summary>The RTF shown by the installer's licence dialog.</summary>
        public string LicenceFile { get; set; }
        /// <summary>Keeps the generated source; it is always kept here.</summary>
        public bool PreserveTempFiles { get; set; }

        /// <summary>Raised with the generated source before it is saved, so that handlers can change it.</summary>
        public event Action<XDocument> WixSourceGenerated;

        public void AddRegKey(RegKey key)
        {
            RegKeys.Add(key);
        }

        /// <summary>
        /// Writes the WiX source of the package next to the MSI path (same name, ".wxs") and returns
        /// the source's path. The MSI itself is left to the Windows WiX tools.
        /// </summary>
        public string BuildMsi(string msiPath)
        {
            var document = new WixSourceBuilder(this).Build();
            WixSourceGenerated?.Invoke(document);
            WixSourceBuilder.SetWixNamespace(document);

            var wxsPath = Path.ChangeExtension(WixSourceBuilder.ToLocalPath(msiPath), ".wxs");
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(wxsPath)));
            document.Save(wxsPath);

            Console.WriteLine($"WiX source written: {wxsPath}");
            Console.WriteLine($"Compiling it to {msiPath} needs the Windows WiX tools (candle, light with the UI and " +
                "firewall extensions, MakeSfxCA for the custom actions) and is not done here.");
            return wxsPath;
        }
    }
}
