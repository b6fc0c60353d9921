/*
 * Converts between managed models and the structures a native provider returns or expects in
 * unmanaged memory. The models cover device settings, button take-over events, paired and
 * discoverable Bluetooth devices, firmware entries, failed setting names, serial numbers,
 * equalizer bands and remote-MMI definitions. Readers get a pointer from Helpers.NativeProvider,
 * copy a header structure, then walk a contiguous array by adding the marshalled element size to a
 * cursor once per element, building one managed object per element before handing the block back
 * to the matching native free call. Writers do the reverse: they allocate HGlobal buffers, lay
 * structures out with StructureToPtr at a fixed stride, pass the header pointer to the provider,
 * and then free what they allocated. The class has no fields, so every routine is static and
 * independent, sharing only Helpers.NativeProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace JabraSDK
{
    /// <summary>
    /// Stateless container for the marshalling routines; nothing here has to be called before
    /// anything else.
    /// </summary>
    internal class DeviceSettings
    {
        /// <summary>
        /// Returns one Setting per native SettingInfo, in native order. A non-null guid asks for
        /// the details of that one setting; null asks for all of them. error receives the status
        /// carried in the native header, and stays untouched when the provider returns a zero
        /// pointer, in which case the list is empty. Any exception is rethrown as a plain Exception
        /// with a prefixed message, and the native block is still freed in the finally block.
        /// </summary>
        internal static List<ISetting> ReadSettingsFromDevice(ushort deviceId, string guid, ref ErrorStatus error)
        {
            List<ISetting> settings = new List<ISetting>();

            IntPtr settingsPtr = IntPtr.Zero;
            try
            {
                settingsPtr = guid != null ? Helpers.NativeProvider.GetSettingDetails(deviceId, guid) : Helpers.NativeProvider.GetSettings(deviceId);

                if (settingsPtr != IntPtr.Zero)
                {
                    // PtrToStructure copies the header into a managed struct. Advancing
                    // SettingInfos further down therefore moves only this local cursor, while
                    // settingsPtr keeps the original address that the finally block frees.
                    DeviceSettingss deviceSettings = Marshal.PtrToStructure<DeviceSettingss>(settingsPtr);
                    error = deviceSettings.errorStatus;
                    // Scratch copies of each element; the loop edits their ListKeyValues cursor,
                    // so the copies let the walk advance without touching native memory.
                    SettingDetails[] settingDetails = new SettingDetails[deviceSettings.SettingCount];
                    // The marshalled sizes below are the strides between consecutive elements of
                    // each native array.
                    Int32 settingInfoSize = Marshal.SizeOf<SettingInfo>();
                    Int32 listKeyValueSize = Marshal.SizeOf<ListKeyValue>();
                    Int32 dependencySettingsSize = Marshal.SizeOf<DependencySettingss>();
                    for (long i = 0; i < deviceSettings.SettingCount; i++)
                    {
                        Setting setting = new Setting();

                        // Reads the element at the current cursor; the cursor moves on only at the
                        // end of the iteration, after every nested array of this element has been
                        // walked.
                        settingDetails[i].SettingInfo = Marshal.PtrToStructure<SettingInfo>(deviceSettings.SettingInfos);

                        setting.Guid = settingDetails[i].SettingInfo.Guid;
                        // Names and help texts arrive as UTF-8 pointers and are converted to .NET
                        // strings by the helper.
                        setting.SettingName = Helpers.Utf8ToUtf16String(settingDetails[i].SettingInfo.SettingName);
                        setting.HelpText = Helpers.Utf8ToUtf16String(settingDetails[i].SettingInfo.HelpText);
                        setting.ControlType = settingDetails[i].SettingInfo.CntrlType;
                        setting.SettingDataType = settingDetails[i].SettingInfo.SettingDataType;
                        setting.GroupName = Helpers.Utf8ToUtf16String(settingDetails[i].SettingInfo.GroupName);
                        setting.GroupHelpText = Helpers.Utf8ToUtf16String(settingDetails[i].SettingInfo.GroupHelpText);
                        setting.IsDeviceRestartRequired = settingDetails[i].SettingInfo.IsDeviceRestart;
                        setting.IsWirelessConnected = settingDetails[i].SettingInfo.IsWirelessConnect;
                        setting.IsDepedentSettingSupported = settingDetails[i].SettingInfo.IsDepedentsetting;
                        setting.IsValidationSupported = settingDetails[i].SettingInfo.IsValidationSupport;
                        setting.IsSettingProtected = settingDetails[i].SettingInfo.IsSettingProtected;
                        setting.IsSettingProtectionEnabled = settingDetails[i].SettingInfo.IsSettingProtectionEnabled;

                        // SettingValues is assigned only when the native list has entries; for a
                        // setting without a list this method never sets it.
                        if (settingDetails[i].SettingInfo.ListSize > 0)
                        {
                            setting.SettingValues = new List<ISettingValues>();

                            for (int j = 0; j < settingDetails[i].SettingInfo.ListSize; j++)
                            {
                                SettingValues values = new SettingValues();
                                // Read the entry at the list cursor, then move the cursor one
                                // ListKeyValue further. With a 24-byte entry, successive reads
                                // come from base, base+24 and base+48.
                                ListKeyValue listKeyValue = Marshal.PtrToStructure<ListKeyValue>(settingDetails[i].SettingInfo.ListKeyValues);
                                settingDetails[i].SettingInfo.ListKeyValues = Environment.Is64BitProcess ? new IntPtr(settingDetails[i].SettingInfo.ListKeyValues.ToInt64() + listKeyValueSize) : new IntPtr(settingDetails[i].SettingInfo.ListKeyValues.ToInt32() + listKeyValueSize);

                                values.Key = listKeyValue.Key;
                                // A zero Value pointer leaves values.Value unassigned rather than
                                // converting it.
                                if (listKeyValue.Value != IntPtr.Zero)
                                {
                                    values.Value = Helpers.Utf8ToUtf16String(listKeyValue.Value);
                                }
                                values.DependentCount = listKeyValue.DependentCount;
                                // The dependency array is walked only when its pointer is
                                // non-zero, and its length is taken from DependentCount.
                                if (listKeyValue.DependencySeting != IntPtr.Zero)
                                {
                                    values.DependencySettings = new List<IDependencySetting>();

                                    for (int k = 0; k < values.DependentCount; k++)
                                    {
                                        DependencySetting dependency = new DependencySetting();
                                        // listKeyValue is a local copy, so the += below moves only
                                        // this copy's pointer through the dependency array.
                                        DependencySettingss dependencyStructure = Marshal.PtrToStructure<DependencySettingss>(listKeyValue.DependencySeting);
                                        listKeyValue.DependencySeting += dependencySettingsSize;
                                        dependency.EnableFlag = dependencyStructure.EnableFlag;
                                        dependency.Guid = dependencyStructure.Guid;

                                        values.DependencySettings.Add(dependency);
                                    }
                                }
                                setting.SettingValues.Add(values);
                            }
                        }

                        // A zero CurrentValue pointer leaves setting.CurrentValue unassigned.
                        if (settingDetails[i].SettingInfo.CurrentValue != IntPtr.Zero)
                        {
                            // An Int value is read as a single byte, so only 0 to 255 can come
                            // through. A byte of 7 becomes the string "7". For data types other
                            // than Int and String, the setting gets settingDetails[i].CurrentValue
                            // as it was before this check.
                            if (settingDetails[i].SettingInfo.SettingDataType == DataType.Int)
                            {
                                byte[] buffer = new byte[1];
                                Marshal.Copy(settingDetails[i].SettingInfo.CurrentValue, buffer, 0, 1);
                                settingDetails[i].CurrentValue = Convert.ToString(buffer[0]);
                            }
                            else if (settingDetails[i].SettingInfo.SettingDataType == DataType.String)
                            {
                                settingDetails[i].CurrentValue = Helpers.Utf8ToUtf16String(settingDetails[i].SettingInfo.CurrentValue);
                            }
                            setting.CurrentValue = settingDetails[i].CurrentValue;
                        }
                        // The validation rule pointer is dereferenced only when the setting
                        // reports validation support; its four fields are copied into a
                        // Validations object.
                        if (settingDetails[i].SettingInfo.IsValidationSupport)
                        {
                            ValidationRule sourceRuleInfo = Marshal.PtrToStructure<ValidationRule>(settingDetails[i].SettingInfo.ValidationRules);
                            settingDetails[i].ValidationRule = sourceRuleInfo;
                            setting.ValidationRules = new Validations()
                            {
                                MinLength = sourceRuleInfo.MinLength,
                                MaxLength = sourceRuleInfo.MaxLength,
                                RegexExp = sourceRuleInfo.RegexExp,
                                ErrorMessage = sourceRuleInfo.ErrorMessage
                            };
                        }
                        // Step to the next SettingInfo only after the whole element has been
                        // converted.
                        deviceSettings.SettingInfos = Environment.Is64BitProcess ? new IntPtr(deviceSettings.SettingInfos.ToInt64() + settingInfoSize) : new IntPtr(deviceSettings.SettingInfos.ToInt32() + settingInfoSize);
                        settings.Add(setting);
                    }
                }
            }
            catch (Exception e)
            {
                settings = null;
                throw new Exception("Exception while reading settings from device: " + e.Message);
            }
            finally
            {
                // Runs on success and on exception alike, so the block from the provider is handed
                // back exactly once per call.
                Helpers.NativeProvider.FreeDeviceSettings(settingsPtr);
            }

            return settings;
        }

        /// <summary>
        /// Builds a header whose SettingInfos points at a contiguous array with one SettingInfo per
        /// setting. Only Guid, SettingDataType and CurrentValue are filled in, and the provider's
        /// status is returned. A null settings list fails at settings.Count before the try block. A
        /// null CurrentValue is replaced with an empty string on the caller's own setting object.
        /// </summary>
        internal static DeviceStatus UpdateSettingsToDevice(ushort deviceId, List<ISetting> settings)
        {
            DeviceSettingss deviceSettings = new DeviceSettingss();

            // Managed mirror of the unmanaged array; it keeps every CurrentValue pointer so
            // FreeSettingsCurrentValue can release them afterwards.
            var settingsC = new SettingInfo[settings.Count];

            var structSize = Marshal.SizeOf<SettingInfo>();

            var ptrDeviceSettings = Marshal.AllocHGlobal(Marshal.SizeOf<DeviceSettingss>());
            // One block holds all SettingInfo entries back to back, with entry i at ptrSettings +
            // i * structSize.
            var ptrSettings = Marshal.AllocHGlobal(Marshal.SizeOf<SettingInfo>() * settings.Count);
            int i = 0;
            try
            {
                foreach (ISetting setting in settings)
                {
                    settingsC[i] = new SettingInfo();
                    settingsC[i].Guid = setting.Guid;
                    settingsC[i].SettingDataType = setting.SettingDataType;
                    // This writes back to the caller's object, so after the call no setting in the
                    // list has a null CurrentValue.
                    if (setting.CurrentValue == null)
                    {
                        setting.CurrentValue = string.Empty;
                    }

                    // Int values are parsed as Int16 and written as a 32-bit integer. For example,
                    // "12" becomes the 4-byte value 12. Text that does not parse, or a number
                    // outside -32768 to 32767, throws and is rethrown with the prefixed message.
                    if (setting.SettingDataType == DataType.Int)
                    {
                        // SizeOf<int> returns the size of an int, four bytes, which is what
                        // WriteInt32 below fills.
                        settingsC[i].CurrentValue = Marshal.AllocHGlobal(Marshal.SizeOf<int>(setting.CurrentValue.Length));
                        Marshal.WriteInt32(settingsC[i].CurrentValue, Convert.ToInt16(setting.CurrentValue + "\0"));

                    }
                    else
                    {
                        // Any other data type is sent as a null-terminated UTF-8 buffer produced
                        // by the helper.
                        settingsC[i].CurrentValue = Helpers.Utf16ToUtf8String(setting.CurrentValue + "\0");
                    }

                    // fDeleteOld is false because the destination is freshly allocated memory that
                    // holds no earlier structure.
                    Marshal.StructureToPtr(settingsC[i], ptrSettings + i * structSize, false);
                    i++;
                }

                // The header carries the count and the address of the packed array, and it is laid
                // out in its own HGlobal block.
                deviceSettings.SettingCount = (uint)settings.Count;
                deviceSettings.SettingInfos = ptrSettings;

                Marshal.StructureToPtr(deviceSettings, ptrDeviceSettings, false);

                // The status is returned from inside try, so the finally block frees all buffers
                // before the caller receives it.
                return Helpers.NativeProvider.SetSettings(deviceId, ptrDeviceSettings);
            }
            catch (Exception e)
            {
                throw new Exception("Exception while applying settings to the device: " + e.Message);
            }
            finally
            {
                // Entries never reached because of an exception still have a zero CurrentValue,
                // which FreeHGlobal ignores.
                FreeSettingsCurrentValue(settingsC);
                Marshal.FreeHGlobal(ptrSettings);
                Marshal.FreeHGlobal(ptrDeviceSettings);
            }
        }

        /// <summary>
        /// Returns one ConfigurableButton per native button event. Name and Id come from the
        /// event's value and key, and Actions maps each event type key to its text. A key that
        /// repeats within one button makes Dictionary.Add throw; like any other failure, this is
        /// rethrown as an Exception with a prefixed message. The native block is freed in the
        /// finally block.
        /// </summary>
        internal static List<IConfigurableButton> ReadRemoteMmiSettings(ushort deviceId)
        {
            List<IConfigurableButton> configurableButtons = new List<IConfigurableButton>();

            IntPtr mmiSettingsPtr = IntPtr.Zero;
            try
            {
                mmiSettingsPtr = Helpers.NativeProvider.GetSupportedButtonEvents(deviceId);
                if (mmiSettingsPtr != IntPtr.Zero)
                {
                    // The header is a value copy, so advancing its event-info pointer below does
                    // not change mmiSettingsPtr, which is what gets freed.
                    ButtonTakeOverEvent buttonTakeOverEvent = Marshal.PtrToStructure<ButtonTakeOverEvent>(mmiSettingsPtr);
                    ButtonTakeOverEventInfo[] buttonTakeOverEventInfo = new ButtonTakeOverEventInfo[buttonTakeOverEvent.ButtonEventCount];
                    Int32 buttonTakeOverEventInfoSize = Marshal.SizeOf<ButtonTakeOverEventInfo>();
                    Int32 buttonTakeOverEventTypeSize = Marshal.SizeOf<ButtonTakeOverEventType>();
                    for (int i = 0; i < buttonTakeOverEvent.ButtonEventCount; i++)
                    {
                        ConfigurableButton configurableButton = new ConfigurableButton();
                        buttonTakeOverEventInfo[i] = Marshal.PtrToStructure<ButtonTakeOverEventInfo>(buttonTakeOverEvent.buttonTakeOverEventInfo);

                        configurableButton.Name = buttonTakeOverEventInfo[i].ButtonTypeValue;
                        configurableButton.Id = buttonTakeOverEventInfo[i].ButtonTypeKey;

                        // Actions is created only when the button has a non-zero event-type array;
                        // otherwise it is not set here.
                        if (buttonTakeOverEventInfo[i].buttonTakeOverEventType != IntPtr.Zero)
                        {
                            configurableButton.Actions = new Dictionary<int, string>();

                            ButtonTakeOverEventType[] buttonTakeOverEventType = new ButtonTakeOverEventType[buttonTakeOverEventInfo[i].ButtonEventTypeSize];

                            // ButtonEventTypeSize is used as the element count of the event-type
                            // array, not as a byte size.
                            for (int j = 0; j < buttonTakeOverEventInfo[i].ButtonEventTypeSize; j++)
                            {
                                buttonTakeOverEventType[j] = Marshal.PtrToStructure<ButtonTakeOverEventType>(buttonTakeOverEventInfo[i].buttonTakeOverEventType);
                                configurableButton.Actions.Add(buttonTakeOverEventType[j].Key, buttonTakeOverEventType[j].Value);
                                // Move the copy's cursor to the next event type. The stored copy
                                // in buttonTakeOverEventInfo[i] is what changes, not native
                                // memory.
                                buttonTakeOverEventInfo[i].buttonTakeOverEventType = Environment.Is64BitProcess ? new IntPtr(buttonTakeOverEventInfo[i].buttonTakeOverEventType.ToInt64() + buttonTakeOverEventTypeSize) : new IntPtr(buttonTakeOverEventInfo[i].buttonTakeOverEventType.ToInt32() + buttonTakeOverEventTypeSize);
                            }
                        }
                        configurableButtons.Add(configurableButton);
                        // Advance to the next button only after its action list has been consumed.
                        buttonTakeOverEvent.buttonTakeOverEventInfo = Environment.Is64BitProcess ? new IntPtr(buttonTakeOverEvent.buttonTakeOverEventInfo.ToInt64() + buttonTakeOverEventInfoSize) : new IntPtr(buttonTakeOverEvent.buttonTakeOverEventInfo.ToInt32() + buttonTakeOverEventInfoSize);
                    }
                }
            }
            catch (Exception e)
            {
                configurableButtons = null;
                throw new Exception("Exception while Read Remote MMI Settings: " + e.Message);
            }
            finally
            {
                Helpers.NativeProvider.FreeButtonEvents(mmiSettingsPtr);
            }

            return configurableButtons;
        }

        /// <summary>
        /// When the list has buttons, packs them into a header plus an array of event infos, each
        /// with its own array of event types. A null or empty list leaves the header pointer at
        /// zero, and that zero is what reaches the provider. isUpdateButtonFocus selects
        /// GetButtonFocus when true and ReleaseButtonFocus when false. The provider's status is
        /// returned, and every buffer allocated here is freed in the finally block.
        /// </summary>
        internal static DeviceStatus UpdateOrClearButtonFocus(UInt16 deviceId, bool isUpdateButtonFocus, List<IConfigurableButton> configurableButtons)
        {
            DeviceStatus status = DeviceStatus.DeviceUnknown;
            ButtonTakeOverEvent buttonTakeOverEvent = new ButtonTakeOverEvent();
            IntPtr buttonTakeOverEventPtr = IntPtr.Zero;
            IntPtr eventInfoPtr = IntPtr.Zero;
            ButtonTakeOverEventInfo[] buttonTakeOverEventInfos = null;
            try
            {

                if (configurableButtons != null && configurableButtons.Any())
                {
                    buttonTakeOverEventPtr = Marshal.AllocHGlobal(Marshal.SizeOf<ButtonTakeOverEvent>());
                    // Array elements start with zeroed fields, so a button without actions keeps a
                    // zero event-type pointer, which the finally loop passes to FreeHGlobal
                    // harmlessly.
                    buttonTakeOverEventInfos = new ButtonTakeOverEventInfo[configurableButtons.Count];
                    eventInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf<ButtonTakeOverEventInfo>() * configurableButtons.Count);
                    // Stride between consecutive event infos in eventInfoPtr.
                    int intEventInfoPtr = Marshal.SizeOf<ButtonTakeOverEventInfo>();
                    for (int i = 0; i < configurableButtons.Count; i++)
                    {
                        // The cast keeps the low 16 bits, so an Id of 65537 is sent as 1.
                        buttonTakeOverEventInfos[i].ButtonTypeKey = (ushort)configurableButtons[i].Id;

                        if (configurableButtons[i].Actions != null && configurableButtons[i].Actions.Count > 0)
                        {
                            buttonTakeOverEventInfos[i].ButtonEventTypeSize = configurableButtons[i].Actions.Count;
                            int eventTypeSize = Marshal.SizeOf<ButtonTakeOverEventType>();
                            // One event type is written per action, matching the count written
                            // above.
                            buttonTakeOverEventInfos[i].buttonTakeOverEventType = Marshal.AllocHGlobal(eventTypeSize * configurableButtons[i].Actions.Count);
                            for (int j = 0; j < configurableButtons[i].Actions.Count; j++)
                            {
                                ButtonTakeOverEventType buttonTakeOverEventType = new ButtonTakeOverEventType();
                                // Only the action key is sent; the string value is not written
                                // into the structure. ElementAt follows the dictionary's
                                // enumeration order, which decides each key's slot.
                                buttonTakeOverEventType.Key = (ushort)configurableButtons[i].Actions.ElementAt(j).Key;
                                Marshal.StructureToPtr(buttonTakeOverEventType, buttonTakeOverEventInfos[i].buttonTakeOverEventType + j * eventTypeSize, false);
                            }

                            // The event info is copied into slot i only after its event-type array
                            // and count are set, because StructureToPtr takes a snapshot of the
                            // struct.
                            Marshal.StructureToPtr(buttonTakeOverEventInfos[i], eventInfoPtr + (i * intEventInfoPtr), false);
                        }
                    }

                    // The count written to the header is the full number of buttons passed in.
                    buttonTakeOverEvent.ButtonEventCount = configurableButtons.Count;
                    buttonTakeOverEvent.buttonTakeOverEventInfo = eventInfoPtr;

                    // The header is written last, once eventInfoPtr holds every button that was
                    // packed.
                    Marshal.StructureToPtr(buttonTakeOverEvent, buttonTakeOverEventPtr, false);
                }

                status = isUpdateButtonFocus ? Helpers.NativeProvider.GetButtonFocus(deviceId, buttonTakeOverEventPtr) : Helpers.NativeProvider.ReleaseButtonFocus(deviceId, buttonTakeOverEventPtr);
            }
            catch (Exception e)
            {
                throw new Exception("Exception while Update / Clear ButtonFocus: " + e.Message);
            }
            finally
            {
                // Free each button's event-type array first, then the shared info array, then the
                // header. The pointers stay zero for parts that were never allocated.
                if (buttonTakeOverEventInfos != null)
                {
                    foreach (ButtonTakeOverEventInfo eventInfo in buttonTakeOverEventInfos)
                    {
                        Marshal.FreeHGlobal(eventInfo.buttonTakeOverEventType);
                    }
                }
                Marshal.FreeHGlobal(eventInfoPtr);
                Marshal.FreeHGlobal(buttonTakeOverEventPtr);
            }
            return status;
        }

        /// <summary>
        /// Returns one BluetoothDevice per native paired-device entry, with the address wrapped in
        /// a MacAddress built from the raw field. Any failure, including one from a single entry,
        /// aborts the whole read and is rethrown as an Exception with a prefixed message. The list
        /// is freed in the finally block.
        /// </summary>
        internal static List<IBluetoothDevice> GetPairingList(ushort deviceId)
        {
            List<IBluetoothDevice> pairedDevices = new List<IBluetoothDevice>();

            IntPtr pairingListPtr = IntPtr.Zero;
            try
            {
                pairingListPtr = Helpers.NativeProvider.GetPairingList(deviceId);
                if (pairingListPtr != IntPtr.Zero)
                {
                    // The header copy's PairedDeviceInfo serves as the walking cursor;
                    // pairingListPtr itself is kept for the free call.
                    JabraPairingList jabraPairingList = Marshal.PtrToStructure<JabraPairingList>(pairingListPtr);
                    JabraPairedDevice[] jabraPairedDevice = new JabraPairedDevice[jabraPairingList.PairedDeviceCount];
                    Int32 structSize = Marshal.SizeOf<JabraPairedDevice>();
                    for (int i = 0; i < Convert.ToInt32(jabraPairingList.PairedDeviceCount); i++)
                    {
                        jabraPairedDevice[i] = Marshal.PtrToStructure<JabraPairedDevice>(jabraPairingList.PairedDeviceInfo);

                        // The cursor advances before the entry is converted; the converted values
                        // come from the copy already read.
                        jabraPairingList.PairedDeviceInfo = Environment.Is64BitProcess ? new IntPtr(jabraPairingList.PairedDeviceInfo.ToInt64() + structSize) : new IntPtr(jabraPairingList.PairedDeviceInfo.ToInt32() + structSize);

                        pairedDevices.Add(new BluetoothDevice
                        {
                            BluetoothAddress = new MacAddress(jabraPairedDevice[i].DeviceBTAddr),
                            Name = jabraPairedDevice[i].DeviceName,
                            IsConnected = jabraPairedDevice[i].IsConnected
                        }
                            );
                    }
                }
            }
            catch (Exception e)
            {
                pairedDevices = null;
                throw new Exception("Exception while Read Pairing List: " + e.Message);
            }
            finally
            {
                Helpers.NativeProvider.FreePairingList(pairingListPtr);
            }
            return pairedDevices;
        }

        /// <summary>
        /// Walks a search result laid out like the pairing list, but an entry whose conversion
        /// throws is skipped instead of ending the read. A failure outside that inner try, such as
        /// a native read, propagates as it is. In that case the free call at the end is not
        /// reached.
        /// </summary>
        internal static List<IBluetoothDevice> GetAllDevicesInPairingMode(ushort deviceId)
        {
            List<IBluetoothDevice> pairedDevices = new List<IBluetoothDevice>();

            IntPtr pairingListPtr = Helpers.NativeProvider.GetSearchDeviceList(deviceId);
            if (pairingListPtr != IntPtr.Zero)
            {
                JabraPairingList jabraPairingList = Marshal.PtrToStructure<JabraPairingList>(pairingListPtr);
                JabraPairedDevice[] jabraPairedDevice = new JabraPairedDevice[jabraPairingList.PairedDeviceCount];
                Int32 structSize = Marshal.SizeOf<JabraPairedDevice>();
                for (int i = 0; i < jabraPairingList.PairedDeviceCount; i++)
                {
                    jabraPairedDevice[i] = Marshal.PtrToStructure<JabraPairedDevice>(jabraPairingList.PairedDeviceInfo);

                    // The cursor step sits after this try, so a skipped entry does not throw the
                    // walk out of step: entry three of three is still read from its own slot.
                    try
                    {
                        pairedDevices.Add(new BluetoothDevice
                        {
                            BluetoothAddress = new MacAddress(jabraPairedDevice[i].DeviceBTAddr),
                            Name = jabraPairedDevice[i].DeviceName,
                            IsConnected = jabraPairedDevice[i].IsConnected
                        }
                            );
                    }
                    catch
                    {
                    }


                    jabraPairingList.PairedDeviceInfo = Environment.Is64BitProcess ? new IntPtr(jabraPairingList.PairedDeviceInfo.ToInt64() + structSize) : new IntPtr(jabraPairingList.PairedDeviceInfo.ToInt32() + structSize);
                }
            }

            // Runs whether or not the search returned entries, with the original pointer, since
            // only the header copy was advanced.
            Helpers.NativeProvider.FreePairingList(pairingListPtr);
            return pairedDevices;
        }

        /// <summary>
        /// Always returns a Firmware object; a zero pointer from the provider yields one with no
        /// fields set. Fields are filled in order, and the first failure stops the rest silently.
        /// Version comes first, so a version text such as "beta" that Version cannot parse leaves
        /// every field unset.
        /// </summary>
        internal static IFirmware GetLatestFirmware(ushort deviceId, string authorizationKey)
        {
            IFirmware firmware = new Firmware();
            IntPtr latestFirmwarePtr = Helpers.NativeProvider.GetLatestFirmwareInformation(deviceId, authorizationKey);
            if (latestFirmwarePtr != IntPtr.Zero)
            {
                FirmwareInformation firmwareInfo = Marshal.PtrToStructure<FirmwareInformation>(latestFirmwarePtr);
                try
                {
                    // Version, stage, size and release date are read as ANSI strings; release
                    // notes below are read as UTF-16.
                    firmware.Version = new Version(Marshal.PtrToStringAnsi(firmwareInfo.Version));
                    firmware.Stage = Marshal.PtrToStringAnsi(firmwareInfo.Stage);
                    firmware.Size = Marshal.PtrToStringAnsi(firmwareInfo.FileSize);
                    firmware.ReleaseDate = Marshal.PtrToStringAnsi(firmwareInfo.ReleaseDate);
                    firmware.ReleaseNotes = Marshal.PtrToStringUni(firmwareInfo.ReleaseNotes);
                }
                catch
                {

                }
            }
            // The firmware information block is handed back whether or not parsing succeeded.
            Helpers.NativeProvider.FreeFirmwareInfo(latestFirmwarePtr);
            return firmware;
        }

        /// <summary>
        /// Returns one Firmware per native entry that converts without error. Entries that throw
        /// are dropped, so three entries where the second has the version "beta" give a list of
        /// two. A zero list pointer or a zero FirmwareInfo pointer yields an empty list.
        /// </summary>
        internal static List<IFirmware> GetAllFirmwares(ushort deviceId, string authorizationKey)
        {
            List<IFirmware> allFirmwares = new List<IFirmware>();
            IntPtr allFirmwarePtr = Helpers.NativeProvider.GetAllFirmwareInformation(deviceId, authorizationKey);
            if (allFirmwarePtr != IntPtr.Zero)
            {
                FirmwareList firmwareList = Marshal.PtrToStructure<FirmwareList>(allFirmwarePtr);
                if (firmwareList.FirmwareInfo != IntPtr.Zero)
                {
                    int structSize = Marshal.SizeOf<FirmwareInformation>();
                    // Holds raw copies of each entry; only the converted Firmware objects leave
                    // the method.
                    FirmwareInformation[] firmware = new FirmwareInformation[firmwareList.Count];

                    for (long i = 0; i < firmwareList.Count; i++)
                    {
                        try
                        {
                            firmware[i] = Marshal.PtrToStructure<FirmwareInformation>(firmwareList.FirmwareInfo);
                            IFirmware firmwareElement = new Firmware();
                            firmwareElement.Version = new Version(Marshal.PtrToStringAnsi(firmware[i].Version));
                            firmwareElement.Stage = Marshal.PtrToStringAnsi(firmware[i].Stage);
                            firmwareElement.Size = Marshal.PtrToStringAnsi(firmware[i].FileSize);
                            firmwareElement.ReleaseDate = Marshal.PtrToStringAnsi(firmware[i].ReleaseDate);
                            firmwareElement.ReleaseNotes = Marshal.PtrToStringUni(firmware[i].ReleaseNotes);

                            allFirmwares.Add(firmwareElement);
                        }
                        catch
                        {
                        }

                        // The cursor step sits outside the try, so a dropped entry still moves the
                        // walk to the next slot.
                        firmwareList.FirmwareInfo = Environment.Is64BitProcess ? new IntPtr(firmwareList.FirmwareInfo.ToInt64() + structSize) : new IntPtr(firmwareList.FirmwareInfo.ToInt32() + structSize);
                    }
                }
            }

            Helpers.NativeProvider.FreeFirmwareInfoList(allFirmwarePtr);
            return allFirmwares;
        }

        /// <summary>
        /// Reads an array of string pointers: Names points at Count consecutive char pointers, each
        /// naming one failed setting. A name whose conversion throws is skipped. The native block
        /// is freed afterwards, and the result is returned as a new list.
        /// </summary>
        internal static List<IFailedSetting> GetFailedSettingNames(ushort deviceId)
        {
            List<IFailedSetting> failedSettings = new List<IFailedSetting>();
            IntPtr failedSettingsPtr = Helpers.NativeProvider.GetFailedSettingNames(deviceId);
            if (failedSettingsPtr != IntPtr.Zero)
            {
                FailedSettings failedSettingList = Marshal.PtrToStructure<FailedSettings>(failedSettingsPtr);
                // The stride is the pointer size: 8 bytes in a 64-bit process and 4 in a 32-bit
                // one.
                int structSize = Marshal.SizeOf(typeof(IntPtr));


                for (int i = 0; i < failedSettingList.Count; i++)
                {

                    // Dereference the slot at the cursor to get the string's address, then read
                    // that address as ANSI text.
                    IntPtr ptrNames = Marshal.ReadIntPtr(failedSettingList.Names);
                    try
                    {
                        failedSettings.Add(new FailedSetting { Name = Marshal.PtrToStringAnsi(ptrNames) });

                    }
                    catch
                    {
                    }

                    // Step to the next pointer slot whether or not the name was added.
                    failedSettingList.Names = Environment.Is64BitProcess ? new IntPtr(failedSettingList.Names.ToInt64() + structSize) : new IntPtr(failedSettingList.Names.ToInt32() + structSize);

                }
            }
            Helpers.NativeProvider.FreeFailedSettings(failedSettingsPtr);
            return failedSettings.ToList();
        }

        /// <summary>
        /// Frees the CurrentValue buffer of every element, including zero pointers of elements
        /// never filled. UpdateSettingsToDevice calls it from its finally block.
        /// </summary>
        internal static void FreeSettingsCurrentValue(SettingInfo[] settingsInfo)
        {
            foreach (SettingInfo setting in settingsInfo)
            {
                Marshal.FreeHGlobal(setting.CurrentValue);
            }
        }

        /// <summary>
        /// Converts a native int-to-string map into ElectronicSerialNumber items, taking key and
        /// value from each entry as marshalled. A zero pointer gives an empty list. The map is
        /// freed afterwards with the original pointer, since only the header copy's entries cursor
        /// was advanced.
        /// </summary>
        internal static List<IElectronicSerialNumber> GetMultiESN(ushort deviceId)
        {

            List<IElectronicSerialNumber> esn = new List<IElectronicSerialNumber>();
            IntPtr esnPtr = Helpers.NativeProvider.GetMultiESN(deviceId);
            if (esnPtr != IntPtr.Zero)
            {
                MapIntString mapIntString = Marshal.PtrToStructure<MapIntString>(esnPtr);
                int structSize = Marshal.SizeOf<MapEntryIntString>();
                for (int i = 0; i < mapIntString.length; i++)
                {

                    MapEntryIntString mapEntryIntString = Marshal.PtrToStructure<MapEntryIntString>(mapIntString.entries);
                    esn.Add(new ElectronicSerialNumber { Key = mapEntryIntString.key, Value = mapEntryIntString.value});

                    mapIntString.entries = Environment.Is64BitProcess ? new IntPtr(mapIntString.entries.ToInt64() + structSize) : new IntPtr(mapIntString.entries.ToInt32() + structSize);

                }
            }
            Helpers.NativeProvider.FreeMap(esnPtr);
            return esn;
        }

        /// <summary>
        /// bands goes in and comes out by reference; the provider sets it along with a pointer to
        /// that many EqualizerBands structures. Those are read only when the status is _Ok, so five
        /// bands give five EqualizerBand items in native order. The pointer is released with
        /// FreeHGlobal before the status check, so the buffer is gone before any exception is
        /// raised.
        /// </summary>
        internal static List<IEqualizerBand> GetEqualizerParameters(ushort deviceId, ref int bands)
        {
            IntPtr equalizerBandsptr = IntPtr.Zero;
            List<IEqualizerBand> equalizerBands = new List<IEqualizerBand>();
            DeviceStatus status = Helpers.NativeProvider.GetEqualizerParameters(deviceId, out equalizerBandsptr, ref bands);
            if (status == DeviceStatus._Ok)
            {
                int structSize = Marshal.SizeOf<EqualizerBands>();
                // A separate cursor keeps equalizerBandsptr at the block start for the FreeHGlobal
                // call.
                IntPtr itrPointer = equalizerBandsptr;

                for (int i = 0; i < bands; i++)
                {
                    EqualizerBands equalizer = Marshal.PtrToStructure<EqualizerBands>(itrPointer);

                    equalizerBands.Add(new EqualizerBand { CenterFrequency = equalizer.centerFrequency, CurrentGain = equalizer.currentGain, MaxGain = equalizer.maxGain });

                    itrPointer = Environment.Is64BitProcess ? new IntPtr(itrPointer.ToInt64() + structSize) : new IntPtr(itrPointer.ToInt32() + structSize);
                }

            }
            Marshal.FreeHGlobal(equalizerBandsptr);
            // Turns a non-Ok status into an exception via the helper after cleanup; on _Ok the
            // filled list is returned.
            Helpers.CheckDeviceStatusForExceptions(status);
            return equalizerBands;
        }

        /// <summary>
        /// Copies the gains into an unmanaged float array of maxGain.Length * 4 bytes, so five
        /// gains take 20 bytes. bands is passed to the provider separately from the array length,
        /// and the provider's status is returned after the buffer is freed.
        /// </summary>
        internal static DeviceStatus SetEqualizerParameters(ushort deviceId, float[] maxGain, int bands)
        {
            IntPtr cMaxGain = Marshal.AllocHGlobal(maxGain.Length * Marshal.SizeOf(typeof(float)));
            Marshal.Copy(maxGain, 0, cMaxGain, maxGain.Length);
            DeviceStatus status = Helpers.NativeProvider.SetEqualizerParameters(deviceId, cMaxGain, bands);
            Marshal.FreeHGlobal(cMaxGain);
            return status;
        }

        /// <summary>
        /// Each native remote-MMI definition becomes a configuration whose input, priority and
        /// LED-sequence masks are split into dictionaries, one entry per flag present. Any
        /// exception inside the walk is swallowed, keeping the configurations built so far. The
        /// native array is freed in the finally block, and only then is the status from the
        /// provider turned into an exception if it is not Ok.
        /// </summary>
        internal static List<IRemoteMmiv2Configuration> ReadRemoteMmiV2Settings(ushort deviceId)
        {
            DeviceStatus status = DeviceStatus.DeviceUnknown;
            IntPtr mmiPointer = IntPtr.Zero;
            List<IRemoteMmiv2Configuration> remoteMmiConfigs = new List<IRemoteMmiv2Configuration>();
            try
            {
                int remoteCount;
                status = Helpers.NativeProvider.GetRemoteMmiv2Types(deviceId, out mmiPointer, out remoteCount);
                // A separate cursor leaves mmiPointer at the array start for the free call in the
                // finally block.
                IntPtr intPointer = mmiPointer;
                if (mmiPointer != IntPtr.Zero && status == DeviceStatus._Ok)
                {
                    int structSize = Marshal.SizeOf<RemoteMmiDefinition>();
                    for (int i = 0; i < remoteCount; i++)
                    {
                        RemoteMmiv2Configuration remoteMmi = new RemoteMmiv2Configuration();
                        RemoteMmiDefinition remoteMmiInfo = Marshal.PtrToStructure<RemoteMmiDefinition>(intPointer);
                        // Type is kept both as its underlying integer value and as the enum member
                        // name.
                        remoteMmi.Type = Convert.ToInt32(remoteMmiInfo.Type);
                        remoteMmi.Name = remoteMmiInfo.Type.ToString();

                        remoteMmi.RemoteMmiInputs = new Dictionary<int, string>();
                        // NONE is tested for exact equality rather than as a bit, so it appears
                        // only when the whole mask equals it. The remaining inputs are each added
                        // when all of their bits are set.
                        if (remoteMmiInfo.InputMask == RemoteMmiInput.MMI_ACTION_NONE)
                        {
                            remoteMmi.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_NONE), $"{RemoteMmiInput.MMI_ACTION_NONE}");
                        }
                        if ((remoteMmiInfo.InputMask & RemoteMmiInput.MMI_ACTION_UP) == RemoteMmiInput.MMI_ACTION_UP)
                        {
                            remoteMmi.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_UP), $"{RemoteMmiInput.MMI_ACTION_UP}");
                        }
                        if ((remoteMmiInfo.InputMask & RemoteMmiInput.MMI_ACTION_DOWN) == RemoteMmiInput.MMI_ACTION_DOWN)
                        {
                            remoteMmi.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_DOWN), $"{RemoteMmiInput.MMI_ACTION_DOWN}");
                        }
                        if ((remoteMmiInfo.InputMask & RemoteMmiInput.MMI_ACTION_TAP) == RemoteMmiInput.MMI_ACTION_TAP)
                        {
                            remoteMmi.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_TAP), $"{RemoteMmiInput.MMI_ACTION_TAP}");
                        }
                        if ((remoteMmiInfo.InputMask & RemoteMmiInput.MMI_ACTION_DOUBLE_TAP) == RemoteMmiInput.MMI_ACTION_DOUBLE_TAP)
                        {
                            remoteMmi.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_DOUBLE_TAP), $"{RemoteMmiInput.MMI_ACTION_DOUBLE_TAP}");
                        }
                        if ((remoteMmiInfo.InputMask & RemoteMmiInput.MMI_ACTION_PRESS) == RemoteMmiInput.MMI_ACTION_PRESS)
                        {
                            remoteMmi.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_PRESS), $"{RemoteMmiInput.MMI_ACTION_PRESS}");
                        }
                        if ((remoteMmiInfo.InputMask & RemoteMmiInput.MMI_ACTION_LONG_PRESS) == RemoteMmiInput.MMI_ACTION_LONG_PRESS)
                        {
                            remoteMmi.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_LONG_PRESS), $"{RemoteMmiInput.MMI_ACTION_LONG_PRESS}");
                        }
                        if ((remoteMmiInfo.InputMask & RemoteMmiInput.MMI_ACTION_X_LONG_PRESS) == RemoteMmiInput.MMI_ACTION_X_LONG_PRESS)
                        {
                            remoteMmi.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_X_LONG_PRESS), $"{RemoteMmiInput.MMI_ACTION_X_LONG_PRESS}");
                        }

                        remoteMmi.RemoteMmiPriority = new Dictionary<int, string>();
                        // Priority follows the same rule as inputs: NONE only on an exact match,
                        // LOW and HIGH as bits.
                        if (remoteMmiInfo.PriorityMask == RemoteMmiPriority.MMI_PRIORITY_NONE)
                        {
                            remoteMmi.RemoteMmiPriority.Add(Convert.ToInt32(RemoteMmiPriority.MMI_PRIORITY_NONE), $"{RemoteMmiPriority.MMI_PRIORITY_NONE}");
                        }
                        if ((remoteMmiInfo.PriorityMask & RemoteMmiPriority.MMI_PRIORITY_LOW) == RemoteMmiPriority.MMI_PRIORITY_LOW)
                        {
                            remoteMmi.RemoteMmiPriority.Add(Convert.ToInt32(RemoteMmiPriority.MMI_PRIORITY_LOW), $"{RemoteMmiPriority.MMI_PRIORITY_LOW}");
                        }
                        if ((remoteMmiInfo.PriorityMask & RemoteMmiPriority.MMI_PRIORITY_HIGH) == RemoteMmiPriority.MMI_PRIORITY_HIGH)
                        {
                            remoteMmi.RemoteMmiPriority.Add(Convert.ToInt32(RemoteMmiPriority.MMI_PRIORITY_HIGH), $"{RemoteMmiPriority.MMI_PRIORITY_HIGH}");
                        }

                        remoteMmi.RemoteMmiSequence = new Dictionary<int, string>();
                        // All four LED sequence values, OFF included, are tested as bits with no
                        // equality case.
                        if ((remoteMmiInfo.SequenceMask & RemoteMmiSequence.MMI_LED_SEQUENCE_OFF) == RemoteMmiSequence.MMI_LED_SEQUENCE_OFF)
                        {
                            remoteMmi.RemoteMmiSequence.Add(Convert.ToInt32(RemoteMmiSequence.MMI_LED_SEQUENCE_OFF), $"{RemoteMmiSequence.MMI_LED_SEQUENCE_OFF}");
                        }
                        if ((remoteMmiInfo.SequenceMask & RemoteMmiSequence.MMI_LED_SEQUENCE_ON) == RemoteMmiSequence.MMI_LED_SEQUENCE_ON)
                        {
                            remoteMmi.RemoteMmiSequence.Add(Convert.ToInt32(RemoteMmiSequence.MMI_LED_SEQUENCE_ON), $"{RemoteMmiSequence.MMI_LED_SEQUENCE_ON}");
                        }
                        if ((remoteMmiInfo.SequenceMask & RemoteMmiSequence.MMI_LED_SEQUENCE_SLOW) == RemoteMmiSequence.MMI_LED_SEQUENCE_SLOW)
                        {
                            remoteMmi.RemoteMmiSequence.Add(Convert.ToInt32(RemoteMmiSequence.MMI_LED_SEQUENCE_SLOW), $"{RemoteMmiSequence.MMI_LED_SEQUENCE_SLOW}");
                        }
                        if ((remoteMmiInfo.SequenceMask & RemoteMmiSequence.MMI_LED_SEQUENCE_FAST) == RemoteMmiSequence.MMI_LED_SEQUENCE_FAST)
                        {
                            remoteMmi.RemoteMmiSequence.Add(Convert.ToInt32(RemoteMmiSequence.MMI_LED_SEQUENCE_FAST), $"{RemoteMmiSequence.MMI_LED_SEQUENCE_FAST}");
                        }

                        // Output colours are listed in the fixed order red, blue, green, for
                        // whichever flags are set.
                        remoteMmi.RemoteMmiOutputs = new List<string>();
                        if (remoteMmiInfo.Output.Red)
                        {
                            remoteMmi.RemoteMmiOutputs.Add("red");
                        }
                        if (remoteMmiInfo.Output.Blue)
                        {
                            remoteMmi.RemoteMmiOutputs.Add("blue");
                        }
                        if (remoteMmiInfo.Output.Green)
                        {
                            remoteMmi.RemoteMmiOutputs.Add("green");
                        }

                        remoteMmiConfigs.Add(remoteMmi);
                        // Advance by one RemoteMmiDefinition after the entry is stored.
                        intPointer = Environment.Is64BitProcess ? new IntPtr(intPointer.ToInt64() + structSize) : new IntPtr(intPointer.ToInt32() + structSize);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                Helpers.NativeProvider.FreeRemoteMmiTypes(mmiPointer);
            }
            // status stays DeviceUnknown if the provider call itself threw, since the catch above
            // swallowed that exception.
            Helpers.CheckDeviceStatusForExceptions(status);
            return remoteMmiConfigs;
        }
    }
}
