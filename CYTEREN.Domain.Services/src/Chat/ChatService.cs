/*
 * Keeps one XMPP session for the signed-in user and exposes its one-to-one chats, room chats and
 * message-search results as DynamicData observable lists. Login and logout follow a combined
 * observable of the authentication state and the "instant_messaging" permission. Each change
 * queues LoginAsync, which builds the Smack TCP connection under a Polly retry policy, or
 * ResetConnectionAsync, which tears it down. Smack callbacks for incoming messages, invitations
 * and filtered stanzas are also put on the inherited queue before they touch sessions. Chat
 * history, archive synchronization, file transfer and roster work are handed to controller objects
 * built in the constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using ikvm.extensions;
using NLog;
using Polly;
using Polly.Retry;
using SolvaRia.Utils.Utils;
using Splat;
using CYTEREN.Domain.Models;
using CYTEREN.Domain.Models.Events;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Authentication.Models;
using CYTEREN.Domain.Services.Chat.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Group;
using CYTEREN.Domain.Services.Group.Models;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.User.Models;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils.Extensions;
using org.jivesoftware.smack;
using org.jivesoftware.smack.chat2;
using org.jivesoftware.smack.filter;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smack.packet.id;
using org.jivesoftware.smack.provider;
using org.jivesoftware.smack.sasl;
using org.jivesoftware.smack.tcp;
using org.jivesoftware.smack.xml;
using org.jivesoftware.smackx.disco;
using org.jivesoftware.smackx.muc;
using org.jxmpp.jid;
using org.jxmpp.jid.impl;
using org.jxmpp.jid.parts;

namespace CYTEREN.Domain.Services.Chat;

using Presence = org.jivesoftware.smack.packet.Presence;

/// <summary>
/// Provides basic XMPP capabilities for chat.
/// - peer 2 peer
/// - multi user chat
/// </summary>
public class ChatService : AsyncQueue<Func<Task>>, ConnectionListener, IncomingChatMessageListener, OutgoingChatMessageListener,
    StanzaListener, StanzaFilter, InvitationListener, IChatService
{
    private readonly Logger _logger;
    private readonly bool _isHeadlessClient;
    /// <summary>
    /// Each LoginAsync replaces this source through InitializeCancellationToken. CancelLogin
    /// cancels it when the login condition turns false, which ends the retry loop and the token
    /// check inside the login body.
    /// </summary>
    private CancellationTokenSource _loginCancellationTokenSource;
    /// <summary>
    /// Built once in the constructor and reused for every login attempt.
    /// </summary>
    private readonly AsyncRetryPolicy _retryPolicy;
    /// <summary>
    /// Shared by every instance. It supplies the ids for presence stanzas built here and for
    /// GetNewStanzaId.
    /// </summary>
    internal static readonly StanzaIdSource StanzaIdSource = new StandardStanzaIdSource();

    private readonly IOneHubMeService _oneHubMeService;
    private readonly IOneHubGroupService _oneHubGroupService;
    private readonly IOneHubChatService _oneHubChatService;
    private readonly ICertificateValidationService _certificateValidationService;
    private bool _disposed;

    /// <summary>
    /// Both subscriptions are kept only so that Dispose can end them and stop further login or
    /// room-loading triggers.
    /// </summary>
    private readonly IDisposable _uciGroupSettingsSubscribe;
    private readonly IDisposable _connectionStateSubscribe;

    /// <summary>
    /// With a buffer of one, a late subscriber first gets the most recent login state. The
    /// IsLoggedIn setter pushes every assignment, repeated values included.
    /// </summary>
    private readonly ISubject<bool> _isLoggedInChanged = new ReplaySubject<bool>(1);

    private readonly ISourceList<Peer2PeerChatSession> _peer2PeerChatSessionSourceList = new SourceList<Peer2PeerChatSession>();
    /// <summary>
    /// Guards the find-or-create step in OpenPeer2PeerChatSessionAsync and SendMessageAsync. Two
    /// callers for the same peer then cannot both miss the lookup and add two sessions.
    /// </summary>
    private readonly object _peer2PeerSessionsLock = new object();
    private readonly ISourceList<MultiUserChatSession> _multiUserChatSessionSourceList = new SourceList<MultiUserChatSession>();
    private readonly ISourceList<ChatMessageCollection> _searchResults = new SourceList<ChatMessageCollection>();

    /// <summary>
    /// Set during login and set to null in ResetConnectionAsync's finally block. Public methods
    /// treat a null value as "not logged in" and return null.
    /// </summary>
    private ChatManager _chatManager;
    private MultiUserChatManager _multiUserChatManager;

    /// <summary>
    /// Paging state for search. SearchMessages sets the query, LoadMoreSearchResults advances the
    /// offset, and ClearSearchResults resets the offset to zero.
    /// </summary>
    private string _lastSearchedJabberId;
    private string _lastSearchedString;
    private int _nextSearchOffset;

    /// <summary>
    /// Replaced on every authentication connection notification. It is null when the connection or
    /// its settings are null, and it supplies the host and access token used to log in.
    /// </summary>
    private ConnectionSettings _connectionSettings;

    /// <summary>
    /// Holds only non-empty roster display names per bare JID. ResetConnectionAsync clears it so
    /// names are not carried across logins.
    /// </summary>
    private readonly ConcurrentDictionary<BareJid, string> _cachedDisplayNames = new();
    /// <summary>
    /// Joined with the server domain to form the room service name. For example, the domain
    /// "example.org" gives "chatrooms.example.org".
    /// </summary>
    private const string ChatRoomServiceShortName = "chatrooms";
    /// <summary>
    /// Used for both the available and the unavailable presence. Being non-negative, it sends
    /// BuildPresencePacket down the state-mapping branch.
    /// </summary>
    private const int PresencePriority = 5;

    internal readonly RosterController RosterController;
    private readonly ArchiveSyncController _archiveSyncController;
    private readonly FileTransferController _fileTransferController;
    internal readonly ChatHistoryController ChatHistoryController;

    /// <summary>
    /// Null whenever no connection is built. Most members check it before sending anything.
    /// </summary>
    internal XMPPTCPConnection OpenFireConnection { get; private set; }

    public string AgentName { get; }

    public BareJid OwnBareJid { get; private set; }

    /// <summary>
    /// Filled from the server's service domain after login. ChatRoomServiceName reads it, so room
    /// JIDs are only valid once a login has finished.
    /// </summary>
    private string XmppDomain { get; set; }

    /// <summary>
    /// Currently signed in user sip id
    /// attention; the xmpp server does NOT provided the sip id in the bare jid
    /// so we use the current chat id from OneHub (which is actually a XMPP confrence URL).
    /// </summary>
    internal string OwnChatId { get; private set; }

    /// <summary>
    /// User id of logged in user
    /// </summary>
    public string OwnXmppUserId => OwnChatId.GetUserIdFromJabberId();

    /// <summary>
    /// Own JID
    /// </summary>
    internal Jid OwnJid { get; private set; }

    /// <summary>
    /// Joins the first and last name of the current user with a space, so "Ada" and "Lovelace" give
    /// "Ada Lovelace". Any exception while reading the user is logged and an empty string is
    /// returned instead.
    /// </summary>
    public string DisplayName
    {
        get
        {
            try
            {
                OneHubUser userInfo = _oneHubMeService.User;
                return $"{userInfo.FirstName} {userInfo.LastName}";
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }

            return string.Empty;
        }
    }

    private bool _isLoggedIn;

    public bool IsLoggedIn
    {
        get
        {
            return _isLoggedIn;
        }
        // Every assignment, including one to the same value, is also pushed to IsLoggedInChanged.
        private set
        {
            _isLoggedIn = value;
            _isLoggedInChanged.OnNext(value);
        }
    }

    /// <summary>
    /// DefaultIfEmpty adds false only if the sequence completes without any value. Otherwise a
    /// subscriber receives the replayed last state and then each later assignment.
    /// </summary>
    public IObservable<bool> IsLoggedInChanged => _isLoggedInChanged.AsObservable().DefaultIfEmpty(false);

    /// <summary>
    /// Reports false while the archive controller is null.
    /// </summary>
    public bool IsArchiveSynchronized => _archiveSyncController?.IsSynchronized ?? false;

    /// <summary>
    /// A null dependency is resolved through ValidateUtils.EnsureService, or through the Splat
    /// locator for the certificate service. That lets the class be built with no arguments.
    /// </summary>
    public ChatService(
        IAuthenticationService authenticationService = null,
        IOneHubMeService oneHubMeService = null,
        IOneHubGroupService oneHubGroupService = null,
        IOneHubChatService oneHubChatService = null,
        ICertificateValidationService certificateValidationService = null,
        bool isHeadlessClient = false,
        string agentName = null) : base(50)
    {
        _isHeadlessClient = isHeadlessClient;
        AgentName = agentName;
        _logger = NLogConfigurator.GetLogger4CurrentClass(AgentName ?? string.Empty);
        _oneHubMeService = ValidateUtils.EnsureService<IOneHubMeService>(oneHubMeService);
        _oneHubGroupService = ValidateUtils.EnsureService<IOneHubGroupService>(oneHubGroupService);
        _oneHubChatService = ValidateUtils.EnsureService<IOneHubChatService>(oneHubChatService);
        authenticationService = ValidateUtils.EnsureService<IAuthenticationService>(authenticationService);
        _certificateValidationService = certificateValidationService ?? Locator.Current.GetService<ICertificateValidationService>();

        // Each change in group memberships queues a reload of the persistent rooms. The loader
        // fetches the memberships again itself.
        _uciGroupSettingsSubscribe = _oneHubGroupService.GroupMembershipsChanged.Subscribe(OnUciGroupSettingsChanged);
        // Every authentication notification first caches its settings, then reduces to
        // IsConnected. Each IsConnectedChanged tick switches to a fresh permission stream that
        // starts with the current grant and then follows changes to "instant_messaging".
        // CombineLatest emits only after both sides have a value, and the result is true only when
        // both are true. DistinctUntilChanged passes transitions only: connected with permission
        // false gives false, and a later grant gives true, which queues one login.
        _connectionStateSubscribe = authenticationService.ConnectionChanged
            .Do(CacheConnectionSettings)
            .Select(connection => connection.IsConnected)
            .CombineLatest(_oneHubMeService.IsConnectedChanged.Select(
                _ => _oneHubMeService.PermissionChanged.Where(permission => permission.Name == "instant_messaging" && permission.IsChanged)
                    .Select(permission => permission.Granted)
                    .StartWith(_oneHubMeService.IsPermissionGranted("instant_messaging"))).Switch(),
                (isUserMeConnected, hasChatPermission) => isUserMeConnected && hasChatPermission)
            .DistinctUntilChanged()
            .Subscribe(ProcessAuthentication);

        // Only the listed connection, response, XML-parsing and SASL exceptions are retried, up to
        // 100 retries, with the wait from CalculateSleepDuration before each one. Any other
        // exception, or the last failure, reaches the catch blocks in LoginAsync.
        _retryPolicy = Policy
            .Handle<SmackException.EndpointConnectionException>()
            .Or<SmackException.ConnectionException>()
            .Or<SmackException.NoResponseException>()
            .Or<SmackException.SmackWrappedException>()
            .Or<XmlPullParserException>()
            .Or<SASLErrorException>()
            .WaitAndRetryAsync(100, CalculateSleepDuration, (ex, timespan, retryCount, _) =>
            {
                _logger.Debug($"XMPP connect failed, retry {retryCount} after {timespan.TotalSeconds} s. {ex.Message}");
            });

        // The history, archive and file controllers receive this instance so they can call back
        // into it, for example to report archived messages.
        ChatHistoryController = new ChatHistoryController(this, AgentName);
        _archiveSyncController = new ArchiveSyncController(this, AgentName);
        _fileTransferController = new FileTransferController(this, AgentName);
        RosterController = new RosterController(agentName);
        // A roster that has finished loading triggers session-name updates and room joins through
        // OnRosterLoaded.
        RosterController.RosterLoadedChanged.Subscribe(OnRosterLoaded);
    }

    protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
    {
        // Each queued item is a delegate, and handling it awaits the Task it returns.
        await queuedObject();
    }

    private void CacheConnectionSettings(OAuthConnection connection)
    {
        // A null connection leaves null settings, so ConnectionSettingsAvailable then reports
        // false.
        _connectionSettings = connection?.Settings;
    }

    /// <summary>
    /// Operate within queue.
    /// </summary>
    /// <param name="doLogin"></param>
    private void ProcessAuthentication(bool doLogin)
    {
        _logger.Trace($"{doLogin}");
        // The login case is only queued. The logout case cancels the current token at once,
        // outside the queue, so a login that is running or waiting to retry stops before the
        // queued reset.
        if (doLogin)
        {
            Enqueue(LoginAsync);
        }
        else
        {
            CancelLogin();
            Enqueue(ResetConnectionAsync);
        }
    }

    /// <summary>
    /// Operate within queue.
    /// </summary>
    /// <returns></returns>
    private async Task LoginAsync()
    {
        // Smack is prepared before any connection object is built.
        SmackUtils.Initialize(_isHeadlessClient);
        // Cancels and disposes the previous token source and creates a new one. The token taken on
        // the next lines belongs to this attempt only.
        await InitializeCancellationToken();

        _logger.Trace("");

        var cancellationToken = _loginCancellationTokenSource.Token;
        bool loginFailed = false;
        try
        {
            // Every attempt begins with ResetConnectionAsync. A connection, listeners or database
            // left half-built by a failed attempt are therefore shut down before a new one is
            // made.
            await _retryPolicy.ExecuteAsync(async retryCancelToken =>
            {
                await ResetConnectionAsync();

                // OperationCanceledException is not among the retried types, so cancellation ends
                // the whole retry loop and is caught below.
                cancellationToken.ThrowIfCancellationRequested();

                // Fetches the chat id from the user id. Without a user id, OwnChatId stays null
                // from the reset just done.
                await UpdateChatIdAsync();

                // A missing chat id or missing settings ends the attempt without an exception.
                // loginFailed stays false, IsLoggedIn stays false, and only a later trigger starts
                // a new login.
                if (string.IsNullOrEmpty(OwnChatId))
                {
                    _logger.Debug("Own ChatId is not (yet) initialized");

                    return;
                }

                if (!ConnectionSettingsAvailable())
                {
                    _logger.Debug($"XMPP login aborted because connection settings are incomplete");
                    return;
                }

                string xmppEndpointAddress = _connectionSettings?.NetworkHost;
                // 5222 is the standard XMPP client-to-server port. The same host value is used as
                // both the network host and the XMPP domain.
                const int xmppEndpointPort = 5222;

                // The history database is opened per chat id before connecting and is closed again
                // in ResetConnectionAsync's finally block.
                ChatHistoryController.UseChatHistory = true;
                ChatHistoryController.OpenDatabase(OwnChatId);
                _logger.Info($"Host: {xmppEndpointAddress}:{xmppEndpointPort}, jabberId: {OwnChatId}");

                // Builds the resource part from a fixed prefix, the OS user name and the machine
                // name. Each user on each machine then gets its own full JID.
                string resource = "CyterenWindows-v10.0.1.27-" +
                    Environment.UserName + "-" +
                    Environment.MachineName;

                // One trust manager, backed by the certificate validation service, serves both the
                // SSL context and the X509 trust check. Hostname checks use the same service, and
                // TLS is required.
                var trustManager = new CustomTrustManager(_certificateValidationService);

                // The login name is the user id taken from OwnChatId, and the password is the
                // OAuth access token from the cached settings.
                OpenFireConnection = new XMPPTCPConnection((XMPPTCPConnectionConfiguration)XMPPTCPConnectionConfiguration.builder()
                    .setSslContextFactory(new CustomSslContextFactory(trustManager))
                    .setCustomX509TrustManager(trustManager)
                    .setHostnameVerifier(new CustomHostnameVerifier(_certificateValidationService))
                    .setHost(_connectionSettings?.NetworkHost)
                    .setPort(xmppEndpointPort)
                    .setSecurityMode(ConnectionConfiguration.SecurityMode.required)
                    .setResource(resource)
                    .setXmppDomain(_connectionSettings?.NetworkHost)
                    .setUsernameAndPassword(OwnXmppUserId, _connectionSettings?.AccessToken)
                    .build());

                OpenFireConnection.addConnectionListener(this);
                // This instance is registered as both listener and filter, so accept decides which
                // stanzas reach processStanza.
                OpenFireConnection.addStanzaListener(this, this);

                // The chat and room managers are fetched per connection. Their listeners are
                // removed again in ResetConnectionAsync.
                _chatManager = ChatManager.getInstanceFor(OpenFireConnection);
                _chatManager.addIncomingListener(this);
                _chatManager.addOutgoingListener(this);

                _multiUserChatManager = MultiUserChatManager.getInstanceFor(OpenFireConnection);
                _multiUserChatManager.addInvitationListener(this);

                _logger.Trace("Connect");
                // connect and login block until they finish. A failure of a retried exception type
                // repeats the whole body, starting with the reset.
                OpenFireConnection.connect();

                _logger.Trace("Login");
                OpenFireConnection.login();

                // The domain reported by the server is the one later used to build room JIDs.
                XmppDomain = OpenFireConnection.getXMPPServiceDomain().getDomain().ToString();
                _logger.Debug("Domain: " + XmppDomain);

                // The full JID is the chat id plus the resource, for example "alice@host/res", and
                // the bare JID drops the resource to give "alice@host".
                OwnJid = JidCreate.fullFrom($"{OwnChatId}/{resource}");
                OwnBareJid = OwnJid.asBareJid();

                RosterController.Initialize(OpenFireConnection);

                // Only in headless mode is the own account also passed to the roster controller.
                if (_isHeadlessClient)
                {
                    RosterController.AddOwnUser(OwnBareJid, OwnChatId);
                }

                // These providers are registered globally through ProviderManager. Archive list
                // and chat IQs, delay elements and carbon elements then parse into the custom
                // types that accept and processStanza look for. They are registered before carbons
                // are requested, so the replies parse.
                ProviderManager.addIQProvider("list", "urn:xmpp:archive", new ListIqProvider());
                ProviderManager.addIQProvider("chat", "urn:xmpp:archive", new ChatIqProvider());
                ProviderManager.addExtensionProvider("x", "jabber:x:delay", new DelayExtensionProvider());
                ProviderManager.addExtensionProvider("received", "urn:xmpp:carbons:2", new CarbonExtensionProvider());
                ProviderManager.addExtensionProvider("sent", "urn:xmpp:carbons:2", new CarbonExtensionProvider());
                EnableCarbonCopies();

                // These loads are queued rather than awaited, so they run after this login item is
                // handled.
                Enqueue(LoadKnownPeer2PeerChatSessionsAsync);
                Enqueue(LoadAllDefaultPersistentMultiUserSessionsAsync);

                // Must be set before SetOwnPresenceAsync, because that method does nothing while
                // not logged in.
                IsLoggedIn = true;

                await SetOwnPresenceAsync(XmppPresenceState.Available, string.Empty);

                // Synchronization resumes from the last stored timestamp. OwnChatId is passed
                // along so that results from an earlier login can be rejected in
                // OnReceivedArchivedMessages.
                _archiveSyncController.StartAutomaticChatHistorySynchronization(ChatHistoryController.GetLastSynchronizationTimestampUtc(), OwnChatId);

                _fileTransferController.Initialize();

                _logger.Trace("done");
            }, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Cancellation and any failure that is not retried, or retries that ran out, all end
            // up in the same cleanup below.
            _logger.Debug("XMPP login cancelled");
            loginFailed = true;
        }
        catch (Exception e)
        {
            _logger.Error(e, "XMPP login failed.");
            loginFailed = true;
        }

        // A successful login and the early returns inside the body skip the cleanup.
        if (!loginFailed)
        {
            return;
        }

        // Error handling.
        IsLoggedIn = false;

        // The reset also clears OwnChatId, closes the history database and nulls the connection.
        await ResetConnectionAsync();
    }

    /// <summary>
    /// Returns true only when settings exist and both NetworkHost and AccessToken are non-empty.
    /// </summary>
    private bool ConnectionSettingsAvailable()
    {
        // The IsConnected flag reflects the health of the oauth authentication related to oneHub services.
        // The connection settings provide additional information for communication with the sip / chat service.

        if (_connectionSettings == null)
        {
            return false;
        }

        if (!string.IsNullOrEmpty(_connectionSettings.NetworkHost) && !string.IsNullOrEmpty(_connectionSettings.AccessToken))
        {
            return true;
        }

        return false;

    }

    /// <summary>
    /// Operate within queue.
    /// </summary>
    /// <returns></returns>
    private async Task ResetConnectionAsync()
    {
        // Runs even when no connection exists, so the login flag, chat id, name cache and
        // controllers are always reset.
        _logger.Debug("");

        try
        {
            IsLoggedIn = false;

            ResetChatId();

            _cachedDisplayNames.Clear();

            _archiveSyncController.StopAutomaticChatHistorySynchronization();
            _fileTransferController.UnInitialize();

            if (OpenFireConnection != null)
            {
                // Teardown order: leave the rooms, remove the chat listeners, dispose the peer
                // sessions, remove the connection listeners, uninitialize the roster, send
                // unavailable presence if still connected, then shut down.
                await LeaveMultiUserChatsAsync();

                _multiUserChatManager.removeInvitationListener(this);
                _chatManager.removeIncomingListener(this);
                _chatManager.removeOutgoingListener(this);
                ClearPeer2PeerChatSessions();
                OpenFireConnection.removeConnectionListener(this);
                OpenFireConnection.removeStanzaListener(this);
                RosterController.UnInitialize();

                if (OpenFireConnection.isConnected())
                {
                    // Announces Unavailable before the shutdown, but only while the socket is
                    // still connected.
                    Presence presencePacket = BuildPresencePacket(XmppPresenceState.Unavailable, string.Empty, PresencePriority);
                    OpenFireConnection.sendStanza(presencePacket);
                }

                OpenFireConnection.instantShutdown();
            }
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
        finally
        {
            // The finally block runs even if teardown throws. Closing the database and nulling the
            // connection and chat manager is what other members check to know they are logged out.
            ChatHistoryController.CloseDatabase();
            OpenFireConnection = null;
            _chatManager = null;
        }
    }

    /// <summary>
    /// Operate within queue.
    /// </summary>
    /// <param name="oneHubGroupMemberships"></param>
    private void OnUciGroupSettingsChanged(IEnumerable<OneHubGroupMembership> oneHubGroupMemberships)
    {
        // The memberships passed in are not used, because the queued loader fetches them again.
        _logger.Trace("");

        Enqueue(LoadAllDefaultPersistentMultiUserSessionsAsync);
    }

    private async Task UpdateChatIdAsync()
    {
        // A missing user id leaves OwnChatId unchanged.
        string userId = _oneHubMeService.User?.Id;
        if (string.IsNullOrEmpty(userId))
        {
            return;
        }

        OwnChatId = await _oneHubChatService.GetChatIdAsync(userId);
    }

    private void ResetChatId()
    {
        OwnChatId = null;
    }

    #region Peer2Peer Chat Sessions

    public IObservable<IChangeSet<Peer2PeerChatSession>> ConnectPeer2PeerChatSessions()
    {
        return _peer2PeerChatSessionSourceList.Connect();
    }

    /// <summary>
    /// Operate within queue.
    /// </summary>
    /// <returns></returns>
    private async Task LoadKnownPeer2PeerChatSessionsAsync()
    {
        // Recreates one session for each peer found in the local history, flagged as initializing.
        _logger.Debug("");

        foreach (var jabberId in ChatHistoryController.GetPeerJabberIds())
        {
            await OpenPeer2PeerChatSessionAsync(jabberId, isInitializing: true);
        }
    }

    /// <summary>
    /// Operate within queue.
    /// </summary>
    /// <returns></returns>
    private async Task UpdatePeer2PeerChatSessionNamesAsync()
    {
        _logger.Trace("");

        // Works on a snapshot so the source list can change while names are filled in.
        List<Peer2PeerChatSession> peer2PeerChatSessions = _peer2PeerChatSessionSourceList.Items.ToList();

        await Task.Run(() =>
        {
            foreach (var p2pChatSession in peer2PeerChatSessions)
            {
                // Sessions that already have a name are skipped. Peers not yet in the roster keep
                // no name until the next roster load queues this again.
                if (p2pChatSession.HasPeerName)
                {
                    continue;
                }

                var displayName = GetDisplayNameForJabberIdFromRoster(p2pChatSession.PeerJabberId);

                if (string.IsNullOrEmpty(displayName))
                {
                    _logger.Debug("Not in roster: " + p2pChatSession.PeerJabberId);
                    continue;
                }

                p2pChatSession.PeerName = displayName;
                _logger.Debug(p2pChatSession.PeerJabberId + " -> " + p2pChatSession.PeerName);
            }
        });
    }

    public async Task<Peer2PeerChatSession> OpenPeer2PeerChatSessionAsync(
        string jabberId,
        bool showChatSession = false,
        bool isInitializing = false)
    {
        _logger.Trace(jabberId);
        // bareFromOrNull turns an unparsable id into null, and the overload below then returns
        // null.
        return await OpenPeer2PeerChatSessionAsync(JidCreate.bareFromOrNull(jabberId), showChatSession, isInitializing);
    }

    public async Task<Peer2PeerChatSession> OpenPeer2PeerChatSessionAsync(
        BareJid bareJid,
        bool showChatSession = false,
        bool isInitializing = false)
    {
        _logger.Trace(bareJid);

        if (bareJid == null)
        {
            return null;
        }

        // With no chat manager, meaning not logged in, no session can be made, so null is
        // returned.
        if (_chatManager == null)
        {
            return null;
        }

        return await Task.Run(() =>
        {
            // The find and create happen under the lock, so a concurrent caller cannot add a
            // second session for the same peer.
            lock (_peer2PeerSessionsLock)
            {
                _logger.Trace($"Enter lock {bareJid}");
                var chatSession = FindPeer2PeerChatSession(bareJid);

                // An existing session is shown only on request. A session created here is hidden
                // unless showChatSession is true; for example, an incoming message opens its
                // session hidden.
                if (showChatSession)
                {
                    chatSession?.ShowChatSession();
                }

                chatSession ??= CreatePeer2PeerChatSession(bareJid, !showChatSession, isInitializing);

                _logger.Trace($"Leave lock {bareJid}");
                return chatSession;
            }
        });
    }

    /// <summary>
    /// Expects _peer2PeerSessionsLock to be held by the caller. Returns null when the history
    /// controller yields no session or the chat manager gives no chat, and adds nothing in that
    /// case.
    /// </summary>
    private Peer2PeerChatSession CreatePeer2PeerChatSession(BareJid bareJid, bool createHidden, bool isInitializing)
    {
        _logger.Trace(bareJid);

        var bareJidEntity = bareJid.asEntityBareJidIfPossible();
        var displayName = GetDisplayNameForJabberIdFromRoster(bareJid);
        var historyChatSession = ChatHistoryController.TryGetChatSession(bareJid.ToString(), createHidden, isInitializing);

        if (historyChatSession == null)
        {
            _logger.Warn("No chat history session found or created, can't start chat with " + bareJidEntity.asEntityBareJidString());
            return null;
        }

        org.jivesoftware.smack.chat2.Chat chat = _chatManager?.chatWith(bareJidEntity);

        if (chat == null)
        {
            _logger.Warn("Can't start chat with " + bareJidEntity.asEntityBareJidString());
            return null;
        }

        var peer2PeerChatSession = new Peer2PeerChatSession(this, OwnBareJid, bareJid, displayName, historyChatSession, chat);

        _peer2PeerChatSessionSourceList.Add(peer2PeerChatSession);

        return peer2PeerChatSession;
    }

    private Peer2PeerChatSession FindPeer2PeerChatSession(BareJid bareJid)
    {
        _logger.Trace(bareJid);

        // Matches on the value of the peer's bare JID through HasEqualValue.
        Peer2PeerChatSession chatSession = _peer2PeerChatSessionSourceList.Items.FirstOrDefault(cs => cs.PeerBareJid.HasEqualValue(bareJid));

        if (chatSession != null)
        {
            _logger.Trace($"Found peer2peer session with {bareJid}");
        }

        return chatSession;
    }

    private void ClearPeer2PeerChatSessions()
    {
        _logger.Trace("");

        // Each session is disposed and the list is emptied inside one Edit, so subscribers get a
        // single change set.
        _peer2PeerChatSessionSourceList.Edit(innerList =>
        {
            foreach (var chatSession in innerList)
            {
                chatSession.Dispose();
            }

            innerList.Clear();
        });
    }

    public void newIncomingMessage(EntityBareJid @from, Message message, org.jivesoftware.smack.chat2.Chat chat)
    {
        // The Smack callback only queues the work. The session lookup runs later on the thread
        // pool.
        Enqueue(() => Task.Run(async () =>
        {
            // A sender whose resource contains the room service name is skipped, because room
            // traffic is handled by the room sessions.
            if (@from.getResourceOrEmpty().ToString().Contains(ChatRoomServiceName))
            {
                // ignore incoming multi chat messages
                return;
            }

            // Finds or creates a hidden session for the sender's bare JID. Processing is skipped
            // if none can be made.
            var chatSession = await OpenPeer2PeerChatSessionAsync(@from.asBareJid());
            chatSession?.ProcessMessage(chat, message);
        }));
    }

    /// <summary>
    /// Required by OutgoingChatMessageListener; outgoing messages need no handling here.
    /// </summary>
    public void newOutgoingMessage(EntityBareJid ebj, MessageBuilder mb, org.jivesoftware.smack.chat2.Chat c)
    {
    }

    public async Task<bool> SendMessageAsync(string jabberId, string message)
    {
        // An empty or null id is rejected with false before any parsing.
        if (string.IsNullOrEmpty(jabberId))
        {
            return false;
        }

        var bareJid = JidCreate.bareFrom(jabberId);
        // This find-or-create runs under _peer2PeerSessionsLock.
        Peer2PeerChatSession chatSession;
        lock (_peer2PeerSessionsLock)
        {
            // Same find-or-create rule as OpenPeer2PeerChatSessionAsync, but a new session is
            // created visible.
            chatSession = FindPeer2PeerChatSession(bareJid) ?? CreatePeer2PeerChatSession(bareJid, false, false);
        }

        if (chatSession == null)
        {
            return false;
        }

        // Only a NoError result counts as sent. It also marks every message in that session as
        // seen.
        var success = await chatSession.SendChatMessageAsync(message) == ChatResultCode.NoError;
        if (success)
        {
            chatSession.SetAllMessagesSeen();
        }

        return success;
    }

    public FileTransferDetails SendFile(Peer2PeerChatSession chatSession, string localFileFullPath)
    {
        // Records a metric tagged "Image" or "File" based on the file name, then hands the
        // transfer to the file controller.
        Tracking.TrackMetrics("SendFile", localFileFullPath.IsImageFilename() ? "Image" : "File");
        return _fileTransferController.SendFile(chatSession, localFileFullPath);
    }

    public FileTransferDetails ReceiveFile(Peer2PeerChatSession chatSession, FileTransferDetails fileTransferDetails, string destinationFolder = null)
    {
        return _fileTransferController.ReceiveFile(chatSession, fileTransferDetails, destinationFolder);
    }

    public void RejectFile(Peer2PeerChatSession chatSession, FileTransferDetails fileTransferDetails)
    {
        _fileTransferController.RejectFile(chatSession, fileTransferDetails);
    }

    #endregion

    #region Search

    public IObservable<IChangeSet<ChatMessageCollection>> ConnectSearchResults()
    {
        return _searchResults.Connect();
    }

    /// <summary>
    /// Starts a new search: the old results and offset are cleared, the query is stored, and the
    /// first page is loaded. A null session stores an empty peer id.
    /// </summary>
    public void SearchMessages(BaseChatSession chatSession, string searchString, int count = 25)
    {
        ClearSearchResults();
        _lastSearchedString = searchString;
        _lastSearchedJabberId = chatSession?.PeerJabberId ?? string.Empty;
        LoadMoreSearchResults(count);
    }

    public bool LoadMoreSearchResults(int count)
    {
        // Continues from the stored offset with the stored query.
        var searchResultCollections = SearchMessageCollections(_lastSearchedJabberId, _lastSearchedString, _nextSearchOffset, count, out var foundMessagesCount);
        if (!searchResultCollections.Any())
        {
            // Returns false, with nothing added, when no more messages match.
            return false;
        }

        // The offset grows by the number of messages, not groups. For example, 25 messages over 3
        // days add 3 collections and move the offset from 0 to 25.
        _nextSearchOffset += foundMessagesCount;
        _searchResults.AddRange(searchResultCollections);

        return true;
    }

    public void ClearSearchResults()
    {
        // Only the offset is reset here. The stored query stays until the next SearchMessages
        // call.
        _nextSearchOffset = 0;
        _searchResults.Edit(innerList =>
        {
            innerList.Clear();
        });
    }

    #endregion

    #region general chat methods

    public async Task SetAllMessagesSeenAsync()
    {
        // Works on a snapshot so the list can change while sessions are marked.
        await Task.Run(()
            => _peer2PeerChatSessionSourceList.Items.ToList().ForEach(chatSession => chatSession.SetAllMessagesSeen()));
    }

    public async Task SetSessionMessageSeenAsync(string jabberId, string messageHash)
    {
        // An unknown jabber id matches no session, and nothing happens.
        await Task.Run(() => GetP2PChatSession(jabberId)?.SetMessageSeen(messageHash));
    }

    public void SetAutoAcceptImageFiles(bool isEnabled)
    {
        _fileTransferController.AutoAcceptImageFiles = isEnabled;
    }

    public void SetReceivedFilesFolder(string folderPath)
    {
        _fileTransferController.ReceivedFilesFolder = folderPath;
    }

    public void UpdateChatMessageSeen(ChatMessage chatMessage)
    {
        ChatHistoryController.UpdateChatMessageSeen(chatMessage);
    }

    public List<ChatMessage> GetMessages(string jabberId, string searchString, int offset, int count)
    {
        return ChatHistoryController.GetMessages(jabberId, searchString, offset, count);
    }

    public bool TryAddChatMessageToHistory(ChatMessage chatMessage)
    {
        return ChatHistoryController.TryAddChatMessage(chatMessage);
    }

    public void UpdateChatSessionIsHidden(ChatSession chatSession)
    {
        ChatHistoryController.UpdateChatSessionIsHidden(chatSession);
    }

    public RosterEntryWithPresence GetRosterEntryForJabberId(BareJid bareJid)
    {
        return RosterController.GetRosterEntryForJabberId(bareJid);
    }

    public string GetNewStanzaId()
    {
        return StanzaIdSource.getNewStanzaId();
    }

    public bool SendStanza(Message message)
    {
        // Returns false when no connection exists. Otherwise the stanza is logged and sent, and
        // true is returned.
        if (OpenFireConnection == null)
        {
            return false;
        }

        LogPacket(true, message, "Peer2PeerChatSession.SendChatMessage");

        OpenFireConnection.sendStanza(message);

        return true;
    }

    private Peer2PeerChatSession GetP2PChatSession(string jabberId)
    {
        // Uses an exact, case-sensitive string comparison on PeerJabberId.
        return _peer2PeerChatSessionSourceList.Items.FirstOrDefault(p => p.PeerJabberId.Equals(jabberId));
    }

    #endregion

    #region search

    /// <summary>
    /// Fetches one page of matching messages and groups them by peer and calendar date. For
    /// example, bob's messages from two days give two collections. foundMessagesCount is the raw
    /// message count, which the caller adds to the offset.
    /// </summary>
    private List<ChatMessageCollection> SearchMessageCollections(
        string peerJabberId,
        string searchString,
        int offset,
        int count,
        out int foundMessagesCount)
    {
        List<ChatMessage> chatMessages = ChatHistoryController.GetMessages(peerJabberId, searchString, offset, count);
        foundMessagesCount = chatMessages.Count;

        return chatMessages.GroupBy(
                x => new { x.PeerJabberId, x.Timestamp.Date },
                (key, value) =>
                {
                    var chatMessageCollection = new ChatMessageCollection(key.PeerJabberId, key.Date);
                    // Messages inside each collection are added newest first.
                    value.OrderByDescending(x => x.Timestamp).ToList()
                        .ForEach(chatMessageCollection.AddChatMessage);

                    // A collection without a title is given the user's own display name when it
                    // has no peer id, and otherwise the roster name of the peer.
                    if (string.IsNullOrEmpty(chatMessageCollection.Title))
                    {
                        chatMessageCollection.Title = string.IsNullOrEmpty(chatMessageCollection.PeerJabberId)
                            ? DisplayName
                            : GetDisplayNameForJabberIdFromRoster(chatMessageCollection.PeerJabberId);
                    }

                    return chatMessageCollection;
                })
            .ToList();
    }
    #endregion

    #region Multi User Chat Sessions

    /// <summary>
    /// Operate within queue.
    /// </summary>
    private async Task LoadAllDefaultPersistentMultiUserSessionsAsync()
    {
        // Fetches the current group memberships and passes them on. A null result makes the
        // overload return without doing anything.
        List<OneHubGroupMembership> oneHubGroupMemberships = await _oneHubGroupService?.GetGroupMembershipsAsync();
        await LoadAllDefaultPersistentMultiUserSessionsAsync(oneHubGroupMemberships);

    }

    /// <summary>
    /// Operate within queue.
    /// </summary>
    private async Task LoadAllDefaultPersistentMultiUserSessionsAsync(IEnumerable<OneHubGroupMembership> oneHubGroupMemberships)
    {
        _logger.Trace("");

        if (oneHubGroupMemberships == null)
        {
            return;
        }

        // Only memberships whose name is also a roster group get a room.
        var rosterGroups = RosterController.GetRosterGroupNames();

        foreach (var m in oneHubGroupMemberships)
        {
            string groupName = m.Name;

            if (!rosterGroups.Contains(groupName))
            {
                continue;
            }

            _logger.Trace(groupName ?? "");

            // The room name is the lower-cased group name and the subject is the original name.
            // "Sales", for example, targets the room "sales" at the room service once invalid
            // characters are removed.
            await CreateOrJoinPersistentMultiUserChatAsync(groupName.ToLower(), groupName);
        }
    }

    public IObservable<IChangeSet<MultiUserChatSession>> ConnectMultiUserChatSessions()
    {
        return _multiUserChatSessionSourceList.Connect();
    }

    public async Task<MultiUserChatSession> CreateTemporaryMultiUserChatAsync(string subject)
    {
        _logger.Info("");

        // Returns null when not logged in.
        if (_chatManager == null)
        {
            return null;
        }

        if (OpenFireConnection != null)
        {
            try
            {
                // A new GUID gives each temporary room a unique name. The room is created as
                // non-persistent.
                var multiUserChat = await CreateAndConfigureMultiUserChatAsync(
                    GetChatRoomJidFromName(Guid.NewGuid().ToString()), false, subject);

                var chatSession = new MultiUserChatSession(
                    this, OwnBareJid, multiUserChat.getRoom(), string.Empty,
                    multiUserChat, true, false, subject);

                // The new session is published to subscribers. Any failure is logged and leads to
                // null.
                _multiUserChatSessionSourceList.Edit(innerList => innerList.Add(chatSession));
                return chatSession;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Could not create multi user chat.");
            }
        }

        return null;
    }

    public Task ShowChatSessionAsync(BaseChatSession chatSession)
    {
        chatSession.ShowChatSession();
        return Task.CompletedTask;
    }

    public async Task<MultiUserChatSession> CreateOrJoinPersistentMultiUserChatAsync(string chatRoomName, string subject)
    {
        _logger.Trace(chatRoomName);

        // Returns null when not logged in, before building a room JID that depends on XmppDomain.
        if (_chatManager == null)
        {
            return null;
        }

        var chatRoomJid = GetChatRoomJidFromName(chatRoomName);

        return await CreateOrJoinPersistentMultiUserChatAsync(chatRoomJid, subject);
    }

    private EntityBareJid GetChatRoomJidFromName(string chatRoomName)
    {
        // Strips the characters not allowed in a room name and then appends the room service,
        // giving "name@chatrooms.<domain>".
        return JidCreate.entityBareFrom($"{chatRoomName.RemoveInvalidCharactersFromChatRoomName()}@{ChatRoomServiceName}");
    }

    /// <summary>
    /// Gives a meaningful name only after login has set XmppDomain.
    /// </summary>
    private string ChatRoomServiceName => $"{ChatRoomServiceShortName}.{XmppDomain}";

    private async Task<MultiUserChatSession> CreateOrJoinPersistentMultiUserChatAsync(EntityBareJid chatRoomJabberId, string subject)
    {
        if (OpenFireConnection != null)
        {
            try
            {
                MultiUserChat multiUserChat;
                _logger.Trace($"JabberId: {chatRoomJabberId}");

                // A session already listed for this room is returned as it is, with no second
                // join.
                var sessionAlreadyReady = _multiUserChatSessionSourceList.Items.FirstOrDefault(cs => cs.PeerBareJid.HasEqualValue(chatRoomJabberId));
                if (sessionAlreadyReady != null)
                {
                    _logger.Trace($"Return existing session {sessionAlreadyReady.RoomBareJid}");
                    return sessionAlreadyReady;
                }

                // Joining an existing room is tried first. Only when that yields null is a
                // persistent room created and configured.
                multiUserChat = await TryJoinPersistentMultiUserChatAsync(chatRoomJabberId)
                                ?? await CreateAndConfigureMultiUserChatAsync(chatRoomJabberId, true, subject);

                if (multiUserChat == null)
                {
                    return null;
                }

                EntityBareJid roomBareJid = multiUserChat.getRoom();

                MultiUserChatSession newChatSession = new MultiUserChatSession(this, OwnBareJid, roomBareJid,
                    string.Empty, multiUserChat, true, true, subject);

                _multiUserChatSessionSourceList.Edit(innerList => innerList.Add(newChatSession));

                return newChatSession;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Could not create multi user chat.");
            }
        }

        return null;
    }

    public async Task<bool> DestroyPersistentMultiUserChat(EntityBareJid roomBareJid)
    {
        _logger.Info(roomBareJid);

        // Returns true whenever a connection exists and nothing throws, even when no session
        // matched the room.
        return await Task.Run(() =>
        {
            if (OpenFireConnection != null)
            {
                try
                {
                    var chatSession =
                        _multiUserChatSessionSourceList.Items.FirstOrDefault(cs => cs.RoomBareJid.HasEqualValue(roomBareJid));
                    chatSession?.Destroy();

                    return true;
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Could not destroy multi user chat.");
                }
            }

            return false;
        });
    }

    /// <summary>
    /// Creates the room under the user's nickname, then fills and sends the configuration form.
    /// Persistent rooms are made public with up to 3000 users; temporary rooms are made non-public
    /// with up to 50. Exceptions are logged and rethrown to the caller.
    /// </summary>
    private async Task<MultiUserChat> CreateAndConfigureMultiUserChatAsync(EntityBareJid chatRoomJabberId, bool makeRoomPersistent, string subject)
    {
        MultiUserChat multiUserChat = null;

        await Task.Run(() =>
        {
            try
            {
                _logger.Info($"Create new multi user chat. Name: {chatRoomJabberId}, persistent: {makeRoomPersistent}");
                multiUserChat = _multiUserChatManager.getMultiUserChat(chatRoomJabberId);
                string nickName = GetMultiUserChatNickName();
                _logger.Debug("Create chat room with own nick name " + nickName);
                multiUserChat.create(Resourcepart.from(nickName));

                _logger.Debug("Get configuration form");
                var form = multiUserChat.getConfigurationForm().getFillableForm();
                // A non-empty subject is set on the room, copied into the description, and the
                // form allows it to be changed.
                if (!string.IsNullOrEmpty(subject))
                {
                    _logger.Debug("Change subject");
                    multiUserChat.changeSubject(subject);
                    form.setAnswer("muc#roomconfig_roomdesc", subject);
                    form.setAnswer("muc#roomconfig_changesubject", "1");
                }

                _logger.Debug("Fill form");
                form.setAnswer("muc#roomconfig_persistentroom", makeRoomPersistent ? "1" : "0");
                form.setAnswer("muc#roomconfig_allowinvites", "1");
                form.setAnswer("muc#roomconfig_maxusers", makeRoomPersistent ? 3000 : 50);
                form.setAnswer("muc#roomconfig_publicroom", makeRoomPersistent ? "1" : "0");

                _logger.Debug("Send form");
                multiUserChat.sendConfigurationForm(form);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Creating multiUserChat failed");
                throw;
            }
        });

        return multiUserChat;
    }

    private async Task<MultiUserChat> TryJoinPersistentMultiUserChatAsync(EntityBareJid chatRoomJabberId)
    {
        return await Task.Run(() =>
        {
            try
            {
                _logger.Info($"JabberId: {chatRoomJabberId}");
                MultiUserChat multiUserChat = null;

                try
                {
                    // Service discovery on the room JID tells whether the room exists. Any error,
                    // such as an XMPP error reply, leaves the room null, and the caller then
                    // creates it.
                    var discoverInfo = ServiceDiscoveryManager.getInstanceFor(OpenFireConnection).discoverInfo(chatRoomJabberId);
                    _logger.Info($"Found room {discoverInfo.getFrom()}");
                    multiUserChat = _multiUserChatManager.getMultiUserChat(chatRoomJabberId);
                }
                catch (XMPPException.XMPPErrorException e)
                {
                    _logger.Info(e.getMessage().Replace("XMPP error ", "").Replace("XMPPError: ", ""));
                }
                catch (Exception e)
                {
                    _logger.Warn(e);
                }

                if (multiUserChat == null)
                {
                    return null;
                }
                var mucEnterConfigurationBuilder = multiUserChat.getEnterConfigurationBuilder(Resourcepart.from(GetMultiUserChatNickName()));
                // Without this history addition, the multi chat has no history after starting the client.
                var navStartDateTime = DateTime.Now.Date;
                java.util.Date navStartDate = navStartDateTime.AddDays(-27).ConvertUciTimestampWithAdjustment();
                mucEnterConfigurationBuilder.requestHistorySince(navStartDate);
                mucEnterConfigurationBuilder.requestMaxStanzasHistory(100);
                mucEnterConfigurationBuilder.timeoutAfter(20000);

                multiUserChat.join(mucEnterConfigurationBuilder.build());

                return multiUserChat;
            }
            catch (Exception e)
            {
                // A failed join also yields null, so the caller moves on to creating the room.
                _logger.Error(e, "Join multiUserChat failed");
            }

            return null;
        });
    }

    private async Task LeaveMultiUserChatsAsync()
    {
        await Task.Run(() =>
        {
            // Each session is disposed and the list is cleared in one Edit, so subscribers see a
            // single change.
            _multiUserChatSessionSourceList.Edit(innerList =>
            {
                foreach (var chatSession in innerList)
                {
                    chatSession.Dispose();
                }

                innerList.Clear();
            });
        });
    }

    public void invitationReceived(XMPPConnection connection, MultiUserChat multiUserChat, EntityJid inviter, string reason, string password, Message message, org.jivesoftware.smackx.muc.packet.MUCUser.Invite invitation)
    {
        // Handled in the queue. The invitation is ignored when no connection exists or a session
        // for the room already exists.
        Enqueue(() => Task.Run(() =>
        {
            if (OpenFireConnection == null)
            {
                return;
            }

            LogPacket(false, message, nameof(invitationReceived));

            try
            {
                var chatSession = _multiUserChatSessionSourceList.Items.FirstOrDefault(cs => cs.RoomBareJid.HasEqualValue(multiUserChat.getRoom()));

                if (chatSession != null)
                {
                    _logger.Trace($"Received invitation for chat room where we already participate: {multiUserChat}");
                    return;
                }


                // The join runs before the session below is added, so no session is added for a
                // room that could not be joined.
                try
                {
                    // Joins with the user's nickname and the password from the invitation.
                    multiUserChat.join(Resourcepart.from(GetMultiUserChatNickName()), password);
                }
                catch (Exception e)
                {
                    // Already joined
                    // Possible startup race condition involving an ArchiveSynchronization IQ query
                    if (!multiUserChat.isJoined())
                    {
                        _logger.Warn(e, "Join multiUserChat failed");
                        return;
                    }
                }

                // The session takes its subject from the room.
                chatSession = new MultiUserChatSession(this, OwnBareJid, multiUserChat.getRoom(), string.Empty, multiUserChat, false, false, multiUserChat.getSubject());
                _multiUserChatSessionSourceList.Edit(innerList => innerList.Add(chatSession));

            }
            catch (Exception)
            {
                // Ignore, there are some packets that can cause exceptions here
            }
        }));
    }

    #endregion

    #region Message Archive Management

    internal void OnReceivedArchivedMessages(List<ChatMessageElement> chatMessageElements, string start, string jabberId, DateTime lastSync, string ownJabberId)
    {
        // Results tagged with a chat id other than the current OwnChatId belong to an earlier
        // login and are dropped.
        if (ownJabberId != OwnChatId)
        {
            _logger.Trace("Ignore, received archive chat messages had been requested by previous login");
            return;
        }

        Enqueue(() => OnReceivedArchivedMessagesAsync(chatMessageElements, start, jabberId, lastSync, ownJabberId));
    }

    /// <summary>
    /// Operate within queue.
    /// </summary>
    private async Task OnReceivedArchivedMessagesAsync(List<ChatMessageElement> chatMessageElements, string start, string jabberId, DateTime lastSync, string ownJabberId)
    {
        // Handled in the queue. The chat id is checked again because a logout or new login may
        // have happened since the message was queued.
        await Task.Run(async () =>
        {
            // 2021-12-19T16:22:50Z

            _logger.Trace("Start: " + start + ", with: " + jabberId);

            if (ownJabberId != OwnChatId)
            {
                _logger.Trace("Ignore, received archive chat messages had been requested by previous login");
                return;
            }

            // Archive results for room JIDs are skipped, because rooms get their history when they
            // are joined.
            if (jabberId.Contains("@chatrooms."))
            {
                _logger.Warn("Ignore, received archive chat messages grom multi-user chat");
                return;
            }

            var cultureInfo = CultureInfo.InvariantCulture;
            // The start time is parsed with the invariant culture and adjusted to UTC. A value
            // that does not come out with the UTC kind is rejected.
            if (!DateTime.TryParse(start, cultureInfo, DateTimeStyles.AdjustToUniversal, out DateTime timestampUtc))
            {
                _logger.Warn("Could not parse timestamp: " + start);
                return;
            }

            if (timestampUtc.Kind != DateTimeKind.Utc)
            {
                _logger.Warn("Not UTC");
                return;
            }

            DateTime timestampLocal = timestampUtc.ToLocalTime();

            // The session is found or created hidden for the archived peer. If none can be made,
            // the batch is dropped.
            var chatSession = await OpenPeer2PeerChatSessionAsync(jabberId);

            if (chatSession == null)
            {
                return;
            }

            foreach (ChatMessageElement element in chatMessageElements)
            {
                // Each element is stored as an offset in seconds from the start. For example, a
                // start of 10:00:00Z and 90 seconds give 10:01:30 UTC, shown in local time.
                DateTime messageTimestamp = timestampLocal.AddSeconds(element.Seconds);
                if (element.Outbound)
                {
                    chatSession.AddSentChatMessage(element.MessageId, element.Body, messageTimestamp);
                }
                else
                {
                    // Received archive messages are added silently, using the roster name of the
                    // peer.
                    chatSession.AddReceivedChatMessage(JidCreate.bareFrom(jabberId), element.MessageId, element.Body, messageTimestamp,
                        GetDisplayNameForJabberIdFromRoster(jabberId), silent: true);
                }
            }

            // The sync timestamp is stored only after the whole batch has been added.
            ChatHistoryController.UpdateLastSynchronizationTimestampUtc(lastSync);
        });
    }
    #endregion

    /// <summary>
    /// Set own XMPP presence.
    /// </summary>
    /// <param name="presenceState"></param>
    /// <param name="message"></param>
    public async Task SetOwnPresenceAsync(XmppPresenceState presenceState, string message)
    {
        // Does nothing while there is no connection or not logged in. A failure to send is
        // ignored.
        await Task.Run(() =>
        {
            if (OpenFireConnection == null)
            {
                return;
            }

            if (!IsLoggedIn)
            {
                return;
            }

            _logger.Debug($"Set own presence state: {presenceState}");

            const int priority = PresencePriority; // Priority of the presence packet. If more than one client is online the one with the highest priority wins

            Presence presencePacket = BuildPresencePacket(presenceState, message, priority);

            LogPacket(true, presencePacket, "SetOwnPresence");
            try
            {
                OpenFireConnection.sendStanza(presencePacket);
            }
            catch (Exception)
            {
            }
        });
    }

    /// <summary>
    /// Starts from unavailable/away. A non-negative priority replaces these with the UciUtils
    /// mapping of the state. Every caller in this class passes 5.
    /// </summary>
    private static Presence BuildPresencePacket(XmppPresenceState presenceState, string message, int priority)
    {
        Presence.Type presenceType = Presence.Type.unavailable;
        Presence.Mode presenceMode = Presence.Mode.away;

        if (priority >= 0)
        {
            UciUtils.ConvertPresence(presenceState, ref presenceType, ref presenceMode);
        }
        else
        {
            // Priority below 0 -> Don't participate in routing
            presenceType = Presence.Type.available;
            presenceMode = Presence.Mode.xa;
        }

        // Each presence gets a fresh stanza id from the shared source.
        return StanzaBuilder.buildPresence(StanzaIdSource.getNewStanzaId())
            .ofType(presenceType)
            .setMode(presenceMode)
            .setStatus(message).setPriority(priority).build();
    }

    public void connecting(XMPPConnection connection)
    {
        _logger.Trace("");
    }

    public void connected(XMPPConnection connection)
    {
        _logger.Info("");
    }

    public void authenticated(XMPPConnection connection, bool resumed)
    {
        _logger.Debug($"Resumed: {resumed}");
    }

    public void connectionClosed()
    {
        _logger.Info("");
        // Only the login flag is cleared here. No reconnect is queued for a normal close.
        IsLoggedIn = false;
    }

    public void connectionClosedOnError(java.lang.Exception ex)
    {
        _logger.Error(ex, "connectionClosedOnError");
        // After an error close, a full login is queued again when the settings are still complete.
        // LoginAsync begins with a reset, so the broken connection is cleaned up first.
        IsLoggedIn = false;

        if (!ConnectionSettingsAvailable())
        {
            return;
        }

        try
        {
            Enqueue(LoginAsync);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Smack filter for this listener. Only the custom archive IQ packets, matched by class-name
    /// suffix, and plain Message stanzas that carry a carbons:2 extension pass. Everything else,
    /// including null, returns false.
    /// </summary>
    public bool accept(Stanza receivedStanza)
    {
        if (receivedStanza == null)
        {
            return false;
        }

        LogPacket(false, receivedStanza, "accept");

        try
        {
            var stanzaFullName = receivedStanza.getClass().getCanonicalName();
            // Cast to IqCollectionListPacket.getChat results in System.InvalidCastException
            // Apparently related to .net string nuget package being deleted one
            if (stanzaFullName.EndsWith(".IqCollectionListPacket") || stanzaFullName.EndsWith(".IqChatPacket"))
            {
                return true;
            }

            if (stanzaFullName == "org.jivesoftware.smack.packet.Message")
            {
                return (receivedStanza as Message)?.getExtension("urn:xmpp:carbons:2") != null;
            }
        }
        catch (InvalidCastException)
        {
        }

        return false;
    }

    public void processStanza(Stanza receivedPacket)
    {
        // Handled in the queue on the thread pool. Archive IQs go to the archive controller, and
        // every other non-message stanza is ignored.
        Enqueue(() => Task.Run(() =>
            {
                if (receivedPacket == null)
                {
                    return;
                }

                LogPacket(false, receivedPacket, "processPacket");

                try
                {
                    // Assume it's a response.
                    if (receivedPacket is IqCollectionListPacket iqCollectionListPacket)
                    {
                        _archiveSyncController.OnIqCollectionListReceived(iqCollectionListPacket);
                        return;
                    }

                    if (receivedPacket is IqChatPacket iqChatPacket)
                    {
                        _archiveSyncController.OnIqChatReceived(iqChatPacket);
                        return;
                    }

                    // Assume it's a Message.
                    if (receivedPacket is not Message receivedMessage)
                    {
                        return;
                    }

                    var carbonCopy = CarbonExtension.GetFrom(receivedMessage);
                    if (carbonCopy != null)
                    {
                        var carbonSender = receivedMessage.getFrom();
                        // A carbon copy is used only when its sender's bare JID equals the user's
                        // own bare JID. Copies from any other sender, or arriving before the own
                        // JID is known, are dropped.
                        if (carbonSender == null || OwnBareJid == null || !carbonSender.asBareJid().HasEqualValue(OwnBareJid))
                        {
                            _logger.Warn($"Ignore carbon copy not sent from own account: {carbonSender}");
                            return;
                        }

                        OnCarbonCopyReceived(carbonCopy);
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                }
            })
        );
    }

    private void OnCarbonCopyReceived(CarbonExtension carbonCopy)
    {
        // A forwarded stanza that is not a message, or has an empty body, is skipped.
        var forwarded = carbonCopy.GetForwarded();
        var direction = carbonCopy.GetDirection();
        var forwardedMessage = forwarded.getForwardedStanza() as Message;
        if (string.IsNullOrEmpty(forwardedMessage?.getBody()))
        {
            return;
        }

        // For a sent copy the peer is the recipient, and for a received copy the sender. For
        // example, a copy of a message to bob is filed under bob.
        var peerJabberId = direction == CarbonExtension.Direction.Sent
            ? forwardedMessage.getTo()
            : forwardedMessage.getFrom();

        // The session lookup is started on the thread pool and not awaited, so the queued item
        // finishes before the copy is applied.
        Task.Run(async () =>
        {
            var chatSession = await OpenPeer2PeerChatSessionAsync(peerJabberId.asBareJid());

            if (chatSession == null)
            {
                return;
            }

            _logger.Trace($"Received carbon copy. Peer: {peerJabberId}, direction: {direction}");
            chatSession.OnCarbonCopyReceived(forwardedMessage, direction == CarbonExtension.Direction.Sent);
        });
    }

    private void EnableCarbonCopies()
    {
        try
        {
            // Asks the server for carbons from the user's own full JID. Any error is only logged,
            // and login continues.
            var requestCcPacket = new IqCarbonRequest(true);
            requestCcPacket.setFrom(OwnJid);

            LogPacket(true, requestCcPacket, "EnableCarbonCopies");

            OpenFireConnection?.sendStanza(requestCcPacket);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// Operate within queue.
    /// </summary>
    /// <param name="loaded"></param>
    private void OnRosterLoaded(bool loaded)
    {
        _logger.Trace($"{loaded}");

        // Only a completed load triggers the name update and the room loading.
        if (!loaded)
        {
            return;
        }

        _logger.Debug("Roster loaded");

        Enqueue(UpdatePeer2PeerChatSessionNamesAsync);
        Enqueue(LoadAllDefaultPersistentMultiUserSessionsAsync);
    }

    public List<ChatParticipant> GetAllAvailableChatParticipants()
    {
        // Returns the roster entries as chat participants sorted by display name.
        return RosterController.GetRosterEntries().OrderBy(s => s.DisplayName).ToList();
    }

    public string GetDisplayNameForJabberIdFromRoster(string bareJabberId)
    {
        // Parses the string as a bare JID before the lookup.
        return GetDisplayNameForJabberIdFromRoster(JidCreate.bareFrom(bareJabberId));
    }

    /// <summary>
    /// Get displayName from phone book.
    /// </summary>
    /// <param name="bareJid"></param>
    public string GetDisplayNameForJabberIdFromRoster(BareJid bareJid)
    {
        // Only non-empty names are cached, so a peer missing from the roster is looked up again on
        // the next call.
        if (_cachedDisplayNames.TryGetValue(bareJid, out var cachedDisplayName))
        {
            return cachedDisplayName;
        }
        
        var displayName = GetRosterEntryForJabberId(bareJid)?.DisplayName ?? string.Empty;
        if (string.IsNullOrEmpty(displayName))
        {
            return displayName;
        }

       _cachedDisplayNames.TryAdd(bareJid, displayName);

        return displayName;
    }

    public string GetMultiUserChatNickName()
    {
        // Falls back to the user id when the display name is empty. The chat id is appended in
        // angle brackets, for example "Ada Lovelace <chat id>".
        string nickname = DisplayName ?? string.Empty;
        if (string.IsNullOrEmpty(nickname))
        {
            nickname = OwnXmppUserId;
        }

        return $"{nickname} <{OwnChatId}>";
    }

    public void LogPacket(bool outbound, Stanza packet, string location)
    {
        string direction = outbound ? "OUT =>" : "IN <=";
        try
        {
            // Message bodies are removed with StripChatMessageBody before the XML is traced. Any
            // failure while logging is ignored.
            string packetString = packet.toXML().toString().StripChatMessageBody();
            _logger.Trace($"{location}\r\n--- XMPP --- {direction}\r\n{packetString}\r\n");
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Calculate exponential backoff.
    /// 2^(attempt + 6) * 100 ms, capped at 120 s => 12.8s, 25.6s, 51.2s, 102.4s, 120s,...
    /// </summary>
    /// <param name="attempt"></param>
    private static TimeSpan CalculateSleepDuration(int attempt)
    {
        // Polly counts retries from 1, so the first wait is 2^7·100 = 12,800 ms. The cap of
        // 120,000 ms applies from the fifth retry onward.
        return TimeSpan.FromMilliseconds(Math.Min(Math.Pow(2, attempt + 6) * 100, 120000));
    }

    private async Task InitializeCancellationToken()
    {
        // The previous token is cancelled before it is disposed, so a login still holding it stops
        // instead of seeing a disposed source.
        await CancelLoginAsync();
        DisposeCancellationToken();

        _loginCancellationTokenSource = new CancellationTokenSource();
    }

    /// <summary>
    /// Awaitable variant used inside the queued login. A null source means nothing to cancel.
    /// </summary>
    private async Task CancelLoginAsync()
    {
        if (_loginCancellationTokenSource == null)
        {
            return;
        }

        try
        {
            await _loginCancellationTokenSource.CancelAsync();
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// Synchronous variant used from ProcessAuthentication. It cancels right away, without waiting
    /// for the queue.
    /// </summary>
    private void CancelLogin()
    {
        if (_loginCancellationTokenSource == null)
        {
            return;
        }

        try
        {
            _loginCancellationTokenSource.Cancel();
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    private void DisposeCancellationToken()
    {
        if (_loginCancellationTokenSource == null)
        {
            return;
        }

        try
        {
            _loginCancellationTokenSource.Dispose();
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
        finally
        {
            // Set to null even if Dispose throws, so later cancel calls do nothing.
            _loginCancellationTokenSource = null;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            // Ends both subscriptions first so no new login or room load is queued. It then shuts
            // the connection down directly, without a reset, and disposes each controller. The
            // _disposed flag makes repeated calls skip this block, while the base Dispose is still
            // called each time.
            if (disposing)
            {
                _uciGroupSettingsSubscribe.Dispose();
                _connectionStateSubscribe.Dispose();

                if (OpenFireConnection != null)
                {
                    _logger.Debug("Instant shutdown");
                    OpenFireConnection?.instantShutdown();
                }

                ChatHistoryController.CloseDatabase();
                ChatHistoryController.Dispose();
                RosterController.Dispose();
                _archiveSyncController.Dispose();
                _fileTransferController.Dispose();
            }

            _disposed = true;
        }

        base.Dispose(disposing);
    }
}
