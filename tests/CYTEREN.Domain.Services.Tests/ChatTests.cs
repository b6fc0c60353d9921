/*
 * Tests the registered chat service over XMPP using the Smack library, signed in to a local
 * server. ChatAsync returns the shared ChatService once it is logged in and its archive is
 * synchronised. The other sides are Peer connections, each with its own resource, and disposing a
 * Peer takes it offline. All waiting is polling: WaitUntilAsync checks a condition every 100 ms
 * until a deadline. Items copies DynamicData change sets into plain lists that grow in the
 * background. Several tests only parse or compute locally, covering archive replies, delay stamps,
 * presence ranking and jid equality. The preset tests write chatstatuspresets.xml in the settings
 * folder and remove their own entries afterwards.
 */
using System.Globalization;
using CYTEREN.Domain.Models.Events;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Chat;
using CYTEREN.Domain.Services.Chat.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.System;
using CYTEREN.Utils;
using org.jivesoftware.smack.chat2;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smack.roster;
using org.jivesoftware.smack.tcp;
using org.jivesoftware.smack.xml;
using org.jivesoftware.smack.xml.stax;
using org.jivesoftware.smackx.filetransfer;
using org.jivesoftware.smackx.muc;
using org.jxmpp.jid;
using org.jxmpp.jid.impl;
using org.jxmpp.jid.parts;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;
using Message = org.jivesoftware.smack.packet.Message;

namespace CYTEREN.Domain.Services.Tests;

using Presence = org.jivesoftware.smack.packet.Presence;

/// <summary>
/// 004's chat as the program registers it, signed in as alice to the local prosody (bash stubs/prosody/start.sh) with
/// her OneHub access token; bob is a plain XMPP client of the same server.
/// </summary>
[Collection(DomainServicesCollection.Name)]
public class ChatTests(DomainServicesFixture fixture)
{
    /// <summary>
    /// The bare jid of the bob account. Bob holds the same address parsed once, for roster and
    /// presence lookups.
    /// </summary>
    private const string BobJid = "bob@127.0.0.1";
    private static readonly BareJid Bob = JidCreate.bareFrom(BobJid);

    [Fact]
    public async Task SignsInToTheChatServerWithTheAccessToken()
    {
        var chat = await ChatAsync();
        Assert.Equal("alice@127.0.0.1", chat.OwnBareJid.toString());
        Assert.Equal("alice", chat.OwnXmppUserId);
        // The own full jid carries a resource that starts with the client's fixed prefix.
        Assert.StartsWith("alice@127.0.0.1/CyterenWindows", chat.OwnJid.toString());
    }

    [Fact]
    public async Task RosterShowsContactsWithTheirPresence()
    {
        var chat = await ChatAsync();
        Assert.Contains(chat.GetAllAvailableChatParticipants(), p => p.JabberId == BobJid && p.DisplayName == "Bob Brown");

        var bob = new Peer("bob", "roster");
        // Bob's peer announces do-not-disturb with a status text. The lookup below uses ?. because
        // the roster entry may not exist yet.
        bob.Connection.sendStanza(StanzaBuilder.buildPresence("p1").setMode(Presence.Mode.dnd).setStatus("in a call").setPriority(1).build());
        await WaitUntilAsync(() => chat.GetRosterEntryForJabberId(Bob)?.HighestPresenceState == XmppPresenceState.DoNotDisturb);
        Assert.Equal("in a call", chat.GetRosterEntryForJabberId(Bob).HighestPresenceMessage);

        // Closing bob's only connection must turn his roster entry Unavailable.
        bob.Dispose();
        await WaitUntilAsync(() => chat.GetRosterEntryForJabberId(Bob).HighestPresenceState == XmppPresenceState.Unavailable);
    }

    [Fact]
    public async Task OneToOneMessagesGoBothWays()
    {
        var chat = await ChatAsync();
        using var bob = new Peer("bob", "p2p");
        // The Guid suffix makes the text unique, so messages from earlier runs or tests cannot
        // match.
        var text = "hello bob " + Guid.NewGuid();
        Assert.True(await chat.SendMessageAsync(BobJid, text));
        var received = await WaitForAsync(() => bob.Messages.FirstOrDefault(m => m.getBody() == text));

        var reply = "hello alice " + Guid.NewGuid();
        // The reply goes to the full jid the message came from, so it reaches this client's
        // resource.
        bob.Send(received.getFrom(), reply);
        // Inbound messages take the sender's roster display name.
        await WaitUntilAsync(() => chat.GetMessages(BobJid, reply, 0, 5).Any(m => !m.Outbound && m.DisplayName == "Bob Brown"));
        Assert.Contains(chat.GetMessages(BobJid, text, 0, 5), m => m.Outbound);
        var session = await chat.OpenPeer2PeerChatSessionAsync(BobJid);
        // The session remembers the full jid bob last wrote from, which is his "p2p" resource.
        Assert.Equal(BobJid + "/p2p", session.LastReceivedJabberId.toString());
    }

    [Fact]
    public async Task OwnMessagesFromAnotherClientArriveAsCarbons()
    {
        var chat = await ChatAsync();
        // A second connection of the alice account, under resource "phone", sends to bob. This
        // client must still list the message as outbound.
        using var phone = new Peer("alice", "phone");
        var text = "sent from the phone " + Guid.NewGuid();
        phone.Send(Bob, text);
        await WaitUntilAsync(() => chat.GetMessages(BobJid, text, 0, 5).Any(m => m.Outbound));
    }

    [Fact]
    public async Task MessagesReceivedWhileSignedOutComeFromTheArchive()
    {
        var chat = await ChatAsync();
        var authentication = Get<IAuthenticationService>();
        // Logging out keeps the token, and the test waits until the chat connection has really
        // gone.
        await authentication.LogoutAsync(revokeToken: false, deleteToken: false);
        await WaitUntilAsync(() => !chat.IsLoggedIn && chat.OpenFireConnection == null);

        var text = "while you were out " + Guid.NewGuid();
        // The alice account stays reachable through its "phone" resource while this client is
        // signed out, and bob writes to that resource directly.
        using (var phone = new Peer("alice", "phone"))
        using (var bob = new Peer("bob", "archive"))
        {
            bob.Send(JidCreate.fullFrom("alice@127.0.0.1/phone"), text);
            await WaitForAsync(() => phone.Messages.FirstOrDefault(m => m.getBody() == text));
        }

        // Nothing reaches the local store while signed out, so the message can only arrive from
        // the archive after signing in again.
        Assert.Empty(chat.GetMessages(BobJid, text, 0, 5));
        // Signs in again and waits for the system service to report a connection. ChatAsync then
        // waits for login and archive sync to finish.
        await fixture.SignInAsync(authentication, Password);
        await DomainServicesFixture.WaitForAsync(Get<IOneHubSystemService>().IsConnectedChanged, connected => connected);
        await ChatAsync();
        await WaitUntilAsync(() => chat.GetMessages(BobJid, text, 0, 5).Any(m => !m.Outbound));
    }

    [Fact]
    public async Task GroupChatIsCreatedJoinedByTheInviteeAndLeft()
    {
        var chat = await ChatAsync();
        using var bob = new Peer("bob", "muc");
        var rooms = new RoomWatcher();
        // Invitations reach bob's connection through the RoomWatcher.
        MultiUserChatManager.getInstanceFor(bob.Connection).addInvitationListener(rooms);

        var session = await chat.CreateTemporaryMultiUserChatAsync("Planning");
        Assert.Equal("Planning", session.Subject);
        await session.InviteToMultiUserChatSessionAsync(BobJid);
        var room = await WaitForAsync(() => rooms.Invitations.FirstOrDefault());
        Assert.Equal(session.RoomBareJid, room.getRoom());
        room.addMessageListener(rooms);
        room.addParticipantStatusListener(rooms);
        // The nickname is the display name followed by the bare jid in angle brackets. The subject
        // check below and the check on who left both rely on that format.
        room.join(Resourcepart.from("Bob Brown <bob@127.0.0.1>"), null);
        await WaitUntilAsync(() => session.Subject == "Planning, Bob Brown");

        // The room message must be attributed to bob's bare jid and display name, which are taken
        // from his nickname.
        room.sendMessage(StanzaBuilder.buildMessage("m1").setBody("hi all"));
        var messages = Messages(session);
        await WaitUntilAsync(() => messages.Any(m => m.MessageText == "hi all" && m.PeerJabberId == BobJid && m.DisplayName == "Bob Brown"));
        Assert.Equal(ChatResultCode.NoError, await session.SendChatMessageAsync("hello room"));
        await WaitUntilAsync(() => rooms.Messages.Any(m => m.getBody() == "hello room"));
        // Single() makes sure the room echo of the own message does not add a second copy.
        Assert.Single(messages, m => m.MessageText == "hello room" && m.Outbound);

        // Disposing the session leaves the room, and bob must then see an occupant whose nickname
        // holds the alice jid leave.
        session.Dispose();
        await WaitUntilAsync(() => rooms.Left.Any(jid => jid.getResourceOrEmpty().ToString().Contains("alice@127.0.0.1")));
    }

    [Fact]
    public async Task GroupRoomIsJoinedAtStartAndAPersistentRoomWithItsHistory()
    {
        var chat = await ChatAsync();
        // The session list grows in the background, so reads lock it, just as Items locks it while
        // applying changes.
        var sessions = Items(chat.ConnectMultiUserChatSessions());
        await WaitUntilAsync(() => { lock (sessions) return sessions.Any(s => s.IsPersistentMultiUserChat && s.RoomBareJid.toString() == "team@chatrooms.127.0.0.1"); });
        using var bob = new Peer("bob", "owner");
        // The first 8 hex digits of a Guid give a room name that no earlier run has used.
        var name = "team-" + Guid.NewGuid().ToString("N")[..8];
        var room = MultiUserChatManager.getInstanceFor(bob.Connection).getMultiUserChat(JidCreate.entityBareFrom($"{name}@chatrooms.127.0.0.1"));
        // Bob creates the room, makes it persistent through the configuration form, and posts a
        // message before the local client joins, so the message has to come from the room's
        // history.
        room.create(Resourcepart.from("Bob Brown <bob@127.0.0.1>"));
        var form = room.getConfigurationForm().getFillableForm();
        form.setAnswer("muc#roomconfig_persistentroom", "1");
        room.sendConfigurationForm(form);
        room.sendMessage(StanzaBuilder.buildMessage("m1").setBody("before you came"));

        var session = await chat.CreateOrJoinPersistentMultiUserChatAsync(name, "Team");
        Assert.True(session.IsPersistentMultiUserChat);
        Assert.Equal(room.getRoom(), session.RoomBareJid);
        await WaitUntilAsync(() => Messages(session).Any(m => m.MessageText == "before you came" && m.DisplayName == "Bob Brown"));
        // A second call for the same room returns the existing session instead of joining again.
        Assert.Same(session, await chat.CreateOrJoinPersistentMultiUserChatAsync(name, "Team"));
        session.Dispose();
    }

    [Fact]
    public async Task FileIsSentToThePeersClient()
    {
        var chat = await ChatAsync();
        using var bob = new Peer("bob", "files");
        // The receiving path lies in the fixture's settings folder.
        var received = Path.Combine(fixture.SettingsHome, "received-" + Guid.NewGuid());
        FileTransferManager.getInstanceFor(bob.Connection).addFileTransferListener(new FileTaker(request => request.accept().receiveFile(new java.io.File(received))));
        // File transfer goes to a full jid, so the test first waits until the roster has seen
        // bob's "files" resource.
        await WaitUntilAsync(() => chat.RosterController.GetPresencesForJabberId(Bob).Any(p => p.Jid.toString() == BobJid + "/files"));
        // 10,000 bytes in a repeating pattern, so any shifted or lost byte makes the comparison
        // fail.
        var file = TestFile(10_000);

        var details = chat.SendFile(await chat.OpenPeer2PeerChatSessionAsync(BobJid), file);
        // Transfers get 30 seconds instead of the default 20.
        await WaitUntilAsync(() => details.FileTransferStatus == FileTransferStatus.Complete, 30);
        Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(received));
    }

    [Fact]
    public async Task FileRefusedByThePeerIsReportedRefused()
    {
        var chat = await ChatAsync();
        using var bob = new Peer("bob", "refuses");
        FileTransferManager.getInstanceFor(bob.Connection).addFileTransferListener(new FileTaker(request => request.reject()));
        await WaitUntilAsync(() => chat.RosterController.GetPresencesForJabberId(Bob).Any(p => p.Jid.toString() == BobJid + "/refuses"));

        var details = chat.SendFile(await chat.OpenPeer2PeerChatSessionAsync(BobJid), TestFile(100));
        await WaitUntilAsync(() => details.FileTransferStatus == FileTransferStatus.Refused, 30);
        // A refused transfer also counts as failed.
        Assert.True(details.Failed);
    }

    [Fact]
    public async Task FileOfferedByThePeerIsReceived()
    {
        var chat = await ChatAsync();
        using var bob = new Peer("bob", "sends");
        var file = TestFile(6_000);
        var session = await chat.OpenPeer2PeerChatSessionAsync(BobJid);
        var incoming = Items(session.ConnectIncomingFileTransferList());

        // Bob sends to the client's own full jid, cast to EntityFullJid because OwnJid is typed
        // more generally.
        var transfer = FileTransferManager.getInstanceFor(bob.Connection).createOutgoingFileTransfer((EntityFullJid)chat.OwnJid);
        transfer.sendFile(new java.io.File(file), "report");
        var details = await WaitForAsync(() => incoming.FirstOrDefault());
        // The file is saved under its original name inside the chosen folder.
        var folder = Directory.CreateTempSubdirectory("cyteren-received").FullName;
        chat.ReceiveFile(session, details, folder);
        // Both sides must be finished before the files are compared.
        await WaitUntilAsync(() => details.FileTransferStatus == FileTransferStatus.Complete && transfer.isDone(), 30);
        Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(folder, Path.GetFileName(file))));
    }

    [Fact]
    public async Task OwnPresenceReachesTheContacts()
    {
        var chat = await ChatAsync();
        using var bob = new Peer("bob", "watcher");
        var alice = JidCreate.bareFrom("alice@127.0.0.1");
        // Checks whether any presence of the alice account that bob's roster holds has both the
        // given mode and the given status.
        bool Shows(Presence.Mode mode, string status) =>
            Presences(Roster.getInstanceFor(bob.Connection).getPresences(alice)).Any(p => p.getMode() == mode && p.getStatus() == status);

        await chat.SetOwnPresenceAsync(XmppPresenceState.DoNotDisturb, "in a meeting");
        await WaitUntilAsync(() => Shows(Presence.Mode.dnd, "in a meeting"));
        await chat.SetOwnPresenceAsync(XmppPresenceState.Available, string.Empty);
        // Available with an empty message reaches bob as the available mode with no status at all
        // (null).
        await WaitUntilAsync(() => Shows(Presence.Mode.available, null));
    }

    [Fact]
    public async Task StatusPresetsKeepTheUsersOwnInTheSettingsFile()
    {
        var presets = Get<IChatStatusPresetsService>();
        var message = "focus time " + Guid.NewGuid();
        // Added through the registered service, which saves the preset to the settings file.
        presets.AddChatStatusPreset(XmppPresenceState.DoNotDisturb, message);

        // A new service instance reads the file from scratch. The three default presets plus the
        // one just added make at least 4 entries.
        var reloaded = Items(new ChatStatusPresetsService().Connect());
        await WaitUntilAsync(() => reloaded.Count >= 4);
        Assert.Equal([XmppPresenceState.Available, XmppPresenceState.Away, XmppPresenceState.DoNotDisturb],
            reloaded.Where(p => p.IsDefault).Select(p => p.XmppPresenceState));
        var own = Assert.Single(reloaded, p => p.Message == message);
        Assert.False(own.IsDefault);

        presets.RemoveChatStatusPreset(Items(presets.Connect()).Single(p => p.Message == message));
        // Removing the preset also removes it from the file.
        Assert.DoesNotContain(message, File.ReadAllText(CommonUtils.GetCombinedSettingsPath("chatstatuspresets.xml")));
    }

    [Fact]
    public void PresetAddedRightAfterStartKeepsTheStoredOnes()
    {
        var presets = Get<IChatStatusPresetsService>();
        var stored = "stored " + Guid.NewGuid();
        var added = "added " + Guid.NewGuid();
        presets.AddChatStatusPreset(XmppPresenceState.DoNotDisturb, stored);

        // A second, newly created instance adds its preset straight away. The file must then hold
        // both the stored entry and the new one.
        new ChatStatusPresetsService().AddChatStatusPreset(XmppPresenceState.Away, added);
        var file = File.ReadAllText(CommonUtils.GetCombinedSettingsPath("chatstatuspresets.xml"));
        Assert.Contains(stored, file);
        Assert.Contains(added, file);

        presets.RemoveChatStatusPreset(Items(presets.Connect()).Single(p => p.Message == stored));
    }

    [Fact]
    public void ArchiveRepliesAreParsedIntoCollectionsAndMessages()
    {
        // Parser places the reader on the root element, and parse takes it with initial depth 0
        // and no XML environment.
        var list = (IqCollectionListPacket)new ListIqProvider().parse(Parser("""
            <list xmlns='urn:xmpp:archive'><chat with='bob@127.0.0.1' start='2025-05-05T08:00:00Z'/><chat with='carol@127.0.0.1' start='2025-05-06T09:00:00.5Z'/>
            <set xmlns='http://jabber.org/protocol/rsm'><first index='30'>30</first><last>31</last><count>45</count></set></list>
            """), 0, null);
        Assert.Equal(["bob@127.0.0.1", "carol@127.0.0.1"], list.Chats.Select(c => c.With));
        // The start time is kept as the original string, including its fractional seconds.
        Assert.Equal("2025-05-06T09:00:00.5Z", list.Chats[1].Start);
        // IndexAt comes from the index attribute of first, and Count from the count element.
        Assert.Equal((30, 45), (list.Set.IndexAt, list.Set.Count));

        var chat = (IqChatPacket)new ChatIqProvider().parse(Parser("""
            <chat xmlns='urn:xmpp:archive' with='bob@127.0.0.1' start='2025-05-05T08:00:00Z'>
            <from secs='0'><body>hi</body><messageid>m1</messageid></from><to secs='70'><body>a &lt;b&gt;</body><messageid>m2</messageid></to>
            <from secs='80'><messageid>m3</messageid></from>
            <set xmlns='http://jabber.org/protocol/rsm'><first index='0'>0</first><last>1</last><count>2</count></set></chat>
            """), 0, null);
        // A from element becomes inbound and a to element outbound, secs becomes Seconds and
        // entities are decoded. The third element has no body, so it is left out and only two
        // messages remain.
        Assert.Equal([(false, 0, "hi", "m1"), (true, 70, "a <b>", "m2")], chat.Messages.Select(m => (m.Outbound, m.Seconds, m.Body, m.MessageId)));
        Assert.Equal(2, chat.Set.Count);
    }

    [Fact]
    public void ArchiveListRequestWritesTheGregorianYearInAnyCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // The default calendar for th-TH is the Thai Buddhist one, so culture-sensitive
            // formatting would not write the year as 2025.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            var request = new IqCollectionListRequest("", new DateTime(2025, 5, 5, 8, 0, 0, DateTimeKind.Utc), DateTime.MaxValue, 0);
            // The request writes milliseconds and a Z suffix, whatever the current culture is.
            Assert.Contains("start='2025-05-05T08:00:00.000Z'", request.toString());
        }
        finally
        {
            // The culture is restored even when the assertion fails, so other tests are not
            // affected.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void DelayStampIsReadAsUtcAndOtherStampsAreIgnored()
    {
        // The jabber:x:delay stamp has no dashes (yyyyMMddTHH:mm:ss) and is read as UTC:
        // converting back to UTC gives 08:30.
        var delay = (DelayExtension)new DelayExtensionProvider().parse(Parser("<x xmlns='jabber:x:delay' from='room' stamp='20250505T08:30:00'/>"), 0, null);
        Assert.Equal(new DateTime(2025, 5, 5, 8, 30, 0, DateTimeKind.Utc), delay.GetDate().ToUniversalTime());
        Assert.Equal("room", delay.GetFrom());
        // A dashed ISO stamp with Z is not accepted in this element, so GetDate falls back to
        // DateTime.MinValue.
        delay.SetStamp("2025-05-05T08:30:00Z");
        Assert.Equal(DateTime.MinValue, delay.GetDate());
    }

    [Fact]
    public void ContactPresenceComesFromTheCyterenClientElseTheHighestPriority()
    {
        var entry = new RosterEntryWithPresence(Bob, "Bob Brown");
        // Builds a presence from bob's given resource with the given mode, priority and type, and
        // adds it to the entry.
        void Receive(string resource, Presence.Mode mode, int priority, Presence.Type type = null)
        {
            var presence = StanzaBuilder.buildPresence("p").ofType(type ?? Presence.Type.available).setMode(mode).setPriority(priority).build();
            presence.setFrom(JidCreate.fullFrom(BobJid + "/" + resource));
            Assert.True(RosterPresence.TryConvertPresence(presence, out var rosterPresence));
            entry.AddOrUpdatePresence(rosterPresence);
        }

        // Phone away at priority 1, desk dnd at 5 and tablet xa at -1: the highest priority, 5,
        // wins, so the state is DoNotDisturb.
        Receive("phone", Presence.Mode.away, 1);
        Receive("desk", Presence.Mode.dnd, 5);
        Receive("tablet", Presence.Mode.xa, -1);
        Assert.Equal(XmppPresenceState.DoNotDisturb, entry.HighestPresenceState);
        // A resource with the client's prefix wins even at priority 0, which gives FreeForChat.
        Receive("CyterenWindows-pc", Presence.Mode.chat, 0);
        Assert.Equal(XmppPresenceState.FreeForChat, entry.HighestPresenceState);
        // Once that resource goes unavailable, the state falls back to priority again, and desk
        // now reports available at 5, so the state is Available.
        Receive("CyterenWindows-pc", Presence.Mode.available, 0, Presence.Type.unavailable);
        Receive("desk", Presence.Mode.available, 5);
        Assert.Equal(XmppPresenceState.Available, entry.HighestPresenceState);
    }

    [Fact]
    public void JabberIdsMatchByAddressIgnoringCase()
    {
        // bareFrom drops the resource and the local part is compared without regard to case. A
        // full jid never equals a bare one, and null never matches.
        Assert.True(JidCreate.bareFrom("Bob@127.0.0.1/desk").HasEqualValue(Bob));
        Assert.False(JidCreate.fullFrom(BobJid + "/desk").HasEqualValue(Bob));
        Assert.False(Bob.HasEqualValue(null));
        // An empty local part cannot be parsed, so bareFromOrNull returns null.
        Assert.Null(JidCreate.bareFromOrNull("@127.0.0.1"));
    }

    /// <summary>Alice's chat, logged in and through its first archive synchronisation.</summary>
    private static async Task<ChatService> ChatAsync()
    {
        var chat = (ChatService)Get<IChatService>();
        // Login plus the first archive sync may take up to 60 seconds.
        await WaitUntilAsync(() => chat.IsLoggedIn && chat.IsArchiveSynchronized, 60);
        return chat;
    }

    /// <summary>
    /// Checks the condition first, then fails with "timed out" once the deadline has passed, and
    /// otherwise sleeps 100 ms before checking again.
    /// </summary>
    private static async Task WaitUntilAsync(Func<bool> condition, int seconds = 20)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            await Task.Delay(100);
        }
    }

    /// <summary>
    /// The lambda stores each result in found, so the first non-null value is returned without
    /// calling find again.
    /// </summary>
    private static async Task<T> WaitForAsync<T>(Func<T> find) where T : class
    {
        T found = null;
        await WaitUntilAsync(() => (found = find()) != null);
        return found;
    }

    /// <summary>
    /// Applies every change set to the list under a lock on that list. The subscription stays open,
    /// so the list keeps following the source.
    /// </summary>
    private static List<T> Items<T>(IObservable<DynamicData.IChangeSet<T>> changes)
    {
        var items = new List<T>();
        changes.Subscribe(changeSet => { lock (items) DynamicData.ListEx.Clone(items, changeSet); });
        return items;
    }

    private static List<ChatMessage> Messages(BaseChatSession session) => Items(session.ConnectChatMessages());

    /// <summary>
    /// Walks the Java list by index, casting each element to Presence.
    /// </summary>
    private static IEnumerable<Presence> Presences(java.util.List presences)
    {
        for (var i = 0; i < presences.size(); i++) yield return (Presence)presences.get(i);
    }

    private string TestFile(int size)
    {
        var path = Path.Combine(fixture.SettingsHome, $"test-{Guid.NewGuid():N}.bin");
        // The (byte) cast wraps each value modulo 256. For example, i = 40 gives 280, which is
        // stored as 24.
        File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray());
        return path;
    }

    private static XmlPullParser Parser(string xml)
    {
        // Skips the prolog and whitespace, so each provider starts on the root element it parses.
        var parser = new StaxXmlPullParserFactory().newXmlPullParser(new StringReader(xml));
        while (parser.next() != XmlPullParser.Event.START_ELEMENT) { }
        return parser;
    }

    /// <summary>A user of prosody signed in with the password users.txt gives, as one more client.</summary>
    private sealed class Peer : IncomingChatMessageListener, IDisposable
    {
        public Peer(string user, string resource)
        {
            // The peer checks the server certificate and host name through the same certificate
            // validation service the application uses.
            var trustManager = new CustomTrustManager(Get<ICertificateValidationService>());
            Connection = new XMPPTCPConnection(XMPPTCPConnectionConfiguration.builder()
                .setCustomX509TrustManager(trustManager).setHostnameVerifier(new CustomHostnameVerifier(Get<ICertificateValidationService>()))
                .setHost("127.0.0.1").setXmppDomain("127.0.0.1").setResource(resource)
                .setUsernameAndPassword(user, user + "-secret").build());
            // The listener is registered before connect and login, so no chat message that arrives
            // early is missed.
            ChatManager.getInstanceFor(Connection).addIncomingListener(this);
            Connection.connect();
            Connection.login();
        }

        public XMPPTCPConnection Connection { get; }

        public List<Message> Messages { get; } = [];

        public void Send(Jid to, string body)
        {
            // Each message gets a unique stanza id and the chat type.
            var message = StanzaBuilder.buildMessage(Guid.NewGuid().ToString()).ofType(Message.Type.chat).setBody(body).build();
            message.setTo(to);
            Connection.sendStanza(message);
        }

        public void newIncomingMessage(EntityBareJid from, Message message, org.jivesoftware.smack.chat2.Chat chat)
        {
            // Called on Smack's thread, so adding to the list is done under a lock.
            lock (Messages) Messages.Add(message);
        }

        /// <summary>
        /// Closes the connection at once. The roster test relies on the server then reporting bob
        /// unavailable.
        /// </summary>
        public void Dispose() => Connection.instantShutdown();
    }

    /// <summary>
    /// Adapts a lambda to Smack's file transfer listener, so each test decides whether to accept or
    /// reject the offer.
    /// </summary>
    private sealed class FileTaker(Action<FileTransferRequest> take) : FileTransferListener
    {
        public void fileTransferRequest(FileTransferRequest request) => take(request);
    }

    /// <summary>
    /// Records, on bob's connection, the rooms he is invited to, the room messages he receives and
    /// the occupants who leave. Joins are ignored.
    /// </summary>
    private sealed class RoomWatcher : InvitationListener, MessageListener, ParticipantStatusListener
    {
        public List<MultiUserChat> Invitations { get; } = [];

        public List<Message> Messages { get; } = [];

        public List<EntityFullJid> Left { get; } = [];

        public void invitationReceived(org.jivesoftware.smack.XMPPConnection connection, MultiUserChat room, EntityJid inviter, string reason,
            string password, Message message, org.jivesoftware.smackx.muc.packet.MUCUser.Invite invitation) => Invitations.Add(room);

        public void processMessage(Message message) => Messages.Add(message);

        public void joined(EntityFullJid participant) { }

        public void left(EntityFullJid participant) => Left.Add(participant);
    }
}
