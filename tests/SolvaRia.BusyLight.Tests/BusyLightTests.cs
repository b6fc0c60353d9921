using Busylight;

namespace SolvaRia.BusyLight.Tests;

// One class: the stand-in's attached devices and recorded calls are shared, so these tests run one at a time.
public sealed class BusyLightTests : IDisposable
{
    private const string Source = "Tests";
    private static readonly BusylightColor RingingColor = new() { RedRgbValue = 245, GreenRgbValue = 155, BlueRgbValue = 0 };

    /// <summary>
    /// Supports both light and sound; a device with light only is ignored, as the test that plugs a
    /// light in later shows.
    /// </summary>
    private readonly BusylightDevice _device = new() { IsLightSupported = true, IsSoundSupported = true };
    private readonly BusyLight _light = new(Source);

    public BusyLightTests() => KuandoSDK.ClearCalls();

    public void Dispose()
    {
        KuandoSDK.Detach(_device);
        _light.Dispose();
    }

    private static BusylightCall Call(string method, BusylightColor? color = null, string? eventName = null,
        BusylightSoundClip? sound = null, BusylightVolume? volume = null) => new(Source, method, color, eventName, sound, volume);

    /// <summary>
    /// The two calls recorded when the light is turned off: Off, then a Light call with the off
    /// colour and event name "Off".
    /// </summary>
    private static readonly BusylightCall[] LightOff = [Call("Off"), Call("Light", BusylightColor.Off, "Off")];

    /// <summary>Waits until everything queued so far has run.</summary>
    private async Task DrainAsync()
    {
        // Works because the queue runs actions one at a time in order, so this marker completes
        // only after everything queued before it. WaitAsync throws after 10 seconds.
        var done = new TaskCompletionSource();
        _light.Enqueue(() => { done.SetResult(); return Task.CompletedTask; });
        await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    private async Task UseAttachedLightAsync()
    {
        KuandoSDK.Attach(_device);
        _light.UseBusyLight = true;
        await DrainAsync();
        KuandoSDK.ClearCalls();
    }

    [Fact]
    public async Task UseOnTurnsTheLightOffAndUseOffClosesTheController()
    {
        KuandoSDK.Attach(_device);
        _light.UseBusyLight = true;
        await DrainAsync();
        Assert.Equal(LightOff, KuandoSDK.Calls);

        _light.UseBusyLight = false;
        await DrainAsync();
        // Sent while disabled, so the mode is stored without any device call.
        await _light.SetModeAsync(BusyLightMode.BusyLightBusy);

        // Enabling gives one LightOff pair, and disabling gives another pair followed by
        // Terminate.
        Assert.Equal([.. LightOff, .. LightOff, Call("Terminate")], KuandoSDK.Calls);
        Assert.Equal(BusyLightMode.BusyLightBusy, _light.CurrentBusyLightMode);
    }

    [Fact]
    public async Task RingingAlertsWithTheChosenSoundAndVolumeAndIsStoppedBeforeTheNextColour()
    {
        await UseAttachedLightAsync();
        _light.BusyLightRingingSound = "Rooster";
        // Recorded below as volume 50, while step 4 in the ringing test is recorded as Max.
        _light.BusyLightRingingVolume = 2;

        await _light.SetModeAsync(BusyLightMode.BusyLightRinging);
        await _light.SetModeAsync(BusyLightMode.BusyLightRingingSilent);
        await _light.SetModeAsync(BusyLightMode.BusyLightBusy);

        // Each ringing alert is ended by this silent, dark alert before the next mode's calls.
        var stopAlert = Call("Alert", BusylightColor.Off, "StopRinging", BusylightSoundClip.Beep, BusylightVolume.Off);
        Assert.Equal(
        [
            Call("Alert", RingingColor, "Ringing", BusylightSoundClip.Rooster, (BusylightVolume)50),
            stopAlert,
            Call("Alert", RingingColor, "SilentRinging", BusylightSoundClip.Beep, BusylightVolume.Off),
            stopAlert,
            Call("Off"),
            Call("Light", BusylightColor.Red, "Busy"),
        ], KuandoSDK.Calls);
    }

    [Theory]
    [InlineData(BusyLightMode.BusyLightOff, 0, 0, 0, "Off")]
    [InlineData(BusyLightMode.BusyLightFree, 0, 255, 0, "Free")]
    [InlineData(BusyLightMode.BusyLightBusy, 255, 0, 0, "Busy")]
    [InlineData(BusyLightMode.BusyLightDnd, 255, 0, 0, "Dnd")]
    [InlineData(BusyLightMode.BusyLightQueuePause, 0, 0, 255, "QueuePause")]
    public async Task EachModeShowsItsColour(BusyLightMode mode, int red, int green, int blue, string eventName)
    {
        await UseAttachedLightAsync();

        await _light.SetModeAsync(mode, true);

        var color = new BusylightColor { RedRgbValue = red, GreenRgbValue = green, BlueRgbValue = blue };
        Assert.Equal([Call("Off"), Call("Light", color, eventName)], KuandoSDK.Calls);
    }

    [Fact]
    public async Task RepeatingTheModeSendsNothingUnlessForced()
    {
        await UseAttachedLightAsync();

        await _light.SetModeAsync(BusyLightMode.BusyLightFree);
        await _light.SetModeAsync(BusyLightMode.BusyLightFree);
        // Repeating the same mode adds nothing, so there are 2 calls; forcing it adds another Off
        // and Light, making 4.
        Assert.Equal(2, KuandoSDK.Calls.Count);

        await _light.SetModeAsync(BusyLightMode.BusyLightFree, true);
        Assert.Equal(4, KuandoSDK.Calls.Count);
    }

    [Fact]
    public async Task OnlyALightWithSoundCountsAndOnePluggedInLaterIsFound()
    {
        // Only this light-only device is attached at first, so enabling finds no usable light and
        // records no calls.
        var lightOnly = new BusylightDevice { IsLightSupported = true };
        KuandoSDK.Attach(lightOnly);
        try
        {
            _light.UseBusyLight = true;
            await DrainAsync();
            await _light.SetModeAsync(BusyLightMode.BusyLightBusy);
            Assert.Empty(KuandoSDK.Calls);

            // The full device is picked up after attaching, without enabling again.
            KuandoSDK.Attach(_device);
            await DrainAsync();
            await _light.SetModeAsync(BusyLightMode.BusyLightFree);
            Assert.Equal([Call("Off"), Call("Light", BusylightColor.Green, "Free")], KuandoSDK.Calls);
        }
        finally
        {
            KuandoSDK.Detach(lightOnly);
        }
    }

    [Fact]
    public void RingingSoundsRunFromAlarmToRoosterAndAnUnknownNameFallsBackToBeep()
    {
        // Beep is not offered here, although it is the fallback for an unknown name.
        Assert.Equal(["Alarm", "Rooster"], _light.BusyLightRingingSounds);

        _light.BusyLightRingingSound = "Rooster";
        Assert.Equal("Rooster", _light.BusyLightRingingSound);
        _light.BusyLightRingingSound = "Doorbell";
        Assert.Equal("Beep", _light.BusyLightRingingSound);
    }

    [Theory]
    [InlineData(-1, 0)]
    [InlineData(3, 3)]
    [InlineData(5, 4)]
    public void RingingVolumeIsKeptInStepsFromOffToMax(int volume, int expected)
    {
        _light.BusyLightRingingVolume = volume;

        Assert.Equal(expected, _light.BusyLightRingingVolume);
    }

    [Fact]
    public async Task RingingTestPlaysTheGivenSoundAndStopTurnsTheLightOff()
    {
        await UseAttachedLightAsync();

        _light.StartRingingTest("Alarm", 4);
        await DrainAsync();
        Assert.Equal([.. LightOff, Call("Alert", RingingColor, null, BusylightSoundClip.Alarm, BusylightVolume.Max)], KuandoSDK.Calls);

        KuandoSDK.ClearCalls();
        _light.StopRingingTest();
        await DrainAsync();
        Assert.Equal(LightOff, KuandoSDK.Calls);
    }

    [Fact]
    public async Task QueuedActionsRunOneAfterAnotherInOrder()
    {
        KuandoSDK.Attach(_device);

        _light.UseBusyLight = true;
        // Nothing is drained between these calls, so the expected list shows the queue's order:
        // enable, the test alert after its own LightOff, disable with Terminate, then enable
        // again.
        _light.StartRingingTest("Rooster", 1);
        _light.UseBusyLight = false;
        _light.UseBusyLight = true;
        await DrainAsync();

        Assert.Equal(["Off", "Light", "Off", "Light", "Alert", "Off", "Light", "Terminate", "Off", "Light"],
            KuandoSDK.Calls.Select(call => call.Method));
    }

    [Fact]
    public async Task SwitchingUseOnShowsTheStoredMode()
    {
        // Set before the light is enabled, so enabling shows Busy instead of just turning the
        // light off.
        await _light.SetModeAsync(BusyLightMode.BusyLightBusy);
        KuandoSDK.Attach(_device);
        _light.UseBusyLight = true;
        await DrainAsync();

        Assert.Equal([Call("Off"), Call("Light", BusylightColor.Red, "Busy")], KuandoSDK.Calls);
    }
}
