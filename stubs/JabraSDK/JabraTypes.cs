// Stand-in for the part of the Jabra SDK's managed wrapper that 014 does not ship (the vendor's SDK is not served
// here): the enums, delegates, native structures, data classes and interfaces that 014's JabraSDK files and its
// Jabra wrappers use, with only the members they use.
#nullable disable
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace JabraSDK
{
    /// <summary>Result of a native call. Ok, ReturnOk and _Ok are one value: the call succeeded.</summary>
    public enum DeviceStatus
    {
        Ok = 0,
        ReturnOk = Ok,
        _Ok = Ok,
        ReturnAsync,
        NotSupported,
        DeviceUnknown,
        DeviceReadFail,
        DeviceWriteFail,
        FirmwareUpToDate,
        FirmwareAvailable,
        FileNotAccessible,
        FirmwareUpdaterApplicationNotAvailable
    }

    public enum ErrorStatus { NoError }
    public enum HidState { NOT_SUPPORTED, STD_HID, GN_HID }
    public enum DeviceConnectionType { Usb }
    public enum ClientStateId { NotReadyForTelephony, ReadyForTelephony }
    public enum Logging { Local }

    /// <summary>Buttons a device reports; Key0 to Key9 are consecutive.</summary>
    public enum ButtonId { OffHook, Mute, RejectCall, Redial, Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9, KeyStar, KeyPound, KeyClear }

    [Flags] public enum RemoteMmiInput { MMI_ACTION_NONE = 0, MMI_ACTION_UP = 1, MMI_ACTION_DOWN = 2, MMI_ACTION_TAP = 4, MMI_ACTION_DOUBLE_TAP = 8, MMI_ACTION_PRESS = 16, MMI_ACTION_LONG_PRESS = 32, MMI_ACTION_X_LONG_PRESS = 64 }
    [Flags] public enum RemoteMmiPriority { MMI_PRIORITY_NONE = 0, MMI_PRIORITY_LOW = 1, MMI_PRIORITY_HIGH = 2 }
    [Flags] public enum RemoteMmiSequence { MMI_LED_SEQUENCE_OFF = 1, MMI_LED_SEQUENCE_ON = 2, MMI_LED_SEQUENCE_SLOW = 4, MMI_LED_SEQUENCE_FAST = 8 }

    // Features of other device kinds (cameras, DECT bases, earbuds) that the simulated headsets do not have; their
    // values are only passed through.
    public enum RemoteMmiType { }
    public enum WizardMode { }
    public enum SecureConnectionMode { }
    public enum PTZPresetSlot { }
    public enum ColorControlPresetSlot { }
    public enum NotificationStyle { }
    public enum NotificationUsage { }
    public enum IntelligentZoomLatency { }
    public enum DectHeadset { }
    public enum VideoMode { }
    public enum UsbConnectionSpeed { }
    public enum DeviceFeature { }
    public enum PhoneNumberId { }
    public enum LinkQuality { }
    public enum AutoWhiteBalance { }
    public enum FirmwareEventType { }
    public enum FirmwareEventStatus { }
    public enum UploadEventStatus { }
    public enum DataType { Int, String }

    public delegate void LeftEarbudFunc(ushort deviceId, bool value);
    public delegate void LinkQualityFunc(ushort deviceId, LinkQuality linkQuality);
    public delegate void DeviceDataUpdatedFunc(ushort deviceId);

    public interface IDevice
    {
        int DeviceId { get; }
        int VendorId { get; }
        int ProductId { get; }
        string Name { get; }
        string ElectronicSerialNumber { get; }
        DeviceConnectionType DeviceConnectionType { get; }
        bool IsDongleDevice { get; }
        bool IsGnHidStdHidSupported { get; }
        HidState GetHidWorkingState();
        DeviceStatus SetHidWorkingState(HidState state);
        bool IsHookStateSupported { get; }
        bool IsInBandRingerSupported { get; }
        bool IsOutBandRingerSupported { get; }
        bool UseInBandRinger { get; }
        bool IsSetBusylightSupported { get; }
        bool IsMicrophoneMuteSupported { get; }
        bool IsOffHook { get; }
        bool IsRinging { get; }
        bool IsMicrophoneMuted { get; }
        bool IsLocked { get; }
        List<IBluetoothDevice> GetPairedDevice();
        void SetRinger(bool ringing);
        void SetHookState(bool offHook);
        void SetMicrophoneMuted(bool muted);
        void SetBusylightState(bool on);
        bool Lock();
        bool Unlock();
    }

    public interface IDeviceService
    {
        string SdkVersion { get; }
        IEnumerable<IDevice> AvailableDevices { get; }
        event EventHandler FirstScanDone;
        event EventHandler<DeviceAddedEventArgs> DeviceAdded;
        event EventHandler<DeviceRemovedEventArgs> DeviceRemoved;
        event EventHandler<RawButtonInputEventArgs> RawButtonInput;
        event EventHandler<TranslatedButtonInputEventArgs> TranslatedButtonInput;
        event EventHandler<LoggingEventArgs> LoggingInput;
        event EventHandler<DeviceLoggingEventArgs> DeviceLoggingInput;
        void LoggingConfiguration(Logging logging, bool enable);
        void SetStdHIDEventsFromJabraDevices(bool enable);
    }

    public interface IIntegrationService
    {
        event EventHandler FocusChanged;
        ClientStateId ClientState { set; }
        bool IsInFocus { get; }
        bool ConnectClient(Guid id, string clientName, Version clientVersion);
        void DisconnectClient(Guid id);
    }

    public interface IBluetoothDevice
    {
        string Name { get; }
        bool IsConnected { get; }
    }

    public interface IFirmware
    {
        Version Version { get; set; }
        string Stage { get; set; }
        string Size { get; set; }
        string ReleaseDate { get; set; }
        string ReleaseNotes { get; set; }
    }

    public interface ISetting
    {
        string Guid { get; }
        DataType SettingDataType { get; }
        string CurrentValue { get; set; }
    }

    public interface IConfigurableButton
    {
        int Id { get; }
        Dictionary<int, string> Actions { get; }
    }

    // Interfaces the wrapper's classes implement or return; nothing is called through them.
    public interface IBluetoothAdapter { }
    public interface ISettings { }
    public interface IConfigurableButtonEvents { }
    public interface IFirmwareUpdate { }
    public interface IFirmwareErrorDetails { }
    public interface IDeviceCatalogue { }
    public interface IElectronicSerialNumber { }
    public interface IEqualizerBand { }
    public interface IFailedSetting { }
    public interface INamedAsset { }
    public interface IAudioFile { }
    public interface ISettingValues { }
    public interface IDependencySetting { }
    public interface IRemoteMmiv2Configuration { }

    public class RawButtonInputEventArgs : EventArgs
    {
        public int DeviceId { get; internal set; }
        public ushort UsagePage { get; internal set; }
        public ushort Usage { get; internal set; }
        public bool Value { get; internal set; }
    }

    public class TranslatedButtonInputEventArgs : EventArgs
    {
        public int DeviceId { get; internal set; }
        public ButtonId ButtonId { get; internal set; }
        public bool? Value { get; internal set; }
    }

    public class ButtonInputEventArgs : EventArgs { }
    public class BatteryChangeEventArgs : EventArgs { }
    public class StateChangeEventArgs : EventArgs { }

    public class BluetoothDevice : IBluetoothDevice
    {
        public MacAddress BluetoothAddress { get; set; }
        public string Name { get; set; }
        public bool IsConnected { get; set; }
    }

    public class BatteryStatus
    {
        public int LevelInPercent { get; set; }
        public bool Charging { get; set; }
        public bool BatteryLow { get; set; }
        public int Component { get; set; }
        public List<BatteryStatusUnit> ExtraUnits { get; set; }
    }

    public class BatteryStatusUnit
    {
        public int LevelInPercent { get; set; }
        public int Component { get; set; }
    }

    public class WhiteboardPosition
    {
        public int LowerLeftCornerX { get; set; }
        public int LowerLeftCornerY { get; set; }
        public int LowerRightCornerX { get; set; }
        public int LowerRightCornerY { get; set; }
        public int UpperRightCornerX { get; set; }
        public int UpperRightCornerY { get; set; }
        public int UpperLeftCornerX { get; set; }
        public int UpperLeftCornerY { get; set; }
    }

    public class ZoomLimits
    {
        public int Min { get; set; }
        public int Max { get; set; }
        public int StepSize { get; set; }
    }

    public class PanAndTilt
    {
        public int Pan { get; set; }
        public int Tilt { get; set; }
    }

    public class PanAndTiltLimits
    {
        public PanTiltLimit PanLimits { get; set; }
        public PanTiltLimit TiltLimits { get; set; }
    }

    /// <summary>Native memory for one pan or tilt limit, read back through Obj and freed on Dispose.</summary>
    public sealed class PanTiltLimitsHolder : IDisposable
    {
        public IntPtr Ptr { get; } = Marshal.AllocHGlobal(Marshal.SizeOf<PanTiltLimit>());
        public PanTiltLimit Obj => Marshal.PtrToStructure<PanTiltLimit>(Ptr);
        public void Dispose() => Marshal.FreeHGlobal(Ptr);
    }

    public class WhiteBalanceType
    {
        public int WhiteBalance { get; set; }
        public AutoWhiteBalance Auto { get; set; }
    }

    public class StreamsActive
    {
        public bool Video { get; set; }
        public bool Audio { get; set; }
    }

    public class ProductRegistrationInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Country { get; set; }
        public string AppVersion { get; set; }
        public string OsName { get; set; }
        public string OsVersion { get; set; }
        public string Locale { get; set; }
        public bool MarketingConsent { get; set; }
    }

    public class RemoteMmiActionOutputInfo
    {
        public bool Red { get; set; }
        public bool Green { get; set; }
        public bool Blue { get; set; }
        public RemoteMmiSequence Sequence { get; set; }
    }

    public class Setting : ISetting
    {
        public string Guid { get; set; }
        public string SettingName { get; set; }
        public string HelpText { get; set; }
        public int ControlType { get; set; }
        public DataType SettingDataType { get; set; }
        public string GroupName { get; set; }
        public string GroupHelpText { get; set; }
        public bool IsDeviceRestartRequired { get; set; }
        public bool IsWirelessConnected { get; set; }
        public bool IsDepedentSettingSupported { get; set; }
        public bool IsValidationSupported { get; set; }
        public bool IsSettingProtected { get; set; }
        public bool IsSettingProtectionEnabled { get; set; }
        public List<ISettingValues> SettingValues { get; set; }
        public string CurrentValue { get; set; }
        public Validations ValidationRules { get; set; }
    }

    public class SettingValues : ISettingValues
    {
        public int Key { get; set; }
        public string Value { get; set; }
        public int DependentCount { get; set; }
        public List<IDependencySetting> DependencySettings { get; set; }
    }

    public class DependencySetting : IDependencySetting
    {
        public string Guid { get; set; }
        public bool EnableFlag { get; set; }
    }

    public class Validations
    {
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public string RegexExp { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class ConfigurableButton : IConfigurableButton
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Dictionary<int, string> Actions { get; set; }
    }

    public class RemoteMmiv2Configuration : IRemoteMmiv2Configuration
    {
        public int Type { get; set; }
        public string Name { get; set; }
        public Dictionary<int, string> RemoteMmiInputs { get; set; }
        public Dictionary<int, string> RemoteMmiPriority { get; set; }
        public Dictionary<int, string> RemoteMmiSequence { get; set; }
        public List<string> RemoteMmiOutputs { get; set; }
    }

    // Native structures, laid out as the native library hands them over.
    [StructLayout(LayoutKind.Sequential)] public struct PanTiltLimit { public int Min; public int Max; public int StepSize; }
    [StructLayout(LayoutKind.Sequential)] public struct JabraZoomLimits { public int Min; public int Max; public int StepSize; }
    [StructLayout(LayoutKind.Sequential)] public struct JabraWhiteboardPosition { public int LowerLeftCornerX, LowerLeftCornerY, LowerRightCornerX, LowerRightCornerY, UpperRightCornerX, UpperRightCornerY, UpperLeftCornerX, UpperLeftCornerY; }
    [StructLayout(LayoutKind.Sequential)] public struct BatteryStatusType { public uint LevelInPercent; public bool Charging; public bool BatteryLow; public int Component; public int ExtraUnitsCount; public IntPtr ExtraUnits; }
    [StructLayout(LayoutKind.Sequential)] public struct BatteryStatusUnitType { public int LevelInPercent; public int Component; }
    [StructLayout(LayoutKind.Sequential)] public struct Timedate { public int sec, min, hour, mday, mon, year, wday; }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)] public struct JabraPairedDevice { [MarshalAs(UnmanagedType.LPStr)] public string DeviceName; [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public byte[] DeviceBTAddr; public bool IsConnected; }
    [StructLayout(LayoutKind.Sequential)] public struct JabraPairingList { public int PairedDeviceCount; public IntPtr PairedDeviceInfo; }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)] public struct ProductRegistration { public string FirstName, LastName, Email, Country, AppVersion, OsName, OsVersion, Locale; public bool MarketingConsent; }
    [StructLayout(LayoutKind.Sequential)] public struct CNamedAsset { public int ElementCount; public IntPtr Elements; public int MetadataCount; public IntPtr Metadata; }
    [StructLayout(LayoutKind.Sequential)] public struct CAssetMetadata { public IntPtr Name; public IntPtr Value; }
    [StructLayout(LayoutKind.Sequential)] public struct CAssetElement { public IntPtr Url; public IntPtr Mime; }
    [StructLayout(LayoutKind.Sequential)] public struct PanicListType { public uint EntriesNo; public IntPtr PanicList; }
    [StructLayout(LayoutKind.Sequential)] public struct PanicListDevType { [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] PanicCode; }
    [StructLayout(LayoutKind.Sequential)] public struct RemoteMmiActionOutput { public bool Red; public bool Green; public bool Blue; public RemoteMmiSequence Sequence; }
    [StructLayout(LayoutKind.Sequential)] public struct RemoteMmiDefinition { public RemoteMmiType Type; public RemoteMmiInput InputMask; public RemoteMmiPriority PriorityMask; public RemoteMmiSequence SequenceMask; public RemoteMmiActionOutput Output; }
    [StructLayout(LayoutKind.Sequential)] public struct DeviceSettingss { public uint SettingCount; public IntPtr SettingInfos; public ErrorStatus errorStatus; }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)] public struct SettingInfo { public string Guid; public IntPtr SettingName; public IntPtr HelpText; public int CntrlType; public DataType SettingDataType; public IntPtr GroupName; public IntPtr GroupHelpText; public bool IsDeviceRestart; public bool IsWirelessConnect; public bool IsDepedentsetting; public bool IsValidationSupport; public bool IsSettingProtected; public bool IsSettingProtectionEnabled; public int ListSize; public IntPtr ListKeyValues; public IntPtr CurrentValue; public IntPtr ValidationRules; }
    [StructLayout(LayoutKind.Sequential)] public struct ListKeyValue { public int Key; public IntPtr Value; public int DependentCount; public IntPtr DependencySeting; }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)] public struct DependencySettingss { public string Guid; public bool EnableFlag; }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)] public struct ValidationRule { public int MinLength; public int MaxLength; public string RegexExp; public string ErrorMessage; }
    public struct SettingDetails { public SettingInfo SettingInfo; public string CurrentValue; public ValidationRule ValidationRule; }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)] public struct ButtonTakeOverEvent { public int ButtonEventCount; public IntPtr buttonTakeOverEventInfo; }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)] public struct ButtonTakeOverEventInfo { public ushort ButtonTypeKey; public string ButtonTypeValue; public int ButtonEventTypeSize; public IntPtr buttonTakeOverEventType; }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)] public struct ButtonTakeOverEventType { public ushort Key; public string Value; }
    [StructLayout(LayoutKind.Sequential)] public struct FirmwareInformation { public IntPtr Version, FileSize, ReleaseDate, Stage, ReleaseNotes; }
    [StructLayout(LayoutKind.Sequential)] public struct FirmwareList { public int Count; public IntPtr FirmwareInfo; }
    [StructLayout(LayoutKind.Sequential)] public struct FailedSettings { public int Count; public IntPtr Names; }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)] public struct MapEntryIntString { public int key; public string value; }
    [StructLayout(LayoutKind.Sequential)] public struct MapIntString { public int length; public IntPtr entries; }
    [StructLayout(LayoutKind.Sequential)] public struct EqualizerBands { public float maxGain; public int centerFrequency; public float currentGain; }
    public struct SensorRange { }
}
