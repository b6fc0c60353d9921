using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SYDENOR.Bootstrap.Products
{
    /// <summary>
    /// Provides utility methods for determining native processor architecture.
    /// </summary>
    public static class NativeUtils
    {
        /// <summary>
        /// Determines whether the process is running on an ARM64 native architecture.
        /// </summary>
        public static bool IsArm64()
        {
            // Any failure, such as the export missing on older Windows, falls through to false.
            try
            {
                IsWow64Process2(Process.GetCurrentProcess().Handle, out var processMachine, out var nativeMachine);

                // The value compared comes from the second out parameter of the declaration below.
                return nativeMachine == 0xAA64; // IMAGE_FILE_MACHINE_ARM64
            }
            catch (Exception)
            {
                // Ignore Exceptions
            }

            return false;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool IsWow64Process2(IntPtr process, out ushort processMachine, out ushort nativeMachine);
    }
}
