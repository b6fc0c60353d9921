/*
 * Reports whether the machine's native architecture is ARM64. It asks IsWow64Process2 about the
 * current process and compares the native machine it returns with the ARM64 image machine type.
 * Any exception from the call gives false.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace SYDENOR.Bootstrap.UI
{
    public static class NativeUtils
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool IsWow64Process2(IntPtr process, out ushort processMachine, out ushort nativeMachine);

        public static bool IsArm64()
        {
            try
            {
                const ushort imageFileMachineArm64 = 0xAA64;
                IsWow64Process2(Process.GetCurrentProcess().Handle, out _, out var nativeMachine);
                return nativeMachine == imageFileMachineArm64;
            }
            catch (Exception)
            {
                // ignored
            }

            return false;
        }
    }
}
