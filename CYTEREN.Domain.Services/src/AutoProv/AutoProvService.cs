/*
 * Finds a provisioning server on the local network. For each active IPv4 interface that has a
 * gateway, it multicasts a SIP SUBSCRIBE carrying the interface's MAC address, then waits for a
 * NOTIFY that holds an http or https URL. It then downloads the XML at that URL and reads the
 * server name from it. DetectServerAsync runs these steps in order (socket, send, receive, URL,
 * download, parse) and tries one interface at a time until one yields a server name. The result is
 * published once on AutoProvInfoChanged, and nothing is returned directly.
 */
using Splat;
using System;
// ReSharper disable InconsistentNaming
using System.Collections.Generic;
using System.Linq;
using NLog;
using CYTEREN.Domain.Models.Various;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Xml;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.Domain.Services.AutoProv
{
    public class AutoProvService : IAutoProvService
    {
        /// <summary>
        /// Destination port for the multicast SUBSCRIBE; the local source port is left to the OS in
        /// CreateSocket.
        /// </summary>
        private const int AutoProvSipPort = 5060;
        private const string AutoProvSipMulticastAddress = "224.0.1.75";

        /// <summary>
        /// SendMessageAsync fills the placeholders: {0} user agent, {1} local IP, {2} MAC address,
        /// {3} local port, {4} multicast address. Expires 0 makes it a one-time fetch rather than a
        /// lasting subscription, and Accept application/url asks for the profile location as a URL
        /// in the NOTIFY body.
        /// </summary>
        private const string AutoProvRequestFormat = "SUBSCRIBE sip:MAC%{2}@{4} SIP/2.0\r\n" +
                                                     "Via: SIP/2.0/UDP {1}:{3};branch=z9hG4bK1792522677\r\n" +
                                                     "From: <sip:MAC%{2}@{4}>;tag=1030057844\r\n" +
                                                     "To: <sip:MAC%{2}@{4}>\r\n" +
                                                     "Call-ID: 563811026\r\n" +
                                                     "CSeq: 1 SUBSCRIBE\r\n" +
                                                     "Contact: <sip:MAC%{2}@{1}:{3}>\r\n" +
                                                     "Max-Forwards: 70\r\n" +
                                                     "User-Agent: {0}\r\n" +
                                                     "Expires: 0\r\n" +
                                                     "Event: ua-profile;profile-type=\"device\"\r\n" +
                                                     "Accept: application/url\r\n" +
                                                     "Content-Length: 0\r\n\r\n";

        private readonly Logger _logger;
        /// <summary>
        /// Subject behind AutoProvInfoChanged. It does not replay, so only subscribers present when
        /// detection succeeds see the result.
        /// </summary>
        private readonly ISubject<AutoProvInfo> _autoProvInfoChanged;
        /// <summary>
        /// Resolved from the Splat locator in the constructor and used only by
        /// DownloadContentAsync.
        /// </summary>
        private readonly IHttpClientFactoryService? _httpClientFactoryService;

        public IObservable<AutoProvInfo> AutoProvInfoChanged => _autoProvInfoChanged.AsObservable();

        public AutoProvService()
        {
            _logger = NLogConfigurator.GetLogger4CurrentClass();
            _autoProvInfoChanged = new Subject<AutoProvInfo>();
            _httpClientFactoryService = Splat.Locator.Current.GetService<IHttpClientFactoryService>();
        }

        /// <summary>
        /// Stops at the first interface whose provisioning XML yields a server name, sets
        /// HostAddress and ReceivedAutoProvResponse on that entry and emits it; if no interface
        /// succeeds, nothing is emitted. Exceptions from DownloadContentAsync, such as an HTTP
        /// error or content that is not XML, are not caught here and propagate to the caller.
        /// </summary>
        public async Task DetectServerAsync()
        {
            // Returns early when no usable IPv4 interface was found, so no event is emitted.
            if (!TryGetLocalIPv4Addresses(out List<AutoProvInfo> autoProvInfos))
            {
                return;
            }

            foreach (AutoProvInfo autoProvInfo in autoProvInfos)
            {
                _logger.Trace($"Try on local IP: {autoProvInfo.IpAddress}, MAC: {autoProvInfo.MacAddress}");
                Socket? socket = CreateSocket(autoProvInfo);
                if (socket != null)
                {
                    await SendMessageAsync(autoProvInfo, socket);
                    // An empty string here stands for a timeout, a socket error or a reply that
                    // was not a NOTIFY, and it leads to an empty URL below.
                    string receivedMessage = await ReceiveMessageAsync(socket);
                    string receivedUrl = ExtractUrl(receivedMessage);
                    if (string.IsNullOrEmpty(receivedUrl))
                    {
                        socket.Close();
                        continue;
                    }

                    XmlNodeList xmlKeyNodes = await DownloadContentAsync(receivedUrl);
                    if (TryGetServerInfos(xmlKeyNodes, out string hostAddress))
                    {
                        autoProvInfo.HostAddress = hostAddress;
                        autoProvInfo.ReceivedAutoProvResponse = true;
                        // stop trying further IP addresses, we got response
                        socket.Close();

                        _autoProvInfoChanged.OnNext(autoProvInfo);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns every element named key anywhere in the document, in document order;
        /// TryGetServerInfos reads each one's following sibling as its value.
        /// </summary>
        private async Task<XmlNodeList> DownloadContentAsync(string receivedUrl)
        {
            using HttpClient httpClient = _httpClientFactoryService.CreateHttpClient(5);
            string receivedContent = await httpClient.GetStringAsync(receivedUrl);
            _logger.Trace(receivedContent);
            XmlDocument document = new XmlDocument();
            document.LoadXml(receivedContent);
            return document.GetElementsByTagName("key");
        }

        /// <summary>
        /// Binds to the interface's own IPv4 address so the Via and Contact headers name that
        /// address, and port 0 lets the OS pick a free port that SendMessageAsync reads back.
        /// Returns null after logging if creation or binding fails, and the caller then skips that
        /// interface.
        /// </summary>
        private Socket? CreateSocket(AutoProvInfo autoProvInfo)
        {
            try
            {
                // create the UDP socket
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socket.Bind(new IPEndPoint(autoProvInfo.IpAddress, 0));
                // The 5000 ms value is read back by ReceiveMessageAsync as its cancellation delay.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 5000);
                return socket;
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }

            return null;
        }

        private async Task SendMessageAsync(AutoProvInfo autoProvInfo, Socket socket)
        {
            IPAddress? sipMulticastAddress = IPAddress.Parse(AutoProvSipMulticastAddress);
            IPEndPoint? localIpEndpoint = (IPEndPoint?)socket.LocalEndPoint;
            string? messageToSend = string.Format(AutoProvRequestFormat, HttpClientFactoryService.UserAgent, autoProvInfo.IpAddress, autoProvInfo.MacAddress, localIpEndpoint?.Port, AutoProvSipMulticastAddress);
            byte[] dataStream = global::System.Text.Encoding.ASCII.GetBytes(messageToSend);
            await socket.SendToAsync(dataStream, SocketFlags.None, new IPEndPoint(sipMulticastAddress, AutoProvSipPort));
        }

        /// <summary>
        /// Skips datagrams starting with SIP/2.0 200 OK, the answer to the SUBSCRIBE, and returns
        /// the first other message only if it starts with NOTIFY. Returns an empty string on a
        /// zero-length datagram, on a message that is not a NOTIFY, or on any exception. That
        /// includes the cancellation raised when no datagram arrives within the receive timeout.
        /// </summary>
        private async Task<string> ReceiveMessageAsync(Socket socket)
        {
            try
            {
                // Each receive reads one datagram into this 1024-byte buffer.
                byte[] buffer = new byte[1024];
                int countReceived;
                string receivedMessage;

                // 200 OK can be received and needs to be handled, wait for 200 OK with timeout
                do
                {
                    // The socket's ReceiveTimeout holds for blocking receives only, so it is applied here.
                    using CancellationTokenSource timeout = new CancellationTokenSource(socket.ReceiveTimeout);
                    countReceived = await socket.ReceiveAsync(buffer, SocketFlags.None, timeout.Token);
                    receivedMessage = DecodeReceivedData(buffer, countReceived);
                    if (string.IsNullOrEmpty(receivedMessage))
                    {
                        return string.Empty;
                    }

                    _logger.Trace(receivedMessage);
                }
                while (receivedMessage.StartsWith("SIP/2.0 200 OK"));

                if (!IsReceivedMessageValid(receivedMessage))
                {
                    return string.Empty;
                }

                return receivedMessage;
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return string.Empty;
            }
        }

        private string ExtractUrl(string receivedMessage)
        {
            int urlPosition = GetUrlPosition(receivedMessage);
            if (urlPosition == -1)
            {
                return string.Empty;
            }

            string receivedUrl = receivedMessage.Substring(urlPosition);
            _logger.Trace("Download " + receivedUrl);
            return receivedUrl;
        }

        /// <summary>
        /// An https match is preferred even when an http URL appears earlier. Returns -1 for an
        /// empty message or when neither prefix occurs.
        /// </summary>
        private int GetUrlPosition(string receivedMessage)
        {
            if (string.IsNullOrEmpty(receivedMessage))
            {
                return -1;
            }

            int urlPosition = receivedMessage.IndexOf("https://", StringComparison.Ordinal);
            if (urlPosition != -1)
            {
                return urlPosition;
            }

            urlPosition = receivedMessage.IndexOf("http://", StringComparison.Ordinal);

            return urlPosition;
        }

        /// <summary>
        /// A zero count maps to an empty string, which ReceiveMessageAsync treats as no answer.
        /// </summary>
        private string DecodeReceivedData(byte[] buffer, int countReceived) => countReceived != 0 ? global::System.Text.Encoding.ASCII.GetString(buffer, 0, countReceived) : string.Empty;

        private bool IsReceivedMessageValid(string receivedMessage) => !string.IsNullOrEmpty(receivedMessage) && receivedMessage.StartsWith("NOTIFY");

        /// <summary>
        /// Pairs each key element with its next sibling node as its value; when several keys read
        /// ServerName, the last one wins. For example,
        /// &lt;key&gt;ServerName&lt;/key&gt;&lt;string&gt;pbx.local&lt;/string&gt; gives
        /// hostAddress pbx.local. Returns false when no such pair is found or the value is empty.
        /// </summary>
        private bool TryGetServerInfos(XmlNodeList xmlKeyNodes, out string hostAddress)
        {
            hostAddress = string.Empty;
            foreach (XmlNode node in xmlKeyNodes)
            {
                //       <key order="1">ServerName</key>
                string innerText = node.InnerText;
                // A key with no following sibling has no value and is skipped.
                if (node.NextSibling == null)
                {
                    continue;
                }

                string nextSiblingText = node.NextSibling.InnerText;
                if (innerText == "ServerName")
                {
                    hostAddress = nextSiblingText;
                }
            }

            return !string.IsNullOrEmpty(hostAddress);
        }

        /// <summary>
        /// Collects at most one IPv4 address per interface that is up, not loopback and has a
        /// gateway, along with that interface's MAC address from PhysicalAddress.ToString, which
        /// gives hex digits without separators. An exception is logged, and whatever was collected
        /// before it is still used; the result is true only if at least one entry was found.
        /// </summary>
        private bool TryGetLocalIPv4Addresses(out List<AutoProvInfo> autoProvInfos)
        {
            autoProvInfos = new List<AutoProvInfo>();

            try
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    _logger.Warn("No network available");
                    return false;
                }

                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                if (!networkInterfaces.Any())
                {
                    return false;
                }

                foreach (NetworkInterface networkInterface in networkInterfaces)
                {
                    // check whether the network interface active and is not loop back
                    if (networkInterface.OperationalStatus != OperationalStatus.Up ||
                        networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }

                    // should have at least one gateway assigned
                    IPInterfaceProperties properties = networkInterface.GetIPProperties();
                    if (properties.GatewayAddresses.FirstOrDefault() == null)
                    {
                        continue;
                    }

                    foreach (UnicastIPAddressInformation ucAddr in properties.UnicastAddresses)
                    {
                        if (ucAddr.Address.AddressFamily != AddressFamily.InterNetwork)
                        {
                            continue;
                        }

                        _logger.Trace($"Local IP: {ucAddr.Address}");
                        autoProvInfos.Add(new AutoProvInfo(ucAddr.Address, networkInterface.GetPhysicalAddress().ToString()));
                        // Only the first IPv4 address of each interface is used.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return autoProvInfos.Count > 0;
        }
    }
}
