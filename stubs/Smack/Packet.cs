// Stand-in for Smack's stanza model (org.jivesoftware.smack.packet, .packet.id): message, presence and IQ stanzas,
// their builders, errors and extension elements, with the XML they are read from and written as.
using System.Xml.Linq;
using java.lang;
using org.jxmpp.jid;
using org.jxmpp.jid.impl;

namespace org.jivesoftware.smack.packet
{
    /// <summary>The namespace context a provider parses in; the stand-in's streams are all jabber:client.</summary>
    public sealed class XmlEnvironment
    {
        internal static readonly XmlEnvironment Client = new();
    }

    public interface Element
    {
        CharSequence toXML();

        CharSequence toXML(XmlEnvironment xmlEnvironment);
    }

    public interface NamedElement : Element
    {
        string getElementName();
    }

    public interface FullyQualifiedElement : NamedElement
    {
        string getNamespace();

        string getLanguage();
    }

    public interface XmlLangElement : Element
    {
        string getLanguage();
    }

    /// <summary>A child element of a stanza that is not part of the stanza itself (delay, carbons, MUC user data…).</summary>
    public interface ExtensionElement : FullyQualifiedElement;

    /// <summary>An extension no provider was registered for: the element as received or as built.</summary>
    internal sealed class XmlExtension(XElement element) : ExtensionElement
    {
        internal XElement Element => element;

        public string getElementName() => element.Name.LocalName;

        public string getNamespace() => element.Name.NamespaceName;

        public string getLanguage() => null;

        public CharSequence toXML() => element.ToString(SaveOptions.DisableFormatting);

        public CharSequence toXML(XmlEnvironment xmlEnvironment) => toXML();
    }

    public abstract class Stanza
    {
        internal static readonly XNamespace Client = "jabber:client";

        private string _id = id.StandardStanzaIdSource.Next();
        private Jid _from;
        private Jid _to;

        internal List<ExtensionElement> Extensions { get; private set; } = [];

        /// <summary>The stanza as it came from the server; null for one built here.</summary>
        internal XElement Received { get; set; }

        internal StanzaError Error { get; set; }

        public string getStanzaId() => _id;

        public void setStanzaId(string id) => _id = id;

        public Jid getFrom() => _from;

        public void setFrom(Jid from) => _from = from;

        public Jid getTo() => _to;

        public void setTo(Jid to) => _to = to;

        public StanzaError getError() => Error;

        /// <summary>The first extension in the namespace.</summary>
        public ExtensionElement getExtension(string @namespace) => Extensions.FirstOrDefault(e => e.getNamespace() == @namespace);

        public ExtensionElement getExtensionElement(string elementName, string @namespace) =>
            Extensions.FirstOrDefault(e => e.getElementName() == elementName && e.getNamespace() == @namespace);

        public abstract string getElementName();

        public CharSequence toXML() => toXML(XmlEnvironment.Client);

        /// <summary>What is written to the stream: the received XML as it came, otherwise the stanza built from its parts.</summary>
        public virtual CharSequence toXML(XmlEnvironment xmlEnvironment) => (Received ?? ToElement()).ToString(SaveOptions.DisableFormatting);

        public virtual string toString() => toXML().toString();

        public override string ToString() => toString();

        internal virtual XElement ToElement()
        {
            var element = new XElement(getElementName(),
                Attribute("id", _id), Attribute("to", _to?.toString()), Attribute("from", _from?.toString()));
            // Only extensions held as XmlExtension are written; any other ExtensionElement in the
            // list is left out of the XML, whereas Smack writes every extension the stanza
            // carries.
            element.Add(Extensions.OfType<XmlExtension>().Select(extension => new XElement(extension.Element)));
            if (Error != null)
            {
                element.Add(Error.ToElement());
            }

            return element;
        }

        internal Stanza CopyStanza()
        {
            var copy = (Stanza)MemberwiseClone();
            copy.Extensions = [.. Extensions];
            copy.Received = null;
            return copy;
        }

        internal static XAttribute Attribute(string name, string value) => value == null ? null : new XAttribute(name, value);

        internal static XElement Text(string name, string value) => value == null ? null : new XElement(name, value);
    }

    public interface MessageView
    {
        string getStanzaId();
    }

    public sealed class Message : Stanza, MessageView
    {
        public enum Type { normal, chat, groupchat, headline, error }

        internal Type MessageType { get; set; } = Type.normal;

        internal string Body { get; set; }

        internal string Subject { get; set; }

        internal string Thread { get; set; }

        public string getBody() => Body;

        public override string getElementName() => "message";

        internal override XElement ToElement()
        {
            var element = base.ToElement();
            element.Add(Attribute("type", MessageType == Type.normal ? null : MessageType.ToString()));
            element.AddFirst(Text("subject", Subject), Text("body", Body), Text("thread", Thread));
            return element;
        }
    }

    public sealed class Presence : Stanza
    {
        public sealed class Type : java.lang.Enum
        {
            public static readonly Type available = new(nameof(available), 0);
            public static readonly Type unavailable = new(nameof(unavailable), 1);
            public static readonly Type subscribe = new(nameof(subscribe), 2);
            public static readonly Type subscribed = new(nameof(subscribed), 3);
            public static readonly Type unsubscribe = new(nameof(unsubscribe), 4);
            public static readonly Type unsubscribed = new(nameof(unsubscribed), 5);
            public static readonly Type error = new(nameof(error), 6);
            public static readonly Type probe = new(nameof(probe), 7);

            internal static readonly Type[] Values = [available, unavailable, subscribe, subscribed, unsubscribe, unsubscribed, error, probe];

            private Type(string name, int ordinal) : base(name, ordinal) { }
        }

        public sealed class Mode : java.lang.Enum
        {
            public static readonly Mode chat = new(nameof(chat), 0);
            public static readonly Mode available = new(nameof(available), 1);
            public static readonly Mode away = new(nameof(away), 2);
            public static readonly Mode xa = new(nameof(xa), 3);
            public static readonly Mode dnd = new(nameof(dnd), 4);

            internal static readonly Mode[] Values = [chat, available, away, xa, dnd];

            private Mode(string name, int ordinal) : base(name, ordinal) { }
        }

        internal Type PresenceType { get; set; } = Type.available;

        internal Mode PresenceMode { get; set; } = Mode.available;

        internal string Status { get; set; }

        internal int Priority { get; set; }

        public Type getType() => PresenceType;

        public Mode getMode() => PresenceMode;

        public string getStatus() => Status;

        public int getPriority() => Priority;

        public override string getElementName() => "presence";

        internal override XElement ToElement()
        {
            var element = base.ToElement();
            element.Add(Attribute("type", PresenceType == Type.available ? null : PresenceType.name()));
            element.AddFirst(Text("show", PresenceMode == Mode.available ? null : PresenceMode.name()), Text("status", Status),
                Priority == 0 ? null : new XElement("priority", Priority));
            return element;
        }
    }

    public abstract class IQ : Stanza
    {
        internal string IqType { get; set; } = "get";

        public override string getElementName() => "iq";

        /// <summary>The query element the IQ carries, if any.</summary>
        internal abstract XElement ChildElement();

        internal override XElement ToElement()
        {
            var element = base.ToElement();
            element.Add(new XAttribute("type", IqType));
            element.AddFirst(ChildElement());
            return element;
        }
    }

    /// <summary>An IQ whose child element is kept as text.</summary>
    public class UnparsedIQ(string childElementName, string childElementNamespace, CharSequence content) : IQ
    {
        internal override XElement ChildElement() => content.toString().Length > 0
            ? XElement.Parse(content.toString())
            : new XElement(XName.Get(childElementName, childElementNamespace));
    }

    /// <summary>The stand-in's own requests and the replies no provider parsed.</summary>
    internal sealed class RawIQ(XElement child) : IQ
    {
        internal XElement Child => child;

        internal override XElement ChildElement() => child == null ? null : new XElement(child);

        internal static RawIQ Request(string type, Jid to, XElement child)
        {
            var iq = new RawIQ(child) { IqType = type };
            iq.setTo(to);
            return iq;
        }

        /// <summary>A result or error answering the request.</summary>
        internal static RawIQ Reply(IQ request, XElement child = null, StanzaError error = null)
        {
            var iq = new RawIQ(child) { IqType = error == null ? "result" : "error", Error = error };
            iq.setTo(request.getFrom());
            iq.setStanzaId(request.getStanzaId());
            return iq;
        }
    }

    public sealed class StanzaError
    {
        internal static readonly XNamespace Stanzas = "urn:ietf:params:xml:ns:xmpp-stanzas";

        public enum Condition
        {
            bad_request, conflict, feature_not_implemented, forbidden, gone, internal_server_error, item_not_found,
            jid_malformed, not_acceptable, not_allowed, not_authorized, policy_violation, recipient_unavailable, redirect,
            registration_required, remote_server_not_found, remote_server_timeout, resource_constraint, service_unavailable,
            subscription_required, undefined_condition, unexpected_request
        }

        private readonly Condition _condition;
        private readonly string _type;
        private readonly string _text;

        internal StanzaError(Condition condition, string type = "cancel", string text = null)
        {
            _condition = condition;
            _type = type;
            _text = text;
        }

        public Condition getCondition() => _condition;

        public override string ToString() => $"{_type} - {_condition.ToString().Replace('_', '-')}" + (_text == null ? "" : $": {_text}");

        internal static StanzaError Parse(XElement error)
        {
            var condition = error.Elements().FirstOrDefault(e => e.Name.Namespace == Stanzas && e.Name.LocalName != "text");
            return new StanzaError(
                System.Enum.TryParse(condition?.Name.LocalName.Replace('-', '_'), out Condition value) ? value : Condition.undefined_condition,
                (string)error.Attribute("type"), (string)error.Element(Stanzas + "text"));
        }

        internal XElement ToElement() => new("error", new XAttribute("type", _type),
            new XElement(Stanzas + _condition.ToString().Replace('_', '-')), _text == null ? null : new XElement(Stanzas + "text", _text));
    }

    public sealed class MessageBuilder
    {
        private readonly Message _message;

        internal MessageBuilder(Message message) => _message = message;

        public MessageBuilder ofType(Message.Type type) => Set(() => _message.MessageType = type);

        public MessageBuilder setBody(string body) => Set(() => _message.Body = body);

        public MessageBuilder setThread(string thread) => Set(() => _message.Thread = thread);

        internal MessageBuilder to(Jid to) => Set(() => _message.setTo(to));

        /// <summary>A new message each time, with what was set so far.</summary>
        public Message build() => (Message)_message.CopyStanza();

        private MessageBuilder Set(Action set)
        {
            set();
            return this;
        }
    }

    public sealed class PresenceBuilder
    {
        private readonly Presence _presence;

        internal PresenceBuilder(Presence presence) => _presence = presence;

        public PresenceBuilder ofType(Presence.Type type) => Set(() => _presence.PresenceType = type);

        public PresenceBuilder setMode(Presence.Mode mode) => Set(() => _presence.PresenceMode = mode);

        public PresenceBuilder setStatus(string status) => Set(() => _presence.Status = string.IsNullOrEmpty(status) ? null : status);

        public PresenceBuilder setPriority(int priority) => Set(() => _presence.Priority = priority);

        public Presence build() => (Presence)_presence.CopyStanza();

        private PresenceBuilder Set(Action set)
        {
            set();
            return this;
        }
    }

    public static class StanzaBuilder
    {
        public static MessageBuilder buildMessage(string stanzaId)
        {
            var message = new Message();
            message.setStanzaId(stanzaId);
            return new MessageBuilder(message);
        }

        internal static MessageBuilder buildMessageFrom(Message message) => new((Message)message.CopyStanza());

        public static PresenceBuilder buildPresence(string stanzaId)
        {
            var presence = new Presence();
            presence.setStanzaId(stanzaId);
            return new PresenceBuilder(presence);
        }
    }
}

namespace org.jivesoftware.smack.packet.id
{
    public interface StanzaIdSource
    {
        string getNewStanzaId();
    }

    /// <summary>Ids made of a random prefix for this run and a counter.</summary>
    public class StandardStanzaIdSource : StanzaIdSource
    {
        private static readonly string Prefix = Guid.NewGuid().ToString("N")[..5];
        private static long _counter;

        public string getNewStanzaId() => Next();

        internal static string Next() => $"{Prefix}-{Interlocked.Increment(ref _counter)}";
    }
}
