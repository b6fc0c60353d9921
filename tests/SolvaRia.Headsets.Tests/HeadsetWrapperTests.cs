/*
 * Runs HeadsetWrapper over simulated headset SDKs and checks both directions: call and
 * do-not-disturb states reaching the devices, and device presses coming back as HeadsetAction
 * events. HeadsetTestBase builds the wrapper, waits until all four simulated headsets are listed
 * and records actions. Its Dispose clears do-not-disturb, goes idle and waits until every device
 * is idle, so the next test starts from the same state. Many changes reach the devices only after
 * a delay, so those assertions poll with Eventually instead of reading at once.
 */
using System.Diagnostics;
using EposSdk;
using JabraSDK;
using PolySdk;
using SolvaRia.Headsets.Headsets;
using YealinkUsbSDK;
using JabraDevice = JabraSDK.SimulatedDevice;
using YealinkDevice = YealinkUsbSDK.SimulatedDevice;
using YealinkDeviceService = YealinkUsbSDK.DeviceService;

// The stand-ins' simulated devices are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolvaRia.Headsets.Tests;

/// <summary>
/// Starts HeadsetWrapper as 004's HeadsetService does (every SDK; the HID handset search finds nothing off Windows)
/// on the stand-ins, records its HeadsetAction events, and leaves every simulated headset idle again afterwards.
/// </summary>
public abstract class HeadsetTestBase : IDisposable
{
    protected readonly HeadsetWrapper Headsets;
    /// <summary>
    /// Each entry holds action, call id and digits. The list is locked both in the handler and in
    /// Actions, since the handler need not run on the test thread.
    /// </summary>
    private readonly List<(HeadsetAction, int, string)> _actions = [];

    protected HeadsetTestBase()
    {
        Headsets = new HeadsetWrapper("CYTEREN", "Cyteren UCC");
        Headsets.HeadsetAction += (action, pjCallId, digits) =>
        {
            lock (_actions) _actions.Add((action, pjCallId, digits));
        };
        // Four means one headset per SDK.
        Eventually(() => Headsets.GetConnectedHeadsets().Count() == 4);
    }

    protected static JabraDevice Jabra => SimulatedNativeProvider.Instance.Devices[0];
    protected static YealinkDevice Yealink => (YealinkDevice)YealinkDeviceService.Devices[0];
    protected static SimulatedHeadset Epos => EposConnection.Devices[0];
    protected static PolyDevice Poly => PolySession.Devices[0];

    /// <summary>
    /// Polls every 10 ms and fails the test once 10 seconds pass with the condition still false.
    /// </summary>
    protected static void Eventually(Func<bool> condition)
    {
        var stopwatch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(10), "condition not met in time");
            Thread.Sleep(10);
        }
    }

    /// <summary>Waits for the given actions and returns all recorded so far.</summary>
    protected List<(HeadsetAction, int, string)> Actions(int count)
    {
        // Returns a copy, which may hold more than count entries if further actions have already
        // arrived.
        Eventually(() => { lock (_actions) return _actions.Count >= count; });
        lock (_actions) return [.. _actions];
    }

    protected static bool IsIdle() =>
        Jabra is { IsRinging: false, IsOffHook: false, IsBusylightOn: false } &&
        Yealink is { IsRinging: false, IsOffHook: false, Busylight: UsbBusylight.CloseStatus } &&
        !Epos.IsBusylightOn && !Poly.IsBusylightOn;

    public void Dispose()
    {
        // Do-not-disturb is cleared before going idle, because a pending do-not-disturb lights the
        // busy lights on idle and IsIdle could then never hold.
        Headsets.SetDnD(false);
        Headsets.SetIdle();
        Eventually(IsIdle);
        Headsets.Dispose();
    }
}

public class HeadsetWrapperTests : HeadsetTestBase
{
    [Fact]
    public void ListsTheHeadsetsOfEveryStartedSdk()
    {
        var headsets = Headsets.GetConnectedHeadsets().Select(headset => (headset.ManufacturerName, headset.ProductName));

        Assert.Equal(
            [("EPOS", "EPOS Simulated Headset"), ("Jabra", "Jabra Simulated Headset"), ("Poly", "Poly Simulated Headset"), ("Yealink", "Yealink Simulated Headset")],
            headsets.Order());
    }

    [Fact]
    public void AnSdkSwitchedOffStopsWhileTheOthersGoOn()
    {
        // Flags that are not set keep their defaults. The empty SupportedHeadsets used afterwards
        // turns every SDK back on, which later tests rely on.
        Headsets.SetSupportedHeadsets(new SupportedHeadsets { EnableEpos = false, EnableYealink = false });
        Headsets.SetRinging(1);

        Eventually(() => Jabra.IsRinging && Poly.IsRinging);
        Assert.Equal(["Jabra", "Poly"], Headsets.GetConnectedHeadsets().Select(headset => headset.ManufacturerName).Order());
        Assert.False(Epos.IsRinging);
        Assert.False(Yealink.IsRinging);

        Headsets.SetSupportedHeadsets(new SupportedHeadsets());
        Eventually(() => Headsets.GetConnectedHeadsets().Count() == 4);
    }

    [Fact]
    public void SwitchingJabraOffReleasesTheHeadsetLock()
    {
        Headsets.SetDnD(true);
        Eventually(() => Jabra.IsBusylightOn);
        Assert.True(Jabra.IsLocked);

        Headsets.SetSupportedHeadsets(new SupportedHeadsets { EnableJabra = false });
        // Asserted without waiting, so the lock must be released as the setting changes.
        Assert.False(Jabra.IsLocked);

        Headsets.SetSupportedHeadsets(new SupportedHeadsets());
        Eventually(() => Headsets.GetConnectedHeadsets().Count() == 4);
    }

    [Fact]
    public void CallStateReachesEveryHeadset()
    {
        // The arguments are call id, number and name; Jabra rings without going off hook.
        Headsets.SetRinging(3, "0301234", "Ann");
        Eventually(() => Jabra.IsRinging && Yealink.IsRinging);
        Assert.False(Jabra.IsOffHook);
        Assert.Equal(("Ann", "0301234"), (Yealink.TalkContact?.Name, Yealink.TalkContact?.Number));
        Assert.True(Epos.IsRinging);
        Assert.Equal((true, "0301234", "Ann"), (Poly.IsRinging, Poly.CallerNumber, Poly.CallerName));

        Headsets.SetConnected(3, "0301234", "Ann");
        Eventually(() => Jabra is { IsOffHook: true, IsRinging: false } && Yealink is { IsOffHook: true, IsRinging: false });
        Assert.True(Epos.IsOffHook);
        Assert.True(Poly.IsOffHook);

        Headsets.SetIdle();
        Eventually(IsIdle);
    }

    [Fact]
    public void DoNotDisturbLightsTheBusyLights()
    {
        Headsets.SetDnD(true);
        Eventually(() => Jabra.IsBusylightOn && Yealink.Busylight == UsbBusylight.Busy);

        Headsets.SetDnD(false);
        Eventually(() => !Jabra.IsBusylightOn && Yealink.Busylight == UsbBusylight.CloseStatus);
    }

    [Fact]
    public void SoftPhoneReadinessReachesJabraAndYealink()
    {
        Headsets.SetSoftPhoneReady(true);
        Eventually(() => SimulatedNativeProvider.Instance.IsSoftphoneReady && IntegrationService.IsSoftphoneReady);

        Headsets.SetSoftPhoneReady(false);
        Eventually(() => !SimulatedNativeProvider.Instance.IsSoftphoneReady && !IntegrationService.IsSoftphoneReady);
    }

    [Fact]
    public void DeviceButtonsBecomeHeadsetActions()
    {
        Headsets.SetRinging(9);
        Eventually(() => Jabra.IsRinging);
        Jabra.Press(ButtonId.OffHook);
        // Waiting for each action before the next press keeps the recorded order fixed across
        // different devices.
        Actions(1);
        Epos.Press(HeadsetButton.Reject);

        Headsets.SetConnected(9);
        Eventually(() => Yealink.IsOffHook);
        Poly.PressKey('7');
        Yealink.Press(HidInputDef.Hook, false);
        // Key 7 on Poly becomes DTMF for call 9, and releasing the Yealink hook ends the call.
        Actions(4);

        Headsets.SetIdle();
        Eventually(IsIdle);
        Yealink.Press(HidInputDef.Redial);
        // With no call in progress, Redial and a dialled number carry -1 as the call id.
        Actions(5);
        Poly.Dial("0301");

        Assert.Equal(
            [(HeadsetAction.AnswerCall, 9, ""), (HeadsetAction.RejectCall, 9, ""), (HeadsetAction.DialDtmf, 9, "7"),
             (HeadsetAction.EndCall, 9, ""), (HeadsetAction.Redial, -1, ""), (HeadsetAction.DialNumber, -1, "0301")],
            Actions(6));
    }
}

/// <summary>The rules by which the wrappers turn presses into actions and states into device commands.</summary>
public class ButtonRuleTests : HeadsetTestBase
{
    [Fact]
    public void KeysTypedOnHookAreDialledOffHookAndClearEmptiesThem()
    {
        Jabra.Press(ButtonId.Key1);
        Jabra.Press(ButtonId.KeyClear);
        Jabra.Press(ButtonId.Key2);
        Jabra.Press(ButtonId.KeyStar);
        // Clear drops the 1, so going off hook dials what remains: "2*".
        Jabra.Press(ButtonId.OffHook);

        Assert.Equal([(HeadsetAction.DialNumber, -1, "2*")], Actions(1));
    }

    [Fact]
    public void KeysWhileRingingAreDroppedAndDropWhatWasTyped()
    {
        Jabra.Press(ButtonId.Key1);
        Headsets.SetRinging(2);
        Eventually(() => Jabra.IsRinging);
        Jabra.Press(ButtonId.Key2);
        Headsets.SetIdle();
        Eventually(IsIdle);
        Jabra.Press(ButtonId.Key3);
        Jabra.Press(ButtonId.OffHook);

        // The 1 typed before ringing and the 2 typed during it are both lost, so only the 3 typed
        // afterwards is dialled.
        Assert.Equal([(HeadsetAction.DialNumber, -1, "3")], Actions(1));
    }

    [Fact]
    public void KeysDuringACallAreSentOneByOneAsDtmf()
    {
        Headsets.SetConnected(4);
        // During a call, keys are not collected; each press is sent at once with call id 4.
        Eventually(() => Yealink.IsOffHook);
        Yealink.Press(HidInputDef.Dial1);
        Yealink.Press(HidInputDef.Pound);

        Assert.Equal([(HeadsetAction.DialDtmf, 4, "1"), (HeadsetAction.DialDtmf, 4, "#")], Actions(2));
    }

    [Fact]
    public void OffHookWhileRingingAnswersAndIsAcknowledgedButOnHookWhileRingingAsksNothing()
    {
        Headsets.SetRinging(6);
        Eventually(() => Jabra.IsRinging);
        Jabra.Press(ButtonId.OffHook);
        Eventually(() => Jabra.IsOffHook);
        // Going back on hook here produces no action, so the next one recorded is the Redial.
        Jabra.Press(ButtonId.OffHook, false);
        Jabra.Press(ButtonId.Redial);

        Assert.Equal([(HeadsetAction.AnswerCall, 6, ""), (HeadsetAction.Redial, -1, "")], Actions(2));
    }

    [Fact]
    public void GoingOffHookUnmutesAMutedHeadset()
    {
        Jabra.Press(ButtonId.Mute);
        // Muted while on hook with no call; connecting must clear the mute.
        Assert.True(Jabra.IsMuted);

        Headsets.SetConnected(3);
        Eventually(() => Jabra is { IsOffHook: true, IsMuted: false });
    }

    [Fact]
    public void DoNotDisturbSetDuringACallWaitsForIdle()
    {
        Headsets.SetRinging(5, "0301", "Ann");
        // Set while ringing, so the caller details stay on Poly and the busy lights stay off
        // through the call.
        Headsets.SetDnD(true);
        Assert.Equal("Ann", Poly.CallerName);
        Headsets.SetConnected(5);
        Eventually(() => Jabra.IsOffHook && Yealink.IsOffHook);
        Assert.False(Jabra.IsBusylightOn);
        Assert.Equal(UsbBusylight.CloseStatus, Yealink.Busylight);

        Headsets.SetIdle();
        // Only going idle turns on the deferred busy lights.
        Eventually(() => Jabra.IsBusylightOn && Yealink.Busylight == UsbBusylight.Busy);
    }

    [Fact]
    public void RejectAndHookFitTheCallStateAndCarryTheLastCallId()
    {
        Headsets.SetConnected(8);
        Poly.Press(PolyButton.Reject);
        Poly.Press(PolyButton.Hook);
        Headsets.SetIdle();
        Eventually(IsIdle);
        Yealink.Press(HidInputDef.Reject);

        // Reject during a connected call ends call 8 and the following Hook press records nothing.
        // Reject while idle then rejects with id 0.
        Assert.Equal([(HeadsetAction.EndCall, 8, ""), (HeadsetAction.RejectCall, 0, "")], Actions(2));
    }

    [Fact]
    public void OnlyAttachedJabraHeadsetsAreListed()
    {
        // A device on the Jabra SDK with a different vendor id must stay unlisted, while the
        // second Yealink device must appear.
        var other = new JabraDevice(2, "Other Vendor Headset", vendorId: 0x1234);
        var second = new YealinkDevice(2, 0x0104, "Yealink Second Headset");
        SimulatedNativeProvider.Instance.Attach(other);
        YealinkDeviceService.Attach(second);
        try
        {
            Eventually(() => Headsets.GetConnectedHeadsets().Any(headset => headset.ProductName == second.Name));
            Assert.DoesNotContain(Headsets.GetConnectedHeadsets(), headset => headset.ProductName == other.Name);
        }
        finally
        {
            SimulatedNativeProvider.Instance.Detach(other);
            YealinkDeviceService.Detach(second);
        }

        // Waits until both extra devices are gone again, so later tests see four headsets.
        Eventually(() => Headsets.GetConnectedHeadsets().Count() == 4);
    }
}
