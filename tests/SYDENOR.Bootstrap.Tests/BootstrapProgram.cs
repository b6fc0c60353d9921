/*
 * Gives each test its own temporary tree laid out like the repository, runs the compiled net48
 * program in it and exposes what the run produced. The constructor copies the sample build output
 * and the licence resources. Run starts the program, waits for it and stores its exit code and
 * combined output, after which Wxs reads a generated file from the build folder. ExitCode, Output
 * and Wxs only mean something after Run, and Dispose deletes the whole tree. The repository root
 * and build configuration come from assembly metadata.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Xml.Linq;

namespace SYDENOR.Bootstrap.Tests;

/// <summary>
/// Runs the installer build program under mono as the README does: a copy of SampleRun/ (the
/// client's build output the program's relative paths expect), the licence document in
/// installer/SYDENOR.Bootstrap/Resources, the program started from installer/SYDENOR.Bootstrap; the
/// .wxs files land in installer/build.
/// </summary>
public sealed class BootstrapProgram : IDisposable
{
    public static readonly XNamespace Wix = "http://schemas.microsoft.com/wix/2006/wi";
    /// <summary>
    /// Type initialisation throws if the test assembly has no RepoRoot metadata entry, or has two,
    /// because Metadata uses Single.
    /// </summary>
    static readonly string Root = Metadata("RepoRoot");

    readonly string _folder = Directory.CreateTempSubdirectory("bootstrap").FullName;

    public BootstrapProgram()
    {
        Copy(Path.Combine(Root, "tests/SYDENOR.Bootstrap.Tests/SampleRun"), _folder);
        // Copied under the working folder, matching the relative Resources\LicenseDocument.rtf
        // path that the generated app package names.
        Copy(Path.Combine(Root, "SYDENOR.Bootstrap/Resources"), Path.Combine(WorkingFolder, "Resources"));
    }

    public string WorkingFolder => Path.Combine(_folder, "installer/SYDENOR.Bootstrap");
    public string BuildFolder => Path.Combine(_folder, "installer/build");
    public string SamplePath(string relative) => Path.Combine(_folder, relative);
    public int ExitCode { get; private set; }
    public string Output { get; private set; } = "";

    public BootstrapProgram Run()
    {
        var exe = Path.Combine(Root, "SYDENOR.Bootstrap/bin", Metadata("Configuration"), "net48/SYDENOR.Bootstrap.exe");
        var info = new ProcessStartInfo("mono", [exe])
        {
            WorkingDirectory = WorkingFolder,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        Process process;
        try
        {
            process = Process.Start(info)!;
        }
        catch (Win32Exception e)
        {
            throw new InvalidOperationException("mono is needed to run the net48 program: apt-get install mono-complete (.ci/run does)", e);
        }
        using (process)
        {
            // Standard error is drained on another task while standard output is read here, so a
            // full error pipe cannot stall the child and deadlock this read.
            var error = process.StandardError.ReadToEndAsync();
            Output = process.StandardOutput.ReadToEnd() + error.Result;
            // Waits at most 60 seconds, so a hung program fails the test instead of blocking it.
            Assert.True(process.WaitForExit(60_000), "the program did not finish");
            ExitCode = process.ExitCode;
        }
        return this;
    }

    public XDocument Wxs(string name) => XDocument.Load(Path.Combine(BuildFolder, name));

    public void Dispose() => Directory.Delete(_folder, true);

    static string Metadata(string key) =>
        typeof(BootstrapProgram).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value!;

    static void Copy(string from, string to)
    {
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            // File.Copy does not overwrite, so copying onto an existing file throws.
            File.Copy(file, target);
        }
    }
}
