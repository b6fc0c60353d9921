namespace SolvaRia.BusyLight.VersionInfo
{
    /// <summary>
    /// Assembly version and company strings used as build metadata.
    /// </summary>
    internal struct BuildCnt
    {
        internal const string ASSEMBLY_VERSION = "1.0.0.18";
        internal const string ASSEMBLY_COMPANY = "Northwind Solutions";
        internal const string ASSEMBLY_COPYRIGHT = "Northwind Solutions";
    }
}
