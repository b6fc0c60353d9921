// Stand-in for Smack's connection (org.jivesoftware.smack, .tcp, .filter, .sasl, .util): an XMPP client stream over
// TCP with STARTTLS (checked by the configured trust manager and hostname verifier), SASL PLAIN and resource binding.
// After login a reader thread reads the stream with System.Xml; replies are matched to requests by id, and stanzas go
// to the roster, chat, group chat and file transfer managers and to the stanza listeners. Listener callbacks run one
// after another on a callback queue, never on the reader thread.
using System.Collections.Concurrent;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using org.jivesoftware.smack.filter;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smack.tcp;
using org.jxmpp.jid;
using org.jxmpp.jid.impl;

namespace org.jivesoftware.smack
{
    /// <summary>A connection; XMPPTCPConnection is the one there is.</summary>
    public interface XMPPConnection;

    public interface ConnectionListener
    {
        void connecting(XMPPConnection connection);

        void connected(XMPPConnection connection);

        void authenticated(XMPPConnection connection, bool resumed);

        void connectionClosed();

        void connectionClosedOnError(java.lang.Exception e);
    }

    public interface StanzaListener
    {
        void processStanza(Stanza packet);
    }

    public class SmackException(string message, System.Exception cause = null) : java.lang.Exception(message, cause)
    {
        public class NoResponseException(string message) : SmackException(message);

        public class NotConnectedException() : SmackException("The connection is not connected");

        public class ConnectionException(string message, System.Exception cause = null) : SmackException(message, cause);

        public class EndpointConnectionException(string message, System.Exception cause) : SmackException(message, cause);

        public class SmackWrappedException(string message, System.Exception cause) : SmackException(message, cause);
    }

    public class XMPPException(string message) : java.lang.Exception(message)
    {
        public class XMPPErrorException(Stanza stanza, StanzaError error)
            : XMPPException($"XMPP error reply received from {stanza?.getFrom()}: {error}")
        {
            public StanzaError getStanzaError() => error;
        }
    }

    public static class SmackConfiguration
    {
        internal static int ReplyTimeout { get; private set; } = 5000;

        /// <summary>
        /// Any value is stored here, zero and negatives included, unlike Smack, which rejects a
        /// timeout that is not positive with an IllegalArgumentException.
        /// </summary>
        public static void setDefaultReplyTimeout(int timeout) => ReplyTimeout = timeout;
    }

    public static class Smack
    {
        /// <summary>
        /// Gives this assembly's version, or null when it has none, rather than Smack's own version
        /// string.
        /// </summary>
        public static string getVersion() => typeof(Smack).Assembly.GetName().Version?.ToString();

        /// <summary>Nothing to load: the stand-in's parts are ready once its assembly is.</summary>
        public static void ensureInitialized() { }
    }

    public abstract class ConnectionConfiguration
    {
        public enum SecurityMode { required, ifpossible, disabled }

        internal string Host { get; set; }

        internal int Port { get; set; } = 5222;

        internal string XmppDomain { get; set; }

        internal string Resource { get; set; }

        internal string Username { get; set; }

        internal string Password { get; set; }

        internal SecurityMode Security { get; set; } = SecurityMode.required;

        internal util.SslContextFactory SslContextFactory { get; set; }

        internal javax.net.ssl.X509TrustManager TrustManager { get; set; }

        internal javax.net.ssl.HostnameVerifier HostnameVerifier { get; set; }
    }

    internal static class ConnectionExtensions
    {
        internal static XMPPTCPConnection Tcp(this XMPPConnection connection) => (XMPPTCPConnection)connection;
    }

    /// <summary>Listeners of one kind, added and removed from any thread; a notification goes to those there when it
    /// starts, through the connection's callback queue.</summary>
    internal sealed class Listeners<T>
    {
        private readonly Lock _lock = new();
        private List<T> _items = [];

        internal IReadOnlyList<T> Items => _items;

        internal void Add(T item)
        {
            lock (_lock) _items = [.. _items, item];
        }

        internal void Remove(T item) => RemoveAll(existing => Equals(existing, item));

        internal void RemoveAll(Predicate<T> match)
        {
            lock (_lock)
            {
                var items = new List<T>(_items);
                items.RemoveAll(match);
                _items = items;
            }
        }

        internal void Notify(XMPPTCPConnection connection, Action<T> notify)
        {
            foreach (var item in _items)
            {
                connection.Dispatch(() => notify(item));
            }
        }
    }
}

namespace org.jivesoftware.smack.filter
{
    public interface StanzaFilter
    {
        bool accept(Stanza stanza);
    }
}

namespace org.jivesoftware.smack.sasl
{
    public class SASLErrorException(string mechanism, string condition)
        : XMPPException($"SASLError using {mechanism}: {condition}");
}

namespace org.jivesoftware.smack.util
{
    public interface SslContextFactory
    {
        javax.net.ssl.SSLContext createSslContext();
    }
}

namespace org.jivesoftware.smack.tcp
{
    public sealed class XMPPTCPConnectionConfiguration : ConnectionConfiguration
    {
        private XMPPTCPConnectionConfiguration() { }

        public static Builder builder() => new(new XMPPTCPConnectionConfiguration());

        public sealed class Builder(XMPPTCPConnectionConfiguration configuration)
        {
            public Builder setSslContextFactory(util.SslContextFactory factory) => Set(() => configuration.SslContextFactory = factory);

            public Builder setCustomX509TrustManager(javax.net.ssl.X509TrustManager trustManager) => Set(() => configuration.TrustManager = trustManager);

            public Builder setHostnameVerifier(javax.net.ssl.HostnameVerifier verifier) => Set(() => configuration.HostnameVerifier = verifier);

            public Builder setHost(string host) => Set(() => configuration.Host = host);

            public Builder setPort(int port) => Set(() => configuration.Port = port);

            public Builder setSecurityMode(SecurityMode mode) => Set(() => configuration.Security = mode);

            public Builder setResource(string resource) => Set(() => configuration.Resource = resource);

            public Builder setXmppDomain(string domain) => Set(() => configuration.XmppDomain = domain);

            public Builder setUsernameAndPassword(string username, string password) =>
                Set(() => (configuration.Username, configuration.Password) = (username, password));

            /// <summary>
            /// Hands back the very object the builder keeps changing, so a set call made after
            /// build still alters the built configuration; Smack's build copies the builder's
            /// values into a configuration of its own.
            /// </summary>
            public XMPPTCPConnectionConfiguration build() => configuration;

            private Builder Set(Action set)
            {
                set();
                return this;
            }
        }
    }

    public sealed class XMPPTCPConnection : XMPPConnection
    {
        private static readonly XNamespace Streams = "http://etherx.jabber.org/streams";
        private static readonly XNamespace Tls = "urn:ietf:params:xml:ns:xmpp-tls";
        private static readonly XNamespace Sasl = "urn:ietf:params:xml:ns:xmpp-sasl";
        private static readonly XNamespace Bind = "urn:ietf:params:xml:ns:xmpp-bind";

        private readonly XMPPTCPConnectionConfiguration _configuration;
        private readonly Listeners<ConnectionListener> _connectionListeners = new();
        private readonly Listeners<(StanzaListener Listener, StanzaFilter Filter)> _stanzaListeners = new();
        private readonly Dictionary<Type, object> _managers = [];
        private readonly ConcurrentDictionary<string, Action<IQ>> _pendingReplies = new();
        private readonly ConcurrentDictionary<XName, Func<IQ, IQ>> _requestHandlers = new();
        private readonly Lock _writeLock = new();
        private readonly Lock _callbackLock = new();
        private Task _callbacks = Task.CompletedTask;
        private TcpClient _tcpClient;
        private Stream _stream;
        private XmlReader _reader;
        private XElement _features;
        private volatile bool _connected;
        private volatile bool _closing;

        public XMPPTCPConnection(XMPPTCPConnectionConfiguration configuration)
        {
            _configuration = configuration;
            // As in Smack, every connection has its roster from the start, so the roster comes with the login.
            Manager(connection => new roster.Roster(connection));
        }

        /// <summary>The address the server bound this session to.</summary>
        internal EntityFullJid User { get; private set; }

        /// <summary>Every stanza read, on the reader thread, before the stanza listeners get it.</summary>
        internal event Action<Stanza> StanzaReceived;

        public void addConnectionListener(ConnectionListener listener) => _connectionListeners.Add(listener);

        public void removeConnectionListener(ConnectionListener listener) => _connectionListeners.Remove(listener);

        public void addStanzaListener(StanzaListener listener, StanzaFilter filter) => _stanzaListeners.Add((listener, filter));

        public void removeStanzaListener(StanzaListener listener) => _stanzaListeners.RemoveAll(entry => entry.Listener == listener);

        /// <summary>The connection's one manager of this kind (roster, chats, rooms, file transfer).</summary>
        internal T Manager<T>(Func<XMPPTCPConnection, T> create)
        {
            lock (_managers)
            {
                if (!_managers.TryGetValue(typeof(T), out var manager))
                {
                    _managers[typeof(T)] = manager = create(this);
                }

                return (T)manager;
            }
        }

        public DomainBareJid getXMPPServiceDomain() => (DomainBareJid)JidCreate.bareFrom(_configuration.XmppDomain);

        public bool isConnected() => _connected;

        /// <summary>Opens the stream and secures it with TLS as the security mode asks.</summary>
        public XMPPTCPConnection connect()
        {
            NotifyConnectionListeners(listener => listener.connecting(this));
            _closing = false;
            // With no host set, the XMPP domain is dialed directly as a host name, while Smack
            // looks up the domain's DNS SRV records for the servers to try.
            string host = _configuration.Host ?? _configuration.XmppDomain;
            try
            {
                _tcpClient = new TcpClient();
                if (!_tcpClient.ConnectAsync(host, _configuration.Port).Wait(SmackConfiguration.ReplyTimeout))
                {
                    throw new TimeoutException($"No connection within {SmackConfiguration.ReplyTimeout} ms");
                }
            }
            catch (System.Exception e)
            {
                _tcpClient.Dispose();
                throw new SmackException.EndpointConnectionException($"Could not connect to {host}:{_configuration.Port}", e);
            }

            try
            {
                _stream = _tcpClient.GetStream();
                _features = OpenStream();
                bool tlsOffered = _features.Element(Tls + "starttls") != null;
                if (tlsOffered && _configuration.Security != ConnectionConfiguration.SecurityMode.disabled)
                {
                    Write(new XElement(Tls + "starttls"));
                    if (ReadElement().Name != Tls + "proceed")
                    {
                        throw new SmackException.ConnectionException("The server refused STARTTLS");
                    }

                    StartTls(host);
                    _features = OpenStream();
                }
                else if (_configuration.Security == ConnectionConfiguration.SecurityMode.required)
                {
                    throw new SmackException.ConnectionException("TLS is required, but the server does not offer it");
                }
            }
            catch (System.Exception e) when (e is not java.lang.Exception)
            {
                Close();
                throw new SmackException.SmackWrappedException("Stream setup failed: " + e.Message, e);
            }
            catch
            {
                Close();
                throw;
            }

            _connected = true;
            NotifyConnectionListeners(listener => listener.connected(this));
            return this;
        }

        /// <summary>SASL PLAIN with the configured user and password, then the resource; the roster and the initial
        /// presence follow.</summary>
        public void login()
        {
            try
            {
                var mechanisms = _features.Element(Sasl + "mechanisms")?.Elements(Sasl + "mechanism").Select(m => m.Value).ToList() ?? [];
                // Only PLAIN is spoken here, so a server that offers just other mechanisms makes
                // login fail, while Smack also supports mechanisms such as SCRAM-SHA-1 and prefers
                // them to PLAIN.
                if (!mechanisms.Contains("PLAIN"))
                {
                    throw new SmackException("No supported SASL mechanism offered: " + string.Join(", ", mechanisms));
                }

                var credentials = Encoding.UTF8.GetBytes($"\0{_configuration.Username}\0{_configuration.Password}");
                Write(new XElement(Sasl + "auth", new XAttribute("mechanism", "PLAIN"), Convert.ToBase64String(credentials)));
                var outcome = ReadElement();
                if (outcome.Name != Sasl + "success")
                {
                    throw new sasl.SASLErrorException("PLAIN", outcome.Elements().FirstOrDefault()?.Name.LocalName ?? outcome.Name.LocalName);
                }

                _features = OpenStream();
                var bind = RawIQ.Request("set", null, new XElement(Bind + "bind", _configuration.Resource == null ? null : new XElement(Bind + "resource", _configuration.Resource)));
                sendStanza(bind);
                XElement reply;
                while ((string)(reply = ReadElement()).Attribute("id") != bind.getStanzaId())
                {
                }

                if ((string)reply.Attribute("type") != "result")
                {
                    throw new XMPPException.XMPPErrorException(null, StanzaError.Parse(reply.Element(Stanza.Client + "error")));
                }

                User = JidCreate.fullFrom((string)reply.Descendants(Bind + "jid").First());
            }
            catch (System.Exception e) when (e is not java.lang.Exception)
            {
                Close();
                throw new SmackException.ConnectionException("Login failed: " + e.Message, e);
            }
            catch
            {
                Close();
                throw;
            }

            new Thread(ReadStanzas) { IsBackground = true, Name = "XMPP reader " + User }.Start();
            // The resumed flag is always false because this stub has no stream management and
            // never resumes a session; in Smack a resumed stream reports true here.
            NotifyConnectionListeners(listener => listener.authenticated(this, false));
            roster.Roster.getInstanceFor(this).Reload();
            sendStanza(new Presence());
        }

        public void sendStanza(Stanza stanza)
        {
            Write(stanza.toXML(XmlEnvironment.Client).toString());
        }

        /// <summary>Closes the socket at once, without ending the stream, and tells the connection listeners.</summary>
        public void instantShutdown()
        {
            Close();
            NotifyConnectionListeners(listener => listener.connectionClosed());
        }

        /// <summary>Sends the request and waits for its result; an error reply is thrown as XMPPErrorException.</summary>
        internal IQ SendIqAndWait(IQ request, int timeout = 0)
        {
            var reply = new TaskCompletionSource<IQ>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pendingReplies[request.getStanzaId()] = iq => reply.TrySetResult(iq);
            sendStanza(request);
            if (!reply.Task.Wait(timeout > 0 ? timeout : SmackConfiguration.ReplyTimeout) || reply.Task.Result == null)
            {
                _pendingReplies.TryRemove(request.getStanzaId(), out _);
                throw new SmackException.NoResponseException($"No response to {request.ChildElement()?.Name} from {request.getTo()}");
            }

            return reply.Task.Result.IqType == "error"
                ? throw new XMPPException.XMPPErrorException(reply.Task.Result, reply.Task.Result.getError())
                : reply.Task.Result;
        }

        /// <summary>Sends the request; the reply is handed to onReply on the reader thread.</summary>
        internal void SendIq(IQ request, Action<IQ> onReply)
        {
            _pendingReplies[request.getStanzaId()] = onReply;
            sendStanza(request);
        }

        /// <summary>Answers get/set requests with this child element; the handler returns the reply, or null when it
        /// replies later itself.</summary>
        internal void SetRequestHandler(XName child, Func<IQ, IQ> handler) => _requestHandlers[child] = handler;

        /// <summary>Runs a listener callback after the ones queued before it.</summary>
        internal void Dispatch(Action callback)
        {
            lock (_callbackLock)
            {
                _callbacks = _callbacks.ContinueWith(_ => callback(), TaskScheduler.Default);
            }
        }

        private void ReadStanzas()
        {
            try
            {
                while (true)
                {
                    var element = ReadElement();
                    Stanza stanza;
                    try
                    {
                        stanza = PacketParser.ParseStanza(element);
                    }
                    catch (System.Exception)
                    {
                        continue; // a stanza that can't be read is dropped, the stream goes on
                    }

                    if (stanza != null)
                    {
                        Process(stanza);
                    }
                }
            }
            catch (System.Exception e)
            {
                if (_closing)
                {
                    return;
                }

                Close();
                var error = e as java.lang.Exception ?? new SmackException.ConnectionException("Connection lost: " + e.Message, e);
                NotifyConnectionListeners(listener => listener.connectionClosedOnError(error));
            }
        }

        private void Process(Stanza stanza)
        {
            if (stanza is IQ iq)
            {
                if (iq.IqType is "result" or "error" && iq.getStanzaId() != null && _pendingReplies.TryRemove(iq.getStanzaId(), out var onReply))
                {
                    onReply(iq);
                    return;
                }

                if (iq.IqType is "get" or "set")
                {
                    var child = (iq as RawIQ)?.Child;
                    var handler = child == null ? null : _requestHandlers.GetValueOrDefault(child.Name);
                    var reply = handler != null
                        ? handler(iq)
                        : RawIQ.Reply(iq, error: new StanzaError(StanzaError.Condition.service_unavailable));
                    if (reply != null)
                    {
                        sendStanza(reply);
                    }

                    return;
                }
            }

            try
            {
                StanzaReceived?.Invoke(stanza);
            }
            catch (System.Exception)
            {
                // a stanza a manager can't take is dropped, the stream goes on
            }

            _stanzaListeners.Notify(this, entry =>
            {
                if (entry.Filter?.accept(stanza) != false)
                {
                    entry.Listener.processStanza(stanza);
                }
            });
        }

        private void NotifyConnectionListeners(Action<ConnectionListener> notify)
        {
            foreach (var listener in _connectionListeners.Items)
            {
                try
                {
                    notify(listener);
                }
                catch (System.Exception)
                {
                    // a failing listener does not stop the others
                }
            }
        }

        /// <summary>Sends the stream header and returns the server's features.</summary>
        private XElement OpenStream()
        {
            Write($"<?xml version='1.0'?><stream:stream xmlns='jabber:client' xmlns:stream='{Streams}' to='{_configuration.XmppDomain}' version='1.0'>");
            _reader = XmlReader.Create(_stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, CloseInput = false });
            _reader.MoveToContent();
            if (_reader.LocalName != "stream" || _reader.NamespaceURI != Streams.NamespaceName)
            {
                throw new xml.XmlPullParserException("Not an XMPP stream: " + _reader.Name);
            }

            var features = ReadElement();
            return features.Name == Streams + "features" ? features : throw new xml.XmlPullParserException("Stream features expected");
        }

        /// <summary>Reads the next top-level element of the stream, and no further.</summary>
        private XElement ReadElement()
        {
            while (_reader.Read())
            {
                if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == 0)
                {
                    break;
                }

                if (_reader.NodeType == XmlNodeType.Element && _reader.Depth == 1)
                {
                    XElement element;
                    using (var subtree = _reader.ReadSubtree())
                    {
                        subtree.MoveToContent();
                        element = (XElement)XNode.ReadFrom(subtree);
                    }

                    return element.Name == Streams + "error"
                        ? throw new SmackException.ConnectionException("Stream error: " + element.Elements().FirstOrDefault()?.Name.LocalName)
                        : element;
                }
            }

            throw new SmackException.ConnectionException("The server closed the stream");
        }

        private void StartTls(string host)
        {
            var sslStream = new SslStream(_stream, false, (_, certificate, chain, errors) => IsServerTrusted(host, certificate, chain, errors));
            sslStream.AuthenticateAsClient(host);
            _stream = sslStream;
        }

        /// <summary>The trust manager decides on the chain and the hostname verifier on the name; without them .NET's
        /// own checks do.</summary>
        private bool IsServerTrusted(string host, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (certificate == null)
            {
                return false;
            }

            var trustManager = _configuration.TrustManager ?? _configuration.SslContextFactory?.createSslContext().TrustManager;
            var peerChain = javax.net.ssl.SSLContext.ToJavaChain(certificate, chain);
            bool chainTrusted = (errors & ~SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.None;
            if (trustManager != null)
            {
                try
                {
                    using var leaf = new X509Certificate2(certificate);
                    trustManager.checkServerTrusted(peerChain, leaf.PublicKey.Oid.FriendlyName);
                    chainTrusted = true;
                }
                catch (java.security.cert.CertificateException)
                {
                    chainTrusted = false;
                }
            }

            bool nameMatches = _configuration.HostnameVerifier?.verify(host, new TlsSession(peerChain))
                               ?? (errors & SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.None;
            return chainTrusted && nameMatches;
        }

        private void Write(XElement element) => Write(element.ToString(SaveOptions.DisableFormatting));

        private void Write(string text)
        {
            var stream = _stream ?? throw new SmackException.NotConnectedException();
            try
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                lock (_writeLock)
                {
                    stream.Write(bytes);
                    stream.Flush();
                }
            }
            catch (System.Exception e) when (e is IOException or ObjectDisposedException)
            {
                throw new SmackException.NotConnectedException();
            }
        }

        private void Close()
        {
            _closing = true;
            _connected = false;
            _tcpClient?.Dispose();
            _stream = null;
            foreach (var id in _pendingReplies.Keys)
            {
                if (_pendingReplies.TryRemove(id, out var onReply))
                {
                    onReply(null);
                }
            }
        }

        private sealed class TlsSession(java.security.cert.Certificate[] peerCertificates) : javax.net.ssl.SSLSession
        {
            public java.security.cert.Certificate[] getPeerCertificates() => peerCertificates;
        }
    }
}
