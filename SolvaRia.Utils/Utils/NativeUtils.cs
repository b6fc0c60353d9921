using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace SolvaRia.Utils.Utils;

/// <summary>The user's standard folders the parts ask for.</summary>
public enum KnownFolder
{
    Downloads
}

public static class NativeUtils
{
    private const uint CLSCTX_LOCAL_SERVER = 0x4;
    private const uint REGCLS_MULTIPLEUSE = 1;

    /// <summary>The folder's path, e.g. Downloads: the user's "Downloads" folder in the user profile.</summary>
    public static string GetKnownFolderPath(KnownFolder knownFolder) => knownFolder switch
    {
        KnownFolder.Downloads => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"),
        _ => throw new ArgumentOutOfRangeException(nameof(knownFolder))
    };

    /// <summary>
    /// Registers the running object as the COM class <paramref name="classId"/> of this process, so that a client
    /// creating that class (Office creating its IM provider) is handed this object, through
    /// <paramref name="interfaceType"/>. Only Windows has COM: elsewhere nothing is registered.
    /// </summary>
    public static void RegisterComObject(object instance, Guid classId, Type interfaceType)
    {
        if (!OperatingSystem.IsWindows())
            return;

        Marshal.ThrowExceptionForHR(CoRegisterClassObject(ref classId, new ClassFactory(instance, interfaceType),
            CLSCTX_LOCAL_SERVER, REGCLS_MULTIPLEUSE, out _));
    }

    [DllImport("ole32.dll")]
    private static extern int CoRegisterClassObject(ref Guid classId, [MarshalAs(UnmanagedType.IUnknown)] object classFactory,
        uint context, uint flags, out uint registration);

    [ComImport]
    [Guid("00000001-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IClassFactory
    {
        void CreateInstance(IntPtr outer, ref Guid interfaceId, out IntPtr result);
        void LockServer(bool locked);
    }

    /// <summary>Hands out the one registered object for every creation of the class.</summary>
    [SupportedOSPlatform("windows")]
    private sealed class ClassFactory(object instance, Type interfaceType) : IClassFactory
    {
        public void CreateInstance(IntPtr outer, ref Guid interfaceId, out IntPtr result)
        {
            var pointer = Marshal.GetComInterfaceForObject(instance, interfaceType);
            try
            {
                Marshal.ThrowExceptionForHR(Marshal.QueryInterface(pointer, in interfaceId, out result));
            }
            finally
            {
                Marshal.Release(pointer);
            }
        }

        public void LockServer(bool locked)
        {
        }
    }
}
