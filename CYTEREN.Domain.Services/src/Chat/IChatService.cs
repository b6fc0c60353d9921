/*
 * Declares the XMPP chat contract built on Smack types: login state, own presence, one-to-one and
 * group sessions, file transfer, message search and read state. Sessions and search results come
 * through change-set streams from the Connect methods, while roster and display-name lookups
 * return values directly. The interface extends IDisposable, so its owner is expected to dispose
 * it.
 */
using DynamicData;
using org.jivesoftware.smack.packet;
using org.jxmpp.jid;
using CYTEREN.Domain.Models.Events;
using CYTEREN.Domain.Services.Chat.Models;
using Message = org.jivesoftware.smack.packet.Message;

namespace CYTEREN.Domain.Services.Chat;

public interface IChatService : IDisposable
{
    IObservable<bool> IsLoggedInChanged { get; }

    string AgentName { get; }

    string DisplayName { get; }

    BareJid OwnBareJid { get; }

    string OwnXmppUserId { get; }

    bool IsLoggedIn { get; }

    Task SetOwnPresenceAsync(XmppPresenceState presenceState, string message);

    IObservable<IChangeSet<Peer2PeerChatSession>> ConnectPeer2PeerChatSessions();

    /// <summary>
    /// Both flags default to false; the ShowChatSessionAsync comment describes what showChatSession
    /// does.
    /// </summary>
    Task<Peer2PeerChatSession> OpenPeer2PeerChatSessionAsync(string jabberId, bool showChatSession = false, bool isInitializing = false);

    IObservable<IChangeSet<MultiUserChatSession>> ConnectMultiUserChatSessions();

    Task<MultiUserChatSession> CreateTemporaryMultiUserChatAsync(string subject);

    /// <summary>
    /// Un-hides the session, as opening a one-to-one session with showChatSession does; a group session is never
    /// hidden.
    /// </summary>
    Task ShowChatSessionAsync(BaseChatSession chatSession);

    Task<bool> SendMessageAsync(string jabberId, string message);

    /// <summary>
    /// SendFile and ReceiveFile are synchronous and return FileTransferDetails. ReceiveFile takes
    /// the details of the incoming transfer, and destinationFolder is optional.
    /// </summary>
    FileTransferDetails SendFile(Peer2PeerChatSession chatSession, string localFileFullPath);

    FileTransferDetails ReceiveFile(Peer2PeerChatSession chatSession, FileTransferDetails fileTransferDetails, string destinationFolder = null);

    void RejectFile(Peer2PeerChatSession chatSession, FileTransferDetails fileTransferDetails);

    List<ChatParticipant> GetAllAvailableChatParticipants();

    IObservable<IChangeSet<ChatMessageCollection>> ConnectSearchResults();

    /// <summary>
    /// Search methods return nothing except the bool from LoadMoreSearchResults, so results are
    /// read through ConnectSearchResults. Both counts default to 25.
    /// </summary>
    void SearchMessages(BaseChatSession chatSession, string searchString, int count = 25);

    bool LoadMoreSearchResults(int count = 25);

    void ClearSearchResults();

    Task SetAllMessagesSeenAsync();

    Task SetSessionMessageSeenAsync(string jabberId, string messageHash);

    void SetAutoAcceptImageFiles(bool isEnabled);

    void SetReceivedFilesFolder(string folderPath);

    void UpdateChatMessageSeen(ChatMessage chatMessage);

    /// <summary>
    /// Pages by offset and count over messages for one jabber id, filtered by searchString.
    /// </summary>
    List<ChatMessage> GetMessages(string jabberId, string searchString, int offset, int count);

    bool TryAddChatMessageToHistory(ChatMessage chatMessage);

    void UpdateChatSessionIsHidden(ChatSession chatSession);

    RosterEntryWithPresence GetRosterEntryForJabberId(BareJid bareJid);

    /// <summary>
    /// Same lookup, taking either a bare jabber id string or a BareJid.
    /// </summary>
    string GetDisplayNameForJabberIdFromRoster(string bareJabberId);

    string GetDisplayNameForJabberIdFromRoster(BareJid bareJid);

    string GetMultiUserChatNickName();

    string GetNewStanzaId();

    bool SendStanza(Message message);

    void LogPacket(bool outbound, Stanza packet, string location);
}
