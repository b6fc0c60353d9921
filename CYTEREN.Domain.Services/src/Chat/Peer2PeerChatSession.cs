/*
 * Holds a one-to-one chat with a single peer on top of Smack chat2 Chat objects. Outgoing text
 * goes first through the Chat on which the last incoming message arrived, then through the Chat
 * given at construction, then through ChatService.SendStanza, and is recorded with
 * AddSentChatMessage. Incoming and carbon-copied messages pass through ProcessMessage, which also
 * remembers the sender address and the Chat to use for replies. Two DynamicData source lists track
 * outgoing and incoming file transfers for subscribers, and Dispose clears both before base
 * disposal.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DynamicData;
using NLog;
using org.jivesoftware.smack.chat2;
using org.jivesoftware.smack.packet;
using org.jxmpp.jid;
using CYTEREN.Domain.Services.Chat.Models;
using SolvaRia.Utils.Utils;
using Message = org.jivesoftware.smack.packet.Message;

#endregion

namespace CYTEREN.Domain.Services.Chat
{
    using Chat = org.jivesoftware.smack.chat2.Chat;

    public class Peer2PeerChatSession : BaseChatSession, IDisposable
    {
        #region Fields

#pragma warning disable IDE1006
        private readonly Logger _logger;

        /// <summary>
        /// Set from the constructor; set to null after a failed send so that later sends skip it.
        /// </summary>
        private Chat _chat;

        /// <summary>
        /// Replaced by every ProcessMessage call and set to null after a failed send.
        /// </summary>
        private Chat _chatOfLastReceivedMessage;

        /// <summary>
        /// Subscribers reach this list through ConnectOutgoingFileTransferList; the incoming list
        /// below works the same way.
        /// </summary>
        private readonly ISourceList<FileTransferDetails> _outgoingFileTransferSourceList =
            new SourceList<FileTransferDetails>();

        private readonly ISourceList<FileTransferDetails> _incomingFileTransferSourceList =
            new SourceList<FileTransferDetails>();
#pragma warning restore IDE1006

        #endregion Fields

        #region Constructors

        internal Peer2PeerChatSession(IChatService chatService, BareJid ownJabberId, BareJid peerJabberId,
            string peerName, ChatSession chatSession, Chat chat)
            : base(
                chatService, ownJabberId, peerJabberId,
                peerName, chatSession, false)
        {
            _logger = NLogConfigurator.GetLogger4CurrentClass(chatService.AgentName);
            AssignToChat(chat);
        }

        #endregion Constructors

        #region Message out

        /// <summary>
        /// Addresses the full JID that last wrote to us when there is one, otherwise the peer's
        /// bare JID, so replies follow the sender's most recent resource. Returns 0 on success and
        /// 503 if building the stanza or the final SendStanza fallback throws; in that case the
        /// message is not recorded.
        /// </summary>
        public override async Task<int> SendChatMessageAsync(string messageText, string threadId)
        {
            int errorCode = 0;
            await Task.Run(() =>
            {
                try
                {
                    Jid toJid = LastReceivedJabberId ?? (Jid)PeerBareJid;
                    _logger.Trace($"Send chat message to {toJid}");

                    MessageBuilder messageBuilder = StanzaBuilder
                        .buildMessage(ChatService.GetNewStanzaId())
                        .ofType(Message.Type.chat)
                        .setBody(messageText);
                    if (!string.IsNullOrEmpty(threadId)) messageBuilder.setThread(threadId);
                    Message message = messageBuilder.build();
                    message.setTo(toJid);

                    SolvaRia.Utils.Utils.Tracking.TrackMetrics("SendChatMessage", "peer2peer");

                    bool sent = false;

                    if (_chatOfLastReceivedMessage != null)
                    {
                        try
                        {
                            ChatService.LogPacket(true, message, "Peer2PeerChatSession.SendChatMessage");
                            _chatOfLastReceivedMessage.send(message);
                            sent = true;
                        }
                        catch (Exception) { _chatOfLastReceivedMessage = null; }
                    }

                    if (!sent && _chat != null)
                    {
                        try
                        {
                            ChatService.LogPacket(true, message, "Peer2PeerChatSession.SendChatMessage");
                            _chat.send(message);
                            sent = true;
                        }
                        catch (Exception) { _chat = null; }
                    }

                    // Last resort when neither Chat object exists or both have just failed.
                    if (!sent) ChatService.SendStanza(message);

                    AddSentChatMessage(message.getStanzaId(), messageText, DateTime.Now);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Could not send chat message.");
                    errorCode = 503;
                }
            });
            return errorCode;
        }

        #endregion Message out

        #region Message in

        /// <summary>
        /// Outbound carbon copies are recorded as sent, with local time. Inbound ones go through
        /// ProcessMessage with _chat, which also makes _chat the Chat used for the next reply.
        /// </summary>
        internal void OnCarbonCopyReceived(Message message, bool outbound)
        {
            if (outbound)
                AddSentChatMessage(message.getStanzaId(), message.getBody(), DateTime.Now);
            else
                ProcessMessage(_chat, message, true);
        }

        /// <summary>
        /// A null message is ignored. The reply Chat and LastReceivedJabberId are updated before
        /// the body check, so even a body-less stanza redirects the next reply. Every received
        /// message is recorded under PeerName.
        /// </summary>
        internal void ProcessMessage(Chat chat, Message message, bool wasCarbonCopy = false)
        {
            if (message != null)
            {
                ChatService.LogPacket(false, message, "Peer2PeerChatSession.ProcessMessage");

                StanzaError error = message.getError();
                if (error != null) _logger.Trace($"Received chat error: {error}");

                _chatOfLastReceivedMessage = chat;
                Jid fromJid = LastReceivedJabberId = message.getFrom();

                string body = message.getBody();
                if (string.IsNullOrEmpty(body)) return;

                DateTime timeStamp = DateTime.Now;
                // A delay extension with a real date replaces the local receive time with the
                // original send time.
                if (message.getExtension("jabber:x:delay") is DelayExtension delayExtension)
                {
                    DateTime date = delayExtension.GetDate();
                    if (date != DateTime.MinValue)
                    {
                        timeStamp = date;
                        _logger.Trace("Is delayed message. Timestamp: {0}", timeStamp);
                    }
                }

                AddReceivedChatMessage(fromJid.asBareJid(), message.getStanzaId(), body, timeStamp, PeerName, false);
            }
        }

        #region File transfer

        /// <summary>
        /// Sender
        /// </summary>
        /// <returns>A System.IObeservable of the System.Collections.Generic.IChangeSet of FileTransferDetails</returns>
        public IObservable<IChangeSet<FileTransferDetails>> ConnectOutgoingFileTransferList()
        {
            return ConnectFileTransferList(_outgoingFileTransferSourceList);
        }

        internal void AddOutgoingFileTransfer(FileTransferDetails fileTransferDetails)
        {
            AddFileTransfer(_outgoingFileTransferSourceList, fileTransferDetails);
        }

        internal void RemoveOutgoingFileTransfer(FileTransferDetails fileTransferDetails)
        {
            RemoveFileTransfer(_outgoingFileTransferSourceList, fileTransferDetails);
        }

        /// <summary>
        /// Receiver
        /// </summary>
        /// <returns>A System.IObeservable of the System.Collections.Generic.IChangeSet of FileTransferDetails</returns>
        public IObservable<IChangeSet<FileTransferDetails>> ConnectIncomingFileTransferList()
        {
            return ConnectFileTransferList(_incomingFileTransferSourceList);
        }

        internal void AddIncomingFileTransfer(FileTransferDetails fileTransferDetails)
        {
            AddFileTransfer(_incomingFileTransferSourceList, fileTransferDetails);
        }

        internal void RemoveIncomingFileTransfer(FileTransferDetails fileTransferDetails)
        {
            RemoveFileTransfer(_incomingFileTransferSourceList, fileTransferDetails);
        }

        /// <summary>
        /// Connect gives subscribers the list's current items and its later changes.
        /// </summary>
        private static IObservable<IChangeSet<FileTransferDetails>> ConnectFileTransferList(
            IObservableList<FileTransferDetails> sourceList)
        {
            return sourceList.Connect();
        }

        private static void AddFileTransfer(ISourceList<FileTransferDetails> sourceList,
            FileTransferDetails fileTransferDetails)
        {
            sourceList.Add(fileTransferDetails);
        }

        private static void RemoveFileTransfer(ISourceList<FileTransferDetails> sourceList,
            FileTransferDetails fileTransferDetails)
        {
            sourceList.Remove(fileTransferDetails);
        }

        /// <summary>
        /// Edit applies the clear as a single batch, so subscribers receive one change set rather
        /// than one per item.
        /// </summary>
        private static void ClearFileTransferList(ISourceList<FileTransferDetails> sourceList)
        {
            sourceList.Edit(innerList => innerList.Clear());
        }

        #endregion File transfer

        #endregion Message in

        #region Dispose - AssignToChat

        private void AssignToChat(Chat newChat)
        {
            _chat = newChat;
        }

        /// <summary>
        /// Declared with new, so it runs through this type or IDisposable, but not through a
        /// BaseChatSession reference. Both transfer lists are emptied before the base class is
        /// disposed.
        /// </summary>
        public new void Dispose()
        {
            ClearFileTransferList(_outgoingFileTransferSourceList);
            ClearFileTransferList(_incomingFileTransferSourceList);

            base.Dispose();
        }

        #endregion Dispose - AssignToChat
    }
}
