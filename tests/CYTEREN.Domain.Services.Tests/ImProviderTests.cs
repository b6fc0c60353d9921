/*
 * Drives the registered IM provider the way its Office side does: through dynamic member calls on
 * the IImProviderService object, and through a LyncClient view built over that object. The tests
 * cover the features and interfaces the provider reports, group and conversation-window behaviour,
 * connection state and the own contact, contact lookup with presence and contact information,
 * presence change events for subscribed contacts, and how starting a conversation becomes a chat,
 * a multi-user room or a call. Each test waits until the fixture server listens for presence
 * events, because contact presence reaches the provider through that stream. The final theory
 * checks the ImProviderUtils conversions from OneHub states to availability and needs no server.
 */
using System.Collections;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Chat;
using CYTEREN.Domain.Services.ImProvider;
using CYTEREN.Domain.Services.Presence.Models;
using CYTEREN.Domain.Utils;
using DynamicData;
using Jalvotro.Onehub.Api.V1.Presence;
using Microsoft.Office.Uc;
using SolvaRia.IMProvider.Models;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;
using static CYTEREN.Domain.Services.Tests.Waits;
using static Office;

namespace CYTEREN.Domain.Services.Tests;

using Contact = Microsoft.Office.Uc.Contact;

/// <summary>
/// Office's calls to its IM provider, the registered ImProviderService, which COM hands to Office as the integration
/// object (examples/DomainServices/Office.cs: how Office's side calls it). The contacts are the seed's dave,
/// erin and frank, whom no other test uses: the provider keeps the presence of the contacts Office looked up
/// subscribed.
/// </summary>
[Collection(DomainServicesCollection.Name)]
public class ImProviderTests(DomainServicesFixture fixture) : IAsyncLifetime
{
    /// <summary>
    /// Typed as dynamic, so each call binds at run time to the members of the registered provider
    /// object, the same object in every test.
    /// </summary>
    private static dynamic Integration => Get<IImProviderService>();

    /// <summary>
    /// Tests that attach handlers or compare objects read this once into a local, so the
    /// subscriptions and the assertions work on the same LyncClient.
    /// </summary>
    private static LyncClient OfficeClient => Client(Get<IImProviderService>());

    /// <summary>
    /// The wait makes sure presence events the server publishes during a test are delivered to the
    /// provider rather than dropped before a listener exists.
    /// </summary>
    public Task InitializeAsync() => fixture.Server.ListeningAsync<PresenceEventResponse>();

    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public void AnswersFeaturesAuthenticationInfoAndInterfaces()
    {
        Enum features = Integration.GetSupportedFeatures(OfficeVersion);
        // HasFlag on the combined value is true only if all three feature flags are set.
        Assert.True(features.HasFlag(Uc("OIFeature.oiLyncClientFeature") | Uc("OIFeature.oiSearchableAddressBookFeature") | Uc("OIFeature.oiIMFeature")));
        Assert.Equal("<authenticationinfo>", (string)Integration.GetAuthenticationInfo(OfficeVersion));
        // The authentication info is given only for the expected Office version; any other version
        // string here gets an empty string.
        Assert.Equal(string.Empty, (string)Integration.GetAuthenticationInfo("16.0.0.0"));
        Assert.IsAssignableFrom<IAutomation>(Integration.GetInterface(OfficeVersion, Uc("OIInterface.oiInterfaceIAutomation")));
        // Of the interfaces asked for, only automation is supplied; asking for the interop helper
        // throws.
        Assert.Throws<NotImplementedException>(() => { Integration.GetInterface(OfficeVersion, Uc("OIInterface.oiInterfaceIInteropHelper")); });
    }

    /// <summary>The provider keeps no groups: Office finds none, by name or type.</summary>
    [Fact]
    public void OfficeFindsNoGroups()
    {
        var groups = OfficeClient.ContactManager.Groups;
        Assert.Equal(0, groups.Count);
        Assert.False(groups.TryGetGroup("Favorites", out _));
        // Asking by type returns the very same empty collection instead of a new filtered one.
        Assert.Same(groups, ((dynamic)groups).GetGroupsByType(Uc("GroupType.ucCustomGroup")));
    }

    /// <summary>
    /// Office gets the one conversation window back from every conversation it starts, none when no one takes part;
    /// the window is the program's own, so Office can't move or close it.
    /// </summary>
    [Fact]
    public void StartConversationHandsBackTheProgramsConversationWindow()
    {
        var automation = Integration.GetInterface(OfficeVersion, Uc("OIInterface.oiInterfaceIAutomation"));
        var chat = Uc("AutomationModalities.uiaConversationModeInstantMessage");
        var none = UcArray("AutomationModalitySettings");

        // Office hands over a modality, the participant URIs, and the settings with their matching
        // values as parallel arrays; here there are no settings and no values.
        ConversationWindow window = automation.StartConversation(chat, new[] { "sip:nobody@example.test" }, (dynamic)none, Array.Empty<object>());

        // A second start with the same participant returns the identical window object, not a new
        // one.
        Assert.Same(window, automation.StartConversation(chat, new[] { "sip:nobody@example.test" }, (dynamic)none, Array.Empty<object>()));
        Assert.Null(automation.StartConversation(chat, Array.Empty<string>(), (dynamic)none, Array.Empty<object>()));
        Assert.Throws<NotImplementedException>(() => window.Close());
    }

    [Fact]
    public async Task ConnectingResolvesTheOwnContactAndReconnectingRaisesStateChanged()
    {
        var client = OfficeClient;
        var states = new List<string>();
        var providerStates = new List<string>();
        // States are recorded as their names through dynamic access, so the assertion compares
        // strings.
        On<LyncClient, ClientStateChangedEventData>(client, "OnStateChanged", (_, data) => states.Add(((dynamic)data).NewState.ToString()));
        On<ContactManager, SearchProviderStateChangedEventData>(client.ContactManager, "OnSearchProviderStateChanged",
            (_, data) => providerStates.Add(((dynamic)data).NewStatus.ToString()));

        var provider = Get<IImProviderService>();
        // Only the first update carries the user name and host. The later disconnect and reconnect
        // omit them, yet the self URI below is still built from the first update's values.
        await provider.UpdateConnectionStateAsync(true, true, "alice", "127.0.0.1");
        await provider.UpdateConnectionStateAsync(false, true);
        await provider.UpdateConnectionStateAsync(true, true);

        Assert.Equal("sip:alice@127.0.0.1", client.Uri);
        Assert.Same(((dynamic)client).Self.Contact, client.ContactManager.GetSelfContact());
        Assert.Equal("Alice Adler [edge-1]", Info(client.ContactManager.GetSelfContact(), "ucPresenceDisplayName"));
        Assert.Equal("ucProviderStatusSyncSucceeded", providerStates.Last());
        // Over the connect, disconnect and reconnect, Office sees exactly one state change: to
        // signed in.
        Assert.Equal(["ucClientStateSignedIn"], states);
    }

    [Fact]
    public async Task LooksUpAContactByUriWithPresenceAndContactInformation()
    {
        // A tel: URI finds no contact here, even though 205 is the endpoint number that erin
        // reports after the lookup.
        Assert.Null(OfficeClient.ContactManager.GetContactByUri("tel:205"));
        // The lookup uses the example.test address, but the contact comes back with its URI
        // rewritten to the server host.
        var erin = (await LookupAsync(OfficeClient, "sip:erin@example.test"))!;

        Assert.Equal("sip:erin@127.0.0.1", erin.Uri);
        // Lookups by the rewritten URI return the same contact object that LookupAsync produced.
        Assert.Same(erin, OfficeClient.ContactManager.GetContactByUri("sip:erin@127.0.0.1"));
        Assert.Equal(("ucAvailabilityFree", "Free"), (Info(erin, "ucPresenceAvailability"), Info(erin, "ucPresenceActivity")));
        ContactEndpoint[] endpoints = ((dynamic)erin).GetContactInformation(Uc("ContactInformationType.ucPresenceContactEndpoints"));
        Assert.Equal(["205"], endpoints.Select(e => e.Uri));
        // The batch returns values in the order the types were asked for: display name at index 0,
        // email at index 1.
        dynamic info = ((dynamic)erin).BatchGetContactInformation((dynamic)UcArray("ContactInformationType", "ucPresenceDisplayName", "ucPresenceEmailAddresses"));
        Assert.Equal(("Erin Eck [edge-1]", "erin@example.test"), ((string)info.GetValueAt(0), (string)info.GetValueAt(1)));
        // The lookup left a presence subscription for erin on the server under the signed-in
        // account.
        Assert.Contains("u-erin", fixture.Server.State.Account("u-alice").PresenceSubscriptions);
    }

    [Fact]
    public async Task SubscribedContactRaisesChangeEventWhenPresenceChanges()
    {
        var client = OfficeClient;
        var dave = (await LookupAsync(client, "sip:dave@example.test"))!;
        var subscription = client.ContactManager.CreateSubscription();
        subscription.AddContact(dave);
        var changes = new List<string>();
        On<Contact, ContactInformationChangedEventData>(dave, "OnContactInformationChanged",
            (_, data) => changes.AddRange(((IEnumerable)((dynamic)data).ChangedContactInformation).Cast<object>().Select(t => t.ToString()!)));

        // The handler is attached before the server acts, so the change event cannot be missed.
        fixture.Server.Act(s =>
        {
            var account = s.Account("u-dave");
            // Do-not-disturb is toggled instead of set, so the test works whatever state earlier
            // runs left. The expected availability below is read back from the server state for
            // the same reason.
            account.DoNotDisturb = !account.DoNotDisturb;
            s.PublishPresence("u-dave", new PresenceEventResponse { DoNotDisturbStatusChanged = new() { UserId = account.User.UserId, DndEnabled = account.DoNotDisturb } });
        });

        // The wait ends once availability is among the changed information types, which is when
        // the new value can be read.
        await Until(() => changes.Contains("ucPresenceAvailability"));
        Assert.Equal(fixture.Server.State.Account("u-dave").DoNotDisturb ? "ucAvailabilityDoNotDisturb" : "ucAvailabilityFree",
            Info(dave, "ucPresenceAvailability"));
        Assert.Equal(("sip:dave@127.0.0.1", "Dave Dorn [edge-1]"), (dave.Uri, Info(dave, "ucPresenceDisplayName")));
        // Removing the contact again leaves the subscription empty for later tests.
        subscription.RemoveContact(dave);
    }

    [Fact]
    public async Task StartConversationCallsOrChatsThroughThePhoneAndChatServices()
    {
        var client = OfficeClient;
        var automation = Integration.GetInterface(OfficeVersion, Uc("OIInterface.oiInterfaceIAutomation"));
        // Both contacts are looked up first so the server-host URIs used below name contacts the
        // provider knows.
        await LookupAsync(client, "sip:frank@example.test");
        await LookupAsync(client, "sip:erin@example.test");
        string[] frank = ["sip:frank@127.0.0.1"], frankAndErin = [.. frank, "sip:erin@127.0.0.1"];
        var none = UcArray("AutomationModalitySettings");
        var chat = Uc("AutomationModalities.uiaConversationModeInstantMessage");
        var audio = Uc("AutomationModalities.uiaConversationModeAudio");

        // The wait is created before the conversation starts so the event cannot slip past. A chat
        // with one participant leads to the related chat being shown for that participant's jabber
        // id.
        var shown = WaitForAsync(((IImProviderService)Integration).ShowRelatedChatChanged, jabberId => jabberId == "frank@127.0.0.1");
        automation.StartConversation(chat, frank, (dynamic)none, Array.Empty<object>());
        await shown;
        var chatService = Get<IChatService>();
        // Multi-user sessions are connected only after the chat service reports that it is logged
        // in.
        await Until(() => chatService.IsLoggedIn);
        using var rooms = chatService.ConnectMultiUserChatSessions().AsObservableList();
        // A chat with two participants opens a multi-user room, recognised here by its subject,
        // which is disposed afterwards to leave it.
        automation.StartConversation(chat, frankAndErin, (dynamic)none, Array.Empty<object>());
        await Until(() => rooms.Items.Any(room => room.Subject == "Test"));
        rooms.Items.Single(room => room.Subject == "Test").Dispose();

        var phone = Get<IPhoneService>();
        using var calls = phone.Connect().AsObservableList();
        // With the remote-endpoint setting, the audio call goes to the number given as its value;
        // without it, the call goes to the contact's own number, 206.
        automation.StartConversation(audio, frank, (dynamic)UcArray("AutomationModalitySettings", "uiaConversationContextRemoteEndpointUri"),
            new object[] { "+4989555010" });
        await HangUpCallToAsync("+4989555010");
        automation.StartConversation(audio, frank, (dynamic)none, Array.Empty<object>());
        await HangUpCallToAsync("206");

        // Waits for the call whose primary participant has the given peer number, hangs it up,
        // then waits until the call is gone so the next call starts with no active call left over.
        async Task HangUpCallToAsync(string number)
        {
            CallGroup? call = null;
            await Until(() => (call = calls.Items.FirstOrDefault(c => c.PrimaryCallParticipant?.PeerNumber == number)) != null);
            await phone.HangupCallAsync(call!.PrimaryCallParticipant.CallParticipantId);
            await Until(() => !calls.Items.Contains(call));
        }
    }

    /// <summary>OneHub's presence as the provider hands it to the contacts (ImProviderUtils).</summary>
    [Theory]
    [InlineData(OneHubTelephonyState.Ringing, OneHubChatState.FreeForChat, TelephonyAvailability.Available, ChatAvailability.Available)]
    [InlineData(OneHubTelephonyState.Active, OneHubChatState.ExtendedAway, TelephonyAvailability.Busy, ChatAvailability.Away)]
    [InlineData(OneHubTelephonyState.Available, OneHubChatState.DoNotDisturb, TelephonyAvailability.Available, ChatAvailability.DoNotDisturb)]
    [InlineData(OneHubTelephonyState.Unavailable, OneHubChatState.Unavailable, TelephonyAvailability.Offline, ChatAvailability.Offline)]
    public void MapsOneHubPresenceToOfficeUserAvailability(OneHubTelephonyState telephony, OneHubChatState chat,
        TelephonyAvailability telephonyAvailability, ChatAvailability chatAvailability)
    {
        // The rows trace the mapping: for example Ringing telephony stays Available and Active
        // becomes Busy, while ExtendedAway chat becomes Away.
        Assert.Equal((telephonyAvailability, chatAvailability), (telephony.Convert(), chat.Convert()));
    }
}
