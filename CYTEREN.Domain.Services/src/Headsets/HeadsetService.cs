/*
 * Connects the app's call, presence and connection state to headset devices through an IHeadsets
 * wrapper, and republishes headset button presses as HeadsetActionEvent values. For a headless
 * client or a terminal server session the constructor returns early, so nothing is subscribed and
 * the service stays inert. Otherwise presence changes for the current user set the headset's Do
 * Not Disturb flag. Connection changes set the soft-phone ready flag, reset the headset on
 * disconnect and report connected headset names on connect. The wrapper exists only after
 * InitializeHeadsetSdks runs, and until then every device call is skipped through null-conditional
 * access.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using NLog;
using SolvaRia.Headsets.Headsets;
using SolvaRia.Headsets.Interfaces;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Models.Events;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Presence;
using CYTEREN.Domain.Services.Presence.Models;
using Splat;
using NLogConfigurator = SolvaRia.Utils.Utils.NLogConfigurator;

namespace CYTEREN.Domain.Services.Headsets
{
    public class HeadsetService : IHeadsetService, IDisposable
    {
        private readonly IOneHubMeService _oneHubMeService;
        private IHeadsets _headsets;
        private IDisposable _presenceSubscription;
        private IDisposable _connectionSubscription;

        public IObservable<HeadsetActionEvent> HeadsetActionPressed => _headsetActionPressed.AsObservable();
        /// <summary>
        /// A buffer of one means a subscriber that attaches late still receives the most recent
        /// headset action.
        /// </summary>
        private readonly ReplaySubject<HeadsetActionEvent> _headsetActionPressed = new(1);
        /// <summary>
        /// Names last reported as metrics; they start empty, so the first connect with any headset
        /// attached reports every name.
        /// </summary>
        private HashSet<string> _trackedHeadsetProductNames = new();
        private HashSet<string> _trackedHeadsetManufacturerNames = new();

        private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

        public HeadsetService(IOneHubConnectionService oneHubConnectionService = null, IOneHubMeService oneHubMeService = null, IOneHubPresenceService oneHubPresenceService = null, bool isHeadlessClient = false)
        {
            if (isHeadlessClient)
            {
                Logger.Info("Headless client -> do not initialize headset service");
                return;
            }
            
            if (RdpUtils.IsRunningOnTerminalServer())
            {
                Logger.Info("Running on Terminal server -> do not initialize headset service");
                return;
            }
            
            // Injected services win, and the locator fills in only the ones passed as null.
            _oneHubMeService = oneHubMeService ?? Locator.Current.GetService<IOneHubMeService>();
            oneHubPresenceService ??= Locator.Current.GetService<IOneHubPresenceService>();
            _presenceSubscription = oneHubPresenceService.UserPresenceStateChanged.Subscribe(OnPresenceStateChanged);

            oneHubConnectionService ??= Locator.Current.GetService<IOneHubConnectionService>();
            // Only the Connected flag reaches HandleConnectionState, and each emitted status is
            // handled, including a repeated one.
            _connectionSubscription = oneHubConnectionService.ServicesConnectionStatusChanged.Select(connectionState => connectionState.Connected).Subscribe(HandleConnectionState);
        }

        public void InitializeHeadsetSdks()
        {
            // Makes the call idempotent, so a second call neither replaces the wrapper nor
            // attaches a second event handler.
            if (_headsets != null)
            {
                return;
            }
            _headsets = new HeadsetWrapper("CYTEREN", "Cyteren UCC");
            _headsets.HeadsetAction += (action, id, digits) =>
            {
                _headsetActionPressed.OnNext(new HeadsetActionEvent(action, id, digits));
            };
        }

        private void HandleConnectionState(bool connected)
        {
            // Runs before the branch, so the ready flag follows the connection state in both
            // cases.
            _headsets?.SetSoftPhoneReady(connected);
            if (connected)
            {
                TrackConnectedHeadsets();
            }
            else
            {
                // On disconnect the headset is shown idle with Do Not Disturb cleared, whatever
                // the presence state was.
                _headsets?.SetIdle();
                _headsets?.SetDnD(false);
            }

        }

        private void OnPresenceStateChanged(OneHubUserPresenceState presenceState)
        {
            if (_oneHubMeService == null)
            {
                return;
            }

            // Presence events for other users are ignored, since the headset reflects only the
            // current user.
            if (_oneHubMeService.IsUserMe(presenceState.Id))
            {
                // Either flag turns Do Not Disturb on: DoNotDisturb false with ChatState
                // DoNotDisturb still gives true.
                _headsets?.SetDnD(presenceState.DoNotDisturb || presenceState.ChatState == OneHubChatState.DoNotDisturb);
            }
        }

        public void HandleAudioStateEvent(AudioStateEvent audioStateEvent)
        {
            // A missing SipCall yields -1, which counts as no call.
            var pjCallId = audioStateEvent.SipCall?.PjCallId ?? -1;
            Logger.Info($"{audioStateEvent.PhoneAudioState}, pjCallId: {pjCallId}");
            // With no call the headset goes idle whatever the audio state says, so a Ringing event
            // without a SipCall still sets idle.
            if (pjCallId==-1)
            {
                _headsets?.SetIdle();
                return;
            }
            // Any other PhoneAudioState leaves the headset unchanged.
            switch (audioStateEvent.PhoneAudioState)
            {
                case PhoneAudioState.Idle:
                    _headsets?.SetIdle();
                    break;
                case PhoneAudioState.Ringing:
                    _headsets?.SetRinging(pjCallId, audioStateEvent.PeerNumber, audioStateEvent.PeerName);
                    break;
                case PhoneAudioState.Connected:
                    _headsets?.SetConnected(pjCallId, audioStateEvent.PeerNumber, audioStateEvent.PeerName);
                    break;
            }
        }
        
        public void Dispose()
        {
            // Each field is nulled after disposal, so a second Dispose does nothing.
            _presenceSubscription?.Dispose();
            _presenceSubscription = null;
            _connectionSubscription?.Dispose();
            _connectionSubscription = null;
            _headsets?.Dispose();
            _headsets = null;
        }

        private void TrackConnectedHeadsets()
        {
            if (_headsets == null)
            {
                return;
            }

            // Fresh sets are built on every connect, and duplicate names collapse, so two
            // identical headsets count once.
            var headsets = _headsets.GetConnectedHeadsets();
            var headsetProductNames = new HashSet<string>();
            var headsetManufacturerNames = new HashSet<string>();
            foreach (var headset in headsets)
            {
                headsetManufacturerNames.Add(headset.ManufacturerName);
                headsetProductNames.Add(headset.ProductName);
            }
                
                
            // On any change the whole new set is reported, not just the additions: tracked {A} and
            // now {A, B} sends metrics for A and B. An empty set replaces the old one and sends
            // nothing.
            if (!_trackedHeadsetProductNames.SetEquals(headsetProductNames))
            {
                _trackedHeadsetProductNames = headsetProductNames;

                foreach (var headsetProductName in _trackedHeadsetProductNames)
                {
                    Tracking.TrackMetrics("ConnectedHeadset",headsetProductName);
                }

            }

            // Manufacturers are compared and reported independently of product names.
            if (!_trackedHeadsetManufacturerNames.SetEquals(headsetManufacturerNames))
            {
                _trackedHeadsetManufacturerNames = headsetManufacturerNames;

                foreach (var manufacturerName in _trackedHeadsetManufacturerNames)
                {
                    Tracking.TrackMetrics("HeadsetManufacturer", manufacturerName);
                }
            }
        
        }
    }
}
