/*
 * Keeps a client registered with a local Windows registry service over a TCP link, relays that
 * service's call commands to subclasses, and sends call-state events back.
 * RegisterAtRegistryServiceAsync makes sure the service is running and starts one timer. Each
 * timer tick enqueues RegisterClient or UpdateClient, depending on _isRegistered and the link.
 * RegisterClient reads the service's port from the registry, connects and sends the request; the
 * answer comes back through OnXmlResponseReceived, which sets _isRegistered and, on first success,
 * slows the timer to a 30 s keep-alive. A disconnect resets that state and restarts the 1 s/5 s
 * retry; ServiceUtils starts or continues the Windows service and waits for it.
 */
using System;
using System.ServiceProcess;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Xml;
using NLog;
using SolvaRia.TspClient.Model;
using SolvaRia.TspCommon;
using SolvaRia.TspCommon.Model;
using SolvaRia.Utils.Utils;

namespace SolvaRia.TspClient
{
    /// <summary>
    /// Subclasses implement the abstract On… handlers to act on commands from the registry service.
    /// This base class handles registration, keep-alive, reconnects and the XML wire format.
    /// </summary>
    public abstract class RegistryServiceTcpLink : TcpLink
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// A single instance, changed in place (flags, TcpPort) and re-encoded for every
        /// RegisterClient, UpdateClient and UnregisterClient message.
        /// </summary>
        private readonly RegistrationRequest _registrationRequest;
        /// <summary>
        /// Port of the registry service, read from the registry. Every SendRequest and SendEvent
        /// targets it; it is 0 before the first connect and after a disconnect.
        /// </summary>
        private int _remotePort;
        /// <summary>
        /// The same timer drives both phases: re-registration at 1 s then every 5 s, and keep-alive
        /// every 30 s. Its callback decides from _isRegistered what to enqueue.
        /// </summary>
        private readonly Timer _timer;
        private string _tapiLineName = string.Empty;
        /// <summary>
        /// Set only after the service is confirmed running and cleared by
        /// UnRegisterAtRegistryService. Timer ticks and RegisterClient do nothing while it is
        /// false, so a tick that is already in flight after unregistering does not re-register.
        /// </summary>
        private bool _enableRegistration;
        /// <summary>
        /// True after a Registered or NoTapiLineFound response. Cleared on disconnect, on any other
        /// response state, and on unregister.
        /// </summary>
        private bool _isRegistered;
        /// <summary>
        /// Taken from the latest RegistrationResponse and stamped into every CallState and
        /// CallRemoved event; it is 0 until the first response.
        /// </summary>
        private int _permanentLineId;
        /// <summary>
        /// Latches once the service cannot be started. Every later RegisterAtRegistryServiceAsync
        /// call on this object then returns at once.
        /// </summary>
        private bool _registryServiceUnavailable;

        /// <summary>
        /// Called from OnXmlRequestReceived only after the required attributes were found
        /// non-empty. requestedClientCallId is optional and may arrive as "".
        /// </summary>
        protected abstract void OnPlaceCall(string phoneNumber, string requestedClientCallId);
        protected abstract void OnAcceptCall(string clientCallId);
        protected abstract void OnHoldCall(string clientCallId);
        protected abstract void OnResumeCall(string clientCallId);
        protected abstract void OnTransferCall(string clientCallId, string clientCallIdOnHold);
        protected abstract void OnForwardCall(string clientCallId, string phoneNumber);
        protected abstract void OnAttendedTransferCall(string clientCallId, string phoneNumber);
        protected abstract void OnPlayDtmf(string clientCallId, string digits);
        protected abstract void OnHangupCall(string clientCallId);

        protected RegistryServiceTcpLink(string appId, string appName) : base(Encoding.Default)
        {
            // Due time and period of -1 leave the timer disabled until registration is requested.
            _timer = new Timer(OnRegistrationKeepAliveTimer, null, -1, -1);

            // The Windows user name is captured once here. TcpPort and the connection flags are
            // filled in later.
            _registrationRequest = new RegistrationRequest
                { AppId = appId, AppName = appName, WindowsUserName = Environment.UserName};
        }

        /// <summary>
        /// Can wait up to 50 s for the service to reach Running. The first registration attempt is
        /// not made in this call; the timer fires it about 1 s later.
        /// </summary>
        internal async Task RegisterAtRegistryServiceAsync(bool clientConnected, bool sipConnected)
        {
            if (_registryServiceUnavailable)
                return;

            _registrationRequest.ClientConnected = clientConnected;
            _registrationRequest.SipConnected = sipConnected;

            // False when the service is missing, in a state it does not start from, or not Running
            // within 50000 ms.
            if (!await ServiceUtils.StartServiceAsync("SolvaRia.TspRegistrySrv", 50000))
            {
                _logger.Info("SolvaRia.TspRegistrySrv service not running. TAPI not supported.");
                _registryServiceUnavailable = true;
                return;
            }

            _enableRegistration = true;
            StartReRegistrationTimer();
        }

        private void StartReRegistrationTimer()
        {
            // First tick after 1000 ms, then every 5000 ms, until a successful response switches
            // to the keep-alive period.
            _timer.Change(1000, 5000);
        }

        private void StartKeepAliveTimer()
        {
            _timer.Change(30000, 30000);
        }

        private void StopTimer()
        {
            // -1 for both due time and period disables the timer.
            _timer.Change(-1, -1);
        }

        internal void UnRegisterAtRegistryService()
        {
            _logger.Info("");

            // Flags are cleared before the enqueue, so the final UnregisterClient message reports
            // clientConnected and sipConnected as False. Stopping the timer and disabling
            // registration keep later ticks from registering again.
            _enableRegistration = false;
            _registrationRequest.ClientConnected = false;
            _registrationRequest.SipConnected = false;

            StopTimer();

            // UnregisterClient sends nothing unless currently registered.
            Enqueue(UnregisterClient);
        }

        internal void SetLogLevel(int logLevel)
        {
            // Goes to whatever _remotePort holds at the moment.
            SendRequest(EncodeLogLevel(logLevel), _remotePort);
        }

        private void OnRegistrationKeepAliveTimer(object? sender)
        {
            if (!_enableRegistration)
                return;

            // Registered with a live link: send UpdateClient as the keep-alive. Registered but
            // disconnected, or not registered at all: run the full RegisterClient again.
            if (_isRegistered)
                if (IsConnected())
                    Enqueue(UpdateClient);
                else
                    Enqueue(RegisterClient);
            else
                Enqueue(RegisterClient);
        }

        /// <summary>
        /// Three gates must pass: the registry running state must equal 1, the registry port must
        /// be non-zero, and ConnectAsync must return non-zero. Any failure returns silently and the
        /// next timer tick retries. _isRegistered is not set here; it waits for the
        /// RegistrationResponse.
        /// </summary>
        private async Task RegisterClient()
        {
            if (!_enableRegistration)
                return;

            if (RegistryUtils.GetRunningStateFromRegistry() != 1)
                return;

            var remotePort = RegistryUtils.GetTcpPortFromRegistry();
            if (remotePort == 0)
                return;                 // Tsp registry service not running

            // The non-zero result is sent to the service as the tcpPort attribute of the request.
            var tcpPort = await ConnectAsync(remotePort);
            if (tcpPort == 0)
                return;

            _registrationRequest.TcpPort = tcpPort;
            // _remotePort is assigned only after a successful connect.
            _remotePort = remotePort;

            _logger.Info($"Register at registry service as user {_registrationRequest.WindowsUserName} with port {_registrationRequest.TcpPort}");

            SendRequest(EncodeRegistrationRequest("RegisterClient", _registrationRequest), _remotePort);
        }

        /// <summary>
        /// Re-sends the current request under the element name "UpdateClient", carrying the latest
        /// flags. SendRequest runs on the thread pool.
        /// </summary>
        private async Task UpdateClient()
        {
            await Task.Run(() =>
            {
                SendRequest(EncodeRegistrationRequest("UpdateClient", _registrationRequest), _remotePort);
            });
        }

        private async Task UnregisterClient()
        {
            // Makes repeated unregistering harmless: a second call, or a call made before
            // registering, sends nothing. The flag is cleared before the send.
            if (!_isRegistered) 
                return;

            _isRegistered = false;

            await Task.Run(() =>
            {
                SendRequest(EncodeRegistrationRequest("UnregisterClient", _registrationRequest), _remotePort);
            });
        }

        protected override void OnPeerConnected(int remotePort)
        {
        }

        protected override void OnPeerDisconnected(int remotePort)
        {
            _logger.Debug($"{remotePort}");

            // Clears the registration. If registration is still enabled, the timer goes back to
            // the 1 s/5 s retry, and the not-registered path of the timer callback reconnects.
            _isRegistered = false;
            _remotePort = 0;
            if (!_enableRegistration) 
                return;

            StartReRegistrationTimer();
        }

        /// <summary>
        /// Requests without attributes and unknown element names are ignored. Each case reads its
        /// attributes with "" as default; a missing or empty required attribute drops the request
        /// silently. Exceptions thrown by the handlers are logged, not propagated.
        /// </summary>
        protected override void OnXmlRequestReceived(XmlNode requestContent, int remotePort, int requestId)
        {
            if (requestContent.Attributes == null)
                return;

            _logger.Trace($"{requestContent.OuterXml} from {remotePort}");

            try
            {
                switch (requestContent.Name)
                {
                    case "placeCall":
                        var phoneNumber = requestContent.Attributes["phoneNumber"]?.Value ?? "";
                        var requestedCallId = requestContent.Attributes["requestedClientCallId"]?.Value ?? "";
                        if (string.IsNullOrEmpty(phoneNumber))
                            return;
                        OnPlaceCall(phoneNumber, requestedCallId);
                        break;
                    case "acceptCall":
                        var clientCallId = requestContent.Attributes["clientCallId"]?.Value ?? "";
                        if (string.IsNullOrEmpty(clientCallId))
                            return;
                        OnAcceptCall(clientCallId);
                        break;
                    case "holdCall":
                        clientCallId = requestContent.Attributes["clientCallId"]?.Value ?? "";
                        if (string.IsNullOrEmpty(clientCallId))
                            return;
                        OnHoldCall(clientCallId);
                        break;
                    case "resumeCall":
                        clientCallId = requestContent.Attributes["clientCallId"]?.Value ?? "";
                        if (string.IsNullOrEmpty(clientCallId))
                            return;
                        OnResumeCall(clientCallId);
                        break;
                    case "transferCall":
                        clientCallId = requestContent.Attributes["clientCallId"]?.Value ?? "";
                        // The on-hold call id comes from the attribute named clientCallOnHoldId.
                        var clientCallIdOnHold = requestContent.Attributes["clientCallOnHoldId"]?.Value ?? "";
                        if (string.IsNullOrEmpty(clientCallId))
                            return;
                        if (string.IsNullOrEmpty(clientCallIdOnHold))
                            return;
                        OnTransferCall(clientCallId, clientCallIdOnHold);
                        break;
                    case "forwardCall":
                        clientCallId = requestContent.Attributes["clientCallId"]?.Value ?? "";
                        phoneNumber = requestContent.Attributes["phoneNumber"]?.Value ?? "";
                        if (string.IsNullOrEmpty(clientCallId))
                            return;
                        if (string.IsNullOrEmpty(phoneNumber))
                            return;
                        OnForwardCall(clientCallId, phoneNumber);
                        break;
                    case "attendedTransferCall":
                        clientCallId = requestContent.Attributes["clientCallId"]?.Value ?? "";
                        phoneNumber = requestContent.Attributes["phoneNumber"]?.Value ?? "";
                        if (string.IsNullOrEmpty(clientCallId))
                            return;
                        if (string.IsNullOrEmpty(phoneNumber))
                            return;
                        OnAttendedTransferCall(clientCallId, phoneNumber);
                        break;
                    case "playDtmf":
                        clientCallId = requestContent.Attributes["clientCallId"]?.Value ?? "";
                        var digits = requestContent.Attributes["digits"]?.Value ?? "";
                        if (string.IsNullOrEmpty(clientCallId))
                            return;
                        if (string.IsNullOrEmpty(digits))
                            return;
                        OnPlayDtmf(clientCallId, digits);
                        break;
                    case "hangupCall":
                        clientCallId = requestContent.Attributes["clientCallId"]?.Value ?? "";
                        if (string.IsNullOrEmpty(clientCallId))
                            return;
                        OnHangupCall(clientCallId);
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        protected override void OnXmlResponseReceived(XmlNode responseContent, int remotePort, int requestId)
        {
            _logger.Trace($"{responseContent.OuterXml} from {remotePort}");

            // Only RegistrationResponse is acted on; any other response is logged and dropped.
            if (responseContent.Name != "RegistrationResponse")
                return;

            var registrationResponse = RegistrationResponse.ParseRegistrationResponse(responseContent);
            _tapiLineName = registrationResponse.TapiLineName;
            _permanentLineId = registrationResponse.PermanentLineId;
            // NoTapiLineFound counts as registered as well. Any other state clears _isRegistered
            // and leaves the timer period unchanged. If the 30 s keep-alive was running, the next
            // RegisterClient therefore comes up to 30 s later.
            if (registrationResponse.RegistrationState == RegistrationState.Registered ||
                registrationResponse.RegistrationState == RegistrationState.NoTapiLineFound)
            {
                // The keep-alive timer starts only on the transition to registered. Calling Change
                // again on every UpdateClient response would keep restarting the 30 s countdown.
                if (!_isRegistered) // First registration
                {
                    StartKeepAliveTimer();
                    _logger.Info($"Registered at registry service with remote port {remotePort}");
                }

                _isRegistered = true;
            }
            else
            {
                _isRegistered = false;
            }
        }

        protected override void OnXmlEventReceived(XmlNode eventContent, int remotePort, int eventId)
        {
        }

        /// <summary>
        /// Failures are logged rather than thrown, so the caller's call handling is not
        /// interrupted.
        /// </summary>
        internal void SetCallState(ClientCall clientCall)
        {
            try
            {
                _logger.Info($"{clientCall.ClientCallId}, {clientCall.ClientCallState}");
                SendEvent(EncodeCallState(clientCall, _permanentLineId), _remotePort);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        internal void RemoveCall(string clientCallId)
        {
            try
            {
                _logger.Info(clientCallId ?? "");
                SendEvent(EncodeCallRemoved(_permanentLineId, clientCallId), _remotePort);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Builds a detached &lt;SetLogLevel logLevel="n"/&gt; element owned by a fresh
        /// XmlDocument.
        /// </summary>
        public static XmlNode EncodeLogLevel(int logLevel)
        {
            var xmlDoc = new XmlDocument();
            var xmlParent = xmlDoc.CreateNode(XmlNodeType.Element, "SetLogLevel", default);
            AddXmlNodeAttribute(xmlParent, "logLevel", logLevel.ToString());
            return xmlParent;
        }

        /// <summary>
        /// Produces a CallState element with Self, Peer and Forwarder children. For example,
        /// Connected with forward type Busy gives callState="Connected" and forwardType="CFB".
        /// Booleans are written through bool.ToString as "True" or "False".
        /// </summary>
        public static XmlNode EncodeCallState(ClientCall clientCall, int permanentLineId)
        {
            var xmlDoc = new XmlDocument();

            var xmlCallState = xmlDoc.CreateNode(XmlNodeType.Element, "CallState", default);
            AddXmlNodeAttribute(xmlCallState, "permanentLineId", permanentLineId.ToString());
            AddXmlNodeAttribute(xmlCallState, "callState", ToXmlCallState(clientCall.ClientCallState));
            AddXmlNodeAttribute(xmlCallState, "clientCallId", clientCall.ClientCallId);
            AddXmlNodeAttribute(xmlCallState, "isCaller", clientCall.IsCaller.ToString());
            AddXmlNodeAttribute(xmlCallState, "callReason", clientCall.CallReason.ToString());

            var xmlSelf = xmlDoc.CreateNode(XmlNodeType.Element, "Self", default);
            xmlCallState.AppendChild(xmlSelf);
            AddXmlNodeAttribute(xmlSelf, "phoneNumber", clientCall.OwnNumber);
            AddXmlNodeAttribute(xmlSelf, "name", clientCall.OwnName);

            var xmlPeer = xmlDoc.CreateNode(XmlNodeType.Element, "Peer", default);
            xmlCallState.AppendChild(xmlPeer);
            AddXmlNodeAttribute(xmlPeer, "phoneNumber", clientCall.PeerNumber);
            AddXmlNodeAttribute(xmlPeer, "name", clientCall.PeerName);

            var xmlForwarder = xmlDoc.CreateNode(XmlNodeType.Element, "Forwarder", default);
            xmlCallState.AppendChild(xmlForwarder);
            AddXmlNodeAttribute(xmlForwarder, "phoneNumber", clientCall.ForwarderNumber);
            AddXmlNodeAttribute(xmlForwarder, "name", clientCall.ForwarderName);
            AddXmlNodeAttribute(xmlForwarder, "forwardType", ToXmlForwardType(clientCall.ForwardType));

            return xmlCallState;
        }

        public static XmlNode EncodeCallRemoved(int permanentLineId, string clientCallId)
        {
            var xmlDoc = new XmlDocument();
            var xmlParent = xmlDoc.CreateNode(XmlNodeType.Element, "CallRemoved", default);
            AddXmlNodeAttribute(xmlParent, "permanentLineId", permanentLineId.ToString());
            AddXmlNodeAttribute(xmlParent, "clientCallId", clientCallId);
            return xmlParent;
        }

        /// <summary>
        /// elementName chooses the message (RegisterClient, UpdateClient or UnregisterClient); all
        /// three carry the same attribute set.
        /// </summary>
        public static XmlNode EncodeRegistrationRequest(string elementName, RegistrationRequest registrationRequest)
        {
            var xmlDoc = new XmlDocument();
            var xmlParent = xmlDoc.CreateNode(XmlNodeType.Element, elementName, default);
            AddXmlNodeAttribute(xmlParent, "appId", registrationRequest.AppId);
            AddXmlNodeAttribute(xmlParent, "appName", registrationRequest.AppName);
            AddXmlNodeAttribute(xmlParent, "windowsUserName", registrationRequest.WindowsUserName);
            AddXmlNodeAttribute(xmlParent, "tcpPort", registrationRequest.TcpPort.ToString());
            AddXmlNodeAttribute(xmlParent, "clientConnected", registrationRequest.ClientConnected.ToString());
            AddXmlNodeAttribute(xmlParent, "sipConnected", registrationRequest.SipConnected.ToString());
            return xmlParent;
        }


        /// <summary>
        /// Maps states to wire names. A numeric value outside the declared members maps to
        /// "unknown".
        /// </summary>
        public static string ToXmlCallState(ClientCallState callState)
        {
            switch (callState)
            {
                case ClientCallState.CallStateNone:
                    return "None";
                case ClientCallState.CallStateIncoming:
                    return "Incoming";
                case ClientCallState.CallStateOutgoing:
                    return "Outgoing";
                case ClientCallState.CallStateRinging:
                    return "Ringing";
                case ClientCallState.CallStateRingBack:
                    return "Ringback";
                case ClientCallState.CallStateConnected:
                    return "Connected";
                case ClientCallState.CallStateParked:
                    return "Parked";
                case ClientCallState.CallStateConferenceActive:
                    return "ConferenceActive";
                case ClientCallState.CallStateConsult:
                    return "Consult";
                case ClientCallState.CallStateConferenceConsult:
                    return "ConferenceConsult";
                case ClientCallState.CallStateConferenceInactive:
                    return "ConferenceInactive";
                case ClientCallState.CallStateHangup:
                    return "Hangup";
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// For example, Timeout maps to "CFNR" and BlindTransferTimeout to "BL_BACK"; values
        /// outside the enum map to "unknown".
        /// </summary>
        public static string ToXmlForwardType(CallForwardType forwardType)
        {
            switch (forwardType)
            {
                case CallForwardType.None:
                    return "NONE";
                case CallForwardType.Interactive:
                    return "CFI";
                case CallForwardType.Unconditionally:
                    return "CFU";
                case CallForwardType.Busy:
                    return "CFB";
                case CallForwardType.Timeout:
                    return "CFNR";
                case CallForwardType.Pickup:
                    return "PICKUP";
                case CallForwardType.BlindTransfer:
                    return "BLINDTRANSFER";
                case CallForwardType.Transfer:
                    return "TRANSFER";
                case CallForwardType.BlindTransferTimeout:
                    return "BL_BACK";
                default:
                    return "unknown";
            }
        }
    }

    internal static class ServiceUtils
    {
        private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

        /// <summary>
        /// Already Running returns true at once. Stopped is started, Paused is continued, and the
        /// start and continue pending states just wait. Any other status returns false without
        /// waiting.
        /// </summary>
        internal static async Task<bool> StartServiceAsync(string serviceName, int timeoutMilliseconds)
        {
            // Set inside the lambda, because the Task.Run delegate returns no value.
            var isServiceRunning = false;

            await Task.Run(() =>
            {
                try
                {
                    using var sc = new ServiceController(serviceName);

                    var timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                    var status =sc.Status;
                    Logger.Trace($"Status: {status}");
                    switch (status)
                    {
                        case ServiceControllerStatus.Running:
                            isServiceRunning = true;
                            return;
                        case ServiceControllerStatus.Stopped:
                            Logger.Info("Start registry service");
                            sc.Start();
                            break;
                        case ServiceControllerStatus.Paused:
                            Logger.Info("Continue registry service");
                            sc.Continue();
                            break;
                        case ServiceControllerStatus.StartPending:
                        case ServiceControllerStatus.ContinuePending:
                            Logger.Info("Start / continue of registry service pending");
                            break;
                        default:
                            return;
                    }

                    // On timeout, WaitForStatus throws System.ServiceProcess.TimeoutException. The
                    // general handler logs it and the method returns false.
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    status = sc.Status;
                    Logger.Info($"Status: {status}");
                    isServiceRunning = status == ServiceControllerStatus.Running;
                }
                catch (ArgumentException)
                {
                    Logger.Info($"Service {serviceName} not found.");
                }
                catch (InvalidOperationException e)
                {
                    Logger.Info($"Service {serviceName} not found. {e.Message}");
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            });

            return isServiceRunning;
        }
    }
}
