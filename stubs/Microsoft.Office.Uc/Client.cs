// Stand-in for Office's Microsoft.Office.Uc type library (outside code, not served): the client,
// self, settings and integration interfaces that 013's wrappers implement, with the members they
// implement. Written from 013's wrappers; no DispIds or GUIDs are taken from the type library.
// Compiled into 013's assembly (see SolvaRia.IMProvider/SolvaRia.IMProvider.csproj), beside the
// Microsoft.Office.Uc types 013 declares itself, which these use.

namespace Microsoft.Office.Uc;

public interface UCOfficeIntegration : IUCOfficeIntegration
{
}

public interface _IUCOfficeIntegrationEvents
{
}

public delegate void _IUCOfficeIntegrationEvents_OnShuttingDownEventHandler();

public interface LyncClient
{
    ClientType Type { get; }
    ClientState State { get; }
    string? Uri { get; }
    Self Self { get; }
    ContactManager ContactManager { get; }
    ContactManager PrivateContactManager { get; }
    ConversationManager ConversationManager { get; }
    ClientSettings Settings { get; }
    ConferenceScheduler ConferenceScheduler { get; }
    SignInConfiguration SignInConfiguration { get; }
    LyncClientCapabilityTypes Capabilities { get; }
    DeviceManager DeviceManager { get; }
    DelegatorClient[] DelegatorClients { get; }
    Utilities Utilities { get; }
    bool InSuppressedMode { get; }
    RoomManager RoomManager { get; }
    AsynchronousOperation SignIn(string userUri, string domainAndUsername, string password, object communicatorClientCallback, object state);
    AsynchronousOperation SignOut(object communicatorClientCallback, object state);
    ApplicationRegistration CreateApplicationRegistration(string appGuid, string appName);
    AsynchronousOperation Initialize(string clientName, string version, string clientShortName, string clientNameAbbreviation,
        string clientLongName, SupportedFeatures supportedFeatures, object communicatorClientCallback, object state);
    AsynchronousOperation Shutdown(object communicatorClientCallback, object state);
}

public interface _ILyncClientEvents
{
    void OnStateChanged(LyncClient _eventSource, ClientStateChangedEventData _eventData);
}

public delegate void _ILyncClientEvents_OnStateChangedEventHandler(LyncClient _eventSource, ClientStateChangedEventData _eventData);

// 013 declares these events but never raises them, so they take no arguments here.
public delegate void _ILyncClientEvents_OnNotificationReceivedEventHandler();
public delegate void _ILyncClientEvents_OnCredentialRequestedEventHandler();
public delegate void _ILyncClientEvents_OnSignInDelayedEventHandler();
public delegate void _ILyncClientEvents_OnCapabilitiesChangedEventHandler();
public delegate void _ILyncClientEvents_OnDelegatorClientAddedEventHandler();
public delegate void _ILyncClientEvents_OnDelegatorClientRemovedEventHandler();

public interface Self : ISelf2
{
    Contact Contact { get; }
    Phone[] Phones { get; }
    AccessPermission[] Permissions { get; }
    bool PhotoDisplayed { get; }
    ContactEndpoint TestCallEndpoint { get; }
    bool IsInResiliencyMode { get; }
}

public interface _ISelfEvents
{
}

public delegate void _ISelfEvents_OnPhonesChangedEventHandler();
public delegate void _ISelfEvents_OnResiliencyModeChangedEventHandler();

public interface ClientSettings
{
    object this[ClientSettingsType settingType] { get; set; }
    bool CanSetValue(ClientSettingsType settingType);
}

public interface AlertLevel : IAlertLevel
{
}

public interface AsynchronousOperation : IAsynchronousOperation
{
}

// Types the wrappers only name; no member of theirs is used.
public interface ConferenceScheduler { }
public interface SignInConfiguration { }
public interface DeviceManager { }
public interface DelegatorClient { }
public interface Utilities { }
public interface RoomManager { }
public interface ApplicationRegistration { }
public interface Phone { }
public interface AccessPermission { }
