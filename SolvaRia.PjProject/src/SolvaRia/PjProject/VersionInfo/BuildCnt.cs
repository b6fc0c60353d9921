namespace SolvaRia.PjProject.VersionInfo
{
    /// <summary>
    /// Build metadata constants kept inside the assembly.
    /// </summary>
    internal struct BuildCnt
    {
        internal const string ASSEMBLY_VERSION = "2.16.0.2";
        internal const string ASSEMBLY_COMPANY = "Example Vendor";
        internal const string ASSEMBLY_COPYRIGHT = "Example Vendor";
    }
}
