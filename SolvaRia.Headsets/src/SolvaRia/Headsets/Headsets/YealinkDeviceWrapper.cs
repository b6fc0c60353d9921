using System;
using SolvaRia.Utils.Utils;
using YealinkUsbSDK;

namespace SolvaRia.Headsets.Headsets;

/// <summary>
/// Wrapper for the Yealink device.
/// </summary>
internal class YealinkDeviceWrapper
{
    // ReSharper disable once InconsistentNaming
    private static readonly NLog.Logger Logger = NLogConfigurator.GetLogger4CurrentClass(null); 

    /// <summary>
    /// Constructor.
    /// </summary>
    internal YealinkDeviceWrapper(IDevice device, YealinkDeviceServiceWrapper deviceService)
    {
        // The fields are set before the try blocks, so the wrapper stays usable even if probing
        // the device fails.
        this._device = device;
        this._deviceService = deviceService;
        try
        {
            // Devices that cannot switch modes are left in their current HID mode.
            if (device.IsYlHidStdHidSupported() == false)
            {
                Logger.Trace($"{device.Name} YlHidStdHidSupported not supported");
            }
            else
            {
                var workingState = device.GetHidWorkingState();
                Logger.Trace($"{device.Name} HidWorkingState: {workingState}");
                // Standard HID mode or any unknown mode is switched to Yealink HID, so the SDK can
                // report its translated buttons; Mixin already provides them and is left alone.
                switch (workingState)
                {
                    case HidStateDef.YLHid:
                    case HidStateDef.Mixin:
                        break;
                    case HidStateDef.STDHid:
                    default:
                        Logger.Trace($"Set device {device.Name} to use Yealink HID working state");
                        device.SetHidWorkingState(HidStateDef.YLHid);
                        break;
                }
            }
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
        
        try
        {
            this.DeviceId = device.DeviceId;
            this.Name = device.Name;
            this._productId = device.ProductId;
            Logger.Info($"Name: {this.Name}, Device ID: {this.DeviceId}, Product ID: {this._productId}");
            try
            {
                // If any of these probes throws, the remaining flags keep their default of false,
                // so the device is not sent any commands.
                this._supportsSetBusyLight = this._device.IsBusylightSupported();
                this.IsHookStateSupported = this._device.IsOffHookSupported();
                this.IsSetRingerSupported = this._device.IsRingSupported();
                this.IsUsbDevice = this._device.DeviceConnectionType == DeviceConnectionType.USB;
                this.IsSetBusyLightSupported = this._device.IsBusylightSupported();
                this.IsOffHook = false;
                this.IsRinging = false;
                Logger.Trace($"IsHookStateSupported: {this.IsHookStateSupported}");
                Logger.Trace($"IsSetRingerSupported: {this.IsSetRingerSupported}");
                Logger.Trace($"IsSetBusylightSupported: {this.IsSetBusyLightSupported}");
                Logger.Trace($"IsDongleDevice: {this._device.IsDongleDevice}");
                Logger.Trace($"DeviceConnectionType: {this._device.DeviceConnectionType}");
                Logger.Trace($"IsUsbDevice: {this.IsUsbDevice}");
                
                foreach (var pairedDevice in this._device.GetPairedList())
                {
                    Logger.Trace($"Paired with: {pairedDevice.Name}, {pairedDevice.IsConnected}");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Get supported parameters");                
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }
    
    /// <summary>
    /// A wrapper needs a nonempty name and a nonzero product id; if reading either one failed in
    /// the constructor, it counts as invalid.
    /// </summary>
    internal bool IsValid()
    {
        if (String.IsNullOrEmpty(this.Name))
            return false;
        
        return this._productId != 0;
    }

    /// <summary>
    /// The device ID.
    /// </summary>
    internal int DeviceId { get; }

    /// <summary>
    /// Name of the device.
    /// </summary>
    internal string Name { get;} = string.Empty;

    /// <summary>
    /// Set to true in case the Yealink device is ringing (call is incoming).
    /// </summary>
    internal bool IsRinging { get; private set; }

    /// <summary>
    /// Set to true in case the Yealink device is off hook (in call).
    /// </summary>
    internal bool IsOffHook { get; private set; }

    /// <summary>
    /// Set to true in case the Yealink busylight is on.
    /// </summary>
    internal bool IsBusyLightOn { get; private set; }

    /// <summary>
    /// Collected dial string from button clicks.
    /// </summary>
    private string _collectedDialString = string.Empty;

    /// <summary>
    /// Set to true in case support for the "hook state" parameter is available.
    /// </summary>
    internal bool IsHookStateSupported { get; private set; }


    /// <summary>
    /// Set to true in case support for the "set busylight" parameter is available.
    /// </summary>
    internal bool IsSetBusyLightSupported { get; private set; }

    /// <summary>
    /// Set to true in case support for the "ringer" parameter is available.
    /// </summary>
    internal bool IsSetRingerSupported { get; private set; }

    /// <summary>
    /// Set to true in cas ethe device is removed.
    /// </summary>
    internal bool IsDeviceRemoved { get; private set; }

    /// <summary>
    /// Set to true in case the connected device is a USB device.
    /// </summary>
    internal bool IsUsbDevice { get; private set; }

    /// <summary>
    /// Time stamp of last key input received.
    /// </summary>
    private DateTime _lastKeyInputTimeStamp = DateTime.MinValue;

    /// <summary>
    /// The calling phone number of the current call.
    /// </summary>
    private string _talkingNumber = string.Empty;
    /// <summary>
    /// The calling name of the current call.
    /// </summary>
    private string _talkingName = string.Empty;
    
    /// <summary>
    /// Yealink device.
    /// </summary>
    private readonly IDevice _device;

    /// <summary>
    /// The device service.
    /// </summary>
    private readonly YealinkDeviceServiceWrapper _deviceService;

    /// <summary>
    /// Yealink assigned product ID.
    /// </summary>
    private readonly int _productId;

    /// <summary>
    /// Read from the same probe as IsSetBusyLightSupported; SetBusyLight checks this copy as a
    /// second gate.
    /// </summary>
    private readonly bool _supportsSetBusyLight;

    /// <summary>
    /// Handle button input.
    /// </summary>
    /// <param name="eventArgs">Translated button data.</param>
    internal void OnButtonInput(TranslatedButtonInputEventArgs eventArgs)
    {
        // Don't log button pressed, is logged by the handler.
        switch (eventArgs.ButtonId)
        {
            case HidInputDef.Hook:
                this.OnHookButtonPressed(eventArgs.Value);
                break;
            case HidInputDef.Reject:
                this._deviceService.SendHardwareRejectCallEvent();
                break;
            case HidInputDef.Redial:
                this._deviceService.SendHardwareRedialEvent();
                break;
            case HidInputDef.Flash:
                Logger.Debug("Ignore flash button pressed");
                break;
            case HidInputDef.Dial0:
            case HidInputDef.Dial1:
            case HidInputDef.Dial2:
            case HidInputDef.Dial3:
            case HidInputDef.Dial4:
            case HidInputDef.Dial5:
            case HidInputDef.Dial6:
            case HidInputDef.Dial7:
            case HidInputDef.Dial8:
            case HidInputDef.Dial9:
                // This relies on Dial0 through Dial9 being consecutive enum values; for example,
                // Dial7 gives 7 + '0', which is '7'.
                this.OnDtmfPadInput((char)((int)eventArgs.ButtonId - (int)HidInputDef.Dial0 + (int)'0'));
                break;
            case HidInputDef.Star:
                this.OnDtmfPadInput('*');
                break;
            case HidInputDef.Pound:
                this.OnDtmfPadInput('#');
                break;
            case HidInputDef.Clear:
                this.OnDtmfPadClearInput();
                break;
        }
    }

    private void OnDtmfPadInput(char dtmfPadInput)
    {
        Logger.Trace($"Input: {dtmfPadInput}");
        // Keypad input while ringing is thrown away, and any digits collected before are cleared
        // too.
        if (this.IsRinging)
        {
            this._collectedDialString = string.Empty;
            this._lastKeyInputTimeStamp = DateTime.MinValue;
            return;
        }

        if (this.IsOffHook)
        {
            // During a call, each key is sent at once as a one-character DTMF string, and nothing
            // is collected.
            var dtmfString = String.Empty;
            dtmfString += dtmfPadInput;
            this._deviceService.SendDialDtmfEvent(dtmfString);
        }
        else
        {
            var now = DateTime.Now;
            if (String.IsNullOrEmpty(this._collectedDialString) == false)
            {
                var secondsSinceLastKey = now - this._lastKeyInputTimeStamp;
                // A pause of more than 15 seconds between keys starts a new number; for example,
                // "12", then a 16-second pause, then "3" leaves "3".
                if (secondsSinceLastKey.TotalSeconds > 15)
                {
                    Logger.Trace($"Clear cached dialstring {this._collectedDialString}, last received input is too old ({secondsSinceLastKey.TotalSeconds} seconds)");
                    this._collectedDialString = string.Empty;
                }
            }

            this._collectedDialString += dtmfPadInput;
            this._lastKeyInputTimeStamp = now;
        }
    }

    private void OnDtmfPadClearInput()
    {
        Logger.Trace("");
        this._collectedDialString = string.Empty;
        this._lastKeyInputTimeStamp = DateTime.MinValue;
    }

    /// <summary>
    /// Notify Yealink devices about the incoming call.
    /// </summary>
    /// <param name="ringing">Set to true in case there is an incoming call.</param>
    /// <param name="number">The calling number.</param>
    /// <param name="name">The calling name.</param>
    internal void SetRinger(bool ringing, string number, string name)
    {
        try
        {
            if (this.IsDeviceRemoved)
                return;

            // Repeated calls with the same state and contact do not reach the device.
            if (this.IsRinging == ringing && this._talkingName == name && this._talkingNumber == number)
                return;
            
            this._talkingName = name;
            this._talkingNumber = number;
            this.IsRinging = ringing;
            Logger.Info($"{ringing}, device id {this.DeviceId}");

            // The contact is pushed only when ringing starts and at least a name or a number is
            // known.
            this._device.SetRing(ringing);

            if (ringing == false)
                return;
            
            if(String.IsNullOrEmpty(name) && String.IsNullOrEmpty(number))
                return;

            this._device.SetCurrentTalkContact(new ContactInfo { Name = name, Number = number });
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }

    /// <summary>
    /// Notify Yealink device about the hook state.
    /// </summary>
    /// <param name="hookState">True in case the call is picked up or offhook.</param>
    /// <param name="isButtonInputAcknowledge">True in case this method is called as response to the Yealink device sent us a hookState == true message.</param>
    /// <param name="number">The calling number.</param>
    /// <param name="name">The calling name.</param>
    internal void SetHookState(bool hookState, bool isButtonInputAcknowledge, string number, string name)
    {
        try
        {
            if (this.IsDeviceRemoved)
                return;
            
            // The log, the send and the contact update all compare against the last state that was
            // set, not against the physical hook.
            var isChanged = hookState != this.IsOffHook;
            if (isButtonInputAcknowledge)
            {
                Logger.Info($"Acknowledge YealinkHookState --> {hookState}, device id {this.DeviceId}");
            }
            else if (isChanged)
            {
                Logger.Info($"YealinkHookState --> {hookState}, device id {this.DeviceId}");
            }

            // An acknowledge is always sent to the device, even when the state did not change, so
            // the device receives confirmation of its own hook press.
            if (isButtonInputAcknowledge == false && isChanged == false && this._talkingName == name &&
                this._talkingNumber == number)
                return;

            this._talkingName = name;
            this._talkingNumber = number;

            this.IsOffHook = hookState;
            this._device.SetOffHook(hookState);

            if (hookState == false)
                return;
            
            if(String.IsNullOrEmpty(name) && String.IsNullOrEmpty(number))
                return;

            this._device.SetCurrentTalkContact(new ContactInfo { Name = name, Number = number });
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }

    private void OnHookButtonPressed(bool hookState)
    {
        Logger.Info($"YealinkHookState <-- {hookState}, device id {this.DeviceId}");
        var isChanged = hookState != this.IsOffHook;
        if (isChanged)
        {
            Logger.Info($"YealinkHookState changed: {this.IsOffHook} -> {hookState}, device id {this.DeviceId}");
        }

        // Repeated hook reports with the same state raise no event; IsOffHook itself changes only
        // through SetHookState.
        if (isChanged == false)
            return;

        if (hookState)
        {
            this.OnHookOffPressed();
        }
        else
        {
            this.OnHookOnPressed();
        }
    }

    private void OnHookOffPressed()
    {
        // While ringing, going off-hook answers the call; otherwise it is taken as a request to
        // dial the collected digits.
        if (this.IsRinging)
        {
            Logger.Info($"SendHardwareHookEvent: HookOff, device id {this.DeviceId}");
            this._deviceService.SendHardwareHookOffEvent();
        }
        else
        {
            if (String.IsNullOrEmpty(this._collectedDialString))
                return;

            var secondsSinceLastKey = DateTime.Now - this._lastKeyInputTimeStamp;
            // A number is dialed only if the last key came at most 30 seconds before going
            // off-hook; after that, the digits are discarded and no event is raised.
            if (secondsSinceLastKey.TotalSeconds > 30)
            {
                Logger.Trace($"Clear cached dial string {this._collectedDialString}, last received input is too old ({secondsSinceLastKey.TotalSeconds} seconds)");
                this._collectedDialString = string.Empty;
                return;
            }

            this._deviceService.SendDialPhoneNumberEvent(this._collectedDialString);
            this._collectedDialString = string.Empty;
        }
    }

    private void OnHookOnPressed()
    {
        // Going on-hook while ringing raises nothing, so rejecting a call must go through the
        // Reject button.
        if (this.IsRinging)
            return;
        
        Logger.Info($"SendHardwareHookEvent: HookOn, device id {this.DeviceId}");
        this._deviceService.SendHardwareHookOnEvent();
    }

    /// <summary>
    /// Set state of busylight.
    /// </summary>
    /// <param name="newBusyLightState">True in case the sender is turning on the busylight.</param>
    internal void SetBusyLight(bool newBusyLightState)
    {
        try
        {
            if (this._supportsSetBusyLight == false)
                return;

            if (this.IsDeviceRemoved)
                return;

            Logger.Trace($"Set busylight state: {newBusyLightState}, device id {this.DeviceId}");
            // This value is stored before the device call, so it stays set even if
            // SetBusylightStatus throws.
            this.IsBusyLightOn = newBusyLightState;
            this._device.SetBusylightStatus(newBusyLightState ? UsbBusylight.Busy : UsbBusylight.CloseStatus);
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }
}
