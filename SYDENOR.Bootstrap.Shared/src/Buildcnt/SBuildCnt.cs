/*
 * Holds build-wide values as compile-time string constants; VersionUtils splits and parses the
 * version string here to build the application version.
 */
namespace Buildcnt
{
    internal struct SBuildCnt
    {
        public const string ASSEMBLY_VERSION = "10.0.1.27";
        public const string ASSEMBLY_COMPANY = "CYTEREN GmbH";
        public const string ASSEMBLY_COPYRIGHT = "Copyright CYTEREN GmbH";
        public const string ASSEMBLY_PRODUCT = "CYTEREN";
        public const string ASSEMBLY_TITLE = "CYTEREN";
        public const string GIT_HASHSUFFIX = "";
        public const string USER_AGENT_PREFIX = "CYTEREN (win)";
    }
}
