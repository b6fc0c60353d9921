/*
 * Drives a USB busy light through the Busylight library's KuandoSDK controller, mapping logical
 * presence modes to colours and ringing alerts. Public calls wrap hardware work as Func<Task>
 * items and push them into the inherited queue, where HandleQueuedObjectAsync awaits each one. The
 * controller, the attached flag and CurrentBusyLightMode are shared by every queued step.
 * Switching UseBusyLight on builds and registers the controller, checks for a device that supports
 * light and sound, and then replays the stored mode. Modes set while the light is off or unplugged
 * are still recorded, so they show up later.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Busylight;
using SolvaRia.BusyLight.Interfaces;
using SolvaRia.Utils.Utils;
using NLog;

namespace SolvaRia.BusyLight
{
    /// <summary>
    /// Logical states the light can show; SetModeAsync maps each one to a colour under a Light
    /// event, or to an alert.
    /// </summary>
    public enum BusyLightMode
    {
        BusyLightOff,
        BusyLightBusy,
        BusyLightFree,
        BusyLightRinging,
        BusyLightRingingSilent,
        BusyLightDnd,
        BusyLightQueuePause
    }

    public class BusyLight : AsyncQueue<Func<Task>>, IBusyLight
    {
        private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass(null);
        private static readonly BusylightColor ColorBusy = BusylightColor.Red;
        private static readonly BusylightColor ColorFree = BusylightColor.Green;
        private static readonly BusylightColor ColorDnd = BusylightColor.Red;
        private static readonly BusylightColor ColorQueuePause = BusylightColor.Blue;
        /// <summary>
        /// Custom RGB colour used for both real ringing alerts and ringing tests.
        /// </summary>
        private static readonly BusylightColor ColorRinging = new BusylightColor { RedRgbValue = 245, GreenRgbValue = 155, BlueRgbValue = 0 };

        /// <summary>
        /// The ringing sound starts as Beep until a caller sets BusyLightRingingSound.
        /// </summary>
        public BusyLight(string dataSourceName) : base(50)
        {
            _dataSourceName = dataSourceName;
            _busyLightRingingSound = BusylightSoundClip.Beep;
        }

        public BusyLightMode CurrentBusyLightMode
        {
            get; private set;
        }

        public List<string> BusyLightRingingSounds
        {
            get
            {
                List<string> busyLightRingingSounds = new List<string>();
                // Walks the enum from Alarm to Rooster by incrementing and collects each name;
                // this is the same range that SoundClipFromString accepts.
                for (BusylightSoundClip clip = BusylightSoundClip.Alarm; clip <= BusylightSoundClip.Rooster; ++clip)
                    busyLightRingingSounds.Add(clip.ToString());
                return busyLightRingingSounds;
            }
        }

        public string BusyLightRingingSound
        {
            get
            {
                return _busyLightRingingSound.ToString();
            }
            set
            {
                // Unknown or null names fall back to Beep, so the stored sound is always a valid
                // clip.
                _busyLightRingingSound = SoundClipFromString(value);
            }
        }

        public int BusyLightRingingVolume
        {
            get 
            {
                // Reverses VolumeFromInt by dividing the enum value by 25; for example, setting 3
                // stores 75 and reading gives 3 again.
                return (int)_busyLightRingingVolume / 25;
            }
            set 
            {
                _busyLightRingingVolume = VolumeFromInt(value);
            }
        }

        /// <summary>
        /// Queued test alert that plays the given sound and volume. It does not change the stored
        /// ringing sound or volume.
        /// </summary>
        public void StartRingingTest(string ringingSoundName, int ringingVolume)
        {
            Enqueue(async () =>
            {
                try
                {
                    UseBusyLight = true;
                    if (null == _busyLightController) return;
                    if (!_isBusyLightAttached) return;

                    // Clears any running alert first; this forces the mode to Off before the test
                    // sound starts.
                    await StopAlertSampleAsync();
                    _busyLightController.Alert(ColorRinging, SoundClipFromString(ringingSoundName), VolumeFromInt(ringingVolume));
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            });
        }

        public void StopRingingTest()
        {
            // Stopping a test forces the mode to Off, so the stored CurrentBusyLightMode becomes
            // Off afterwards.
            Enqueue(StopAlertSampleAsync);
        }

        private async Task StopAlertSampleAsync()
        {
            try
            {
                if (null == _busyLightController) return;
                if (!_isBusyLightAttached) return;

                await SetModeAsync(BusyLightMode.BusyLightOff, true);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }



        /// <summary>
        /// Event names registered with the hub: the first five belong to the non-priority "Light"
        /// type and the last three to the alert-priority "Alert" type.
        /// </summary>
        private const string EventOff = "Off";
        private const string EventFree = "Free";
        private const string EventBusy = "Busy";
        private const string EventDnd = "Dnd";
        private const string EventQueuePause = "QueuePause";
        private const string EventRinging = "Ringing";
        private const string EventSilentRinging = "SilentRinging";
        private const string EventStopRinging = "StopRinging";

        /// <summary>
        /// Null while the light is disabled, or after controller creation has failed.
        /// </summary>
        private Busylight.KuandoSDK _busyLightController;
        private bool _useBusyLight = false;
        public bool UseBusyLight
        {
            get
            {
                return _useBusyLight;
            }
            set
            {
                // Repeated writes of the same value are ignored. The flag changes at once, but the
                // hardware work runs later from the queue with the captured value.
                if (value == _useBusyLight) return;
                _useBusyLight = value;
                Enqueue(() => { return ApplyUseBusyLight(value); });
            }
        }

        private async Task ApplyUseBusyLight(bool useBusyLight)
        {
            try
            {
                if (useBusyLight)
                {
                    try
                    {
                        if (null == _busyLightController)
                        {
                            // The event type names given here must match the dictionary keys
                            // registered just below.
                            _busyLightController = new Busylight.KuandoSDK(_dataSourceName)
                            {
                                LightEventType = "Light",
                                AlertEventType = "Alert"
                            };
                            _busyLightController.OnBusylightChanged += OnBusyLightControllerBusyLightChanged;

                            _busyLightController.RegisterDataSource(new Busylight.BusylightHubDataSourceParameter
                            {
                                DataSourceName = _dataSourceName,
                                eventnames = new Dictionary<string, Busylight.BusylightEventType>() {
                            { "Light", new Busylight.BusylightEventType { IsAlertPriority = false,
                                EventNames = new List<string>(5) { EventOff, EventFree, EventBusy, EventDnd, EventQueuePause } } },
                            { "Alert", new Busylight.BusylightEventType { IsAlertPriority = true,
                                EventNames = new List<string>(3) { EventRinging, EventSilentRinging, EventStopRinging } } }
                            }
                            });

                            _busyLightController.CreateInitialPriority(new Busylight.BusylightHubPriorityParameter
                            { enabled = true, IsAlertPriority = false, sender = _dataSourceName, eventtype = null, eventnames = new List<string>() });

                            // Stays false until CheckForAttachedDeviceAsync scans for devices.
                            _isBusyLightAttached = false;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                        // On failure, unhooks and terminates the half-built controller and leaves
                        // it null, so the device check and the mode replay that follow do nothing.
                        var failedController = _busyLightController;
                        _busyLightController = null;
                        _isBusyLightAttached = false;
                        if (null != failedController)
                        {
                            failedController.OnBusylightChanged -= OnBusyLightControllerBusyLightChanged;
                            failedController.Terminate();
                        }
                    }

                    //do the immediate action depending on current mode
                    await CheckForAttachedDeviceAsync();
                    // Shows the stored CurrentBusyLightMode after switching on.
                    await SetModeAsync(CurrentBusyLightMode, true);
                }
                else
                {
                    // Switching off turns the light dark only if a device was seen, then unhooks
                    // the change handler and disposes of the controller.
                    if (null == _busyLightController) return;
                    if (_isBusyLightAttached)
                        await LightOffAsync();

                    _busyLightController.OnBusylightChanged -= OnBusyLightControllerBusyLightChanged;
                    _busyLightController.Terminate();
                    _busyLightController = null;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Stored ringing settings, used only for real (non-silent) alerts in AlertAsync.
        /// </summary>
        private Busylight.BusylightSoundClip _busyLightRingingSound;
        private Busylight.BusylightVolume _busyLightRingingVolume;

        public async Task SetModeAsync(BusyLightMode newBusyLightMode, bool force = false)
        {
            try
            {
                // Skips unchanged modes unless force is set; ApplyUseBusyLight and
                // StopAlertSampleAsync force a replay.
                if (!force && CurrentBusyLightMode == newBusyLightMode) return;
                // Read from the previous mode before it is overwritten, so a ringing alert is
                // cleared when leaving either ringing mode, including a switch from loud to silent
                // ringing.
                bool stopAlert = (CurrentBusyLightMode == BusyLightMode.BusyLightRinging || CurrentBusyLightMode == BusyLightMode.BusyLightRingingSilent);

                // Stored before the controller and attached checks, so a mode set while the light
                // is unavailable is kept and shown once ApplyUseBusyLight replays it.
                CurrentBusyLightMode = newBusyLightMode;

                if (null == _busyLightController) return;
                if (!_isBusyLightAttached) return;

                Logger.Debug($"BusylightMode: {newBusyLightMode}");

                if (stopAlert)
                    await AlertOffAsync();

                switch (newBusyLightMode)
                {
                    case BusyLightMode.BusyLightOff:
                        await LightOffAsync();
                        break;
                    case BusyLightMode.BusyLightBusy:
                        await LightOnAsync(ColorBusy, EventBusy);
                        break;
                    case BusyLightMode.BusyLightFree:
                        await LightOnAsync(ColorFree, EventFree);
                        break;
                    case BusyLightMode.BusyLightRinging:
                    case BusyLightMode.BusyLightRingingSilent:
                        // Both ringing modes go through AlertAsync; the flag selects the muted
                        // variant.
                        await AlertAsync(newBusyLightMode == BusyLightMode.BusyLightRingingSilent);
                        break;
                    case BusyLightMode.BusyLightDnd:
                        await LightOnAsync(ColorDnd, EventDnd);
                        break;
                    case BusyLightMode.BusyLightQueuePause:
                        await LightOnAsync(ColorQueuePause, EventQueuePause);
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// OnApi Busylight changed event handler - asynchronously checks for attached devices.
        /// </summary>
        private void OnBusyLightControllerBusyLightChanged()
        {
            // Controller change notifications only queue a re-scan, so device checks run in order
            // with the other queued work.
            Logger.Debug("");
            Enqueue(CheckForAttachedDeviceAsync);
        }

        /// <summary>
        /// Check for attached BuyLight
        /// </summary>
        private async Task CheckForAttachedDeviceAsync()
        {
            await Task.Run(() =>
            {
                try
                {
                    Logger.Trace("");
                    if (null == _busyLightController)
                    {
                        _isBusyLightAttached = false;
                        return;
                    }
                    // A device counts only if it supports both light and sound; the first such
                    // device ends the scan.
                    var busylights = _busyLightController.GetAttachedBusylightDeviceList();

                    bool isBusyLightAttached = false;
                    foreach (var busylight in busylights)
                    {
                        if ((busylight.IsLightSupported && busylight.IsSoundSupported))
                        {
                            Logger.Info("Found busylight device supporting light and sound");
                            isBusyLightAttached = true;
                            break;
                        }
                    }

                    // If the scan throws, the previous attached value is kept.
                    _isBusyLightAttached = isBusyLightAttached;
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            });
        }

        /// <summary>
        /// Written only by CheckForAttachedDeviceAsync and controller setup or failure; every
        /// hardware call returns early while it is false.
        /// </summary>
        private bool _isBusyLightAttached = false;

        private async Task AlertAsync(bool isSecondaryCall)
        {
            await Task.Run(() =>
            {
                if (null == _busyLightController) return;
                if (!_isBusyLightAttached) return;
                // Alerts also need the controller to report sound support, beyond the attached
                // device check.
                if (!_busyLightController.IsSoundSupported) return;
                Logger.Trace("");

                // Silent ringing shows the ringing colour with Beep at volume Off under
                // SilentRinging. Normal ringing uses the stored sound and volume under Ringing.
                _busyLightController.Alert(ColorRinging,
                    isSecondaryCall ? BusylightSoundClip.Beep : _busyLightRingingSound,
                    isSecondaryCall ? BusylightVolume.Off : _busyLightRingingVolume,
                    isSecondaryCall ? EventSilentRinging : EventRinging, false);
            });
        }

        private async Task AlertOffAsync()
        {
            await Task.Run(() =>
            {
                if (null == _busyLightController) return;
                if (!_isBusyLightAttached) return;
                if (!_busyLightController.IsSoundSupported) return;
                Logger.Trace("");

                // Ends an alert by sending the Off colour, muted, under the StopRinging event.
                _busyLightController.Alert(BusylightColor.Off, BusylightSoundClip.Beep, BusylightVolume.Off, EventStopRinging, false);
            });
        }

        /// <summary>
        /// Turn Busylight off
        /// </summary>
        private async Task LightOffAsync()
        {
            // Off is the Off colour sent as a Light under the Off event.
            await LightOnAsync(BusylightColor.Off, EventOff);
        }

        private async Task LightOnAsync(BusylightColor color, string eventName)
        {
            await Task.Run(() =>
            {
                if (null == _busyLightController) return;
                if (!_isBusyLightAttached) return;

                Logger.Trace("");
                // Clears the current output before lighting the new colour.
                _busyLightController.Off();
                _busyLightController.Light(color, eventName);
            });
        }

        /// <summary>
        /// Used as the controller name, the registered data source name and the priority sender.
        /// </summary>
        private readonly string _dataSourceName;


        public static Busylight.BusylightSoundClip SoundClipFromString(string soundClipName)
        {
            // Compares each clip name from Alarm to Rooster against the input with exact,
            // case-sensitive string equality.
            for (Busylight.BusylightSoundClip soundClip = Busylight.BusylightSoundClip.Alarm;
                soundClip <= Busylight.BusylightSoundClip.Rooster; ++soundClip)
            {
                if (soundClip.ToString() == soundClipName)
                    return soundClip;
            }

            // Handle case where string was not found:
            return Busylight.BusylightSoundClip.Beep;
        }

        public static Busylight.BusylightVolume VolumeFromInt(int intVolume)
        {
            // Maps steps to multiples of 25: zero or less gives Off, 1 to 4 give 25 to 100, and 5
            // or more give Max.
            if (intVolume <= 0) return Busylight.BusylightVolume.Off;
            if (intVolume * 25 > 100) return Busylight.BusylightVolume.Max;
            return (Busylight.BusylightVolume)(intVolume * 25);
        }

        protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
        {
            // Each queued item is simply awaited, and most queued methods catch and log their own
            // exceptions.
            await queuedObject();
        }
    }
}
