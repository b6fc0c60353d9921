// Stand-in for the Jabra SDK's native provider interface (the native library is not served here): every native
// call that 014's JabraSDK files make, plus the start-up call and device description its device service uses.
// A call answers "not supported" (or nothing) unless the provider implements it, as SimulatedNativeProvider does
// for the headset calls.
#nullable disable
using System;
using System.Text;

namespace JabraSDK
{
    /// <summary>How the native side describes an attached device.</summary>
    public struct JabraDeviceInfo
    {
        public ushort DeviceId;
        public string DeviceName;
        public ushort VendorId;
        public ushort ProductId;
        public DeviceConnectionType ConnectionType;
        public bool IsDongle;
    }

    public interface INativeProvider
    {
        /// <summary>Starts the native side: it reports the attached devices, then that its first scan is done.</summary>
        void Initialize(Action<JabraDeviceInfo> deviceAttached, Action<ushort> deviceRemoved, Action firstScanDone,
            Action<ushort, ButtonId, bool?> translatedButtonInput);

        // Headsets
        bool IsLocked(ushort deviceId) => false;
        DeviceStatus GetLock(ushort deviceId) => DeviceStatus.NotSupported;
        DeviceStatus ReleaseLock(ushort deviceId) => DeviceStatus.NotSupported;
        DeviceStatus GetESN(ushort deviceId, StringBuilder esn, int count) => DeviceStatus.NotSupported;
        DeviceStatus GetFirmwareVersion(ushort deviceId, StringBuilder version, int count) => DeviceStatus.NotSupported;
        bool IsRingerSupported(ushort deviceId) => false;
        bool IsOffHookSupported(ushort deviceId) => false;
        bool IsMuteSupported(ushort deviceId) => false;
        bool IsHoldSupported(ushort deviceId) => false;
        bool IsBusylightSupported(ushort deviceId) => false;
        bool IsOnlineSupported(ushort deviceId) => false;
        bool GetBusylightStatus(ushort deviceId) => false;
        DeviceStatus SetOffHook(ushort deviceId, bool offHook) => DeviceStatus.NotSupported;
        DeviceStatus SetOnline(ushort deviceId, bool online) => DeviceStatus.NotSupported;
        DeviceStatus SetMute(ushort deviceId, bool mute) => DeviceStatus.NotSupported;
        DeviceStatus SetRinger(ushort deviceId, bool ringer) => DeviceStatus.NotSupported;
        DeviceStatus SetHold(ushort deviceId, bool hold) => DeviceStatus.NotSupported;
        DeviceStatus SetBusylightStatus(ushort deviceId, bool on) => DeviceStatus.NotSupported;
        bool IsGnHidStdHidSupported(ushort deviceId) => false;
        DeviceStatus GetHidWorkingState(ushort deviceId, out HidState state) => NotSupported(out state);
        DeviceStatus SetHidWorkingState(ushort deviceId, HidState state) => DeviceStatus.NotSupported;

        // Soft-phone integration
        bool ConnectToJabraApplication(string guid, string softphoneName) => false;
        void DisconnectFromJabraApplication() { }
        void SetSoftphoneReady(bool isReady) { }
        bool IsSoftphoneInFocus() => false;

        // Device information and maintenance
        IntPtr GetErrorString(ErrorStatus errorStatus) => IntPtr.Zero;
        DeviceStatus GetBatteryStatus(ushort deviceId, out IntPtr batteryStatus) => NotSupported(out batteryStatus);
        void FreeBatteryStatus(IntPtr batteryStatus) { }
        IntPtr GetLocalManifestVersion(ushort deviceId) => IntPtr.Zero;
        IntPtr GetDeviceImageThumbnailPath(ushort deviceId) => IntPtr.Zero;
        IntPtr GetDeviceImagePath(ushort deviceId) => IntPtr.Zero;
        void FreeString(IntPtr text) { }
        DeviceStatus RebootDevice(ushort deviceId) => DeviceStatus.NotSupported;
        DeviceStatus FactoryReset(ushort deviceId) => DeviceStatus.NotSupported;
        bool IsFactoryResetSupported(ushort deviceId) => false;
        IntPtr GetSettings(ushort deviceId) => IntPtr.Zero;
        IntPtr GetSettingDetails(ushort deviceId, string guid) => IntPtr.Zero;
        DeviceStatus SetSettings(ushort deviceId, IntPtr settings) => DeviceStatus.NotSupported;
        void FreeDeviceSettings(IntPtr settings) { }
        IntPtr GetFailedSettingNames(ushort deviceId) => IntPtr.Zero;
        void FreeFailedSettings(IntPtr failedSettings) { }
        bool IsSettingProtectionEnabled(ushort deviceId) => false;
        IntPtr GetMultiESN(ushort deviceId) => IntPtr.Zero;
        void FreeMap(IntPtr map) { }
        DeviceStatus GetCurrentLanguageCode(ushort deviceId, out ushort languageCode) => NotSupported(out languageCode);
        bool IsFeatureSupported(ushort deviceId, DeviceFeature feature) => false;
        IntPtr GetSupportedFeatures(ushort deviceId, out int count) { count = 0; return IntPtr.Zero; }
        void FreeSupportedFeatures(IntPtr features) { }
        bool IsCertifiedForSkypeForBusiness(ushort deviceId) => false;
        IntPtr GetNpsUrl(ushort deviceId, string appName, string appVersion) => IntPtr.Zero;
        DeviceStatus ProductRegistration(ushort deviceId, IntPtr registration) => DeviceStatus.NotSupported;
        DeviceStatus RequestNoHangupToneNextTime(ushort deviceId) => DeviceStatus.NotSupported;
        int GetSupportedDeviceEvents(ushort deviceId) => 0;
        DeviceStatus SetSubscribedDeviceEvents(ushort deviceId, int eventMask) => DeviceStatus.NotSupported;
        DeviceStatus PlayRingtone(ushort deviceId, byte level, byte type) => DeviceStatus.NotSupported;
        DeviceStatus WriteHIDCommand(ushort deviceId, ushort usagePage, ushort usage, bool value) => DeviceStatus.NotSupported;
        DeviceStatus GetNamedAsset(ushort deviceId, string name, out IntPtr asset) => NotSupported(out asset);
        void FreeAsset(IntPtr asset) { }
        IntPtr GetPanics(ushort deviceId) => IntPtr.Zero;
        void FreePanicListType(IntPtr panics) { }
        JabraConstants GetConstants(ushort deviceId) => null;
        void ReleaseConst(IntPtr handle) { }
        DeviceStatus ConfigureDeviceLogging(ushort deviceId, bool enable) => DeviceStatus.NotSupported;
        bool IsDeviceLogEnabled(ushort deviceId) => false;
        DeviceStatus SetDateTime(ushort deviceId, IntPtr dateTime) => DeviceStatus.NotSupported;
        bool IsSetDateTimeSupported(ushort deviceId) => false;
        DeviceStatus SetTimestamp(ushort deviceId, IntPtr timestamp) => DeviceStatus.NotSupported;
        DeviceStatus GetTimestamp(ushort deviceId, out IntPtr timestamp) => NotSupported(out timestamp);
        DeviceStatus SetWizardMode(ushort deviceId, IntPtr wizardMode) => DeviceStatus.NotSupported;
        DeviceStatus GetWizardMode(ushort deviceId, out IntPtr wizardMode) => NotSupported(out wizardMode);
        DeviceStatus GetSecureConnectionMode(ushort deviceId, out IntPtr mode) => NotSupported(out mode);
        DeviceStatus RegisterLinkQualityHandler(ushort deviceId, LinkQualityFunc handler) => DeviceStatus.NotSupported;
        void RegisterLeftEarbudStatus(ushort deviceId, LeftEarbudFunc handler) { }
        bool IsLeftEarbudStatusSupported(ushort deviceId) => false;
        bool GetLeftEarbudStatus(ushort deviceId) => false;

        // Bluetooth pairing
        DeviceStatus ConnectBtDevice(ushort deviceId) => DeviceStatus.NotSupported;
        DeviceStatus DisconnectBtDevice(ushort deviceId) => DeviceStatus.NotSupported;
        DeviceStatus ConnectNewDevice(ushort deviceId, IntPtr pairedDevice) => DeviceStatus.NotSupported;
        DeviceStatus ConnectPairedDevice(ushort deviceId, IntPtr pairedDevice) => DeviceStatus.NotSupported;
        DeviceStatus DisConnectPairedDevice(ushort deviceId, IntPtr pairedDevice) => DeviceStatus.NotSupported;
        DeviceStatus ClearPairedDevice(ushort deviceId, IntPtr pairedDevice) => DeviceStatus.NotSupported;
        bool GetAutoPairing(ushort deviceId) => false;
        DeviceStatus SetAutoPairing(ushort deviceId, bool isAuto) => DeviceStatus.NotSupported;
        DeviceStatus SetBtPairing(ushort deviceId) => DeviceStatus.NotSupported;
        DeviceStatus StopBtPairing(ushort deviceId) => DeviceStatus.NotSupported;
        DeviceStatus SearchNewDevices(ushort deviceId) => DeviceStatus.NotSupported;
        DeviceStatus ClearPairingList(ushort deviceId) => DeviceStatus.NotSupported;
        IntPtr GetConnectedBtDeviceName(ushort deviceId) => IntPtr.Zero;
        bool IsPairingListSupported(ushort deviceId) => false;
        IntPtr GetPairingList(ushort deviceId) => IntPtr.Zero;
        IntPtr GetSearchDeviceList(ushort deviceId) => IntPtr.Zero;
        void FreePairingList(IntPtr pairingList) { }

        // Buttons and remote MMI
        bool IsRemoteMmiSupported(ushort deviceId) => false;
        IntPtr GetSupportedButtonEvents(ushort deviceId) => IntPtr.Zero;
        void FreeButtonEvents(IntPtr buttonEvents) { }
        DeviceStatus GetButtonFocus(ushort deviceId, IntPtr buttonEvents) => DeviceStatus.NotSupported;
        DeviceStatus ReleaseButtonFocus(ushort deviceId, IntPtr buttonEvents) => DeviceStatus.NotSupported;
        DeviceStatus GetRemoteMmiv2Types(ushort deviceId, out IntPtr types, out int count) => NotSupported(out types, out count);
        void FreeRemoteMmiTypes(IntPtr types) { }
        DeviceStatus IsRemoteMmiv2InFocus(ushort deviceId, RemoteMmiType type, out bool isInFocus) => NotSupported(out isInFocus);
        DeviceStatus GetRemoteMmiv2Focus(ushort deviceId, RemoteMmiType type, RemoteMmiInput input, RemoteMmiPriority priority) => DeviceStatus.NotSupported;
        DeviceStatus ReleaseRemoteMmiv2Focus(ushort deviceId, RemoteMmiType type) => DeviceStatus.NotSupported;
        DeviceStatus SetRemoteMmiv2Action(ushort deviceId, RemoteMmiType type, RemoteMmiActionOutput output) => DeviceStatus.NotSupported;

        // Ringtones, images, equalizer
        bool IsUploadRingtoneSupported(ushort deviceId) => false;
        bool IsUploadImageSupported(ushort deviceId) => false;
        IAudioFile GetAudioFileParametersForUpload(ushort deviceId) => null;
        DeviceStatus UploadWavRingtone(ushort deviceId, string fileName) => DeviceStatus.NotSupported;
        DeviceStatus UploadImage(ushort deviceId, string fileName) => DeviceStatus.NotSupported;
        bool IsEqualizerSupported(ushort deviceId) => false;
        bool IsEqualizerEnabled(ushort deviceId) => false;
        DeviceStatus EnableEqualizer(ushort deviceId, bool enable) => DeviceStatus.NotSupported;
        DeviceStatus GetEqualizerParameters(ushort deviceId, out IntPtr bands, ref int count) => NotSupported(out bands);
        DeviceStatus SetEqualizerParameters(ushort deviceId, IntPtr gains, int count) => DeviceStatus.NotSupported;

        // Firmware
        DeviceStatus CheckForFirmwareUpdate(ushort deviceId, string authorizationKey) => DeviceStatus.NotSupported;
        IntPtr GetLatestFirmwareInformation(ushort deviceId, string authorizationKey) => IntPtr.Zero;
        void FreeFirmwareInfo(IntPtr firmwareInfo) { }
        IntPtr GetAllFirmwareInformation(ushort deviceId, string authorizationKey) => IntPtr.Zero;
        void FreeFirmwareInfoList(IntPtr firmwareList) { }
        IntPtr GetFirmwareFilePath(ushort deviceId, string version) => IntPtr.Zero;
        DeviceStatus DownloadFirmware(ushort deviceId, string version, string authorizationKey) => DeviceStatus.NotSupported;
        DeviceStatus DownloadFirmwareUpdater(ushort deviceId, string authorizationKey) => DeviceStatus.NotSupported;
        DeviceStatus UpdateFirmware(ushort deviceId, string filePath) => DeviceStatus.NotSupported;
        DeviceStatus CancelFirmwareDownload(ushort deviceId) => DeviceStatus.NotSupported;
        bool IsFirmwareLockEnabled(ushort deviceId) => false;

        // Video and meeting-room devices
        DeviceStatus SetWhiteboardPosition(ushort deviceId, byte whiteboardNumber, JabraWhiteboardPosition position) => DeviceStatus.NotSupported;
        DeviceStatus GetWhiteboardPosition(ushort deviceId, byte whiteboardNumber, IntPtr position) => DeviceStatus.NotSupported;
        DeviceStatus GetPanTilt(ushort deviceId, out int pan, out int tilt) => NotSupported(out pan, out tilt);
        DeviceStatus SetPanTilt(ushort deviceId, int pan, int tilt) => DeviceStatus.NotSupported;
        DeviceStatus GetPanTiltLimits(ushort deviceId, IntPtr panLimits, IntPtr tiltLimits) => DeviceStatus.NotSupported;
        DeviceStatus SetZoom(ushort deviceId, ushort zoomLevel) => DeviceStatus.NotSupported;
        DeviceStatus GetZoom(ushort deviceId, out ushort zoomLevel) => NotSupported(out zoomLevel);
        DeviceStatus GetZoomLimits(ushort deviceId, IntPtr zoomLimits) => DeviceStatus.NotSupported;
        DeviceStatus StorePTZPreset(ushort deviceId, PTZPresetSlot slot) => DeviceStatus.NotSupported;
        DeviceStatus ApplyPTZPreset(ushort deviceId, PTZPresetSlot slot) => DeviceStatus.NotSupported;
        DeviceStatus ResetPanTiltZoom(ushort deviceId) => DeviceStatus.NotSupported;
        DeviceStatus StoreColorControlPreset(ushort deviceId, ColorControlPresetSlot slot) => DeviceStatus.NotSupported;
        DeviceStatus ApplyColorControlPreset(ushort deviceId, ColorControlPresetSlot slot) => DeviceStatus.NotSupported;
        DeviceStatus ResetImageQualityControls(ushort deviceId) => DeviceStatus.NotSupported;
        DeviceStatus SetContrastLevel(ushort deviceId, int level) => DeviceStatus.NotSupported;
        DeviceStatus GetContrastLevel(ushort deviceId, out int level) => NotSupported(out level);
        DeviceStatus SetSharpnessLevel(ushort deviceId, int level) => DeviceStatus.NotSupported;
        DeviceStatus GetSharpnessLevel(ushort deviceId, out int level) => NotSupported(out level);
        DeviceStatus SetBrightnessLevel(ushort deviceId, int level) => DeviceStatus.NotSupported;
        DeviceStatus GetBrightnessLevel(ushort deviceId, out int level) => NotSupported(out level);
        DeviceStatus SetSaturationLevel(ushort deviceId, int level) => DeviceStatus.NotSupported;
        DeviceStatus GetSaturationLevel(ushort deviceId, out int level) => NotSupported(out level);
        DeviceStatus SetWhiteBalance(ushort deviceId, int whiteBalance, AutoWhiteBalance auto) => DeviceStatus.NotSupported;
        DeviceStatus GetWhiteBalance(ushort deviceId, out int whiteBalance, out AutoWhiteBalance auto) => NotSupported(out whiteBalance, out auto);
        DeviceStatus SetRoomCapacity(ushort deviceId, short capacity) => DeviceStatus.NotSupported;
        DeviceStatus GetRoomCapacity(ushort deviceId, out short capacity) => NotSupported(out capacity);
        DeviceStatus SetRoomCapacityNotificationEnabled(ushort deviceId, bool enable) => DeviceStatus.NotSupported;
        DeviceStatus GetRoomCapacityNotificationEnabled(ushort deviceId, out bool enabled) => NotSupported(out enabled);
        DeviceStatus GetPeopleCount(ushort deviceId, out short count) => NotSupported(out count);
        DeviceStatus GetPeopleCountSettings(ushort deviceId, out bool enabled, out short interval) => NotSupported(out enabled, out interval);
        DeviceStatus SetPeopleCountSettings(ushort deviceId, bool enabled, short interval) => DeviceStatus.NotSupported;
        DeviceStatus SetNotificationStyle(ushort deviceId, NotificationStyle style) => DeviceStatus.NotSupported;
        DeviceStatus GetNotificationStyle(ushort deviceId, out NotificationStyle style) => NotSupported(out style);
        DeviceStatus SetNotificationUsage(ushort deviceId, NotificationUsage usage) => DeviceStatus.NotSupported;
        DeviceStatus GetNotificationUsage(ushort deviceId, out NotificationUsage usage) => NotSupported(out usage);
        DeviceStatus SetIntelligentZoomLatency(ushort deviceId, int latency) => DeviceStatus.NotSupported;
        DeviceStatus GetIntelligentZoomLatency(ushort deviceId, out int latency) => NotSupported(out latency);
        DeviceStatus NextIntelligentZoomMode(ushort deviceId) => DeviceStatus.NotSupported;
        DeviceStatus SetVideoMode(ushort deviceId, VideoMode mode) => DeviceStatus.NotSupported;
        DeviceStatus GetVideoMode(ushort deviceId, out VideoMode mode) => NotSupported(out mode);
        DeviceStatus IsCameraStreaming(ushort deviceId, out bool active) => NotSupported(out active);
        DeviceStatus IsVideoDeviceStreaming(ushort deviceId, out bool video, out bool audio) => NotSupported(out video, out audio);
        DeviceStatus SetPictureInPicture(ushort deviceId, bool enable) => DeviceStatus.NotSupported;
        DeviceStatus GetPictureInPicture(ushort deviceId, out bool enabled) => NotSupported(out enabled);
        DeviceStatus GetSensorRegions(ushort deviceId, out SensorRange[] regions) => NotSupported(out regions);
        DeviceStatus GetUSBState(ushort deviceId, out UsbConnectionSpeed speed) => NotSupported(out speed);

        // DECT
        DeviceStatus DectPair(ushort deviceId, DectHeadset headset) => DeviceStatus.NotSupported;
        DeviceStatus DectPairSecure(ushort deviceId) => DeviceStatus.NotSupported;
        DeviceStatus GetDectPairKey(ushort deviceId, out uint key) => NotSupported(out key);
        DeviceStatus SetDectPairKey(ushort deviceId, uint key) => DeviceStatus.NotSupported;

        private static DeviceStatus NotSupported<T>(out T value)
        {
            value = default;
            return DeviceStatus.NotSupported;
        }

        private static DeviceStatus NotSupported<T1, T2>(out T1 value1, out T2 value2)
        {
            value2 = default;
            return NotSupported(out value1);
        }
    }
}
