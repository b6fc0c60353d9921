using System.Reflection;

namespace SolvaRia.Utils.Utils;

public static class AssemblyUtils
{
    /// <summary>The program's assembly (the library's own when no entry assembly is known, e.g. under a test host).</summary>
    private static Assembly ProgramAssembly => Assembly.GetEntryAssembly() ?? typeof(AssemblyUtils).Assembly;

    /// <summary>The folder the program runs from.</summary>
    public static string ApplicationPath() => AppContext.BaseDirectory;

    /// <summary>The program's version, e.g. "10.0.1.27".</summary>
    public static string Version => ProgramAssembly.GetName().Version?.ToString() ?? string.Empty;
}
