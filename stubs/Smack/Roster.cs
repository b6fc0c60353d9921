// Stand-in for Smack's roster (org.jivesoftware.smack.roster) and one-to-one chats (org.jivesoftware.smack.chat2):
// the contact list the server keeps (loaded at login, kept current by roster pushes) with the presence of each of a
// contact's resources, and chats that receive the messages of one contact and send to it.
using System.Xml.Linq;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smack.tcp;
using org.jxmpp.jid;
using org.jxmpp.jid.impl;

namespace org.jivesoftware.smack.roster
{
    public interface RosterListener
    {
        void entriesAdded(java.util.Collection addresses);

        void entriesUpdated(java.util.Collection addresses);

        void entriesDeleted(java.util.Collection addresses);

        void presenceChanged(Presence presence);
    }

    public interface RosterLoadedListener
    {
        void onRosterLoaded(Roster roster);

        void onRosterLoadingFailed(java.lang.Exception exception);
    }

    public sealed class RosterEntry
    {
        private readonly BareJid _jid;
        private readonly string _name;

        internal RosterEntry(XElement item)
        {
            _jid = JidCreate.bareFrom((string)item.Attribute("jid"));
            _name = (string)item.Attribute("name");
            Groups = item.Elements(item.Name.Namespace + "group").Select(group => group.Value).ToList();
        }

        internal List<string> Groups { get; }

        public BareJid getJid() => _jid;

        public string getName() => _name;

        /// <summary>
        /// Only the name and the groups are compared, and the subscription attribute is never read;
        /// Smack's own comparison also counts a change of subscription state or pending request as
        /// an update.
        /// </summary>
        internal bool SameAs(RosterEntry other) => _name == other._name && Groups.SequenceEqual(other.Groups);
    }

    public sealed class RosterGroup(string name)
    {
        public string getName() => name;
    }

    /// <summary>Listener events are sent through the connection's callback queue, in the order the changes came.</summary>
    public sealed class Roster
    {
        private static readonly XNamespace RosterNs = "jabber:iq:roster";

        private readonly XMPPTCPConnection _connection;
        private readonly Lock _lock = new();
        private readonly Dictionary<BareJid, RosterEntry> _entries = [];
        private readonly Dictionary<BareJid, Dictionary<string, Presence>> _presences = [];
        private readonly Listeners<RosterListener> _listeners = new();
        private readonly Listeners<RosterLoadedListener> _loadedListeners = new();
        private bool _loaded;

        internal Roster(XMPPTCPConnection connection)
        {
            _connection = connection;
            connection.StanzaReceived += stanza =>
            {
                if (stanza is Presence presence)
                {
                    OnPresence(presence);
                }
            };
            connection.SetRequestHandler(RosterNs + "query", OnRosterPush);
        }

        public static Roster getInstanceFor(XMPPConnection connection) => connection.Tcp().Manager(tcp => new Roster(tcp));

        public void addRosterListener(RosterListener listener) => _listeners.Add(listener);

        public void removeRosterListener(RosterListener listener) => _listeners.Remove(listener);

        public void addRosterLoadedListener(RosterLoadedListener listener) => _loadedListeners.Add(listener);

        public void removeRosterLoadedListener(RosterLoadedListener listener) => _loadedListeners.Remove(listener);

        public bool isLoaded()
        {
            lock (_lock) return _loaded;
        }

        public java.util.Collection getEntries()
        {
            lock (_lock) return new java.util.LinkedList(_entries.Values);
        }

        public RosterEntry getEntry(BareJid jid)
        {
            lock (_lock) return jid == null ? null : _entries.GetValueOrDefault(jid);
        }

        public int getEntryCount()
        {
            lock (_lock) return _entries.Count;
        }

        public java.util.Collection getGroups()
        {
            lock (_lock) return new java.util.LinkedList(GroupNames().Select(name => new RosterGroup(name)));
        }

        public int getGroupCount()
        {
            lock (_lock) return GroupNames().Count();
        }

        /// <summary>The presences of the contact's online resources; one unavailable presence when none is online.</summary>
        public java.util.List getPresences(BareJid jid)
        {
            lock (_lock)
            {
                if (_presences.TryGetValue(jid, out var byResource) && byResource.Count > 0)
                {
                    return new java.util.LinkedList(byResource.Values);
                }
            }

            var unavailable = new Presence { PresenceType = Presence.Type.unavailable };
            unavailable.setFrom(jid);
            return new java.util.LinkedList([unavailable]);
        }

        /// <summary>Asks the server for the roster; the reply is taken on the reader thread, before any later stanza.</summary>
        internal void Reload() => _connection.SendIq(RawIQ.Request("get", null, new XElement(RosterNs + "query")), OnRosterResult);

        private void OnRosterResult(IQ reply)
        {
            if (reply?.IqType != "result")
            {
                java.lang.Exception error = reply == null
                    ? new SmackException.NoResponseException("No roster")
                    : new XMPPException.XMPPErrorException(reply, reply.getError());
                _loadedListeners.Notify(_connection, listener => listener.onRosterLoadingFailed(error));
                return;
            }

            var items = ((RawIQ)reply).Child?.Elements(RosterNs + "item").ToList() ?? [];
            List<Jid> added = [], updated = [], deleted;
            lock (_lock)
            {
                var received = items.Select(item => new RosterEntry(item)).ToDictionary(entry => entry.getJid());
                deleted = _entries.Keys.Where(jid => !received.ContainsKey(jid)).Cast<Jid>().ToList();
                foreach (var (jid, entry) in received)
                {
                    if (!_entries.TryGetValue(jid, out var old))
                    {
                        added.Add(jid);
                    }
                    else if (!old.SameAs(entry))
                    {
                        updated.Add(jid);
                    }
                }

                _entries.Clear();
                foreach (var (jid, entry) in received)
                {
                    _entries[jid] = entry;
                }

                _loaded = true;
            }

            NotifyEntries(added, updated, deleted);
            _loadedListeners.Notify(_connection, listener => listener.onRosterLoaded(this));
        }

        private IQ OnRosterPush(IQ push)
        {
            var own = _connection.User?.asBareJid();
            if (push.IqType != "set" || (push.getFrom() != null && !push.getFrom().Equals(own)))
            {
                return RawIQ.Reply(push, error: new StanzaError(StanzaError.Condition.forbidden));
            }

            List<Jid> added = [], updated = [], deleted = [];
            lock (_lock)
            {
                // Each item of a push is applied here; Smack answers a push that does not hold
                // exactly one item with an error and applies none of it.
                foreach (var item in ((RawIQ)push).Child.Elements(RosterNs + "item"))
                {
                    var entry = new RosterEntry(item);
                    var jid = entry.getJid();
                    if ((string)item.Attribute("subscription") == "remove")
                    {
                        if (_entries.Remove(jid))
                        {
                            deleted.Add(jid);
                        }
                    }
                    else
                    {
                        (_entries.ContainsKey(jid) ? updated : added).Add(jid);
                        _entries[jid] = entry;
                    }
                }
            }

            NotifyEntries(added, updated, deleted);
            return RawIQ.Reply(push);
        }

        private void OnPresence(Presence presence)
        {
            var from = presence.getFrom();
            if (from == null || (presence.PresenceType != Presence.Type.available && presence.PresenceType != Presence.Type.unavailable))
            {
                return;
            }

            var bare = from.asBareJid();
            string resource = from.getResourceOrEmpty().ToString();
            bool isContact;
            lock (_lock)
            {
                if (!_presences.TryGetValue(bare, out var byResource))
                {
                    _presences[bare] = byResource = [];
                }

                if (presence.PresenceType == Presence.Type.available)
                {
                    byResource[resource] = presence;
                }
                else
                {
                    byResource.Remove(resource);
                }

                isContact = _entries.ContainsKey(bare);
            }

            if (isContact)
            {
                _listeners.Notify(_connection, listener => listener.presenceChanged(presence));
            }
        }

        private IEnumerable<string> GroupNames() => _entries.Values.SelectMany(entry => entry.Groups).Distinct();

        private void NotifyEntries(List<Jid> added, List<Jid> updated, List<Jid> deleted)
        {
            if (added.Count > 0)
            {
                _listeners.Notify(_connection, listener => listener.entriesAdded(new java.util.LinkedList(added)));
            }

            if (updated.Count > 0)
            {
                _listeners.Notify(_connection, listener => listener.entriesUpdated(new java.util.LinkedList(updated)));
            }

            if (deleted.Count > 0)
            {
                _listeners.Notify(_connection, listener => listener.entriesDeleted(new java.util.LinkedList(deleted)));
            }
        }
    }
}

namespace org.jivesoftware.smack.chat2
{
    public interface IncomingChatMessageListener
    {
        void newIncomingMessage(EntityBareJid from, Message message, Chat chat);
    }

    public interface OutgoingChatMessageListener
    {
        void newOutgoingMessage(EntityBareJid to, MessageBuilder messageBuilder, Chat chat);
    }

    /// <summary>The chat with one contact: sends to the resource the contact last wrote from, else to the bare address.</summary>
    public sealed class Chat
    {
        private readonly ChatManager _manager;
        private readonly EntityBareJid _jid;

        internal Chat(ChatManager manager, EntityBareJid jid)
        {
            _manager = manager;
            _jid = jid;
        }

        internal EntityFullJid LockedResource { get; set; }

        public void send(Message message)
        {
            if (message.MessageType is not (Message.Type.chat or Message.Type.normal))
            {
                throw new ArgumentException("Message must be of type 'normal' or 'chat'");
            }

            var builder = StanzaBuilder.buildMessageFrom(message).to((Jid)LockedResource ?? _jid);
            _manager.NotifyOutgoing(_jid, builder, this);
            _manager.Connection.sendStanza(builder.build());
        }
    }

    public sealed class ChatManager
    {
        private readonly Listeners<IncomingChatMessageListener> _incomingListeners = new();
        private readonly Listeners<OutgoingChatMessageListener> _outgoingListeners = new();
        private readonly Dictionary<EntityBareJid, Chat> _chats = [];

        private ChatManager(XMPPTCPConnection connection)
        {
            Connection = connection;
            connection.StanzaReceived += stanza =>
            {
                if (stanza is Message message)
                {
                    OnMessage(message);
                }
            };
        }

        internal XMPPTCPConnection Connection { get; }

        public static ChatManager getInstanceFor(XMPPConnection connection) => connection.Tcp().Manager(tcp => new ChatManager(tcp));

        public void addIncomingListener(IncomingChatMessageListener listener) => _incomingListeners.Add(listener);

        public void removeIncomingListener(IncomingChatMessageListener listener) => _incomingListeners.Remove(listener);

        public void addOutgoingListener(OutgoingChatMessageListener listener) => _outgoingListeners.Add(listener);

        public void removeOutgoingListener(OutgoingChatMessageListener listener) => _outgoingListeners.Remove(listener);

        public Chat chatWith(EntityBareJid jid)
        {
            lock (_chats)
            {
                if (!_chats.TryGetValue(jid, out var chat))
                {
                    _chats[jid] = chat = new Chat(this, jid);
                }

                return chat;
            }
        }

        /// <summary>At once, before the message goes out, so that listeners can still change it.</summary>
        internal void NotifyOutgoing(EntityBareJid to, MessageBuilder builder, Chat chat)
        {
            foreach (var listener in _outgoingListeners.Items)
            {
                listener.newOutgoingMessage(to, builder, chat);
            }
        }

        /// <summary>Chat and normal messages with a body from a user's address.</summary>
        private void OnMessage(Message message)
        {
            var from = message.getFrom()?.asEntityBareJidIfPossible();
            if (from == null || string.IsNullOrEmpty(message.Body) || message.MessageType is not (Message.Type.chat or Message.Type.normal))
            {
                return;
            }

            var chat = chatWith(from);
            var fullFrom = message.getFrom().asEntityFullJidIfPossible();
            if (fullFrom != null)
            {
                // The locked resource is only ever set here; Smack's ChatManager also clears it
                // when the presence of that resource changes, so that later sends go back to the
                // bare address.
                chat.LockedResource = fullFrom;
            }

            _incomingListeners.Notify(Connection, listener => listener.newIncomingMessage(from, message, chat));
        }
    }
}
