// Stand-in for NetSparkleUpdater (not served here): the installed version and the version to skip, as 002 and 004
// use them. The version to skip is kept in memory (004 sets it again from its own settings on each start).
using NetSparkleUpdater.AssemblyAccessors;

namespace NetSparkleUpdater.Configurations
{
    public class RegistryConfiguration(AssemblyDiagnosticsAccessor assemblyAccessor)
    {
        /// <summary>The installed program's version, read anew each time.</summary>
        public string InstalledVersion => assemblyAccessor.AssemblyVersion;

        public string? LastVersionSkipped { get; private set; }

        public void SetVersionToSkip(string? version) => LastVersionSkipped = version;
    }
}

namespace NetSparkleUpdater.AssemblyAccessors
{
    /// <summary>Reads the version of an assembly file without loading it.</summary>
    public class AssemblyDiagnosticsAccessor(string assemblyPath)
    {
        public string AssemblyVersion => System.Diagnostics.FileVersionInfo.GetVersionInfo(assemblyPath).FileVersion
                                         ?? throw new InvalidDataException($"{assemblyPath} has no version");
    }
}
