using System;
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;
using NLog;
using SolvaRia.Headsets.Headsets.HidWrapper.Devices;
using SolvaRia.Headsets.Headsets.HidWrapper.Interop;
using SolvaRia.Headsets.Headsets.HidWrapper.Interop.Structures;
using static System.Activator;
using static System.Runtime.InteropServices.Marshal;
using static SolvaRia.Headsets.Headsets.HidWrapper.Interop.InteropUtils;

namespace SolvaRia.Headsets.Headsets.HidWrapper;

public static class HidUtils
{
    /// <summary>
    /// Size in bytes of the shared buffer used for the product, serial number and manufacturer
    /// strings; the HidD string calls are told this same length, so it bounds every string read
    /// into it.
    /// </summary>
    private const int DeviceDetailBufferSize = 126;

    /// <summary>
    /// Byte count passed to SetupDiGetDeviceInterfaceDetail as the size of the detail structure it
    /// fills.
    /// </summary>
    private const int DeviceInterfaceDetailSize = 256;

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Define the VID and PID of your device
    /// </summary>
    private static readonly List<SupportedDeviceInfo> SupportedDevices = new()
    {
        new SupportedDeviceInfo
        {
            deviceWrapperType = typeof(GigaSetDevice),
            vendorId = 7813,
            productIds = new HashSet<ushort> { 4381 }
        },
    };

    /// <summary>
    /// Paths of HID interfaces that matched no supported VID/PID. GetConnectedDevices skips them on
    /// later searches, so they are not opened again. Entries are never removed.
    /// </summary>
    private static readonly HashSet<string> IgnoreList = new();

    /// <summary>
    /// Searches the connected supported HID devices.
    /// </summary>
    /// <returns></returns>
    internal static List<HidDevice> SearchSupportedHidDevices()
    {
        Logger.Trace("");

        List<HidDevice> connectedDevices = new();
        try
        {
            IEnumerable<DeviceDetails> deviceDetails = GetConnectedDevices(IgnoreList);
            foreach (DeviceDetails deviceDetail in deviceDetails)
            {
                Type deviceType = null;
                foreach (SupportedDeviceInfo device in SupportedDevices)
                {
                    // There is no break, so when several entries match, the last one in
                    // SupportedDevices decides the wrapper type.
                    if (deviceDetail.Vid == device.vendorId && device.productIds.Contains(deviceDetail.Pid))
                    {
                        deviceType = device.deviceWrapperType;
                    }
                }

                if (deviceType == null)
                {
                    // Only unsupported devices are remembered. A supported device that fails to
                    // connect stays searchable and is retried on the next call.
                    IgnoreList.Add(deviceDetail.DevicePath);
                    continue;
                }

                Logger.Info($"Found supported HID device: {deviceDetail.Product}");

                // The wrapper type must be a HandsetDevice with a constructor taking only the
                // device path. It connects inside that constructor, so DeviceConnected is already
                // final here.
                HandsetDevice connectedHandsetDevice = (HandsetDevice)CreateInstance(deviceType, deviceDetail.DevicePath);
                if (connectedHandsetDevice?.DeviceConnected == false)
                {
                    Logger.Error("Device can not be connected");
                    connectedHandsetDevice?.Dispose();
                    continue;
                }

                if (connectedHandsetDevice != null)
                {
                    connectedDevices.Add(connectedHandsetDevice);
                }
            }
        }
        catch (Exception exception)
        {
            // Any failure ends the whole search. Devices already added are still returned, and a
            // device created but not yet added is not disposed.
            Logger.Error(exception);
        }

        return connectedDevices;
    }

    /// <summary>
    /// Allocates a buffer for a device string and returns its pointer. Free after use.
    /// </summary>
    /// <returns></returns>
    internal static IntPtr AllocateMemory()
    {
        return AllocHGlobal(DeviceDetailBufferSize);
    }

    /// <summary>
    /// Frees the memory allocated by AllocateMemory();
    /// </summary>
    /// <param name="buffer"></param>
    internal static void FreeMemory(IntPtr buffer)
    {
        FreeHGlobal(buffer);
    }

    /// <summary>
    /// Gets the product name of a device and adds it to the existing Structure. HidD_GetProductString
    /// </summary>
    /// <param name="hidHandle"></param>
    /// <param name="deviceDetailBuffer"></param>
    /// <returns></returns>
    internal static string GetProductName(SafeFileHandle hidHandle, IntPtr deviceDetailBuffer)
    {
        HidD_GetProductString(hidHandle, deviceDetailBuffer, DeviceDetailBufferSize);
        // The string is read from the start of the buffer the HID call just filled. The call's
        // return value is not checked, so on failure the text left over from an earlier call is
        // read instead.
        return PtrToStringAuto(deviceDetailBuffer);
    }

    /// <summary>
    /// Gets the serial number of a device and adds it to the deviceDetails. «HidD_GetSerialNumberString»
    /// </summary>
    /// <param name="hidHandle"></param>
    /// <param name="deviceDetailBuffer"></param>
    /// <returns></returns>
    internal static string GetSerialNumber(SafeFileHandle hidHandle, IntPtr deviceDetailBuffer)
    {
        HidD_GetSerialNumberString(hidHandle, deviceDetailBuffer, DeviceDetailBufferSize);
        return PtrToStringAuto(deviceDetailBuffer);
    }

    /// <summary>
    /// Gets the manufacturer of a device and adds it to the deviceDetails. HidD_GetManufacturerString
    /// </summary>
    /// <param name="hidHandle"></param>
    /// <param name="deviceDetailBuffer"></param>
    /// <returns></returns>
    internal static string GetManufacturer(SafeFileHandle hidHandle, IntPtr deviceDetailBuffer)
    {
        HidD_GetManufacturerString(hidHandle, deviceDetailBuffer, DeviceDetailBufferSize);
        return PtrToStringAuto(deviceDetailBuffer);
    }

    /// <summary>
    /// Builds a report with a length that matches the report length indicated by the HidCaps StructIn.
    /// </summary>
    /// <param name="outputReportByteLength">Length of the output report byte.</param>
    /// <param name="messageData">The message data.</param>
    /// <returns></returns>
    internal static byte[] GetOutputReport(int outputReportByteLength, byte[] messageData)
    {
        byte[] outputReport = new byte[outputReportByteLength];
        int messageDataLength = messageData.Length;

        // Copies min(report length, message length) bytes and leaves the rest zero. For example, a
        // length of 9 with message {2, 1} gives 02 01 followed by seven zero bytes.
        for (uint i = 0; i < outputReportByteLength; i++)
        {
            if (i >= messageDataLength)
            {
                break;
            }

            outputReport[i] = messageData[i];
        }

        return outputReport;
    }

    /// <summary>
    /// Converts to devicedetails.
    /// </summary>
    /// <param name="devicePath"></param>
    /// <param name="manufacturer"></param>
    /// <param name="productName"></param>
    /// <param name="serialNumber"></param>
    /// <param name="hiddAttributes"></param>
    /// <param name="hidpCaps"></param>
    /// <returns></returns>
    internal static DeviceDetails? ConvertToDeviceDetails(string devicePath, string manufacturer, string productName, string serialNumber,
        HiddAttributes hiddAttributes, HidpCaps hidpCaps)
    {
        try
        {
            return new DeviceDetails
            {
                DevicePath = devicePath,
                Manufacturer = manufacturer,
                Product = productName,
                Pid = (ushort)hiddAttributes.ProductId,
                Vid = (ushort)hiddAttributes.VendorId,
                VersionNumber = (ushort)hiddAttributes.VersionNumber,
                InputReportByteLength = hidpCaps.InputReportByteLength,
                OutputReportByteLength = hidpCaps.OutputReportByteLength,
                SerialNumber = serialNumber
            };
        }
        catch (Exception exception)
        {
            Logger.Error(exception);
        }

        return null;
    }

    /// <summary>
    /// Gets a device's product name, serial number and manufacturer and adds them to the DeviceDetails.</summary>
    private static IEnumerable<DeviceDetails> GetConnectedDevices(HashSet<string> devicePathIgnoreList)
    {
        List<DeviceDetails> deviceDetails = new();
        SpDeviceInfoData deviceInfoData = new();
        SpDeviceInterfaceData deviceInterfaceData = new();
        SpDeviceInterfaceDetailData deviceInterfaceDetailData = new();

        Guid systemHidGuid = new();
        int lastError = 0;
        int memberIndex = 0;

        // Gets the GUID for the HID class.
        HidD_GetHidGuid(ref systemHidGuid);

        // Gets a handle to all devices that are part of the HID class.
        deviceInfoData.CbSize = (uint)SizeOf(deviceInfoData);
        deviceInterfaceData.CbSize = (uint)SizeOf(deviceInterfaceData);

        IntPtr deviceInfoSet = SetupDiGetClassDevs(
            ref systemHidGuid,
            IntPtr.Zero,
            IntPtr.Zero,
            DIGCF_PRESENT | DIGCF_INTERFACEDEVICE);

        // SetupDi checks cbSize against the fixed header of SP_DEVICE_INTERFACE_DETAIL_DATA, not
        // the whole structure: 8 on a 64-bit process, and 4 plus the character size (6 for
        // Unicode) on a 32-bit one.
        deviceInterfaceDetailData.CbSize = IntPtr.Size == 8 ? 8 : 4 + SystemDefaultCharSize;

        // memberIndex goes up on every pass, including failed ones, so an index that fails is
        // skipped rather than tried again. The loop stops only when the last error is
        // ERROR_NO_MORE_ITEMS.
        while (SetupDiEnumDeviceInterfaces(
                   deviceInfoSet,
                   IntPtr.Zero,
                   ref systemHidGuid,
                   (uint)memberIndex++,
                   ref deviceInterfaceData)
               || (lastError = GetLastWin32Error()) != ErrorNoMoreItems)
        {
            // lastError keeps the last failure code for good. It is only set when the enumeration
            // call fails, so after one failed index every later interface is skipped too.
            if (lastError != 0)
            {
                continue;
            }

            int requiredSize = 0;

            // Create a DeviceInfoData struct that has just been count and is used in the 2nd SetupDi… call where we need to have an initialized DeviceInfoData,
            // but we don't need any information from it.
            SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref deviceInterfaceData, ref deviceInterfaceDetailData, DeviceInterfaceDetailSize, ref requiredSize, ref deviceInfoData);

            string devicePath = deviceInterfaceDetailData.DevicePath;
            if (!devicePathIgnoreList.Contains(devicePath))
            {
                // This handle is opened with read and write access only to query capabilities and
                // strings. The device streams themselves are opened later by HidDevice.
                SafeFileHandle deviceSafeHandle = CreateFile(
                    devicePath,
                    GenericRead | GenericWrite,
                    FileShareRead | FileShareWrite,
                    IntPtr.Zero,
                    OpenExisting,
                    0,
                    IntPtr.Zero);
                // If the preparsed data cannot be read, the interface is skipped without being
                // added to the ignore list.
                if (!GetPreparsedData(deviceSafeHandle, out IntPtr preParsedData))
                {
                    continue;
                }

                HidpCaps hidpCaps = new();
                _ = HidP_GetCaps(preParsedData, ref hidpCaps);
                // Devices without both an input and an output report are skipped, because
                // HidDevice needs a stream in each direction.
                if (!IsReadWriteDevice(ref hidpCaps))
                {
                    _ = HidD_FreePreparsedData(ref preParsedData);
                    continue;
                }

                HiddAttributes hiddAttributes = new();
                _ = HidD_GetAttributes(deviceSafeHandle, ref hiddAttributes);
                IntPtr deviceDetailBuffer = AllocateMemory();

                // The three string reads share one buffer one after another. Each result is copied
                // into a managed string before the next call overwrites it.
                string productName = GetProductName(deviceSafeHandle, deviceDetailBuffer);
                string serialNumber = GetSerialNumber(deviceSafeHandle, deviceDetailBuffer);
                string manufacturer = GetManufacturer(deviceSafeHandle, deviceDetailBuffer);

                FreeMemory(deviceDetailBuffer);
                _ = HidD_FreePreparsedData(ref preParsedData);

                //add values to the objDeviceDetails.deviceStruct;
                DeviceDetails? deviceDetail = ConvertToDeviceDetails(devicePath, manufacturer, productName, serialNumber, hiddAttributes, hidpCaps);
                if (deviceDetail == null)
                {
                    Logger.Error("Failed to create device details.");
                    continue;
                }

                deviceDetails.Add((DeviceDetails)deviceDetail); // device is valid
            }
        }

        // The device info list must be destroyed only after the loop, since every enumeration call
        // inside it uses this set.
        SetupDiDestroyDeviceInfoList(deviceInfoSet);
        return deviceDetails;
    }

    /// <summary>
    /// Converts the pointer obtained by HidD_GetPreparsedData to a readable structure.
    /// </summary>
    /// <param name="hidHandle"></param>
    /// <param name="preParsedData"></param>
    /// <returns></returns>
    private static bool GetPreparsedData(SafeFileHandle hidHandle, out IntPtr preParsedData)
    {
        preParsedData = 0;
        return HidD_GetPreparsedData(hidHandle, ref preParsedData);
    }

    /// <summary>
    /// Returns if it is read write device.
    /// </summary>
    /// <param name="hidpCaps"></param>
    /// <returns></returns>
    private static bool IsReadWriteDevice(ref HidpCaps hidpCaps)
    {
        // Both report lengths must be non-zero. The same lengths later size the FileStream buffers
        // and the output reports.
        return hidpCaps is { InputReportByteLength: not 0, OutputReportByteLength: not 0 };
    }
}
