// Stand-in for Smack's multi-user chat (org.jivesoftware.smackx.muc, .muc.packet), with the service discovery
// (smackx.disco) and data forms (smackx.xdata.form) it needs: rooms (XEP-0045) are created, configured, joined with
// history, left and destroyed; their occupants, subject, messages and invitations reach the listeners.
using System.Globalization;
using System.Xml.Linq;
using org.jivesoftware.smack;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smack.tcp;
using org.jivesoftware.smackx.xdata.form;
using org.jxmpp.jid;
using org.jxmpp.jid.impl;
using org.jxmpp.jid.parts;

namespace org.jivesoftware.smackx.muc
{
    public interface MessageListener
    {
        void processMessage(Message message);
    }

    public interface ParticipantStatusListener
    {
        void joined(EntityFullJid participant);

        void left(EntityFullJid participant);
    }

    public interface SubjectUpdatedListener
    {
        void subjectUpdated(string subject, EntityFullJid from);
    }

    public interface InvitationListener
    {
        void invitationReceived(XMPPConnection connection, MultiUserChat room, EntityJid inviter, string reason, string password,
            Message message, packet.MUCUser.Invite invitation);
    }

    /// <summary>An occupant of a room; its real address where the room shows it (null otherwise).</summary>
    public sealed class Occupant(Jid jid)
    {
        public Jid getJid() => jid;
    }

    public sealed class MucEnterConfiguration
    {
        internal Resourcepart Nickname { get; private init; }

        internal string Password { get; private set; }

        internal java.util.Date HistorySince { get; private set; }

        internal int MaxStanzas { get; private set; } = -1;

        internal long Timeout { get; private set; } = SmackConfiguration.ReplyTimeout;

        public sealed class Builder
        {
            private readonly MucEnterConfiguration _configuration;

            internal Builder(Resourcepart nickname) => _configuration = new MucEnterConfiguration { Nickname = nickname };

            public Builder requestHistorySince(java.util.Date since) => Set(() => _configuration.HistorySince = since);

            public Builder requestMaxStanzasHistory(int maxStanzas) => Set(() => _configuration.MaxStanzas = maxStanzas);

            public Builder timeoutAfter(long milliseconds) => Set(() => _configuration.Timeout = milliseconds);

            internal Builder withPassword(string password) => Set(() => _configuration.Password = password);

            public MucEnterConfiguration build() => _configuration;

            private Builder Set(Action set)
            {
                set();
                return this;
            }
        }
    }

    public sealed class MultiUserChatManager
    {
        private readonly XMPPTCPConnection _connection;
        private readonly Dictionary<EntityBareJid, MultiUserChat> _rooms = [];
        private readonly Listeners<InvitationListener> _invitationListeners = new();

        private MultiUserChatManager(XMPPTCPConnection connection)
        {
            _connection = connection;
            connection.StanzaReceived += OnStanza;
        }

        public static MultiUserChatManager getInstanceFor(XMPPConnection connection) => connection.Tcp().Manager(tcp => new MultiUserChatManager(tcp));

        /// <summary>The one MultiUserChat of this connection for the room.</summary>
        public MultiUserChat getMultiUserChat(EntityBareJid room)
        {
            lock (_rooms)
            {
                if (!_rooms.TryGetValue(room, out var chat))
                {
                    _rooms[room] = chat = new MultiUserChat(_connection, room);
                }

                return chat;
            }
        }

        public void addInvitationListener(InvitationListener listener) => _invitationListeners.Add(listener);

        public void removeInvitationListener(InvitationListener listener) => _invitationListeners.Remove(listener);

        private void OnStanza(Stanza stanza)
        {
            var room = stanza.getFrom()?.asEntityBareJidIfPossible();
            if (room == null)
            {
                return;
            }

            var invite = MultiUserChat.UserData(stanza)?.Element(MultiUserChat.MucUser + "invite");
            if (stanza is Message { MessageType: not Message.Type.error } message && invite != null)
            {
                var inviter = JidCreate.FromOrNull((string)invite.Attribute("from")) as EntityJid;
                string reason = (string)invite.Element(MultiUserChat.MucUser + "reason");
                string password = (string)MultiUserChat.UserData(stanza).Element(MultiUserChat.MucUser + "password");
                var chat = getMultiUserChat(room);
                _invitationListeners.Notify(_connection, listener =>
                    listener.invitationReceived(_connection, chat, inviter, reason, password, message, new packet.MUCUser.Invite()));

                return;
            }

            MultiUserChat target;
            lock (_rooms) target = _rooms.GetValueOrDefault(room);
            target?.Process(stanza);
        }
    }

    public sealed class MultiUserChat
    {
        internal static readonly XNamespace Muc = "http://jabber.org/protocol/muc";
        internal static readonly XNamespace MucUser = "http://jabber.org/protocol/muc#user";
        private static readonly XNamespace MucOwner = "http://jabber.org/protocol/muc#owner";

        private readonly XMPPTCPConnection _connection;
        private readonly EntityBareJid _room;
        private readonly Lock _lock = new();
        private readonly Dictionary<EntityFullJid, Occupant> _occupants = [];
        private readonly Listeners<MessageListener> _messageListeners = new();
        private readonly Listeners<ParticipantStatusListener> _participantListeners = new();
        private readonly Listeners<SubjectUpdatedListener> _subjectListeners = new();
        private readonly Listeners<(Func<Stanza, bool> Matches, TaskCompletionSource<Stanza> Result)> _collectors = new();
        private string _nickname;
        private string _subject;
        private List<Message> _heldMessages = [];
        private volatile bool _joined;

        internal MultiUserChat(XMPPTCPConnection connection, EntityBareJid room)
        {
            _connection = connection;
            _room = room;
        }

        public EntityBareJid getRoom() => _room;

        public bool isJoined() => _joined;

        public string getSubject() => _subject;

        public MucEnterConfiguration.Builder getEnterConfigurationBuilder(Resourcepart nickname) => new(nickname);

        public void join(MucEnterConfiguration configuration) => Enter(configuration);

        public void join(Resourcepart nickname, string password) => Enter(new MucEnterConfiguration.Builder(nickname).withPassword(password).build());

        /// <summary>Enters a room that must not exist yet; the server creates it (locked until configured).</summary>
        public void create(Resourcepart nickname)
        {
            if (!Statuses(Enter(new MucEnterConfiguration.Builder(nickname).build())).Contains("201"))
            {
                leave();
                throw new SmackException("Creation failed - Missing acknowledge of room creation.");
            }
        }

        public void leave()
        {
            if (!_joined)
            {
                return;
            }

            var presence = new Presence { PresenceType = Presence.Type.unavailable };
            presence.setTo(JidCreate.fullFrom($"{_room}/{_nickname}"));
            try
            {
                SendAndCollect(presence, stanza => stanza is Presence { PresenceType: var type } && type == Presence.Type.unavailable && IsSelf(stanza),
                    SmackConfiguration.ReplyTimeout);
            }
            finally
            {
                UserHasLeft();
            }
        }

        /// <summary>Destroys the room (owner only); the occupants are told, with the reason and the alternate room.</summary>
        public void destroy(string reason, EntityBareJid alternateJid)
        {
            var destroy = new XElement(MucOwner + "destroy", Stanza.Attribute("jid", alternateJid?.toString()),
                reason == null ? null : new XElement(MucOwner + "reason", reason));
            _connection.SendIqAndWait(RawIQ.Request("set", _room, new XElement(MucOwner + "query", destroy)));
            UserHasLeft();
        }

        public Form getConfigurationForm()
        {
            var reply = (RawIQ)_connection.SendIqAndWait(RawIQ.Request("get", _room, new XElement(MucOwner + "query")));
            return new Form(reply.Child.Element(Form.Data + "x"));
        }

        public void sendConfigurationForm(FillableForm form) =>
            _connection.SendIqAndWait(RawIQ.Request("set", _room, new XElement(MucOwner + "query", form.ToSubmit())));

        /// <summary>Sets the subject and waits until the room reflects it (or refuses).</summary>
        public void changeSubject(string subject)
        {
            var message = new Message { MessageType = Message.Type.groupchat, Subject = subject };
            message.setTo(_room);
            SendAndCollect(message, stanza => stanza is Message reply && (reply.MessageType == Message.Type.groupchat
                ? reply.Subject == subject
                : reply.getStanzaId() == message.getStanzaId()), SmackConfiguration.ReplyTimeout);
        }

        /// <summary>A mediated invitation: the room passes it on to the user.</summary>
        public void invite(EntityBareJid user, string reason)
        {
            var message = new Message();
            message.setTo(_room);
            message.Extensions.Add(new XmlExtension(new XElement(MucUser + "x",
                new XElement(MucUser + "invite", new XAttribute("to", user.toString()), new XElement(MucUser + "reason", reason)))));
            _connection.sendStanza(message);
        }

        public MessageView sendMessage(MessageBuilder messageBuilder)
        {
            var message = messageBuilder.to(_room).ofType(Message.Type.groupchat).build();
            _connection.sendStanza(message);
            return message;
        }

        public java.util.List getOccupants()
        {
            lock (_lock) return new java.util.LinkedList(_occupants.Keys);
        }

        public Occupant getOccupant(EntityFullJid user)
        {
            lock (_lock) return user == null ? null : _occupants.GetValueOrDefault(user);
        }

        /// <summary>The room's messages that came before any message listener was added (the history sent on joining)
        /// go to the first one.</summary>
        public void addMessageListener(MessageListener listener)
        {
            // Smack hands each room message only to the listeners present when it arrives. This
            // stub instead keeps groupchat messages while no listener is registered, then gives
            // all of them, through the connection's dispatcher, to the first listener added alone.
            List<Message> held;
            lock (_lock)
            {
                _messageListeners.Add(listener);
                (held, _heldMessages) = (_heldMessages, []);
            }

            held.ForEach(message => _connection.Dispatch(() => listener.processMessage(message)));
        }

        public void removeMessageListener(MessageListener listener) => _messageListeners.Remove(listener);

        public void addParticipantStatusListener(ParticipantStatusListener listener) => _participantListeners.Add(listener);

        public void removeParticipantStatusListener(ParticipantStatusListener listener) => _participantListeners.Remove(listener);

        public void addSubjectUpdatedListener(SubjectUpdatedListener listener) => _subjectListeners.Add(listener);

        public void removeSubjectUpdatedListener(SubjectUpdatedListener listener) => _subjectListeners.Remove(listener);

        internal static XElement UserData(Stanza stanza) =>
            (stanza.getExtension(MucUser.NamespaceName) as XmlExtension)?.Element is { Name.LocalName: "x" } x ? x : null;

        /// <summary>Takes a stanza from the room or one of its occupants, on the reader thread.</summary>
        internal void Process(Stanza stanza)
        {
            foreach (var collector in _collectors.Items.Where(collector => collector.Matches(stanza)))
            {
                collector.Result.TrySetResult(stanza);
            }

            var from = stanza.getFrom().asEntityFullJidIfPossible();
            if (stanza is Presence presence && from != null)
            {
                OnPresence(presence, from);
            }
            else if (stanza is Message { MessageType: Message.Type.groupchat } message)
            {
                if (message.Subject != null && message.Body == null)
                {
                    _subject = message.Subject;
                    _subjectListeners.Notify(_connection, listener => listener.subjectUpdated(message.Subject, from));
                }

                lock (_lock)
                {
                    if (_messageListeners.Items.Count == 0)
                    {
                        _heldMessages.Add(message);
                        return;
                    }
                }

                _messageListeners.Notify(_connection, listener => listener.processMessage(message));
            }
        }

        private void OnPresence(Presence presence, EntityFullJid from)
        {
            if (presence.PresenceType == Presence.Type.unavailable)
            {
                bool wasOccupant;
                lock (_lock) wasOccupant = _occupants.Remove(from);
                if (IsSelf(presence))
                {
                    UserHasLeft();
                }
                else if (wasOccupant)
                {
                    // In this stub, left is called for every unavailable presence from a known
                    // occupant other than ourselves. Smack reports kicks, bans and nickname
                    // changes through their own callbacks on this listener rather than as left.
                    _participantListeners.Notify(_connection, listener => listener.left(from));
                }
            }
            else if (presence.PresenceType == Presence.Type.available)
            {
                // Only the real address is read from the item; Smack's Occupant also carries the
                // occupant's affiliation, role and nick, which this stub does not keep.
                var occupant = new Occupant(JidCreate.FromOrNull((string)UserData(presence)?.Element(MucUser + "item")?.Attribute("jid")));
                bool isNew;
                lock (_lock)
                {
                    isNew = !_occupants.ContainsKey(from);
                    _occupants[from] = occupant;
                }

                if (isNew && !IsSelf(presence))
                {
                    _participantListeners.Notify(_connection, listener => listener.joined(from));
                }
            }
        }

        private Presence Enter(MucEnterConfiguration configuration)
        {
            var history = configuration.HistorySince == null && configuration.MaxStanzas < 0 ? null : new XElement(Muc + "history",
                configuration.MaxStanzas < 0 ? null : new XAttribute("maxstanzas", configuration.MaxStanzas),
                configuration.HistorySince == null ? null : new XAttribute("since",
                    configuration.HistorySince.ToUtc().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)));
            var presence = new Presence();
            presence.setTo(JidCreate.fullFrom($"{_room}/{configuration.Nickname}"));
            presence.Extensions.Add(new XmlExtension(new XElement(Muc + "x",
                configuration.Password == null ? null : new XElement(Muc + "password", configuration.Password), history)));
            _nickname = configuration.Nickname.ToString();
            var self = (Presence)SendAndCollect(presence, IsSelf, configuration.Timeout);
            _joined = true;
            return self;
        }

        /// <summary>Our own presence in the room: marked 110 by the room, or an error answering ours.</summary>
        private bool IsSelf(Stanza stanza) => stanza is Presence presence && presence.getFrom()?.getResourceOrEmpty().ToString() == _nickname
            && (presence.PresenceType == Presence.Type.error || Statuses(presence).Contains("110"));

        private static List<string> Statuses(Stanza stanza) =>
            UserData(stanza)?.Elements(MucUser + "status").Select(status => (string)status.Attribute("code")).ToList() ?? [];

        /// <summary>Sends the stanza and waits for the room's answer the filter picks; an error answer is thrown.</summary>
        private Stanza SendAndCollect(Stanza request, Func<Stanza, bool> matches, long timeout)
        {
            var collector = (matches, new TaskCompletionSource<Stanza>(TaskCreationOptions.RunContinuationsAsynchronously));
            _collectors.Add(collector);
            try
            {
                _connection.sendStanza(request);
                if (!collector.Item2.Task.Wait(TimeSpan.FromMilliseconds(timeout)))
                {
                    throw new SmackException.NoResponseException($"No answer from {_room}");
                }
            }
            finally
            {
                _collectors.Remove(collector);
            }

            var answer = collector.Item2.Task.Result;
            return answer.getError() != null ? throw new XMPPException.XMPPErrorException(answer, answer.getError()) : answer;
        }

        private void UserHasLeft()
        {
            _joined = false;
            lock (_lock) _occupants.Clear();
        }

    }
}

namespace org.jivesoftware.smackx.muc.packet
{
    public static class MUCUser
    {
        /// <summary>The invitation element; the listener gets its inviter and reason as arguments.</summary>
        public sealed class Invite
        {
            internal Invite() { }
        }
    }
}

namespace org.jivesoftware.smackx.xdata.form
{
    /// <summary>A data form (XEP-0004) as the server sent it.</summary>
    public class Form
    {
        internal static readonly XNamespace Data = "jabber:x:data";

        private readonly XElement _form;

        internal Form(XElement form) => _form = form;

        /// <summary>
        /// The fillable form gets only the FORM_TYPE value of the received form; Smack's
        /// FillableForm carries every field of the form with its type and options.
        /// </summary>
        public FillableForm getFillableForm() =>
            new((string)_form?.Elements(Data + "field").FirstOrDefault(field => (string)field.Attribute("var") == "FORM_TYPE")?.Element(Data + "value"));
    }

    /// <summary>The answers to a form. An answer to a field the form lacks is sent as well; a server passes over fields
    /// it does not know.</summary>
    public class FillableForm
    {
        private readonly string _formType;
        private readonly Dictionary<string, string> _answers = [];

        internal FillableForm(string formType) => _formType = formType;

        /// <summary>
        /// Any variable is accepted and later submitted; Smack's FillableForm throws for a field
        /// name the form does not contain.
        /// </summary>
        public void setAnswer(string variable, string value) => _answers[variable] = value;

        public void setAnswer(string variable, int value) => _answers[variable] = value.ToString(CultureInfo.InvariantCulture);

        internal XElement ToSubmit() => new(Form.Data + "x", new XAttribute("type", "submit"),
            _formType == null ? null : Field("FORM_TYPE", _formType),
            _answers.Select(answer => Field(answer.Key, answer.Value)));

        private static XElement Field(string variable, string value) =>
            new(Form.Data + "field", new XAttribute("var", variable), new XElement(Form.Data + "value", value));
    }
}

namespace org.jivesoftware.smackx.disco
{
    public sealed class ServiceDiscoveryManager
    {
        private static readonly XNamespace DiscoInfo = "http://jabber.org/protocol/disco#info";

        private readonly XMPPTCPConnection _connection;

        private ServiceDiscoveryManager(XMPPTCPConnection connection) => _connection = connection;

        /// <summary>
        /// Each call builds a new manager, while Smack keeps one per connection. This one keeps
        /// nothing but the connection, so separate instances behave alike.
        /// </summary>
        public static ServiceDiscoveryManager getInstanceFor(XMPPConnection connection) => new(connection.Tcp());

        /// <summary>Asks the entity what it is; an entity that does not exist answers with an error, thrown.</summary>
        public packet.DiscoverInfo discoverInfo(Jid entity)
        {
            var reply = (RawIQ)_connection.SendIqAndWait(RawIQ.Request("get", entity, new XElement(DiscoInfo + "query")));
            var info = new packet.DiscoverInfo(reply.Child);
            info.setFrom(reply.getFrom());
            return info;
        }
    }
}

namespace org.jivesoftware.smackx.disco.packet
{
    /// <summary>
    /// Only the raw query element is kept; Smack's DiscoverInfo parses it into identities and
    /// features, for which this stub offers no getters.
    /// </summary>
    public sealed class DiscoverInfo : IQ
    {
        private readonly XElement _query;

        internal DiscoverInfo(XElement query) => _query = query;

        internal override XElement ChildElement() => _query;
    }
}
