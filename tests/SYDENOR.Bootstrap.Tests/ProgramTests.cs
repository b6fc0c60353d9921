/*
 * Checks the WiX source files that the installer build program writes for its three packages.
 * SampleBuild runs the program once on the sample inputs and is shared by every ProgramTests test
 * through IClassFixture. Those tests must therefore only read its output and never change the
 * sample tree, and the one test that does change it builds its own copy. The helpers at the end
 * find elements by file name, registry key or sequence and reduce them to strings the assertions
 * compare.
 */
using System.Xml.Linq;

namespace SYDENOR.Bootstrap.Tests;

/// <summary>The program's one run on the sample inputs, shared by the tests of its three packages.</summary>
public sealed class SampleBuild : IDisposable
{
    /// <summary>
    /// The run happens while the fixture is built, so a failing program is seen by every test that
    /// uses it.
    /// </summary>
    public BootstrapProgram Program { get; } = new BootstrapProgram().Run();
    /// <summary>
    /// Each access loads the file from disk again, and a missing file throws when the property is
    /// read.
    /// </summary>
    public XDocument App => Program.Wxs("CYTEREN_v10.0.1.27_x64.wxs");
    public XDocument FaxPrinter => Program.Wxs("CYTEREN_Fax_Printer_v10.0.1.27_x64.wxs");
    public XDocument OutlookAddIn => Program.Wxs("CYTEREN_Outlook_AddIn_v10.0.1.27_x64.wxs");
    public void Dispose() => Program.Dispose();
}

public class ProgramTests(SampleBuild build) : IClassFixture<SampleBuild>
{
    static readonly XNamespace Wix = BootstrapProgram.Wix;

    [Fact]
    public void AppPackageInstallsTheClientWithItsFeaturesKeysAndActions()
    {
        // Checked first, since every later assertion reads files that only a successful run
        // writes.
        Assert.Equal(0, build.Program.ExitCode);
        var app = build.App;

        var root = Assert.Single(app.Root!.Element(Wix + "Product")!.Elements(Wix + "Feature"));
        Assert.Equal("CYTEREN App", (string?)root.Attribute("Title"));
        var headsets = Assert.Single(root.Elements(Wix + "Feature"));
        Assert.Equal("Headset Integration", (string?)headsets.Attribute("Title"));
        Assert.Equal(["Jabra", "Poly / Plantronics", "EPOS / Sennheiser", "Yealink"],
            headsets.Elements(Wix + "Feature").Select(f => (string?)f.Attribute("Title")));

        var exe = FileElement(app, "CYTEREN App.exe");
        Assert.Equal("AppExe", (string?)exe.Attribute("Id"));
        // Matched by local name, so the assertion holds whatever namespace the firewall element is
        // written in.
        Assert.Equal("CYTEREN App", (string?)Assert.Single(exe.Elements(), e => e.Name.LocalName == "FirewallException").Attribute("Name"));
        Assert.Equal(["DesktopFolder", "ProgramMenuFolder"], exe.Elements(Wix + "Shortcut").Select(s => (string?)s.Attribute("Directory")));
        // A file's parent is its component and the component's parent is its directory, so this
        // reads the directory the second executable installs to.
        Assert.Equal("neonapp", (string?)FileElement(app, "CYTEREN-NEON.exe").Parent!.Parent!.Attribute("Name"));

        Assert.Equal("\"[#AppExe]\" /PHONENUMBER=\"%1\"", RegValue(app, @"SOFTWARE\Clients\Internet Call\CYTEREN\Protocols\callto\shell\open\command", null));
        Assert.Equal("\"[#AppExe]\" /NEONURL=\"%1\"", RegValue(app, @"SOFTWARE\Clients\Internet Call\CYTEREN\Protocols\neonapp\shell\open\command", null));
        Assert.Equal("cyteren.callto", RegValue(app, @"SOFTWARE\Clients\Internet Call\CYTEREN\Capabilities\URLAssociations", "sip"));
        Assert.Equal("{42ADB043-9002-4F88-9A22-6B069870C494}", RegValue(app, @"SOFTWARE\IM Providers\Cyteren", "GUID"));
        Assert.Equal("\"[#AppExe]\"", RegValue(app, @"CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\LocalServer32", null));
        Assert.Equal("yes", (string?)RegKey(app, @"CLSID\{42ADB043-9002-4F88-9A22-6B069870C494}\Programmable").Attribute("ForceCreateOnInstall"));

        // Each entry reads action, After or Before, anchor action and condition, in the order they
        // appear in the sequence.
        Assert.Equal(["CA_KillAppAndNeon After LaunchConditions 1"], Scheduled(app, "InstallUISequence"));
        Assert.Equal(["CA_KillAppAndNeon Before RemoveExistingProducts 1", "CA_CopyMsiLog After InstallFinalize 1",
            "CA_RunAsDesktopUser After InstallFinalize &CYTEREN_App=3", "CA_DetectArm64 Before LaunchConditions 1"],
            Scheduled(app, "InstallExecuteSequence"));
        var binary = app.Descendants(Wix + "Binary").Single();
        Assert.Equal("%this%.CA.dll", (string?)binary.Attribute("SourceFile"));
        // Every custom action must take its code from the one Binary entry.
        Assert.All(app.Descendants(Wix + "CustomAction"), action => Assert.Equal((string?)binary.Attribute("Id"), (string?)action.Attribute("BinaryKey")));
        Assert.Equal("0", (string?)app.Descendants(Wix + "RemoveShortcuts").Single());
        Assert.Equal(@"Resources\LicenseDocument.rtf", (string?)app.Descendants(Wix + "WixVariable").Single().Attribute("Value"));
    }

    [Fact]
    public void FaxPrinterPackageAddsThePluginAndThePrinter()
    {
        var fax = build.FaxPrinter;
        Assert.Equal("CYTEREN App Fax Printer v10.0.1.27", (string?)fax.Descendants(Wix + "Product").Single().Attribute("Name"));
        var plugins = FileElement(fax, "CYTEREN.FaxPlugin.dll").Parent!.Parent!;
        Assert.Equal("Plugins", (string?)plugins.Attribute("Name"));
        // Ancestors runs from the nearest outward, so the first name belongs to the directory
        // holding Plugins, which the next assertion shows is INSTALLDIR, and the second name to
        // the directory above it.
        Assert.Equal(["eDocPrintPro", "MAYComputer"], plugins.Ancestors(Wix + "Directory").Take(2).Select(d => (string?)d.Attribute("Name")));
        Assert.Equal("INSTALLDIR", (string?)plugins.Parent!.Attribute("Id"));
        Assert.Equal("CYTEREN App Fax Printer", FeatureOf(fax, "CYTEREN.FaxPlugin.dll"));
        Assert.Equal(["CA_StartPrinterSpoolerService Before InstallFinalize &CYTEREN_App_Fax_Printer=3",
            "CA_AddFaxPrinter After InstallFinalize &CYTEREN_App_Fax_Printer=3", "CA_RemoveFaxPrinter After InstallInitialize REMOVE=\"ALL\""],
            Scheduled(fax, "InstallExecuteSequence"));
    }

    [Fact]
    public void OutlookAddInPackageInstallsAndRegistersTheAddInWithoutSymbols()
    {
        var outlook = build.OutlookAddIn;
        Assert.Equal(["CYTEREN.OutlookAddIn.dll", "adxregistrator.exe"], SourceNames(outlook));
        Assert.Equal("OutlookAddIn", (string?)outlook.Descendants(Wix + "Directory").Single(d => (string?)d.Attribute("Id") == "INSTALLDIR").Attribute("Name"));
        // The add-in is registered under both the native and the 32-bit registry view, each with
        // the same LoadBehavior.
        foreach (var key in new[] { @"SOFTWARE\Microsoft\Office\Outlook\Addins\Cyteren.OutlookAddIn.AddinModule",
                     @"SOFTWARE\WOW6432Node\Microsoft\Office\Outlook\Addins\Cyteren.OutlookAddIn.AddinModule" })
        {
            var loadBehavior = RegKey(outlook, key).Elements(Wix + "RegistryValue").Single(v => (string?)v.Attribute("Name") == "LoadBehavior");
            Assert.Equal(("3", "integer"), ((string?)loadBehavior.Attribute("Value"), (string?)loadBehavior.Attribute("Type")));
        }
        Assert.Equal(["CA_RegisterOutlookAddIn After InstallFinalize &CYTEREN_App_Outlook_Add_In=3",
            "CA_UnregisterOutlookAddIn After InstallInitialize REMOVE=\"ALL\""], Scheduled(outlook, "InstallExecuteSequence"));
    }

    // The app's files: symbols are left out; each headset library goes to its vendor's feature.
    [Fact]
    public void AppFilesAreFilteredAndSortedIntoTheHeadsetFeatures()
    {
        var app = build.App;
        Assert.DoesNotContain("CYTEREN App.pdb", SourceNames(app));
        Assert.Equal("CYTEREN App", FeatureOf(app, "CYTEREN App.exe"));
        Assert.Equal("Jabra", FeatureOf(app, "libjabra.dll"));
        Assert.Equal("Poly / Plantronics", FeatureOf(app, "Interop.Plantronics.dll"));
        Assert.Equal("EPOS / Sennheiser", FeatureOf(app, "EposSDK.dll"));
        Assert.Equal("Yealink", FeatureOf(app, "YealinkUsbSDK.dll"));
    }

    // The type library is installed only where ARM64 was not detected, and the detection runs before it is needed.
    [Fact]
    public void TypeLibraryIsConditionedOnArm64Detection()
    {
        var app = build.App;
        Assert.Equal("0", (string?)app.Descendants(Wix + "Property").Single(p => (string?)p.Attribute("Id") == "IS_ARM64").Attribute("Value"));
        var typeLib = FileElement(app, "lync2013.tlb");
        Assert.Equal("{B9AA1F11-F480-4054-A84E-B5D9277E40A8}", (string?)typeLib.Element(Wix + "TypeLib")!.Attribute("Id"));
        Assert.Equal("IS_ARM64 = \"0\"", (string?)typeLib.Parent!.Element(Wix + "Condition"));
        // Every Condition in the document must sit in the type library's component, so no other
        // file depends on the detection.
        Assert.DoesNotContain(app.Descendants(Wix + "Condition"), c => c.Parent != typeLib.Parent);
        Assert.Contains("CA_DetectArm64 Before LaunchConditions 1", Scheduled(app, "InstallExecuteSequence"));
    }

    // 012's build counter 10.0.1.27: the product version packs build and revision, the file names keep all four.
    [Fact]
    public void VersionComesFromTheBuildCounter()
    {
        Assert.All(new[] { build.App, build.FaxPrinter, build.OutlookAddIn },
            doc => Assert.Equal("10.0.1027", (string?)doc.Descendants(Wix + "Product").Single().Attribute("Version")));
        // Ordinal sorting makes the order independent of the file system's listing, and any extra
        // file in the build folder fails the test.
        Assert.Equal(["CYTEREN_Fax_Printer_v10.0.1.27_x64.wxs", "CYTEREN_Outlook_AddIn_v10.0.1.27_x64.wxs", "CYTEREN_v10.0.1.27_x64.wxs"],
            Directory.GetFiles(build.Program.BuildFolder).Select(Path.GetFileName).Order(StringComparer.Ordinal));
    }

    [Fact]
    public void AFailingPackageStopsTheLaterOnes()
    {
        // Builds its own copy instead of using the fixture, because deleting a sample folder would
        // spoil the shared run.
        using var program = new BootstrapProgram();
        Directory.Delete(program.SamplePath("FaxPrinter"), true);
        program.Run();

        Assert.NotEqual(0, program.ExitCode);
        Assert.Contains("DirectoryNotFoundException", program.Output);
        // Only the app package exists, so it is built before the fax printer and nothing after the
        // failure is written.
        Assert.Equal(["CYTEREN_v10.0.1.27_x64.wxs"], Directory.GetFiles(program.BuildFolder).Select(Path.GetFileName));
    }

    /// <summary>
    /// The backslash before the name keeps "X.dll" from matching "AX.dll"; Single throws when
    /// nothing matches or several do.
    /// </summary>
    static XElement FileElement(XDocument doc, string name) =>
        doc.Descendants(Wix + "File").Single(f => ((string)f.Attribute("Source")!).EndsWith(@"\" + name));

    /// <summary>
    /// Keeps the part after the last backslash of each Source path, in document order.
    /// </summary>
    static IEnumerable<string> SourceNames(XDocument doc) =>
        doc.Descendants(Wix + "File").Select(f => ((string)f.Attribute("Source")!).Split('\\').Last());

    /// <summary>
    /// Finds the component holding the file, then the element that references that component, and
    /// returns that element's Title; for libjabra.dll this is the feature titled Jabra.
    /// </summary>
    static string? FeatureOf(XDocument doc, string fileName)
    {
        var component = (string?)FileElement(doc, fileName).Parent!.Attribute("Id");
        return (string?)doc.Descendants(Wix + "ComponentRef").Single(r => (string?)r.Attribute("Id") == component).Parent!.Attribute("Title");
    }

    static XElement RegKey(XDocument doc, string key) =>
        doc.Descendants(Wix + "RegistryKey").Single(k => (string?)k.Attribute("Key") == key);

    /// <summary>
    /// A null name matches the RegistryValue that has no Name attribute, which is the key's default
    /// value.
    /// </summary>
    static string? RegValue(XDocument doc, string key, string? name) =>
        (string?)RegKey(doc, key).Elements(Wix + "RegistryValue").Single(v => (string?)v.Attribute("Name") == name).Attribute("Value");

    /// <summary>
    /// After wins when both attributes exist, and the element's text is the condition. For example,
    /// an action scheduled After InstallFinalize with condition 1 becomes "CA_CopyMsiLog After
    /// InstallFinalize 1".
    /// </summary>
    static IEnumerable<string> Scheduled(XDocument doc, string sequence) =>
        doc.Descendants(Wix + sequence).Elements(Wix + "Custom").Select(c =>
            $"{c.Attribute("Action")!.Value} {c.Attribute("After")?.Name ?? c.Attribute("Before")!.Name} {c.Attribute("After")?.Value ?? c.Attribute("Before")!.Value} {c.Value}");
}
