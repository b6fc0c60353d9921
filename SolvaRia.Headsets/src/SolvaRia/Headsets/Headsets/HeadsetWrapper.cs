/*
 * Sends one call state out to as many as five kinds of headset and handset device, and turns their
 * button presses into one HeadsetAction event. SetSupportedHeadsets creates or tears down each
 * vendor wrapper from its enable flag. A wrapper that was never created stays null and is skipped
 * by every operation, while Gigaset handsets are kept in a cached HID device list instead.
 * SetIdle, SetRinging and SetConnected store the call id and audio state, then
 * HandleHeadsetDevices pushes that state to each vendor in a fixed order. Button events from any
 * device raise HeadsetAction with the stored call id, so handlers get whatever id the last state
 * call set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NLog;
using SolvaRia.Headsets.Headsets.HidWrapper;
using SolvaRia.Headsets.Headsets.HidWrapper.Devices;
using SolvaRia.Headsets.Interfaces;
using SolvaRia.Utils.Utils;

namespace SolvaRia.Headsets.Headsets
{
    public class HeadsetWrapper : IHeadsets, IDisposable
    {
        private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

        private JabraDeviceServiceWrapper _jabraDeviceServiceWrapper;
        private YealinkDeviceServiceWrapper _yealinkDeviceServiceWrapper;
        private EposHeadsetWrapper _eposHeadsetWrapper;
        private PolyHeadsetWrapper _polyHeadsetWrapper;
        /// <summary>
        /// Gigaset HID handsets found by the last search. Teardown replaces it with an empty list,
        /// not null, and an empty list makes HandleGigasetDevices and GetConnectedHandsets do
        /// nothing.
        /// </summary>
        private List<HidDevice> _cachedHandsetDevices = new();

        // Unified Telephony/XMPP DnD state
        private bool _isTelephonyOrXmppDnd;

        // Stored callId for accept/reject/end events
        private int _pjCallId = -1;

        /// <summary>
        /// Written only by SetAudioState. SetDnD reads it so that a DND change never disturbs a
        /// ringing or connected device.
        /// </summary>
        private HeadsetAudioState _headsetAudioState; // idle by default

        /// <summary>
        /// The application name is passed to the Jabra, Yealink and Poly wrappers, while the EPOS
        /// wrapper gets only the separate EPOS soft phone name.
        /// </summary>
        private readonly string _applicationName;
        private readonly string _softPhoneNameEpos;

        /// <summary>
        /// Raised with the action, a call id and any digits. The call id is the stored one, except
        /// for DialNumber and Redial, which pass -1.
        /// </summary>
        public event IHeadsets.HeadsetActionHandler HeadsetAction;

        /// <summary>
        /// A null supportedHeadsets falls back to a default-constructed SupportedHeadsets, whose
        /// flag defaults then decide which vendors start.
        /// </summary>
        public HeadsetWrapper(
            string applicationName,
            string softPhoneNameEpos,
            SupportedHeadsets supportedHeadsets = null)
        {
            _applicationName = applicationName;
            _softPhoneNameEpos = softPhoneNameEpos;

            SetSupportedHeadsets(supportedHeadsets ?? new());
        }

        /// <summary>
        /// Can be called again later to change the set. Each Initialize method returns early when
        /// its wrapper already exists, and each UnInitialize method returns early when it is null,
        /// so calling again with the same flags leaves running wrappers untouched. Gigaset differs:
        /// enabling it always re-runs the HID search, which first disposes the previously cached
        /// devices.
        /// </summary>
        public void SetSupportedHeadsets(SupportedHeadsets supportedHeadsets)
        {
            if (supportedHeadsets.EnableJabra)
                InitializeJabraSdk(_applicationName);
            else
                UnInitializeJabraSdk();

            if (supportedHeadsets.EnableYealink)
                InitializeYealinkSdk(_applicationName);
            else
                UnInitializeYealinkSdk();

            if (supportedHeadsets.EnablePoly)
                InitializePolySdk(_applicationName);
            else
                UnInitializePolySdk();

            if (supportedHeadsets.EnableEpos)
                InitializeEposSdk(_softPhoneNameEpos);
            else
                UnInitializeEposSdk();

            if (supportedHeadsets.EnableGigaset)
                InitializeHidDevices();
            else
                UnInitializeHidDevices();
        }

        /// <summary>
        /// Collects descriptions from each created wrapper in the order EPOS, Jabra, Poly, Yealink,
        /// then adds the HID handsets. The result is a fresh list on every call.
        /// </summary>
        public IEnumerable<ConnectedHeadset> GetConnectedHeadsets()
        {
            var connectedHeadsets = new List<ConnectedHeadset>();
            if (_eposHeadsetWrapper is not null)
                connectedHeadsets.AddRange(_eposHeadsetWrapper.GetConnectedHeadsets());
            if (_jabraDeviceServiceWrapper is not null)
                connectedHeadsets.AddRange(_jabraDeviceServiceWrapper.GetConnectedHeadsets());
            if (_polyHeadsetWrapper is not null) connectedHeadsets.AddRange(_polyHeadsetWrapper.GetConnectedHeadsets());
            if (_yealinkDeviceServiceWrapper is not null)
                connectedHeadsets.AddRange(_yealinkDeviceServiceWrapper.GetConnectedHeadsets());

            // HID handsets are always appended. When Gigaset is disabled, teardown disposes the
            // devices and clears the list.
            connectedHeadsets.AddRange(GetConnectedHandsets());
            return connectedHeadsets;
        }

        /// <summary>
        /// An unchanged value returns early, so repeated notifications neither log nor touch
        /// devices. A change is always stored but pushed only while idle, because only the Idle
        /// branches apply the busy light. While idle, the whole idle state is re-sent to every
        /// vendor, not just the light. Example: SetDnD(true) during a call stores true and returns;
        /// the next SetIdle passes true, and the Jabra and Yealink busy lights turn on.
        /// </summary>
        public void SetDnD(bool isDnD)
        {
            if (_isTelephonyOrXmppDnd == isDnD)
                return;

            _isTelephonyOrXmppDnd = isDnD;
            Logger.Info($"New DND state: {_isTelephonyOrXmppDnd}");

            if (_headsetAudioState != HeadsetAudioState.Idle)
                return;

            // Number and name are empty because there is no call whose details could be shown.
            HandleHeadsetDevices(_headsetAudioState, string.Empty, string.Empty, _isTelephonyOrXmppDnd);
        }

        public void SetIdle()
        {
            SetAudioState(HeadsetAudioState.Idle);
        }

        public void SetRinging(int pjCallId, string number = "", string name = "")
        {
            SetAudioState(HeadsetAudioState.Ringing, pjCallId, number, name);
        }

        public void SetConnected(int pjCallId, string number = "", string name = "")
        {
            SetAudioState(HeadsetAudioState.Connected, pjCallId, number, name);
        }

        // This method setups the audio state for configured devices
        private void SetAudioState(HeadsetAudioState headsetAudioState, int pjCallId = 0, string number = "",
            string name = "")
        {
            Logger.Info($"{headsetAudioState}");

            // SetIdle passes the default of 0, so after idle the stored call id is 0, not the
            // initial -1. Both fields are written before the devices are driven.
            _pjCallId = pjCallId;
            _headsetAudioState = headsetAudioState;

            HandleHeadsetDevices(headsetAudioState, number, name, _isTelephonyOrXmppDnd);
        }

        #region HID Specific Code

        /// <summary>
        /// Runs whatever the EnableGigaset setting is. InitializeHidDevices repeats the teardown,
        /// and that second pass normally iterates the empty list left by this one.
        /// </summary>
        public void RefreshHidDevices()
        {
            UnInitializeHidDevices();
            InitializeHidDevices();
        }

        #endregion

        /// <summary>
        /// Only Jabra and Yealink receive the ready flag, and a null wrapper of either is skipped.
        /// </summary>
        public void SetSoftPhoneReady(bool isSoftPhoneReady)
        {
            JabraSetSoftPhoneReady(isSoftPhoneReady);
            YealinkSetSoftPhoneReady(isSoftPhoneReady);
        }

        #region IDisposable implementation

        /// <summary>
        /// Tears down in the order Jabra, Yealink, EPOS, Poly, HID. Each teardown catches and logs
        /// its own exceptions, so a failing vendor does not stop the ones after it.
        /// </summary>
        public void Dispose()
        {
            UnInitializeJabraSdk();
            UnInitializeYealinkSdk();
            UnInitializeEposSdk();
            UnInitializePolySdk();
            UnInitializeHidDevices();
        }

        #endregion

        #region Headsets management

        /// <summary>
        /// Fixed order Jabra, Yealink, EPOS, Poly, Gigaset. A vendor with nothing connected returns
        /// early inside its own handler. None of these handlers catch exceptions, so a throw here
        /// skips every vendor after it. Only Yealink and Poly receive number and name, and only
        /// Jabra and Yealink receive DND.
        /// </summary>
        private void HandleHeadsetDevices(HeadsetAudioState headsetAudioState, string number, string name,
            bool isDnd)
        {
            HandleJabraDevices(headsetAudioState, isDnd);
            HandleYealinkDevices(headsetAudioState, number, name, isDnd);
            HandleSennheiserDevices(headsetAudioState);
            HandlePlantronicsDevices(headsetAudioState, number, name);
            HandleGigasetDevices(headsetAudioState);
        }

        private void HandleGigasetDevices(HeadsetAudioState headsetAudioState)
        {
            // Empty when no HID handset was found or Gigaset support is disabled.
            if (!_cachedHandsetDevices.Any())
                return;

            switch (headsetAudioState)
            {
                case HeadsetAudioState.Ringing:
                    foreach (var device in _cachedHandsetDevices)
                        device.SetRinger();
                    break;
                case HeadsetAudioState.Connected:
                    foreach (var device in _cachedHandsetDevices)
                        device.SetHookOff();
                    break;
                // Every state other than Ringing and Connected, including Idle, puts all handsets
                // back on hook.
                default:
                    foreach (var device in _cachedHandsetDevices)
                        device.SetHookOn();
                    break;
            }
        }

        // Private methods to enable/disable headset functionality
        private void HandleJabraDevices(HeadsetAudioState headsetAudioState, bool isDnd)
        {
            // The property pattern also fails for a null wrapper, so both a missing wrapper and
            // one reporting no connected device return here.
            if (_jabraDeviceServiceWrapper is not {AnyDeviceConnected: true})
                return;

            switch (headsetAudioState)
            {
                // Every branch sets both hook and ringer, so the device gets a complete state
                // whatever it was showing before.
                case HeadsetAudioState.Ringing:
                    _jabraDeviceServiceWrapper.SetHookState(false);
                    _jabraDeviceServiceWrapper.SetRinger(true);
                    break;

                case HeadsetAudioState.Connected:
                    _jabraDeviceServiceWrapper.SetHookState(true);
                    _jabraDeviceServiceWrapper.SetRinger(false);
                    break;

                case HeadsetAudioState.Idle:
                default:
                    // Idle
                    _jabraDeviceServiceWrapper.SetHookState(false);
                    _jabraDeviceServiceWrapper.SetRinger(false);
                    // The busy light is set only in this branch, which is why SetDnD pushes a
                    // change only while idle.
                    _jabraDeviceServiceWrapper.SetBusyLightState(isDnd);
                    break;
            }
        }

        private void JabraSetSoftPhoneReady(bool isSoftPhoneReady)
        {
            _jabraDeviceServiceWrapper?.SetSoftPhoneReady(isSoftPhoneReady);
        }

        private void HandleYealinkDevices(HeadsetAudioState headsetAudioState, string number, string name,
            bool isDnd)
        {
            // Same guard as for Jabra: a null wrapper or no connected device returns.
            if (_yealinkDeviceServiceWrapper is not {AnyDeviceConnected: true})
                return;

            switch (headsetAudioState)
            {
                case HeadsetAudioState.Ringing:
                    // Number and name are forwarded with both calls. In the idle branch they are
                    // the empty defaults from SetIdle or SetDnD.
                    _yealinkDeviceServiceWrapper.SetHookState(false, number, name);
                    _yealinkDeviceServiceWrapper.SetRinger(true, number, name);
                    break;

                case HeadsetAudioState.Connected:
                    _yealinkDeviceServiceWrapper.SetHookState(true, number, name);
                    _yealinkDeviceServiceWrapper.SetRinger(false, number, name);
                    break;

                case HeadsetAudioState.Idle:
                default:
                    // Idle
                    _yealinkDeviceServiceWrapper.SetHookState(false, number, name);
                    _yealinkDeviceServiceWrapper.SetRinger(false, number, name);
                    _yealinkDeviceServiceWrapper.SetBusyLightState(isDnd);
                    break;
            }
        }

        private void YealinkSetSoftPhoneReady(bool isSoftPhoneReady)
        {
            _yealinkDeviceServiceWrapper?.SetSoftPhoneReady(isSoftPhoneReady);
        }

        private void HandleSennheiserDevices(HeadsetAudioState headsetAudioState)
        {
            // EPOS reports connection through IsHeadsetConnected rather than AnyDeviceConnected. A
            // null wrapper also returns here.
            if (_eposHeadsetWrapper is not {IsHeadsetConnected: true})
                return;
            switch (headsetAudioState)
            {
                case HeadsetAudioState.Ringing:
                    _eposHeadsetWrapper.SetHeadsetRinging();
                    break;

                case HeadsetAudioState.Connected:
                    _eposHeadsetWrapper.SetHeadsetConnected();
                    break;

                // Idle and any unlisted state both mark the headset inactive. There is no DND
                // handling for EPOS.
                case HeadsetAudioState.Idle:
                default:
                    _eposHeadsetWrapper.SetHeadsetInactive();
                    break;
            }
        }

        private void HandlePlantronicsDevices(HeadsetAudioState headsetAudioState, string number, string name)
        {
            // Same null-or-disconnected guard as EPOS. Poly is the only vendor besides Yealink
            // that receives number and name.
            if (_polyHeadsetWrapper is not {IsHeadsetConnected: true})
                return;
            switch (headsetAudioState)
            {
                case HeadsetAudioState.Ringing:
                    _polyHeadsetWrapper.SetHeadsetRinging(number, name);
                    break;

                case HeadsetAudioState.Connected:
                    _polyHeadsetWrapper.SetHeadsetConnected(number, name);
                    break;

                case HeadsetAudioState.Idle:
                default:
                    _polyHeadsetWrapper.SetHeadsetInactive();
                    break;
            }
        }

        #endregion

        #region Headsets events handling

        /// <summary>
        /// The accept, end and reject handlers are shared by every vendor and by the HID handsets,
        /// so HeadsetAction does not say which device was pressed. Each one reports the call id
        /// stored by the last state call.
        /// </summary>
        private void OnAcceptCallPressed(object sender, EventArgs eventArgs)
        {
            Logger.Info("");
            HeadsetAction?.Invoke(Headsets.HeadsetAction.AnswerCall, _pjCallId, string.Empty);
        }

        private void OnEndCallPressed(object sender, EventArgs eventArgs)
        {
            Logger.Info("");
            HeadsetAction?.Invoke(Headsets.HeadsetAction.EndCall, _pjCallId, string.Empty);
        }

        private void OnRejectCallPressed(object sender, EventArgs eventArgs)
        {
            Logger.Info("");
            HeadsetAction?.Invoke(Headsets.HeadsetAction.RejectCall, _pjCallId, string.Empty);
        }

        /// <summary>
        /// Dialing a new number passes -1 instead of the stored call id, unlike DTMF below, which
        /// goes to the current call.
        /// </summary>
        private void OnPhoneNumberEntered(string digits)
        {
            // Null digits are logged as an empty string but still passed to the event as null.
            Logger.Info(digits ?? "");
            HeadsetAction?.Invoke(Headsets.HeadsetAction.DialNumber, -1, digits);
        }

        private void OnDtmfEntered(string digits)
        {
            Logger.Info(digits ?? "");
            HeadsetAction?.Invoke(Headsets.HeadsetAction.DialDtmf, _pjCallId, digits);
        }

        private void OnRedialPressed(object sender, EventArgs eventArgs)
        {
            Logger.Info("");
            // Like DialNumber, Redial passes -1 and empty digits instead of the stored call id.
            HeadsetAction?.Invoke(Headsets.HeadsetAction.Redial, -1, string.Empty);
        }

        #endregion

        #region Jabra SDK

        /// <summary>
        /// The early return on an existing wrapper keeps handlers from being subscribed twice. When
        /// the SDK files are missing, it logs and leaves the field null, so every later operation
        /// skips Jabra.
        /// </summary>
        private void InitializeJabraSdk(string applicationName)
        {
            try
            {
                if (_jabraDeviceServiceWrapper is not null)
                    return;

                if (!JabraDeviceServiceWrapper.IsInstalled())
                {
                    Logger.Info("Jabra SDK files not installed, Jabra headsets not supported");
                    return;
                }

                // The wrapper gets the executing assembly's version together with the application
                // name.
                _jabraDeviceServiceWrapper =
                    new(applicationName, Assembly.GetExecutingAssembly().GetName().Version);
                _jabraDeviceServiceWrapper.HookOffPressed += OnAcceptCallPressed;
                _jabraDeviceServiceWrapper.HookOnPressed += OnEndCallPressed;
                _jabraDeviceServiceWrapper.RejectCallPressed += OnRejectCallPressed;
                _jabraDeviceServiceWrapper.DialPhoneNumber += OnPhoneNumberEntered;
                _jabraDeviceServiceWrapper.DialDtmf += OnDtmfEntered;
                _jabraDeviceServiceWrapper.RedialPressed += OnRedialPressed;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Handlers are detached before Dispose, so events the wrapper raises afterwards no longer
        /// reach this object. Nulling the field lets a later Initialize build a new wrapper. If
        /// detaching or Dispose throws, the field stays set and Initialize will return early.
        /// </summary>
        private void UnInitializeJabraSdk()
        {
            try
            {
                if (_jabraDeviceServiceWrapper is null)
                    return;

                _jabraDeviceServiceWrapper.HookOffPressed -= OnAcceptCallPressed;
                _jabraDeviceServiceWrapper.HookOnPressed -= OnEndCallPressed;
                _jabraDeviceServiceWrapper.RejectCallPressed -= OnRejectCallPressed;
                _jabraDeviceServiceWrapper.DialPhoneNumber -= OnPhoneNumberEntered;
                _jabraDeviceServiceWrapper.DialDtmf -= OnDtmfEntered;
                _jabraDeviceServiceWrapper.RedialPressed -= OnRedialPressed;
                _jabraDeviceServiceWrapper.Dispose();
                _jabraDeviceServiceWrapper = null;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        #endregion

        #region Yealink SDK

        /// <summary>
        /// Same early return and install check as Jabra. A FileNotFoundException is logged at Info
        /// level like a missing install, and any other exception at Error level. Both catches null
        /// the field, so later calls treat Yealink as unavailable.
        /// </summary>
        private void InitializeYealinkSdk(string applicationName)
        {
            try
            {
                if (_yealinkDeviceServiceWrapper is not null)
                    return;

                if (!YealinkDeviceServiceWrapper.IsInstalled())
                {
                    Logger.Info("Yealink SDK files not installed, Yealink headsets not supported");
                    return;
                }

                _yealinkDeviceServiceWrapper = new(applicationName);
                _yealinkDeviceServiceWrapper.HookOffPressed += OnAcceptCallPressed;
                _yealinkDeviceServiceWrapper.HookOnPressed += OnEndCallPressed;
                _yealinkDeviceServiceWrapper.RejectCallPressed += OnRejectCallPressed;
                _yealinkDeviceServiceWrapper.DialPhoneNumber += OnPhoneNumberEntered;
                _yealinkDeviceServiceWrapper.DialDtmf += OnDtmfEntered;
                _yealinkDeviceServiceWrapper.RedialPressed += OnRedialPressed;
            }
            catch (FileNotFoundException e)
            {
                Logger.Info(e, "Yealink SDK not installed, Yealink headsets not supported");
                _yealinkDeviceServiceWrapper = null;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                _yealinkDeviceServiceWrapper = null;
            }
        }

        /// <summary>
        /// Detaches all six handlers, disposes the wrapper and then nulls the field, in the same
        /// order as the Jabra teardown.
        /// </summary>
        private void UnInitializeYealinkSdk()
        {
            try
            {
                if (_yealinkDeviceServiceWrapper is null)
                    return;

                _yealinkDeviceServiceWrapper.HookOffPressed -= OnAcceptCallPressed;
                _yealinkDeviceServiceWrapper.HookOnPressed -= OnEndCallPressed;
                _yealinkDeviceServiceWrapper.RejectCallPressed -= OnRejectCallPressed;
                _yealinkDeviceServiceWrapper.DialPhoneNumber -= OnPhoneNumberEntered;
                _yealinkDeviceServiceWrapper.DialDtmf -= OnDtmfEntered;
                _yealinkDeviceServiceWrapper.RedialPressed -= OnRedialPressed;
                _yealinkDeviceServiceWrapper.Dispose();
                _yealinkDeviceServiceWrapper = null;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        #endregion

        #region EPOS SDK

        /// <summary>
        /// There is no install check and no redial or dial events: only accept, reject and end are
        /// wired. The SDK is started only after these handlers are attached.
        /// </summary>
        private void InitializeEposSdk(string softPhoneNameEpos)
        {
            try
            {
                if (_eposHeadsetWrapper is not null)
                    return;

                // NOTE: Epos does not check if its SDK is installed

                _eposHeadsetWrapper = new(softPhoneNameEpos);
                _eposHeadsetWrapper.IncomingCallAccepted += OnAcceptCallPressed;
                _eposHeadsetWrapper.IncomingCallRejected += OnRejectCallPressed;
                _eposHeadsetWrapper.CallEnded += OnEndCallPressed;
                _eposHeadsetWrapper.InitializeEposSdk();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// EPOS is released with TerminateSdkConnection rather than Dispose, after its three
        /// handlers are detached.
        /// </summary>
        private void UnInitializeEposSdk()
        {
            try
            {
                if (_eposHeadsetWrapper is null)
                    return;

                _eposHeadsetWrapper.IncomingCallAccepted -= OnAcceptCallPressed;
                _eposHeadsetWrapper.IncomingCallRejected -= OnRejectCallPressed;
                _eposHeadsetWrapper.CallEnded -= OnEndCallPressed;
                _eposHeadsetWrapper.TerminateSdkConnection();
                _eposHeadsetWrapper = null;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        #endregion

        #region Poly SDK

        /// <summary>
        /// There is no install check for Poly. If construction throws, the field is never assigned
        /// and stays null. Five events are wired, with no redial.
        /// </summary>
        private void InitializePolySdk(string applicationName)
        {
            try
            {
                if (_polyHeadsetWrapper is not null)
                    return;

                _polyHeadsetWrapper = new(applicationName);
                if (_polyHeadsetWrapper is null)
                    return;

                _polyHeadsetWrapper.IncomingCallAccepted += OnAcceptCallPressed;
                _polyHeadsetWrapper.IncomingCallRejected += OnRejectCallPressed;
                _polyHeadsetWrapper.CallEnded += OnEndCallPressed;
                _polyHeadsetWrapper.DialPhoneNumber += OnPhoneNumberEntered;
                _polyHeadsetWrapper.DialDtmf += OnDtmfEntered;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Detaches the five handlers, disposes the wrapper, then nulls the field. A throw leaves
        /// the field set.
        /// </summary>
        private void UnInitializePolySdk()
        {
            try
            {
                if (_polyHeadsetWrapper is null)
                    return;

                _polyHeadsetWrapper.IncomingCallAccepted -= OnAcceptCallPressed;
                _polyHeadsetWrapper.IncomingCallRejected -= OnRejectCallPressed;
                _polyHeadsetWrapper.CallEnded -= OnEndCallPressed;
                _polyHeadsetWrapper.DialPhoneNumber -= OnPhoneNumberEntered;
                _polyHeadsetWrapper.DialDtmf -= OnDtmfEntered;
                _polyHeadsetWrapper.Dispose();
                _polyHeadsetWrapper = null;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        #endregion

        #region HID devices handling

        /// <summary>
        /// The previous devices are released first, then a successful search replaces the cached
        /// list. Any exception is logged.
        /// </summary>
        private void InitializeHidDevices()
        {
            try
            {
                // Releases the current devices first, so re-enabling Gigaset or RefreshHidDevices
                // always starts from an empty cache.
                UnInitializeHidDevices();

                // Find supported devices
                _cachedHandsetDevices = HidUtils.SearchSupportedHidDevices();

                // Subscribe to events
                foreach (var device in _cachedHandsetDevices)
                {
                    // Only accept, reject and hangup are subscribed for HID handsets. Those events
                    // map to the same handlers the vendor wrappers use.
                    device.AcceptEventReceived += OnAcceptCallPressed;
                    device.RejectEventReceived += OnRejectCallPressed;
                    device.HangupEventReceived += OnEndCallPressed;
                }
            }
            catch (Exception e)
            {
                // If the search throws, the cache is normally still the empty list left by the
                // teardown above.
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Devices are disposed and the list is cleared. If an
        /// exception occurs, the devices after the failing one are neither unsubscribed nor
        /// disposed.
        /// </summary>
        private void UnInitializeHidDevices()
        {
            try
            {
                foreach (var device in _cachedHandsetDevices)
                {
                    device.AcceptEventReceived -= OnAcceptCallPressed;
                    device.RejectEventReceived -= OnRejectCallPressed;
                    device.HangupEventReceived -= OnEndCallPressed;

                    device.Dispose();
                }

                // A new empty list is what HandleGigasetDevices and GetConnectedHandsets treat as
                // no handsets.
                _cachedHandsetDevices = new();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Builds one entry per cached HID device, filling only the manufacturer and product name.
        /// </summary>
        private IEnumerable<ConnectedHeadset> GetConnectedHandsets()
        {
            var result = new List<ConnectedHeadset>();
            foreach (var device in _cachedHandsetDevices)
                result.Add(new()
                {
                    ManufacturerName = device.Manufacturer,
                    ProductName = device.Name
                });

            return result;
        }

        #endregion
    }
}
