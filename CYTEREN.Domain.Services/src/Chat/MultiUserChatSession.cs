/*
 * Wraps one Smack MultiUserChat room as a chat session. The constructor registers the instance as
 * the room's message, participant-status and subject listener, and Dispose removes those
 * registrations and leaves the room. Incoming callbacks hand their work to Enqueue as Task.Run
 * delegates: group messages are resolved to a sender and recorded through the base class's
 * AddReceivedChatMessage or AddSentChatMessage, and joins or subject updates rewrite Subject.
 * Outgoing calls send groupchat stanzas and invitations, list participants found in the roster, or
 * ask the room to change its subject. The room field is set once in the constructor and is shared
 * by all of these paths.
 */
#region

using System;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using org.jivesoftware.smack;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smackx.muc;
using org.jxmpp.jid;
using org.jxmpp.jid.impl;
using org.jxmpp.jid.parts;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Chat.Models;
using CYTEREN.Localization;
using CYTEREN.Utils.Extensions;
using Exception = System.Exception;
using Message = org.jivesoftware.smack.packet.Message;

#endregion

namespace CYTEREN.Domain.Services.Chat {
    /// <summary>
    /// Implements the three Smack listener interfaces so the room calls back into this instance;
    /// among the callbacks only joined, subjectUpdated and processMessage do any work, and the rest
    /// are empty.
    /// </summary>
    public class MultiUserChatSession : BaseChatSession, MessageListener, ParticipantStatusListener,
        SubjectUpdatedListener, IDisposable {
        #region Fields

#pragma warning disable IDE1006
        private readonly Logger _logger;

        private readonly MultiUserChat _multiUserChat;
#pragma warning restore IDE1006

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Passes null and true as the last two base arguments for a group session. A null or empty
        /// subject leaves Subject at whatever the base class holds. Listener registration comes
        /// last so that callbacks find the room, flags and RoomBareJid already set.
        /// </summary>
        internal MultiUserChatSession(ChatService chatService, BareJid ownJabberId, EntityBareJid peerJabberId,
            string peerName, MultiUserChat multiUserChat, bool isOwnMultiUserChat, bool isPersistentMultiUserChat,
            string subject) : base(chatService, ownJabberId, peerJabberId, peerName, null, true) {
            _logger = NLogConfigurator.GetLogger4CurrentClass(chatService.AgentName);
            _multiUserChat = multiUserChat;

            IsPersistentMultiUserChat = isPersistentMultiUserChat;
            IsOwnMultiUserChat = isOwnMultiUserChat;

            RoomBareJid = multiUserChat.getRoom();
            if (!string.IsNullOrEmpty(subject)) Subject = subject;

            // These three registrations are undone in Dispose; a new listener added here needs a
            // matching remove there.
            _multiUserChat.addMessageListener(this);
            _multiUserChat.addParticipantStatusListener(this);
            _multiUserChat.addSubjectUpdatedListener(this);
        }

        #endregion Constructors

        #region Properties

        public bool IsPersistentMultiUserChat { get; }

        public bool IsOwnMultiUserChat { get; }

        public EntityBareJid RoomBareJid { get; }

        #endregion Properties

        #region control chat history informations

        public void adminGranted(EntityFullJid str) { }

        public void adminRevoked(EntityFullJid str) { }

        public void banned(EntityFullJid participant, Jid actor, string reason) { }

        /// <summary>
        /// Only for temporary rooms: appends the joiner's roster display name to Subject, building
        /// a comma-separated list. Example: Subject "Ann" and a joiner resolved to "Bob" gives
        /// "Ann, Bob"; another join by "Ann" leaves it unchanged, and so does a joiner with no
        /// roster name.
        /// </summary>
        public void joined(EntityFullJid jabberIdJoined) {
            Enqueue(() => Task.Run(() => {
                _logger.Trace($"Multi user chat joined: {jabberIdJoined}");

                if (IsPersistentMultiUserChat) return;

                try {
                    Occupant occupant = _multiUserChat.getOccupant(jabberIdJoined);
                    string displayName =
                        ChatService.GetDisplayNameForJabberIdFromRoster(occupant.getJid().asBareJid());
                    if (string.IsNullOrEmpty(displayName)) return;

                    if (string.IsNullOrEmpty(Subject)) {
                        Subject = displayName;
                        return;
                    }

                    // This is a substring test on the whole subject text, not a comparison per
                    // listed name.
                    if (Subject.Contains(displayName)) return;

                    Subject = $"{Subject}, {displayName}";
                }
                catch (Exception e) {
                    _logger.Error(e);
                }
            }));
        }

        public void parted(EntityFullJid participant) { }

        public void kicked(EntityFullJid participant, Jid actor, string reason) { }

        public void left(EntityFullJid participant) { }

        public void membershipGranted(EntityFullJid str) { }

        public void membershipRevoked(EntityFullJid str) { }

        public void moderatorGranted(EntityFullJid str) { }

        public void moderatorRevoked(EntityFullJid str) { }

        public void nicknameChanged(EntityFullJid str1, Resourcepart str2) { }

        public void ownershipGranted(EntityFullJid str) { }

        public void ownershipRevoked(EntityFullJid str) { }

        public void voiceGranted(EntityFullJid str) { }

        public void voiceRevoked(EntityFullJid str) { }

        /// <summary>
        /// Takes the room's subject as reported, including null; the log line substitutes an empty
        /// string for null.
        /// </summary>
        public void subjectUpdated(string newSubject, EntityFullJid c) {
            Enqueue(() => Task.Run(() => {
                _logger.Trace(newSubject ?? "");
                Subject = newSubject;
            }));
        }

        #endregion

        #region Message in

        /// <summary>
        /// Error stanzas are only logged and processing continues; stanzas without a body are
        /// dropped before any sender lookup. A delay extension with a real date replaces the local
        /// receive time and marks the message as delayed.
        /// </summary>
        public void processMessage(Message message) {
            Enqueue(() => Task.Run(() => {
                try {
                    ChatService.LogPacket(false, message, "UccChatSession.processPacket");

                    StanzaError error = message.getError();
                    if (error != null) _logger.Trace($"Received chat error: {error.getCondition()}");

                    string body = message.getBody();
                    if (string.IsNullOrEmpty(body)) return;

                    Jid mucSenderJid = message.getFrom();
                    _logger.Trace($"ReceivedPacket {mucSenderJid}");

                    GetJabberIdAndDisplayNameForChatRoomParticipant(mucSenderJid, out BareJid bareJidSender,
                        out string displayName, out bool isSelf);
                    DateTime timeStamp = DateTime.Now;
                    bool isDelayed = false;
                    if (message.getExtension("jabber:x:delay") is DelayExtension delayExtension) {
                        DateTime date = delayExtension.GetDate();
                        if (date != DateTime.MinValue) {
                            isDelayed = true;
                            timeStamp = date;
                        }
                    }

                    // The room echoes our own messages back. Live echoes are skipped because
                    // SendChatMessageAsync already recorded them at send time; only delayed ones,
                    // such as history replay, are recorded here as sent.
                    if (isSelf) {
                        if (isDelayed) AddSentChatMessage(message.getStanzaId(), body, timeStamp);
                        return;
                    }

                    bool wasCarbonCopy = message.getExtension("jabber:x:delay") != null;
                    AddReceivedChatMessage(bareJidSender, message.getStanzaId(), body, timeStamp, displayName,
                        wasCarbonCopy);
                }
                catch (Exception e) {
                    _logger.Error(e);
                }
            }));
        }

        /// <summary>
        /// Resolution order: a nickname equal to our own room nickname gives our own JID, our own
        /// display name and isSelf; a nickname that encodes both a display name and a real JID is
        /// parsed; otherwise the room's occupant record supplies the real JID, with its roster name
        /// or the JID text as the name; with no occupant, the nickname itself is used. On an
        /// exception the outputs keep their defaults of null, empty and false.
        /// </summary>
        private void GetJabberIdAndDisplayNameForChatRoomParticipant(Jid jabberIdSender, out BareJid realBareJid,
            out string displayName, out bool isSelf) {
            realBareJid = null;
            displayName = string.Empty;
            isSelf = false;

            try {
                string chatRoomNickName = jabberIdSender.toString().GetResourceFromJabberId();

                if (chatRoomNickName == ChatService.GetMultiUserChatNickName()) {
                    realBareJid = ChatService.OwnBareJid;
                    displayName = ChatService.DisplayName;

                    isSelf = true;
                    return;
                }

                displayName = chatRoomNickName.GetDisplayNameFromChatRoomNickName();
                string realJabberId = chatRoomNickName.GetRealJabberIdFromChatRoomNickName();
                if (!string.IsNullOrEmpty(displayName) && !string.IsNullOrEmpty(realJabberId)) {
                    // bareFromOrNull yields null for text that is not a valid bare JID, so the
                    // sender can be null even on this path.
                    realBareJid = JidCreate.bareFromOrNull(realJabberId);
                    return;
                }

                Occupant occupant = _multiUserChat.getOccupant(jabberIdSender.asEntityFullJidIfPossible());
                if (occupant != null) {
                    realBareJid = occupant.getJid().asBareJid();
                    displayName = ChatService.GetDisplayNameForJabberIdFromRoster(realBareJid);
                    if (string.IsNullOrEmpty(displayName)) displayName = realBareJid.toString();
                }
                else if (string.IsNullOrEmpty(displayName)) displayName = chatRoomNickName;
            }
            catch (Exception e) {
                _logger.Error(e);
            }
        }

        #endregion Message in

        #region Message out

        /// <summary>
        /// Walks the room's occupants on the thread pool and skips any occupant the room cannot
        /// resolve, our own account, and anyone missing from the roster; entries take their JID and
        /// name from the roster. Returns an empty list when the room is null or every occupant was
        /// skipped.
        /// </summary>
        public async Task<global::System.Collections.Generic.List<ChatParticipant>> GetMultiUserChatParticipantsAsync() {
            _logger.Trace("");
            global::System.Collections.Generic.List<ChatParticipant> result = new();
            if (_multiUserChat == null) return result;

            await Task.Run(() => {
                try {
                    var iter = _multiUserChat.getOccupants().iterator();
                    while (iter.hasNext()) {
                        try {
                            // A failed cast or lookup for one occupant lands in the inner catch
                            // and skips only that occupant.
                            EntityFullJid occupantJid = (EntityFullJid)iter.next();
                            Occupant occupant = _multiUserChat.getOccupant(occupantJid);
                            if (occupant == null) continue;

                            BareJid occupantBareJid = occupant.getJid().asBareJid();
                            if (occupantBareJid.HasEqualValue(ChatService.OwnBareJid)) continue;

                            RosterEntryWithPresence rosterEntry =
                                ChatService.GetRosterEntryForJabberId(occupantBareJid);
                            if (rosterEntry == null) continue;

                            result.Add(new ChatParticipant(rosterEntry.BareJid, rosterEntry.DisplayName));
                        }
                        catch (Exception) {
                            // ignored
                        }
                    }
                }
                catch (Exception e) {
                    _logger.Error(e);
                }
            });

            return result;
        }

        /// <summary>
        /// Inviting the user to an already active chat room, the user will receive a message
        /// </summary>
        public async Task InviteToMultiUserChatSessionAsync(string jabberId) {
            await Task.Run(() => {
                if (_multiUserChat == null) return;
                try {
                    _logger.Info("Invite " + jabberId + " to multi user chat.");
                    // The localized join text goes along as the invitation reason. A malformed JID
                    // or a send failure is caught and logged, so the caller cannot tell whether
                    // the invitation went out.
                    _multiUserChat.invite(JidCreate.entityBareFrom(jabberId),
                        LocalizationResource.ChatJoinChatRoomMessage);
                }
                catch (Exception e) {
                    _logger.Error(e, "Could not send invitation to multi user chat.");
                }
            });
        }

        /// <summary>
        /// Returns 0 on success, and also when the room is null and nothing was sent; any exception
        /// gives 503. The message is recorded as sent immediately, with local time and the stanza
        /// id returned by the room.
        /// </summary>
        public override async Task<int> SendChatMessageAsync(string messageText, string threadId) {
            int errorCode = 0;
            await Task.Run(() => {
                try {
                    _logger.Trace("Send multi user chat message to " + PeerJabberId);

                    if (_multiUserChat == null) return;

                    MessageBuilder messageBuilder =
                        StanzaBuilder.buildMessage(ChatService.GetNewStanzaId()).ofType(Message.Type.groupchat)
                            .setBody(messageText);
                    if (!string.IsNullOrEmpty(threadId)) messageBuilder.setThread(threadId);

                    SolvaRia.Utils.Utils.Tracking.TrackMetrics("SendChatMessage", "muc");
                    // build() is called here only to log the stanza; sendMessage receives the
                    // builder itself.
                    ChatService.LogPacket(true, messageBuilder.build(),
                        "UccChatSession.SendMultiUserChatMessageInternal");
                    MessageView messageView = _multiUserChat.sendMessage(messageBuilder);
                    AddSentChatMessage(messageView.getStanzaId(), messageText, DateTime.Now);
                }
                catch (Exception e) {
                    _logger.Error(e, "Could not sent multi user chat message");
                    errorCode = 503;
                }
            });
            return errorCode;
        }

        /// <summary>
        /// Appends the roster display name for each given id to the current subject, separated by
        /// commas, then asks the room to change its subject. Example: Subject "Ann" with ids
        /// resolving to "Bob" and "Cid" gives "Ann, Bob, Cid". Subject is not set here; it changes
        /// when the room reports back through subjectUpdated.
        /// </summary>
        public async Task UpdateTemporaryMultiUserChatSubject(global::System.Collections.Generic.IEnumerable<string> jabberIds) {
            await Task.Run(() => {
                string newSubject = Subject;
                foreach (string nextDisplayName in jabberIds.Select(ChatService.GetDisplayNameForJabberIdFromRoster))
                    newSubject = string.IsNullOrEmpty(newSubject) ? nextDisplayName : string.Join(", ", newSubject, nextDisplayName);

                _multiUserChat.changeSubject(newSubject);
            });
        }

        #endregion Message out

        #region Destroy - Dispose - Connect

        /// <summary>
        /// Destroys the room on the server with the reason "bye" and our own bare JID as the
        /// alternate address; does nothing when the room is null.
        /// </summary>
        public void Destroy() {
            _multiUserChat?.destroy("bye", ChatService.OwnBareJid.asEntityBareJidIfPossible());
        }

        /// <summary>
        /// Declared with new, and the class lists IDisposable again, so disposal through this type
        /// or through IDisposable runs this method, while a call through a BaseChatSession
        /// reference runs only the base Dispose. Listeners are removed first so that no callbacks
        /// arrive during teardown, and the room is left only while it is joined and the service is
        /// logged in. base.Dispose in finally runs after every early return and after any
        /// exception.
        /// </summary>
        public new void Dispose() {
            try {
                if (_multiUserChat == null) return;

                _multiUserChat.removeMessageListener(this);
                _multiUserChat.removeParticipantStatusListener(this);
                _multiUserChat.removeSubjectUpdatedListener(this);

                if (!_multiUserChat.isJoined()) return;

                if (!ChatService.IsLoggedIn) return;

                _multiUserChat.leave();
            }
            catch (Exception e) {
                _logger.Error(e);
            }
            finally {
                base.Dispose();
            }
        }

        #endregion
    }
}
