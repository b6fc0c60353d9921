using System.Collections;
using Microsoft.Office.Uc;
using SolvaRia.IMProvider.Interfaces;
using SolvaRia.IMProvider.Models;

namespace SolvaRia.IMProvider.Tests;

/// <summary>
/// Each test plays Office in-process: it holds the integration object as COM hands it over and goes on
/// through what GetInterface returns. 013's own Microsoft.Office.Uc types are embedded interop types
/// ([TypeIdentifier]): no other assembly can name them, and off Windows .NET has no type equivalence.
/// So, like a COM client, the tests pass and read those values by name (Uc) and call late (dynamic).
/// </summary>
public class UcOfficeIntegrationTests : IDisposable
{
    private const string Version = "15.0.0.0";

    private sealed record User(string Id, string? JabberId, string? Name, string? Email, string? InternalPhone = null,
        string? MobilePhone = null, bool DoNotDisturb = false,
        TelephonyAvailability TelephonyAvailability = TelephonyAvailability.Available,
        ChatAvailability ChatAvailability = ChatAvailability.Available) : IUcOfficeUser
    {
        public string? ChatPresenceMessage { get; init; }
        public string? Phone { get; init; }
        public string? Phone2 { get; init; }
        public string? HomePhone { get; init; }
    }

    /// <summary>The code behind the integration: a user directory and a record of what Office asked for.</summary>
    private sealed class Integration(params User[] users) : UcOfficeIntegration("me", "chat.example")
    {
        public readonly List<string> Searches = [], Calls = [], Chats = [];
        public readonly List<List<string>> GroupChats = [];

        public override void PlaceCall(string phoneNumber) => Calls.Add(phoneNumber);
        public override void ShowChatSession(string jabberId) => Chats.Add(jabberId);

        public override Task CreateMultiUserChatSessionAsync(string subject, List<string> jabberIds)
        {
            GroupChats.Add(jabberIds);
            return Task.CompletedTask;
        }

        public override Task<IUcOfficeUser?> SubscribeOfficeUserAsync(SearchType searchType, string searchValue)
        {
            lock (Searches) Searches.Add($"{searchType}:{searchValue}");
            var user = users.FirstOrDefault(u => (searchType == SearchType.Email ? u.Email : u.JabberId) == searchValue);
            return Task.FromResult<IUcOfficeUser?>(user);
        }

        public override Task UnsubscribeOfficeUserAsync(string id) => Task.CompletedTask;
    }

    private static dynamic Uc(string typeAndMember)
    {
        var dot = typeAndMember.LastIndexOf('.');
        var type = typeof(UcOfficeIntegration).Assembly.GetType("Microsoft.Office.Uc." + typeAndMember[..dot])!;
        return Enum.Parse(type, typeAndMember[(dot + 1)..]);
    }

    private static Array UcArray(string type, params string[] members)
    {
        var array = Array.CreateInstance(typeof(UcOfficeIntegration).Assembly.GetType("Microsoft.Office.Uc." + type)!, members.Length);
        for (var i = 0; i < members.Length; i++) array.SetValue(Uc(type + "." + members[i]), i);
        return array;
    }

    private static string? Info(Contact contact, string type)
        => ((object?)((dynamic)contact).GetContactInformation(Uc("ContactInformationType." + type)))?.ToString();

    /// <summary>Adds a handler to an event whose delegate type is one of 013's embedded types.</summary>
    private static void On<TSource, TData>(object source, string name, Action<TSource, TData> handler)
    {
        var @event = source.GetType().GetEvent(name)!;
        @event.AddEventHandler(source, Delegate.CreateDelegate(@event.EventHandlerType!, handler.Target, handler.Method));
    }

    private static readonly User Me = new("1", "me@chat.example", "Me", "me@corp.example", InternalPhone: "100");
    private static readonly User Bob = new("2", "bob@chat.example", "Bob", "bob@corp.example", InternalPhone: "200",
        MobilePhone: "+49170200");
    private static readonly User Eve = new("3", "eve@chat.example", "Eve", "eve@corp.example");

    private readonly Integration _integration = new(Me, Bob, Eve);
    private readonly dynamic _office;
    private readonly LyncClient _client;

    public UcOfficeIntegrationTests()
    {
        _office = _integration;
        _client = _office.GetInterface(Version, Uc("OIInterface.oiInterfaceILyncClient"));
    }

    public void Dispose() => _integration.Dispose();

    private async Task<Contact?> LookupAsync(string uri)
    {
        dynamic operation = _client.ContactManager.Lookup(uri, null, uri);
        for (var i = 0; i < 500 && !operation.IsCompleted; i++) await Task.Delay(10);
        Assert.Equal(uri, operation.AsyncState);
        var contact = _client.ContactManager.GetContactByUri(uri);
        Assert.Equal(contact != null, (bool)operation.IsSucceeded);
        return contact;
    }

    [Fact]
    public void AnswersFeaturesAuthenticationInfoAndInterfaces()
    {
        Enum features = _office.GetSupportedFeatures(Version);
        Assert.True(features.HasFlag(Uc("OIFeature.oiLyncClientFeature") | Uc("OIFeature.oiSearchableAddressBookFeature") | Uc("OIFeature.oiIMFeature")));
        Assert.Equal("<authenticationinfo>", (string)_office.GetAuthenticationInfo(Version));
        Assert.Equal(string.Empty, (string)_office.GetAuthenticationInfo("16.0.0.0"));
        Assert.IsAssignableFrom<IAutomation>(_office.GetInterface(Version, Uc("OIInterface.oiInterfaceIAutomation")));
        Assert.Throws<NotImplementedException>(() => { _office.GetInterface(Version, Uc("OIInterface.oiInterfaceIInteropHelper")); });
    }

    [Fact]
    public async Task ConnectingResolvesSelfAndReconnectingRaisesStateChanged()
    {
        var states = new List<ClientStateChangedEventData>();
        var providerStates = new List<string>();
        On<LyncClient, ClientStateChangedEventData>(_client, "OnStateChanged", (_, data) => states.Add(data));
        On<ContactManager, SearchProviderStateChangedEventData>(_client.ContactManager, "OnSearchProviderStateChanged",
            (_, data) => providerStates.Add(((dynamic)data).NewStatus.ToString()));

        await _integration.UpdateConnectionStateAsync(true, true);

        Assert.Equal("sip:me@chat.example", _client.Uri);
        Assert.Same(((dynamic)_client).Self.Contact, _client.ContactManager.GetSelfContact());
        Assert.Equal(["ucProviderStatusSyncInProgress", "ucProviderStatusSyncSucceeded"], providerStates);
        Assert.Empty(states);

        await _integration.UpdateConnectionStateAsync(false, true);
        await _integration.UpdateConnectionStateAsync(true, true);

        dynamic last = Assert.Single(states);
        Assert.Equal("ucClientStateSignedIn", last.NewState.ToString());
        Assert.Equal("ucClientStateSignedIn", ((dynamic)_client).State.ToString());
    }

    [Fact]
    public async Task LooksUpContactByUriWithPresenceAndContactInformation()
    {
        var contactManager = _client.ContactManager;
        Assert.Null(contactManager.GetContactByUri("tel:+49170200"));

        var bob = await LookupAsync("sip:bob@corp.example");

        Assert.NotNull(bob);
        Assert.Equal("sip:bob@chat.example", bob.Uri);
        Assert.Same(bob, contactManager.GetContactByUri("sip:bob@chat.example"));
        Assert.Equal("ucAvailabilityFree", Info(bob, "ucPresenceAvailability"));
        ContactEndpoint[] endpoints = ((dynamic)bob).GetContactInformation(Uc("ContactInformationType.ucPresenceContactEndpoints"));
        Assert.Equal(["200", "+49170200"], endpoints.Select(e => e.Uri));
        Assert.Equal("ucContactEndpointTypeMobilePhone", ((dynamic)endpoints[1]).Type.ToString());

        dynamic info = ((dynamic)bob).BatchGetContactInformation((dynamic)UcArray("ContactInformationType", "ucPresenceDisplayName", "ucPresenceEmailAddresses"));
        Assert.Equal(2, (int)info.Count);
        Assert.Equal("Bob", (string)info.GetValueAt(0));
        Assert.Equal("bob@corp.example", (string)info.GetValueAt(1));
    }

    [Fact]
    public async Task UnknownAddressIsNotSearchedAgainWhileBlacklisted()
    {
        Assert.Null(await LookupAsync("sip:nobody@corp.example"));

        Assert.Null(_client.ContactManager.GetContactByUri("sip:nobody@corp.example"));
        Assert.Null(await LookupAsync("sip:nobody@corp.example"));
        Assert.Equal(["Email:nobody@corp.example"], _integration.Searches);
    }

    [Fact]
    public async Task SubscribedContactRaisesChangeEventOnPresenceUpdate()
    {
        var bob = (await LookupAsync("sip:bob@corp.example"))!;
        var subscription = _client.ContactManager.CreateSubscription();
        subscription.AddContact(bob);
        var changes = new List<string>();
        On<Contact, ContactInformationChangedEventData>(bob, "OnContactInformationChanged",
            (_, data) => changes.AddRange(((IEnumerable)((dynamic)data).ChangedContactInformation).Cast<object>().Select(t => t.ToString()!)));

        _integration.UpdateUcOfficeContact(new User("2", null, null, null, TelephonyAvailability: TelephonyAvailability.Busy));
        _integration.UpdateUcOfficeContact(new User("99", null, null, null));

        Assert.Contains("ucPresenceAvailability", changes);
        Assert.Equal("ucAvailabilityBusy", Info(bob, "ucPresenceAvailability"));
        Assert.Equal([bob], subscription.Contacts);
        subscription.RemoveContact(bob);
        Assert.Empty(subscription.Contacts);
    }

    [Fact]
    public async Task StartConversationCallsOrChatsThroughTheCodeBehind()
    {
        var automation = _office.GetInterface(Version, Uc("OIInterface.oiInterfaceIAutomation"));
        await LookupAsync("sip:bob@corp.example");
        await LookupAsync("sip:eve@corp.example");
        string[] bob = ["sip:bob@chat.example"], bobAndEve = [.. bob, "sip:eve@chat.example"];
        var none = UcArray("AutomationModalitySettings");
        var audio = Uc("AutomationModalities.uiaConversationModeAudio");
        var chat = Uc("AutomationModalities.uiaConversationModeInstantMessage");

        Assert.IsAssignableFrom<ConversationWindow>(automation.StartConversation(audio, bob, (dynamic)none, Array.Empty<object>()));
        automation.StartConversation(audio, bob, (dynamic)UcArray("AutomationModalitySettings", "uiaConversationContextRemoteEndpointUri"),
            new object[] { "+49170200" });
        automation.StartConversation(chat, bob, (dynamic)none, Array.Empty<object>());
        automation.StartConversation(chat, bobAndEve, (dynamic)none, Array.Empty<object>());

        Assert.Equal(["200", "+49170200"], _integration.Calls);
        Assert.Equal(["bob@chat.example"], _integration.Chats);
        Assert.Equal(["bob@chat.example", "eve@chat.example"], Assert.Single(_integration.GroupChats));
    }

    [Theory]
    [InlineData(true, TelephonyAvailability.Available, ChatAvailability.Away, "ucAvailabilityDoNotDisturb", "Away")]
    [InlineData(false, TelephonyAvailability.Busy, ChatAvailability.DoNotDisturb, "ucAvailabilityBusy", "DoNotDisturb")]
    [InlineData(false, TelephonyAvailability.Available, ChatAvailability.Available, "ucAvailabilityFree", "Free")]
    [InlineData(false, TelephonyAvailability.Offline, ChatAvailability.Offline, "ucAvailabilityOffline", "Offline")]
    public async Task MapsPresenceToOfficeAvailabilityAndActivity(bool doNotDisturb, TelephonyAvailability telephony,
        ChatAvailability chat, string availability, string activity)
    {
        var bob = (await LookupAsync("sip:bob@corp.example"))!;

        _integration.UpdateUcOfficeContact(new User("2", null, null, null, DoNotDisturb: doNotDisturb,
            TelephonyAvailability: telephony, ChatAvailability: chat));

        Assert.Equal(availability, Info(bob, "ucPresenceAvailability"));
        Assert.Equal(activity, Info(bob, "ucPresenceActivity"));
    }
}
