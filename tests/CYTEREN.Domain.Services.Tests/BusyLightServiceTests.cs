using Busylight;
using CYTEREN.Domain.Models.Events;
using CYTEREN.Domain.Services.BusyLight;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Presence;
using CYTEREN.Domain.Services.Presence.Models;
using Jalvotro.Onehub.Api.V1.Call;
using Jalvotro.Onehub.Api.V1.Presence;
using SolvaRia.BusyLight;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// Alice's busy light through BusyLightService as DomainServices.Register wires it, on the light vendor's stand-in (a
/// light with sound plugged in): her own presence reaches it from the server once SipService has registered her soft
/// phone, her soft phone's audio state from PhoneService.
/// </summary>
[Collection(DomainServicesCollection.Name)]
public sealed class BusyLightServiceTests(DomainServicesFixture fixture) : IAsyncLifetime
{
    private const string Source = "CYTEREN";
    private static readonly BusylightColor RingingColor = new() { RedRgbValue = 245, GreenRgbValue = 155, BlueRgbValue = 0 };
    private static readonly BusylightCall[] LightOff = [Call("Off"), Call("Light", BusylightColor.Off, "Off")];

    private static IBusyLightService Light => Get<IBusyLightService>();
    private readonly BusylightDevice _device = new() { IsLightSupported = true, IsSoundSupported = true };

    public Task InitializeAsync()
    {
        KuandoSDK.ClearCalls();
        KuandoSDK.Attach(_device);
        return Task.CompletedTask;
    }

    public async Task DisposeAsync()
    {
        if (Light.UseKuandoBusyLight)
        {
            Light.UseKuandoBusyLight = false;
            await Until(() => Calls.LastOrDefault() == Call("Terminate"));
        }
        KuandoSDK.Detach(_device);
    }

    private static BusylightCall Call(string method, BusylightColor? color = null, string? eventName = null,
        BusylightSoundClip? sound = null, BusylightVolume? volume = null) => new(Source, method, color, eventName, sound, volume);

    private static List<BusylightCall> Calls => KuandoSDK.Calls.Where(call => call.DataSource == Source).ToList();

    private static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 200 && !condition(); i++) await Task.Delay(50);
    }

    /// <summary>Waits until the light was told exactly these calls since the last clear.</summary>
    private static async Task ShownAsync(params BusylightCall[] expected)
    {
        await Until(() => Calls.SequenceEqual(expected));
        Assert.Equal(expected, Calls);
    }

    /// <summary>Waits until the light's last calls were these (on the way it may have passed through other modes).</summary>
    private static async Task EndedWithAsync(params BusylightCall[] expected)
    {
        await Until(() => Calls.TakeLast(expected.Length).SequenceEqual(expected));
        Assert.Equal(expected, Calls.TakeLast(expected.Length));
    }

    /// <summary>Switches the light on: it turns off, then shows the mode stored while it was not in use.</summary>
    private static async Task UseLightAsync()
    {
        Light.UseKuandoBusyLight = true;
        await Until(() => Calls.Count >= 2);
        Assert.Equal(Call("Off"), Calls[0]);
        KuandoSDK.ClearCalls();
    }

    [Fact]
    public async Task UseOnShowsTheStoredModeAndUseOffClosesTheController()
    {
        await UseSoftPhoneAsync();
        try
        {
            var me = Get<IOneHubMeService>();
            await UseLightAsync();
            await me.SetDoNotDisturbAsync(true);
            await me.SetDoNotDisturbAsync(false);
            await EndedWithAsync(Call("Off"), Call("Light", BusylightColor.Green, "Free"));

            Light.UseKuandoBusyLight = false;
            await EndedWithAsync([.. LightOff, Call("Terminate")]);
            KuandoSDK.ClearCalls();
            Light.UseKuandoBusyLight = true;
            Assert.True(Light.UseKuandoBusyLight);
            await ShownAsync(Call("Off"), Call("Light", BusylightColor.Green, "Free"));
        }
        finally
        {
            await StopUsingSoftPhoneAsync();
        }
    }

    /// <summary>
    /// Alice's soft phone in use: once SipService has registered it, it subscribes her own presence, which the light
    /// follows from then on.
    /// </summary>
    private async Task UseSoftPhoneAsync()
    {
        await fixture.Server.ListeningAsync<PresenceEventResponse>();
        await fixture.Server.ListeningAsync<CallEventResponse>();
        await StartSoftPhoneAsync();
        await Until(() => fixture.Server.State.Account("u-alice").PresenceSubscriptions.Contains("u-alice"));
        // Waits until the client holds the subscription too (taking one more reference, given back at the end).
        await Get<IOneHubPresenceService>().SubscribeUserPresenceStateAsync("u-alice");
    }

    private static async Task StopUsingSoftPhoneAsync()
    {
        await Get<IOneHubPresenceService>().UnsubscribeUserPresenceStatesAsync("u-alice");
        await StopSoftPhoneAsync();
    }

    [Fact]
    public async Task LightFollowsOwnPresenceAndTheSoftPhoneRingingWithTheChosenSound()
    {
        var phone = Get<IPhoneService>();
        var me = Get<IOneHubMeService>();
        var presence = Get<IOneHubPresenceService>();
        await UseSoftPhoneAsync();
        var bob = await presence.SubscribeUserPresenceStateAsync("u-bob");
        try
        {
            Light.BusyLightRingingSound = "Rooster";
            Light.BusyLightRingingVolume = 2;
            await UseLightAsync();

            // Someone else's presence leaves the light alone.
            var bobRinging = WaitForAsync(bob.TelephonyStateChanged, s => s == OneHubTelephonyState.Ringing);
            fixture.Server.Act(s => s.Dial(s.Account("u-carol"), "202"));
            await bobRinging;
            fixture.Server.Act(s => s.Hangup(s.Account("u-carol").Calls.Single()));

            await me.SetDoNotDisturbAsync(true);
            await ShownAsync(Call("Off"), Call("Light", BusylightColor.Red, "Dnd"));
            KuandoSDK.ClearCalls();
            await me.SetDoNotDisturbAsync(false);
            await ShownAsync(Call("Off"), Call("Light", BusylightColor.Green, "Free"));

            // The server shows her ringing (silent alert) before her soft phone rings.
            fixture.Server.Act(s => s.Dial(s.Account("u-carol"), "201"));
            await EndedWithAsync(Call("Alert", RingingColor, "Ringing", BusylightSoundClip.Rooster, (BusylightVolume)50));

            await phone.AnswerCallAsync();
            var stopAlert = Call("Alert", BusylightColor.Off, "StopRinging", BusylightSoundClip.Beep, BusylightVolume.Off);
            await EndedWithAsync(stopAlert, Call("Off"), Call("Light", BusylightColor.Red, "Busy"));

            await phone.HangupCallAsync();
            await EndedWithAsync(Call("Off"), Call("Light", BusylightColor.Green, "Free"));
        }
        finally
        {
            await presence.UnsubscribeUserPresenceStatesAsync("u-bob");
            await StopUsingSoftPhoneAsync();
        }
    }

    [Fact]
    public async Task ModeChangesAreQueuedSoTheyNeverOverlap()
    {
        await UseSoftPhoneAsync();
        try
        {
            await UseLightAsync();
            var me = Get<IOneHubMeService>();
            await me.SetDoNotDisturbAsync(false);

            // Calls ring on Alice's desk phone and stop at once, one after another, until the last one rings.
            var silentRinging = Call("Alert", RingingColor, "SilentRinging", BusylightSoundClip.Beep, BusylightVolume.Off);
            Telephony(TelephonyState.Ringing, TelephonyState.Available, TelephonyState.Ringing, TelephonyState.Available, TelephonyState.Ringing,
                TelephonyState.Available, TelephonyState.Ringing, TelephonyState.Available, TelephonyState.Ringing);

            // Each change ran to its end before the next began (a change that finds the mode already set sends nothing).
            await EndedWithAsync(silentRinging);
            await Task.Delay(200);
            Assert.Matches("^SilentRinging( StopRinging Off Free SilentRinging)*$", string.Join(" ", Calls.Select(call => call.EventName ?? call.Method)));
            Telephony(TelephonyState.Available);
            await EndedWithAsync(Call("Off"), Call("Light", BusylightColor.Green, "Free"));
        }
        finally
        {
            await StopUsingSoftPhoneAsync();
        }
    }

    /// <summary>Alice's telephony state changes on the server (as her desk phone's calls make it), told to her clients.</summary>
    private void Telephony(params TelephonyState[] states) => fixture.Server.Act(s =>
    {
        var alice = s.Account("u-alice");
        foreach (var state in states)
        {
            alice.TelephonyState = state;
            s.PublishPresence("u-alice", new PresenceEventResponse { TelephonyStateChanged = new() { UserId = alice.User.UserId, TelephonyState = state } });
        }
    });

    [Theory]
    [InlineData(PhoneAudioState.Ringing, OneHubTelephonyState.Active, true, BusyLightMode.BusyLightRinging)]
    [InlineData(PhoneAudioState.Connected, OneHubTelephonyState.Ringing, false, BusyLightMode.BusyLightRingingSilent)]
    [InlineData(PhoneAudioState.Idle, OneHubTelephonyState.Available, false, BusyLightMode.BusyLightFree)]
    [InlineData(PhoneAudioState.Idle, OneHubTelephonyState.Available, true, BusyLightMode.BusyLightDnd)]
    [InlineData(PhoneAudioState.Connected, OneHubTelephonyState.Active, true, BusyLightMode.BusyLightBusy)]
    [InlineData(PhoneAudioState.Idle, OneHubTelephonyState.QueuePause, true, BusyLightMode.BusyLightQueuePause)]
    [InlineData(PhoneAudioState.Idle, OneHubTelephonyState.Unavailable, true, BusyLightMode.BusyLightOff)]
    [InlineData(PhoneAudioState.Idle, OneHubTelephonyState.Unspecified, false, BusyLightMode.BusyLightOff)]
    public void PhoneRingingComesFirstThenOwnTelephonyStateAndDoNotDisturbOnlyWhileAvailable(
        PhoneAudioState audio, OneHubTelephonyState telephony, bool doNotDisturb, BusyLightMode expected) =>
        Assert.Equal(expected, BusyLightService.CombinedBusyLightState(audio, telephony, doNotDisturb));

    [Fact]
    public void RingingSoundsAreListed() => Assert.Equal(["Alarm", "Rooster"], Light.BusyLightRingingSounds);

    [Fact]
    public async Task RingingTestPlaysTheGivenSoundAndStopForcesTheLightOff()
    {
        await UseLightAsync();

        Light.StartRingingTest("Alarm", 4);
        await ShownAsync([.. LightOff, Call("Alert", RingingColor, null, BusylightSoundClip.Alarm, BusylightVolume.Max)]);

        // The test left the mode off already: only the force sends it again.
        Light.StopRingingTest();
        await ShownAsync([.. LightOff, Call("Alert", RingingColor, null, BusylightSoundClip.Alarm, BusylightVolume.Max), .. LightOff]);
    }
}
