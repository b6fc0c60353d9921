/*
 * Drives the soft phone's SIP service against a simulated SIP network, with a second user agent on
 * Bob's account as the far end. Bob's agents are created per test and kept in a list so Dispose
 * can free them. Calls are set up through CallFromBobAsync, which registers the hub's SIP device
 * first. Results are read from the service's streams, from Bob's user agent and from the
 * simulation's records of digits, audio and echo cancellation. Audio and noise settings are set
 * and checked directly, without a call.
 */
using System.Reactive.Linq;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.SIP;
using CYTEREN.Domain.Services.SIP.Models;
using CYTEREN.Domain.Services.SipDevice;
using SipAdaptorStandIn;
using SolvaRia.PjProject.Models;
using SolvaRia.PjProject.UserAgent;
using SolvaRia.PjProject.UserAgent.Interfaces;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;
using static SolvaRia.PjProject.Models.SipCall.SipCallState;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// The soft phone through SipService as DomainServices.Register wires it: its SIP account comes from the hub's SIP
/// device (alice-sip on the signed-in host), and the other phone on the simulated SIP network is bob's, made by 007.
/// </summary>
[Collection(DomainServicesCollection.Name)]
public sealed class SipServiceTests : IDisposable
{
    private readonly ISipService _sip = Get<ISipService>();
    private readonly string _host = Get<IAuthenticationService>().NetworkHost;
    /// <summary>
    /// Every user agent made for Bob goes here, so Dispose can free it even when an assertion fails
    /// partway through a test.
    /// </summary>
    private readonly List<ISipUserAgent> _phones = [];

    public void Dispose() => _phones.ForEach(phone => phone.Dispose());

    private string Bob => "bob-sip@" + _host;

    private ISipUserAgent BobsPhone()
    {
        // Bob's account lives on the same host as the soft phone, so both register with the same
        // simulated SIP network.
        var phone = SipUserAgent.CreateUserAgent(new SipAccountConfiguration { Host = _host, SipUserId = "bob-sip", SipPassword = "bob-sip-secret" }, true);
        _phones.Add(phone);
        return phone;
    }

    /// <summary>
    /// Registering the soft phone through the SIP device service must report the device id
    /// "SIP/alice-sip".
    /// </summary>
    private static async Task RegisterSoftPhoneAsync() =>
        Assert.Equal("SIP/alice-sip", await Get<IOneHubSipDeviceService>().RegisterSoftPhoneAsync());

    /// <summary>Bob calls the soft phone; its call as SipService reports it.</summary>
    private async Task<(ISipUserAgent Phone, SipCall Call)> CallFromBobAsync(string parameters = "")
    {
        await RegisterSoftPhoneAsync();
        var phone = BobsPhone();
        // MakeCall returning 0 means the call was started. The parameters are appended to the
        // dialed user.
        Assert.Equal(0, phone.MakeCall("alice-sip", parameters));
        // Connected is accepted as well as Ringing, because an auto-answered call can already be
        // connected when the event is seen.
        return (phone, await WaitForAsync(_sip.SipCallEvent, call => call is { CallState: Ringing or Connected, RemoteNumber: "bob-sip" }));
    }

    /// <summary>A call the server sets up: the soft phone answers it by itself (answer-after).</summary>
    private async Task<SipCall> ConnectedCallAsync()
    {
        // The Call-Info header with answer-after=0 marks a call the soft phone answers by itself,
        // without waiting.
        var (_, call) = await CallFromBobAsync($"?Call-Info=<sip:{_host}>;answer-after=0");
        return await WaitForAsync(_sip.SipCallEvent, sipCall => sipCall == call && call.CallState == Connected);
    }

    [Fact]
    public async Task SoftPhoneRegistersTheHubsSipAccountAndCleansUp()
    {
        await RegisterSoftPhoneAsync();
        // FirstAsync returns the registration state already reached, so the stream is expected to
        // give its latest value to a new subscriber.
        var registered = await _sip.SipRegistrationStateChanged.FirstAsync();
        Assert.True(_sip.HasSipUserAgent);
        // 200 is the SIP OK status from the registrar.
        Assert.Equal((true, 200), (registered.IsRegistered, registered.SipStatusCode));

        // Reregistering must produce a new state object, which shows that a fresh registration
        // took place.
        _sip.ReregisterAccount();
        var renewed = await _sip.SipRegistrationStateChanged.FirstAsync();
        Assert.NotSame(registered, renewed);
        Assert.True(renewed.IsRegistered);

        // CleanUpSip drops the user agent, and the stream's latest state then reports the account
        // as not registered.
        _sip.CleanUpSip();
        Assert.False(_sip.HasSipUserAgent);
        Assert.False((await _sip.SipRegistrationStateChanged.FirstAsync()).IsRegistered);
    }

    [Fact]
    public async Task IncomingCallIsAnsweredFollowedAndHungUp()
    {
        var (phone, call) = await CallFromBobAsync();
        Assert.Equal(Ringing, call.CallState);
        // Bob's side holds exactly one outgoing call, which the test watches to see the far end's
        // view.
        var outgoing = Assert.Single(phone.SipCalls);

        _sip.AnswerCall(call);
        await WaitForAsync(_sip.SipCallEvent, sipCall => sipCall == call && call.CallState == Connected);
        // Bob's call reads as connected as soon as the soft phone's call does.
        Assert.True(outgoing.IsConnected);

        _sip.HangupCall(call);
        await WaitForAsync(_sip.SipCallEvent, sipCall => sipCall == call && call.CallState == Disconnected);
        // Bob sees a remote hangup, and his call list empties.
        Assert.Equal(SipCallInfo.CallEndReasons.RemoteHangup, outgoing.CallEndReason);
        Assert.Empty(phone.SipCalls);
    }

    [Fact]
    public async Task RejectedCallIsBusyForTheCaller()
    {
        var (phone, call) = await CallFromBobAsync();
        var outgoing = Assert.Single(phone.SipCalls);

        // Hanging up with 486, SIP's Busy Here, ends the call so that Bob's side reports
        // RemoteBusy.
        _sip.HangupCall(call, 486);

        await WaitForAsync(_sip.SipCallEvent, sipCall => sipCall == call && call.CallState == Disconnected);
        Assert.Equal(SipCallInfo.CallEndReasons.RemoteBusy, outgoing.CallEndReason);
    }

    [Fact]
    public async Task CallSetUpByTheServerIsAnsweredAutomatically()
    {
        var call = await ConnectedCallAsync();

        Assert.True(call.IsConnected);
        // A call answered by answer-after is connected, but Answered stays false because no one
        // answered it by hand.
        Assert.False(call.Answered);
    }

    [Fact]
    public async Task DtmfDigitsReachTheFarEnd()
    {
        var call = await ConnectedCallAsync();

        _sip.DialDtmf(call, "12#");

        // The simulation records the digits Bob received, and they must be there when DialDtmf
        // returns.
        Assert.Equal("12#", SipSimulation.ReceivedDigits(Bob));
    }

    [Fact]
    public async Task MuteSilencesTheMicrophoneForTheFarEnd()
    {
        var call = await ConnectedCallAsync();
        var softPhone = "sip:alice-sip@" + _host;
        // Heard lists which addresses Bob's end receives audio from, keyed by SIP URI.
        Assert.Equal(new[] { softPhone }, SipSimulation.Heard(Bob).Keys);

        _sip.SetMute(call, true);
        Assert.True(call.IsMuted);
        Assert.Empty(SipSimulation.Heard(Bob));

        _sip.SetMute(call, false);
        Assert.Equal(new[] { softPhone }, SipSimulation.Heard(Bob).Keys);
    }

    [Fact]
    public void AudioDevicesAreChosenByNameAndDirection()
    {
        const string headset = "Headset (Stand-in USB Audio)", speakers = "Speakers (Stand-in Audio)", mapper = "Wave mapper communication";
        SipAudioSettings? settings = null;
        // Settings changes are raised synchronously, so the captured value can be asserted right
        // after each call.
        using var subscription = _sip.SipAudioSettingsChanged.Subscribe(changed => settings = changed);

        _sip.SetAudioDevices(headset, speakers, preferDefaultCommunicationDevice: false);
        // The SetAudioDevices arguments are the capture device first and the playback device
        // second. SipAudioSettings lists them the other way round.
        Assert.Equal((2, 1), (SipUserAgentBase.GetAudioCaptureDeviceId(), SipUserAgentBase.GetAudioPlaybackDeviceId()));
        Assert.Equal(new SipAudioSettings(speakers, headset, false), settings);

        // The speakers have no microphone: capture falls back to the default device.
        _sip.SetCaptureDevice(speakers);
        // -1 is the id the user agent reports when it uses the default device. The settings then
        // name the wave mapper for capture.
        Assert.Equal((-1, 1), (SipUserAgentBase.GetAudioCaptureDeviceId(), SipUserAgentBase.GetAudioPlaybackDeviceId()));
        Assert.Equal(new SipAudioSettings(speakers, mapper, false), settings);

        _sip.SetPreferDefaultCommunicationDevice(true);
        // Preferring the default communication device sets both directions to -1 and the mapper.
        Assert.Equal((-1, -1), (SipUserAgentBase.GetAudioCaptureDeviceId(), SipUserAgentBase.GetAudioPlaybackDeviceId()));
        Assert.Equal(new SipAudioSettings(mapper, mapper, true), settings);
        // The preference is switched off again because the SIP service is shared with the other
        // tests.
        _sip.SetPreferDefaultCommunicationDevice(false);
    }

    [Fact]
    public void NoiseFilteringSwitchesTheEchoCancellerAndFindsItsModel()
    {
        var model = Path.GetTempFileName();
        try
        {
            _sip.UseKiNoiseFiltering = true;
            // Turning noise filtering on switches the simulation's echo canceller to RnNoise.
            Assert.Equal((int)SipUserAgentBase.EchoCancellationType.RnNoise, SipSimulation.EchoCancellation);

            _sip.KiNoiseFilteringModel = model;
            Assert.Equal((model, model), (_sip.KiNoiseFilteringModel, SipSimulation.NoiseModelFile));
            // A path to a file that does not exist is rejected, and the earlier model stays.
            _sip.KiNoiseFilteringModel = "missing.model";
            Assert.Equal(model, _sip.KiNoiseFilteringModel);
            // An empty path selects denoise.model in the application's base directory.
            _sip.KiNoiseFilteringModel = string.Empty;
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "denoise.model"), _sip.KiNoiseFilteringModel);

            _sip.UseKiNoiseFiltering = false;
            Assert.Equal((int)SipUserAgentBase.EchoCancellationType.Speex, SipSimulation.EchoCancellation);
        }
        finally
        {
            File.Delete(model);
        }
    }
}
