/*
 * Declares the Win32 calls for finding and querying HID devices. The usual sequence is: get the
 * HID class GUID, build a device info set of present interfaces, and enumerate them by index until
 * the call fails with ErrorNoMoreItems. Then read each interface's detail to get its path and open
 * that path with CreateFile. With the handle, read the attributes and strings, and get the
 * capabilities through preparsed data. Native resources obtained here have to be released
 * explicitly, with SetupDiDestroyDeviceInfoList and HidD_FreePreparsedData.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using SolvaRia.Headsets.Headsets.HidWrapper.Interop.Structures;

namespace SolvaRia.Headsets.Headsets.HidWrapper.Interop;

/// <summary>
/// Win32 HID, SetupDi and file declarations the HID devices use (Windows only).
/// </summary>
internal static class InteropUtils
{
    /// <summary>
    /// These are bit flags passed together as DIGCF_PRESENT | DIGCF_INTERFACEDEVICE (0x12). This
    /// restricts the set to interfaces of devices that are attached now.
    /// </summary>
    internal const int DIGCF_PRESENT = 0x02;
    internal const int DIGCF_INTERFACEDEVICE = 0x10;
    /// <summary>
    /// This is the Win32 error code read through Marshal.GetLastWin32Error after
    /// SetupDiEnumDeviceInterfaces returns false. It separates the normal end of enumeration from a
    /// real failure.
    /// </summary>
    internal const int ErrorNoMoreItems = 259;

    /// <summary>
    /// These are access bits for CreateFile. Read and write together are 0xC0000000.
    /// </summary>
    internal const uint GenericRead = 0x80000000;
    internal const uint GenericWrite = 0x40000000;
    /// <summary>
    /// These are share bits. Combined (0x03), they let other processes keep the same device open.
    /// </summary>
    internal const uint FileShareRead = 0x01;
    internal const uint FileShareWrite = 0x02;
    internal const uint OpenExisting = 3;
    /// <summary>
    /// A handle opened with this flag is asynchronous, so reads and writes on it must use
    /// overlapped I/O.
    /// </summary>
    internal const uint FileFlagOverlapped = 0x40000000;

    [DllImport("hid.dll")]
    internal static extern void HidD_GetHidGuid(ref Guid hidGuid);

    /// <summary>
    /// The system allocates the preparsed data. It must be passed to HidP_GetCaps and then released
    /// with HidD_FreePreparsedData.
    /// </summary>
    [DllImport("hid.dll", SetLastError = true)]
    internal static extern bool HidD_GetPreparsedData(SafeFileHandle hidDeviceObject, ref IntPtr preparsedData);

    [DllImport("hid.dll", SetLastError = true)]
    internal static extern bool HidD_FreePreparsedData(ref IntPtr preparsedData);

    /// <summary>
    /// This returns an NTSTATUS code, not a Win32 bool, so success has to be compared against the
    /// HID status value rather than treated as nonzero.
    /// </summary>
    [DllImport("hid.dll", SetLastError = true)]
    internal static extern int HidP_GetCaps(IntPtr preparsedData, ref HidpCaps capabilities);

    [DllImport("hid.dll", SetLastError = true)]
    internal static extern bool HidD_GetAttributes(SafeFileHandle hidDeviceObject, ref HiddAttributes attributes);

    /// <summary>
    /// The buffer is unmanaged memory of bufferLength bytes. HID strings come back as UTF-16, so
    /// the length counts bytes, not characters.
    /// </summary>
    [DllImport("hid.dll", SetLastError = true)]
    internal static extern bool HidD_GetProductString(SafeFileHandle hidDeviceObject, IntPtr buffer, int bufferLength);

    [DllImport("hid.dll", SetLastError = true)]
    internal static extern bool HidD_GetSerialNumberString(SafeFileHandle hidDeviceObject, IntPtr buffer, int bufferLength);

    [DllImport("hid.dll", SetLastError = true)]
    internal static extern bool HidD_GetManufacturerString(SafeFileHandle hidDeviceObject, IntPtr buffer, int bufferLength);

    /// <summary>
    /// On failure the result is INVALID_HANDLE_VALUE, not zero. A valid set must be freed with
    /// SetupDiDestroyDeviceInfoList.
    /// </summary>
    [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
    internal static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, int flags);

    [DllImport("setupapi.dll", SetLastError = true)]
    internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid,
        uint memberIndex, ref SpDeviceInterfaceData deviceInterfaceData);

    /// <summary>
    /// deviceInterfaceDetailData.CbSize must be set to the native header size before the call.
    /// requiredSize reports how many bytes the full detail needs.
    /// </summary>
    [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
    internal static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref SpDeviceInterfaceData deviceInterfaceData,
        ref SpDeviceInterfaceDetailData deviceInterfaceDetailData, int deviceInterfaceDetailDataSize, ref int requiredSize,
        ref SpDeviceInfoData deviceInfoData);

    [DllImport("setupapi.dll", SetLastError = true)]
    internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

    /// <summary>
    /// On failure the returned SafeFileHandle has IsInvalid set. Disposing it closes the device.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
    internal static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes,
        uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);
}
