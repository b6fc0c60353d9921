namespace Buildcnt
{
    /// <summary>
    /// Assembly metadata constants shared by the build.
    /// </summary>
    internal struct SBuildCnt
    {
        public const string ASSEMBLY_VERSION = "1.2.0.0";
        public const string ASSEMBLY_COMPANY = "CYTEREN GmbH";
        public const string ASSEMBLY_COPYRIGHT = "Copyright CYTEREN GmbH";
        public const string ASSEMBLY_PRODUCT = "CYTEREN";
        public const string ASSEMBLY_TITLE = "CYTEREN";
        /// <summary>
        /// Empty when no hash suffix is attached.
        /// </summary>
        public const string GIT_HASHSUFFIX = "";
    }
}
