namespace SolvaRia.TspClient.VersionInfo;

internal struct BuildCnt
{
    // Do not change next line.
    internal const string ASSEMBLY_VERSION = "1.0.0.57";

    internal const string ASSEMBLY_COMPANY = "Northwind Labs";
    internal const string ASSEMBLY_COPYRIGHT = "Northwind Labs";
}
