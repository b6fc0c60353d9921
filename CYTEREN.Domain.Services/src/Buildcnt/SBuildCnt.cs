using System.Runtime.InteropServices;

namespace Buildcnt
{
    /// <summary>
    /// Summary description for SBuildCnt.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SBuildCnt
    {
        public const string ASSEMBLY_VERSION = "10.0.1.27";
        public const string ASSEMBLY_COMPANY = "CYTEREN GmbH";
        public const string ASSEMBLY_COPYRIGHT = "Copyright CYTEREN GmbH";
        public const string ASSEMBLY_PRODUCT = "CYTEREN";
        public const string ASSEMBLY_TITLE = "CYTEREN";
        /// <summary>
        /// Empty suffix means no hash is appended wherever this is used.
        /// </summary>
        public const string GIT_HASHSUFFIX = "";
        public const string USER_AGENT_PREFIX = "CYTEREN (win)";
    }
}
