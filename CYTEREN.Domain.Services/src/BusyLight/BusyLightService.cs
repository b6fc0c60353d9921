/*
 * Drives a busy light from the own user's telephony presence, do-not-disturb flag and local phone
 * audio state. Presence changes and connection loss arrive through subscriptions made in the
 * constructor, and audio changes arrive through HandleAudioStateEventAsync. Each one updates the
 * stored state fields and queues a mode change that CombinedBusyLightState computes from them. The
 * light settings properties pass through to the device object. On headless clients or terminal
 * servers the device is never created, so every member falls back to a default or does nothing.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using CYTEREN.Domain.Services.Presence.Models;
using NLog;
using CYTEREN.Domain.Enums;
using CYTEREN.Domain.Models.Events;
using SolvaRia.BusyLight;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Connection.Models;
using CYTEREN.Domain.Services.Presence;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils.Extensions;
using Splat;

namespace CYTEREN.Domain.Services.BusyLight
{
    public class BusyLightService : AsyncQueue<Func<Task>>, IBusyLightService
    {
        private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();
        private readonly IOneHubMeService _oneHubMeService;
        private PhoneAudioState _phoneAudioState;
        private bool _telephonyDnd;
        private OneHubTelephonyState _telephonyUserState = OneHubTelephonyState.Unavailable;
        private readonly global::SolvaRia.BusyLight.BusyLight _busyLight;

        /// <summary>
        /// On a headless client or terminal server the constructor returns before creating the
        /// light, resolving the me service or subscribing, so no presence or connection events are
        /// handled at all.
        /// </summary>
        public BusyLightService(IOneHubConnectionService? oneHubConnectionService = null, IOneHubMeService? oneHubMeService = null, IOneHubPresenceService? oneHubPresenceService = null, bool isHeadlessClient = false) : base(50)
        {
            if (isHeadlessClient)
            {
                Logger.Info("Headless client -> do not initialize busylight service");
                return;
            }

            if (RdpUtils.IsRunningOnTerminalServer())
            {
                Logger.Info("Running on Terminal server -> do not initialize busylight service");
                return;
            }

            _busyLight = new global::SolvaRia.BusyLight.BusyLight("CYTEREN");

            // Falls back to the Splat locator when no me service is passed in; the null-forgiving
            // operator assumes it is registered.
            _oneHubMeService = oneHubMeService ?? Splat.Locator.Current.GetService<IOneHubMeService>()!;

            oneHubConnectionService = ValidateUtils.EnsureService(oneHubConnectionService);
            oneHubPresenceService = ValidateUtils.EnsureService(oneHubPresenceService);

            // Only notifications with Disconnected set trigger a reset, and the task returned by
            // the handler is not awaited by the subscription.
            oneHubConnectionService.ServicesConnectionStatusChanged.Where(servicesConnected => servicesConnected.Disconnected).Subscribe(_ => OnConnectionShutdown());
            oneHubPresenceService.UserPresenceStateChanged.Subscribe(presenceState => OnPresenceStateChangedAsync(presenceState).Await());
        }

        /// <summary>
        /// Treats a lost connection as the user being unavailable without DND, which
        /// CombinedBusyLightState maps to off unless the phone is ringing locally.
        /// </summary>
        private async Task OnConnectionShutdown()
        {
            _telephonyUserState = OneHubTelephonyState.Unavailable;
            _telephonyDnd = false;
            await DetermineAndSetCombinedBusyLightState();
        }

        /// <summary>
        /// Ignores null states and states for other users, checked through IsUserMe on the state's
        /// id.
        /// </summary>
        private async Task OnPresenceStateChangedAsync(OneHubUserPresenceState presenceState)
        {
            if (presenceState == null)
            {
                return;
            }

            if (!_oneHubMeService.IsUserMe(presenceState.Id))
            {
                return;
            }

            Logger.Debug($"Own user presence changed: {presenceState.TelephonyState} {presenceState.DoNotDisturb}");
            _telephonyUserState = presenceState.TelephonyState;
            _telephonyDnd = presenceState.DoNotDisturb;
            await DetermineAndSetCombinedBusyLightState();
        }

        /// <summary>
        /// The audio state is stored even when no light exists, but in that case nothing is queued.
        /// </summary>
        public async Task HandleAudioStateEventAsync(AudioStateEvent audioStateEvent)
        {
            _phoneAudioState = audioStateEvent.PhoneAudioState;
            Logger.Debug($"Audio state changed: {audioStateEvent.PhoneAudioState}");
            await DetermineAndSetCombinedBusyLightState();
        }

        private Task DetermineAndSetCombinedBusyLightState()
        {
            // Without a light nothing is queued, and the state fields alone keep the latest
            // values.
            if (_busyLight == null)
            {
                return Task.CompletedTask;
            }

            // Queued, so that mode changes from presence and audio events never overlap on the light;
            // the mode is worked out when its turn comes, so the last one set follows the latest state.
            Enqueue(() =>
            {
                BusyLightMode combinedBusyLightState = CombinedBusyLightState(_phoneAudioState, _telephonyUserState, _telephonyDnd);
                Logger.Debug($"Combined busylight state: {combinedBusyLightState}");
                return _busyLight.SetModeAsync(combinedBusyLightState);
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Local ringing audio outranks every presence state; otherwise the telephony state chooses
        /// the mode, and DND matters only while Available. For example, Ringing audio with an
        /// Active call gives BusyLightRinging, and any other audio state with Available and DND set
        /// gives BusyLightDnd. Unavailable or any unlisted state gives BusyLightOff.
        /// </summary>
        public static BusyLightMode CombinedBusyLightState(PhoneAudioState phoneAudioState, OneHubTelephonyState telephonyUserState, bool telephonyDnd) => phoneAudioState switch
        {
            PhoneAudioState.Ringing => BusyLightMode.BusyLightRinging,
            _ => telephonyUserState switch
            {
                OneHubTelephonyState.Available => telephonyDnd ? BusyLightMode.BusyLightDnd : BusyLightMode.BusyLightFree,
                OneHubTelephonyState.Ringing => BusyLightMode.BusyLightRingingSilent,
                OneHubTelephonyState.Active => BusyLightMode.BusyLightBusy,
                OneHubTelephonyState.QueuePause => BusyLightMode.BusyLightQueuePause,
                OneHubTelephonyState.Unavailable or _ => BusyLightMode.BusyLightOff,
            }
        };

        /// <summary>
        /// Each light setting below returns a default (an empty list, an empty string, 0 or false)
        /// and ignores writes when the light was not created.
        /// </summary>
        public List<string> BusyLightRingingSounds => _busyLight?.BusyLightRingingSounds ?? [];

        public string BusyLightRingingSound
        {
            get => _busyLight?.BusyLightRingingSound ?? string.Empty;
            set
            {
                if (_busyLight == null)
                {
                    return;
                }

                _busyLight.BusyLightRingingSound = value;
            }
        }

        public int BusyLightRingingVolume
        {
            get => _busyLight?.BusyLightRingingVolume ?? 0;
            set
            {
                if (_busyLight == null)
                {
                    return;
                }

                _busyLight.BusyLightRingingVolume = value;
            }
        }

        public void StartRingingTest(string ringingSoundName, int ringingVolume) => _busyLight?.StartRingingTest(ringingSoundName, ringingVolume);
        public void StopRingingTest() => _busyLight?.StopRingingTest();

        public bool UseKuandoBusyLight
        {
            get => _busyLight?.UseBusyLight ?? false;
            set
            {
                if (_busyLight == null)
                {
                    return;
                }
                _busyLight.UseBusyLight = value;
            }
        }

        /// <summary>
        /// Awaits the queued mode change so that it finishes before this handler returns.
        /// </summary>
        protected async override Task HandleQueuedObjectAsync(Func<Task> queuedObject)
        {
            await queuedObject();
        }
    }
}
