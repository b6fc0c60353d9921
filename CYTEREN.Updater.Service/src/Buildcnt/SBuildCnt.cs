namespace Buildcnt
{
    internal struct SBuildCnt
    {
        /// <summary>
        /// These are const, so their values are copied into each referencing assembly at compile
        /// time, and any change requires rebuilding those dependents.
        /// </summary>
        public const string ASSEMBLY_VERSION = "1.2.0.0";
        public const string ASSEMBLY_COMPANY = "CYTEREN GmbH";
        public const string ASSEMBLY_COPYRIGHT = "Copyright CYTEREN GmbH";
        public const string ASSEMBLY_PRODUCT = "CYTEREN";
        public const string ASSEMBLY_TITLE = "CYTEREN";
        //---[ BUILD INFORMATION ]---
        public const string GIT_HASHSUFFIX = "";
    }
}
