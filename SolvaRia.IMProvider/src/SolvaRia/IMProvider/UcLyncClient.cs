/*
 * Exposes a COM-visible Lync client object to Office whose live behavior is tracking the
 * connection and managing contacts through one shared UcOfficeContactManager. Connection reports
 * enter through UpdateConnectionStateAsync. SetConnectionState records the old and new client
 * states and the change flags. UpdateConnectionStatesAsync then reads those flags to look up or
 * refresh the user's own contact, and to decide whether to update the contact manager and the
 * OnStateChanged subscribers. The connection fields carry state from one report to the next, so
 * SetConnectionState must always run before the update step.
 */
using Microsoft.Office.Uc;
using NLog;
using SolvaRia.IMProvider.EventData;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ClientState = Microsoft.Office.Uc.ClientState;

namespace SolvaRia.IMProvider;

 [ClassInterface(ClassInterfaceType.None)]
 [ComVisible(true)]
 [ComSourceInterfaces(typeof(_ILyncClientEvents))]
public class UcLyncClient : LyncClient
{
    private readonly Logger _logger;
    private readonly UcOfficeIntegration _ucOfficeIntegration;
    private readonly UcOfficeContactManager _contactManager;

    private UcSelf _self;

    /// <summary>
    /// Both states are derived from _isConnected || _wasConnected, so once any connection has been
    /// seen they stay SignedIn, even after a disconnect.
    /// </summary>
    private ClientState _oldClientState;
    private ClientState _newClientState;
    /// <summary>
    /// _isConnected is the latest reported link state; _wasConnected becomes true on the first
    /// connect and is never reset in this class.
    /// </summary>
    private bool _isConnected;
    private bool _wasConnected;
    /// <summary>
    /// The change flags compare each new report against the previous _isConnected and
    /// _wasConnected. They are recomputed on every SetConnectionState call and read by the update
    /// methods that follow it.
    /// </summary>
    private bool _isConnectedChanged;
    private bool _wasConnectedChanged;

    public event _ILyncClientEvents_OnStateChangedEventHandler OnStateChanged;

    public event _ILyncClientEvents_OnNotificationReceivedEventHandler OnNotificationReceived;

    public event _ILyncClientEvents_OnCredentialRequestedEventHandler OnCredentialRequested;

    public event _ILyncClientEvents_OnSignInDelayedEventHandler OnSignInDelayed;

    public event _ILyncClientEvents_OnCapabilitiesChangedEventHandler OnCapabilitiesChanged;

    public event _ILyncClientEvents_OnDelegatorClientAddedEventHandler OnDelegatorClientAdded;

    public event _ILyncClientEvents_OnDelegatorClientRemovedEventHandler OnDelegatorClientRemoved;

    public ConversationManager ConversationManager { get; }
    public ClientSettings Settings { get; }
    public ConferenceScheduler ConferenceScheduler { get; }
    public SignInConfiguration SignInConfiguration { get; }
    public LyncClientCapabilityTypes Capabilities { get; }
    public DeviceManager DeviceManager { get; }
    public DelegatorClient[] DelegatorClients { get; }
    public Utilities Utilities { get; }
    public bool InSuppressedMode { get; }
    public RoomManager RoomManager { get; }

    public ClientType Type => ClientType.ucClientTypeUC;
    /// <summary>
    /// Reports SignedIn regardless of the tracked connection fields.
    /// </summary>
    public ClientState State => ClientState.ucClientStateSignedIn;
    /// <summary>
    /// Null until the first connected report creates _self.
    /// </summary>
    public string Uri => Self?.Contact.Uri;

    public Self Self => _self;
    public ContactManager ContactManager => _contactManager;
    /// <summary>
    /// Both contact manager properties return the same instance.
    /// </summary>
    public ContactManager PrivateContactManager => _contactManager;

    private string XmppDomain => _ucOfficeIntegration.XmppDomain;
    private string LoginId => _ucOfficeIntegration.LoginId;

    internal UcLyncClient(UcOfficeIntegration ucOfficeIntegration)
    {
        _logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass();

        _ucOfficeIntegration = ucOfficeIntegration;
        _contactManager = new UcOfficeContactManager(ucOfficeIntegration);

        ConversationManager = new UcOfficeConversationManager();
        Settings = new UcOfficeClientSettings();
    }

    public AsynchronousOperation SignIn(string userUri = "0", string domainAndUsername = "0", string password = "0",
        object communicatorClientCallback = null, object state = null)
    {
        throw new NotImplementedException();
    }

    public AsynchronousOperation SignOut(object communicatorClientCallback = null, object state = null)
    {
        throw new NotImplementedException();
    }

    public ApplicationRegistration CreateApplicationRegistration(string appGuid, string appName)
    {
        throw new NotImplementedException();
    }

    public AsynchronousOperation Initialize(string clientName, string version = "0", string clientShortName = "0",
        string clientNameAbbreviation = "0",
        string clientLongName = "0", SupportedFeatures supportedFeatures = SupportedFeatures.ucAllFeatures,
        object communicatorClientCallback = null, object state = null)
    {
        throw new NotImplementedException();
    }

    public AsynchronousOperation Shutdown(object communicatorClientCallback = null, object state = null)
    {
        throw new NotImplementedException();
    }

    internal async Task UpdateConnectionStateAsync(bool isConnected)
    {
        // Without a login ID or XMPP domain the report is dropped entirely, so neither the stored
        // states nor the change flags move.
        if (string.IsNullOrEmpty(LoginId))
        {
            return;
        }

        if (string.IsNullOrEmpty(XmppDomain))
        {
            return;
        }

        // Order matters: the update step reads the flags this call has just set.
        SetConnectionState(isConnected);
        await UpdateConnectionStatesAsync();
    }

    internal void UpdateUcOfficeContact(SolvaRia.IMProvider.Interfaces.IUcOfficeUser ucOfficeUser)
    {
        _contactManager.UpdateUcOfficeContact(ucOfficeUser);
    }

    internal void CleanUp()
    {
        _contactManager.CleanUp();
    }

    private void SetConnectionState(bool isConnected)
    {
        // Worked trace from a fresh object: a report of true gives old SignedOut, both flags true
        // and new SignedIn. A following false gives old SignedIn, both flags true and new still
        // SignedIn, because _wasConnected stays set. A further true gives _isConnectedChanged true
        // but _wasConnectedChanged false.
        _oldClientState = _isConnected || _wasConnected ? ClientState.ucClientStateSignedIn : ClientState.ucClientStateSignedOut;
        _isConnectedChanged = _isConnected != isConnected;
        _wasConnectedChanged = _wasConnected != isConnected;
        _isConnected = isConnected;
        if (isConnected)
        {
            _wasConnected = true;
        }
        _newClientState = _isConnected || _wasConnected ? ClientState.ucClientStateSignedIn : ClientState.ucClientStateSignedOut;
    }

    private async Task UpdateConnectionStatesAsync()
    {
        try
        {
            // Only a transition into connected triggers the own-contact lookup; a repeated true
            // report skips it.
            if (_isConnectedChanged && _isConnected)
            {
                await RefreshContactSearchResultAsync();
            }

            // Repeated identical reports leave both flags false and stop here without notifying
            // anyone.
            if (!_isConnectedChanged && !_wasConnectedChanged)
            {
                return;
            }

            await InvokeOnStateChangedHandlersIfRequiredAsync();
        }
        catch (Exception exception)
        {
            // Failures in the lookup or notification are logged and swallowed here, so they do not
            // reach the awaiting caller.
            _logger.Warn(exception, "Updating the connection state failed.");
        }
    }

    private async Task RefreshContactSearchResultAsync()
    {
        // The JID joins LoginId and XmppDomain with "@", which is why UpdateConnectionStateAsync
        // requires both to be non-empty.
        var jabberId = LoginId + "@" + XmppDomain;
        var contactSearchResult = await _contactManager.GetContactByJabberIdFromServerAsync(jabberId, true) as UcOfficeContact;

        // The first lookup result becomes _self. Later calls still query the server, but then
        // discard that result and refresh the existing self contact instead.
        if (_self == null)
        {
            _self = new UcSelf(contactSearchResult);
        }
        else
        {
            contactSearchResult = _self.Contact as UcOfficeContact;
            await _contactManager.RefreshContactSearchResultAsync(contactSearchResult);
        }
    }

    private async Task InvokeOnStateChangedHandlersIfRequiredAsync()
    {
        try
        {
            // With no subscribers nothing is done, including the contact manager's connected-state
            // update below.
            if (OnStateChanged == null)
            {
                return;
            }

            if (_isConnectedChanged)
            {
                // _wasConnected is passed rather than _isConnected. Once a connection has been
                // seen it stays true, so a disconnect still sends true here.
                await _contactManager.SetClientConnectedStateAsync(_wasConnected);
            }

            // _wasConnectedChanged is true on the first connect and on every false report after
            // it. Subscribers are therefore notified only on a reconnect, with old and new state
            // both SignedIn.
            if (_wasConnectedChanged)
            {
                return;
            }

            InvokeOnStateChangedHandlers();
        }
        catch (TargetException)
        {
            // TargetException is taken as the Office side having gone away and is only logged at
            // debug level, like any other failure here.
            _logger.Debug(
                "Sending ConnectionStateChanged event to Office failed. Maybe the Office application has been terminated already.");
        }
        catch (Exception exception)
        {
            _logger.Debug(exception,
                "Sending ConnectionStateChanged event to Office failed. Maybe the Office application has been terminated already.");
        }
    }

    private void InvokeOnStateChangedHandlers()
    {
        var ucClientStateChangedEventData = new UcClientStateChangedEventData(_oldClientState, _newClientState);

        // Handlers are called one by one from the invocation list. If one throws, the later ones
        // are skipped and the exception reaches the catch blocks in the caller.
        foreach (var onStateChangedEventHandler in OnStateChanged?.GetInvocationList())
        {
            if (onStateChangedEventHandler is _ILyncClientEvents_OnStateChangedEventHandler handler)
            {
                handler(this, ucClientStateChangedEventData);
            }
        }
    }
}
