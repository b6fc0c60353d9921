using System;
using System.Collections.Generic;
using System.Linq;
using PolySdk;
using SolvaRia.Utils.Utils;

namespace SolvaRia.Headsets.Headsets
{
    /// <summary>
    /// Opens a Poly SDK session for the application, shows the call state and caller on the Poly headsets, and
    /// turns their buttons and keypad into accept, reject, end, dial and DTMF events.
    /// </summary>
    public class PolyHeadsetWrapper : IDisposable
    {
        private static readonly NLog.Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

        /// <summary>
        /// Carries the digits a headset dialled or sent as DTMF.
        /// </summary>
        public delegate void PolyHeadsetDialPhoneNumberHandler(string digits);

        private readonly PolySession _session;

        internal event EventHandler? IncomingCallAccepted;
        internal event EventHandler? IncomingCallRejected;
        internal event EventHandler? CallEnded;
        internal event PolyHeadsetDialPhoneNumberHandler? DialPhoneNumber;
        internal event PolyHeadsetDialPhoneNumberHandler? DialDtmf;

        internal PolyHeadsetWrapper(string applicationName)
        {
            _session = new PolySession(applicationName);
            _session.ButtonPressed += OnButtonPressed;
            _session.DialRequested += OnDialRequested;
            _session.DtmfPressed += OnDtmfPressed;
        }

        internal bool IsHeadsetConnected => PolySession.Devices.Any();

        internal void SetHeadsetRinging(string number, string name) => _session.SetCallState(PolyCallState.Ringing, number, name);

        internal void SetHeadsetConnected(string number, string name) => _session.SetCallState(PolyCallState.Active, number, name);

        internal void SetHeadsetInactive() => _session.SetCallState(PolyCallState.Idle);

        internal IEnumerable<ConnectedHeadset> GetConnectedHeadsets() =>
            PolySession.Devices.Select(device => new ConnectedHeadset { ManufacturerName = "Poly", ProductName = device.ProductName }).ToList();

        /// <summary>
        /// The hook button answers a ringing call and ends an active one; reject only turns down a ringing call.
        /// Presses in any other state ask for nothing.
        /// </summary>
        private void OnButtonPressed(object? sender, PolyCallEventArgs eventArgs)
        {
            Logger.Info($"{eventArgs.Button} while {eventArgs.CallState}");
            var handler = (eventArgs.Button, eventArgs.CallState) switch
            {
                (PolyButton.Hook, PolyCallState.Ringing) => IncomingCallAccepted,
                (PolyButton.Hook, PolyCallState.Active) => CallEnded,
                (PolyButton.Reject, PolyCallState.Ringing) => IncomingCallRejected,
                _ => null
            };
            handler?.Invoke(this, EventArgs.Empty);
        }

        private void OnDialRequested(string number) => DialPhoneNumber?.Invoke(number);

        private void OnDtmfPressed(string digits) => DialDtmf?.Invoke(digits);

        public void Dispose()
        {
            _session.ButtonPressed -= OnButtonPressed;
            _session.DialRequested -= OnDialRequested;
            _session.DtmfPressed -= OnDtmfPressed;
            _session.Dispose();
        }
    }
}
