/*
 * Turns the four-part build version constant into System.Version values: AppVersion packs build
 * and revision into its third field, while FriendlyAppVersion keeps all four parts and prefixes
 * "v".
 */
using System;

namespace SYDENOR.Bootstrap.Shared {
    public static class VersionUtils {
        public static Version AppVersion {
            get {
                return CreateAppVersion(false);
            }
        }

        public static string FriendlyAppVersion {
            get {
                return $"v{CreateAppVersion(true)}";
            }
        }

        private static Version CreateAppVersion(bool shouldFriendly)
        {
            string[] parts = Buildcnt.SBuildCnt.ASSEMBLY_VERSION.Split('.');
            // A string without exactly four dot-separated parts yields new Version(), which is
            // 0.0, for both properties.
            if (parts.Length != 4) {
                return new Version();
            }

            int major = ParseVersion(parts[0]);
            int minor = ParseVersion(parts[1]);
            int build = ParseVersion(parts[2]);
            int rev = ParseVersion(parts[3]);

            if (!shouldFriendly) {
                return new Version(major, minor, build * 1000 + rev);
            }

            return new Version(major, minor, build, rev);
        }

        private static int ParseVersion(string version)
        {
            // A non-numeric part becomes 0 rather than throwing.
            if (int.TryParse(version, out int num)) {
                return num;
            }
            return 0;
        }
    }
}
