/*
 * Wraps one EposConnection that is opened under the soft phone's name. InitializeEposSdk
 * subscribes to call requests and then connects, and TerminateSdkConnection undoes both in reverse
 * order. So the three events can only fire between those two calls. The Set methods send an idle,
 * ringing or active call state to the connection. Each call request from a headset raises exactly
 * one of the three events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EposSdk;
using SolvaRia.Utils.Utils;

namespace SolvaRia.Headsets.Headsets
{
    /// <summary>
    /// Connects the soft phone to the EPOS SDK under its name, shows the call state on the EPOS headsets and turns
    /// their call requests into accept, reject and end events.
    /// </summary>
    public class EposHeadsetWrapper
    {
        private static readonly NLog.Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

        private readonly EposConnection _connection;

        internal event EventHandler? IncomingCallAccepted;
        internal event EventHandler? IncomingCallRejected;
        internal event EventHandler? CallEnded;

        internal EposHeadsetWrapper(string softPhoneName)
        {
            _connection = new EposConnection(softPhoneName);
        }

        /// <summary>
        /// True as soon as the connection lists at least one headset; nothing else is checked.
        /// </summary>
        internal bool IsHeadsetConnected => _connection.Headsets.Any();

        internal void InitializeEposSdk()
        {
            _connection.CallRequested += OnCallRequested;
            // The handler is attached before connecting, so a request raised as soon as the
            // connection opens already has a handler.
            _connection.Connect();
            Logger.Info($"Connected as {_connection.SoftphoneName}, headsets: {_connection.Headsets.Count}");
        }

        internal void TerminateSdkConnection()
        {
            _connection.CallRequested -= OnCallRequested;
            _connection.Disconnect();
        }

        internal void SetHeadsetRinging() => _connection.SetCallState(CallState.Ringing);

        internal void SetHeadsetConnected() => _connection.SetCallState(CallState.Active);

        internal void SetHeadsetInactive() => _connection.SetCallState(CallState.Idle);

        /// <summary>
        /// The manufacturer is a fixed string, and only the product name comes from the device.
        /// ToList copies the list at call time, so later changes on the connection do not change
        /// the result.
        /// </summary>
        internal IEnumerable<ConnectedHeadset> GetConnectedHeadsets() =>
            _connection.Headsets.Select(headset => new ConnectedHeadset { ManufacturerName = "EPOS", ProductName = headset.ProductName }).ToList();

        private void OnCallRequested(CallRequest callRequest)
        {
            Logger.Info($"{callRequest}");
            // Accept and Reject have their own events, and every other request value ends the
            // call. For example, any request kind other than those two raises CallEnded.
            var handler = callRequest switch
            {
                CallRequest.Accept => IncomingCallAccepted,
                CallRequest.Reject => IncomingCallRejected,
                _ => CallEnded
            };
            // If nobody has subscribed to the chosen event, the request is only logged.
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
