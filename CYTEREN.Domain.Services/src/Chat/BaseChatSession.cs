using DynamicData;
using org.jxmpp.jid;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Chat.Models;

namespace CYTEREN.Domain.Services.Chat;

/// <summary>
/// What one-to-one and group chat sessions share: the peer (a contact or a room), the messages of this run and, for a
/// one-to-one session, its entry in the chat history. The listeners' work is queued and done one item at a time.
/// </summary>
public abstract class BaseChatSession : AsyncQueue<Func<Task>>
{
    private readonly ChatSession _chatSession;
    private readonly ISourceList<ChatMessage> _chatMessages = new SourceList<ChatMessage>();

    protected BaseChatSession(IChatService chatService, BareJid ownJabberId, BareJid peerJabberId, string peerName,
        ChatSession chatSession, bool isMultiUserChat) : base(50)
    {
        ChatService = chatService;
        OwnBareJid = ownJabberId;
        PeerBareJid = peerJabberId;
        PeerName = peerName;
        _chatSession = chatSession;
        IsMultiUserChat = isMultiUserChat;
    }

    protected IChatService ChatService { get; }

    public BareJid OwnBareJid { get; }

    public BareJid PeerBareJid { get; }

    public string PeerJabberId => PeerBareJid.toString();

    public string PeerName { get; set; }

    public bool HasPeerName => !string.IsNullOrEmpty(PeerName);

    public string Subject { get; set; }

    public bool IsMultiUserChat { get; }

    /// <summary>The full address the peer last wrote from; null until a message came.</summary>
    public Jid LastReceivedJabberId { get; protected set; }

    /// <summary>The messages sent and received in this session since it was opened, each once.</summary>
    public IObservable<IChangeSet<ChatMessage>> ConnectChatMessages() => _chatMessages.Connect();

    /// <summary>Sends the text; 0 (<see cref="ChatResultCode.NoError"/>) when it went out.</summary>
    public abstract Task<int> SendChatMessageAsync(string messageText, string threadId);

    public Task<int> SendChatMessageAsync(string messageText) => SendChatMessageAsync(messageText, null);

    internal void AddSentChatMessage(string stanzaId, string messageText, DateTime timestamp) =>
        AddChatMessage(new ChatMessage(OwnBareJid, PeerBareJid, stanzaId, messageText, true, timestamp, true, ChatService.DisplayName));

    /// <summary>A silent message (from the archive or a room's history) comes in as already seen.</summary>
    internal void AddReceivedChatMessage(BareJid fromJabberId, string stanzaId, string messageText, DateTime timestamp,
        string displayName, bool silent) =>
        AddChatMessage(new ChatMessage(OwnBareJid, fromJabberId ?? PeerBareJid, stanzaId, messageText, false, timestamp, silent, displayName));

    internal void ShowChatSession()
    {
        if (_chatSession is not { IsHidden: true })
        {
            return;
        }

        _chatSession.SetIsHidden(false);
        ChatService.UpdateChatSessionIsHidden(_chatSession);
    }

    internal void SetAllMessagesSeen()
    {
        foreach (var chatMessage in _chatMessages.Items.Where(chatMessage => !chatMessage.Seen))
        {
            MarkSeen(chatMessage);
        }
    }

    internal void SetMessageSeen(string messageHash)
    {
        var chatMessage = _chatMessages.Items.FirstOrDefault(m => m.MessageHash == messageHash);
        if (chatMessage != null)
        {
            MarkSeen(chatMessage);
        }
    }

    private void MarkSeen(ChatMessage chatMessage)
    {
        chatMessage.SetSeen(true);
        if (_chatSession != null)
        {
            ChatService.UpdateChatMessageSeen(chatMessage);
        }
    }

    /// <summary>A one-to-one message is stored in the history first; one the history already holds (the same
    /// message synchronised again) is dropped.</summary>
    private void AddChatMessage(ChatMessage chatMessage)
    {
        if (_chatSession != null && !ChatService.TryAddChatMessageToHistory(chatMessage))
        {
            return;
        }

        _chatMessages.Edit(innerList =>
        {
            if (innerList.All(m => m.MessageHash != chatMessage.MessageHash))
            {
                innerList.Add(chatMessage);
            }
        });
    }

    protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
    {
        await queuedObject();
    }
}
