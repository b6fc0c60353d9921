using System.Reflection;
using System.Threading.Channels;
using System.Xml;

namespace SolvaRia.TspClient.Tests;

/// <summary>The application side: records the commands its handlers get and the responses it handled.</summary>
internal sealed class TestTspClient() : TspClientApi(TestTspClient.AppId, "CYTEREN")
{
    public const string AppId = "6C098B3E-AEA0-470F-81C5-9FBC53AD0FB0";

    public readonly Channel<string> Commands = Channel.CreateUnbounded<string>();
    public readonly Channel<string> Responses = Channel.CreateUnbounded<string>();

    /// <summary>
    /// RegisterAsync starts the Windows service SolvaRia.TspRegistrySrv first, which gives up here; what it does once
    /// the service runs is done here by name: enable registration and start the registration timer.
    /// </summary>
    public async Task StartRegistrationAsync(bool clientConnected, bool sipConnected)
    {
        await RegisterAsync(clientConnected, sipConnected);
        typeof(RegistryServiceTcpLink).GetField("_enableRegistration", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(this, true);
        Invoke("StartReRegistrationTimer");
    }

    /// <summary>What the registration timer does when it fires.</summary>
    public void Tick() => Invoke("OnRegistrationKeepAliveTimer", [null]);

    private void Invoke(string method, object?[]? arguments = null) =>
        typeof(RegistryServiceTcpLink).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(this, arguments);

    protected override void OnXmlResponseReceived(XmlNode responseContent, int remotePort, int requestId)
    {
        base.OnXmlResponseReceived(responseContent, remotePort, requestId);
        Responses.Writer.TryWrite(responseContent.Attributes!["registrationState"]!.Value);
    }

    private void Record(params string[] values) => Commands.Writer.TryWrite(string.Join(" ", values));

    protected override void OnPlaceCall(string phoneNumber, string requestedClientCallId) => Record("place", phoneNumber, requestedClientCallId);
    protected override void OnAcceptCall(string clientCallId) => Record("accept", clientCallId);
    protected override void OnHoldCall(string clientCallId) => Record("hold", clientCallId);
    protected override void OnResumeCall(string clientCallId) => Record("resume", clientCallId);
    protected override void OnTransferCall(string clientCallId, string clientCallIdOnHold) => Record("transfer", clientCallId, clientCallIdOnHold);
    protected override void OnForwardCall(string clientCallId, string phoneNumber) => Record("forward", clientCallId, phoneNumber);
    protected override void OnAttendedTransferCall(string clientCallId, string phoneNumber) => Record("attendedTransfer", clientCallId, phoneNumber);
    protected override void OnPlayDtmf(string clientCallId, string digits) => Record("dtmf", clientCallId, digits);
    protected override void OnHangupCall(string clientCallId) => Record("hangup", clientCallId);
}
