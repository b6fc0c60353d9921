/*
 * Mirrors the Win32 HID and SetupDi structures with sequential layout so they can be passed by
 * ref. Their field order and widths must match the native definitions exactly. The size fields
 * must be filled in by the caller before each call. DeviceDetails has no layout attribute, because
 * it only collects the results in managed form.
 */
using System;
using System.Runtime.InteropServices;

namespace SolvaRia.Headsets.Headsets.HidWrapper.Interop.Structures;

/// <summary>HIDD_ATTRIBUTES.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct HiddAttributes
{
    /// <summary>
    /// Must be set to Marshal.SizeOf of this struct before HidD_GetAttributes: 4 + 3 × 2 = 10
    /// bytes, padded to 12.
    /// </summary>
    public int Size;
    public ushort VendorId;
    public ushort ProductId;
    public ushort VersionNumber;
}

/// <summary>HIDP_CAPS.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct HidpCaps
{
    public ushort Usage;
    public ushort UsagePage;
    public ushort InputReportByteLength;
    public ushort OutputReportByteLength;
    public ushort FeatureReportByteLength;
    /// <summary>
    /// Exactly 17 values keep the link-collection and report counts that follow at their native
    /// offsets.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
    public ushort[] Reserved;
    public ushort NumberLinkCollectionNodes;
    public ushort NumberInputButtonCaps;
    public ushort NumberInputValueCaps;
    public ushort NumberInputDataIndices;
    public ushort NumberOutputButtonCaps;
    public ushort NumberOutputValueCaps;
    public ushort NumberOutputDataIndices;
    public ushort NumberFeatureButtonCaps;
    public ushort NumberFeatureValueCaps;
    public ushort NumberFeatureDataIndices;
}

/// <summary>SP_DEVINFO_DATA.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SpDeviceInfoData
{
    /// <summary>
    /// Set to Marshal.SizeOf before use. Because of the IntPtr, this is 28 bytes in a 32-bit
    /// process and 32 in a 64-bit one.
    /// </summary>
    public uint CbSize;
    public Guid ClassGuid;
    public uint DevInst;
    public IntPtr Reserved;
}

/// <summary>SP_DEVICE_INTERFACE_DATA.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SpDeviceInterfaceData
{
    /// <summary>
    /// Set to Marshal.SizeOf before enumeration: 4 + 16 + 4 + 4 = 28 bytes on 32-bit. On 64-bit it
    /// is 32, with padding before the 8-byte IntPtr.
    /// </summary>
    public uint CbSize;
    public Guid InterfaceClassGuid;
    public uint Flags;
    public IntPtr Reserved;
}

/// <summary>SP_DEVICE_INTERFACE_DETAIL_DATA with room for a 256-character path.</summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal struct SpDeviceInterfaceDetailData
{
    /// <summary>
    /// Holds the native header size, which is 8 in a 64-bit process and 6 in a 32-bit one. It is
    /// not the 516-byte marshalled size of this struct.
    /// </summary>
    public int CbSize;
    /// <summary>
    /// The terminator counts toward the 256 characters, so any path longer than 255 characters is
    /// cut off.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string DevicePath;
}

/// <summary>
/// What HidUtils reads about one HID interface: its path, strings, ids and report lengths.
/// </summary>
internal struct DeviceDetails
{
    public string DevicePath;
    public string Manufacturer;
    public string Product;
    public string SerialNumber;
    /// <summary>
    /// Vid, Pid and VersionNumber are copied from HiddAttributes.
    /// </summary>
    public ushort Vid;
    public ushort Pid;
    public ushort VersionNumber;
    /// <summary>
    /// Both lengths come from HidpCaps and include the leading report ID byte.
    /// </summary>
    public int InputReportByteLength;
    public int OutputReportByteLength;
}
