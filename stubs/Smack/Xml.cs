// Stand-in for Smack's XML side (org.jivesoftware.smack.xml, .xml.stax, .provider, smackx.forward): a pull parser over
// System.Xml's XmlReader, the provider registry 004's IQ and extension providers go into, and the reading of received
// stanzas, which hands each registered element to its provider.
using System.Xml;
using System.Xml.Linq;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smack.provider;
using org.jivesoftware.smack.xml;
using org.jxmpp.jid.impl;

namespace org.jivesoftware.smack.xml
{
    public interface XmlPullParser
    {
        enum Event { START_DOCUMENT, END_DOCUMENT, START_ELEMENT, END_ELEMENT, TEXT_CHARACTERS }

        Event next();

        Event getEventType();

        /// <summary>The local name of the element at a START_ELEMENT or END_ELEMENT.</summary>
        string getName();

        string getText();

        /// <summary>At a START_ELEMENT: its text, leaving the parser at its END_ELEMENT.</summary>
        string nextText();

        int getAttributeCount();

        string getAttributeName(int index);

        string getAttributeValue(int index);

        /// <summary>null or "" as namespace: an attribute without one.</summary>
        string getAttributeValue(string @namespace, string name);
    }

    public interface XmlPullParserFactory
    {
        XmlPullParser newXmlPullParser(TextReader reader);
    }

    public class XmlPullParserException(string message, System.Exception cause = null) : java.lang.Exception(message, cause);

    public static class SmackXmlParser
    {
        private static XmlPullParserFactory _factory = new stax.StaxXmlPullParserFactory();

        public static void setXmlPullParserFactory(XmlPullParserFactory factory) => _factory = factory;

        internal static XmlPullParser newXmlParser(TextReader reader) => _factory.newXmlPullParser(reader);
    }
}

namespace org.jivesoftware.smack.xml.stax
{
    public class StaxXmlPullParserFactory : XmlPullParserFactory
    {
        public XmlPullParser newXmlPullParser(TextReader reader) =>
            new StaxXmlPullParser(XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }));
    }

    internal sealed class StaxXmlPullParser(XmlReader reader) : XmlPullParser
    {
        private XmlPullParser.Event _event = XmlPullParser.Event.START_DOCUMENT;
        private bool _emptyElementOpen;
        private (string Name, string Namespace, string Value)[] _attributes = [];

        public XmlPullParser.Event next()
        {
            if (_emptyElementOpen)
            {
                // <a/> is read as one node; the parser reports its end right after its start.
                _emptyElementOpen = false;
                return _event = XmlPullParser.Event.END_ELEMENT;
            }

            // Comments and processing instructions are passed over in this stub; Smack's parser
            // reports them as events of their own.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        _emptyElementOpen = reader.IsEmptyElement;
                        _attributes = ReadAttributes();
                        return _event = XmlPullParser.Event.START_ELEMENT;
                    case XmlNodeType.EndElement:
                        return _event = XmlPullParser.Event.END_ELEMENT;
                    case XmlNodeType.Text or XmlNodeType.CDATA or XmlNodeType.Whitespace or XmlNodeType.SignificantWhitespace:
                        return _event = XmlPullParser.Event.TEXT_CHARACTERS;
                }
            }

            return _event = XmlPullParser.Event.END_DOCUMENT;
        }

        public XmlPullParser.Event getEventType() => _event;

        public string getName() => _event is XmlPullParser.Event.START_ELEMENT or XmlPullParser.Event.END_ELEMENT ? reader.LocalName : null;

        public string getText() => _event == XmlPullParser.Event.TEXT_CHARACTERS ? reader.Value : null;

        public string nextText()
        {
            if (_event != XmlPullParser.Event.START_ELEMENT)
            {
                throw new XmlPullParserException("nextText() needs a START_ELEMENT");
            }

            var text = new System.Text.StringBuilder();
            while (next() != XmlPullParser.Event.END_ELEMENT)
            {
                if (_event != XmlPullParser.Event.TEXT_CHARACTERS)
                {
                    throw new XmlPullParserException($"Element inside <{getName()}> where text was expected");
                }

                text.Append(reader.Value);
            }

            return text.ToString();
        }

        public int getAttributeCount() => _event == XmlPullParser.Event.START_ELEMENT ? _attributes.Length : -1;

        public string getAttributeName(int index) => _attributes[index].Name;

        public string getAttributeValue(int index) => _attributes[index].Value;

        public string getAttributeValue(string @namespace, string name) =>
            _attributes.FirstOrDefault(a => a.Name == name && a.Namespace == (@namespace ?? string.Empty)).Value;

        /// <summary>Reads the element at its START_ELEMENT whole, leaving the parser at its END_ELEMENT.</summary>
        internal XElement ReadElement()
        {
            using (var subtree = reader.ReadSubtree())
            {
                subtree.MoveToContent();
                var element = (XElement)XNode.ReadFrom(subtree);
                _emptyElementOpen = false;
                _event = XmlPullParser.Event.END_ELEMENT;
                return element;
            }
        }

        /// <summary>The attributes, without namespace declarations.</summary>
        private (string, string, string)[] ReadAttributes()
        {
            var attributes = new List<(string, string, string)>();
            while (reader.MoveToNextAttribute())
            {
                if (reader.NamespaceURI != "http://www.w3.org/2000/xmlns/")
                {
                    attributes.Add((reader.LocalName, reader.NamespaceURI, reader.Value));
                }
            }

            reader.MoveToElement();
            return attributes.ToArray();
        }
    }
}

namespace org.jivesoftware.smack.provider
{
    public abstract class IQProvider
    {
        public abstract IQ parse(XmlPullParser parser, int initialDepth, XmlEnvironment xmlEnvironment);
    }

    public abstract class ExtensionElementProvider
    {
        public abstract Element parse(XmlPullParser parser, int initialDepth, XmlEnvironment xmlEnvironment);
    }

    /// <summary>The providers of this process, by element name and namespace.</summary>
    public static class ProviderManager
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<XName, IQProvider> IqProviders = new();
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<XName, ExtensionElementProvider> ExtensionProviders = new();

        public static void addIQProvider(string elementName, string @namespace, IQProvider provider) =>
            IqProviders[XName.Get(elementName, @namespace)] = provider;

        public static void addExtensionProvider(string elementName, string @namespace, ExtensionElementProvider provider) =>
            ExtensionProviders[XName.Get(elementName, @namespace)] = provider;

        internal static IQProvider GetIQProvider(XName name) => IqProviders.GetValueOrDefault(name);

        internal static ExtensionElementProvider GetExtensionProvider(XName name) => ExtensionProviders.GetValueOrDefault(name);
    }
}

namespace org.jivesoftware.smack
{
    /// <summary>Turns a received stanza element into a Message, Presence or IQ; registered elements go to their provider.</summary>
    internal static class PacketParser
    {
        internal static Stanza ParseStanza(XElement element)
        {
            XNamespace ns = element.Name.Namespace;
            Stanza stanza;
            switch (element.Name.LocalName)
            {
                case "message":
                    // A type attribute that Enum.TryParse does not accept falls back to normal in
                    // this stub; Smack fails to parse a message whose type it does not know.
                    stanza = new Message
                    {
                        MessageType = Enum.TryParse((string)element.Attribute("type"), out Message.Type type) ? type : Message.Type.normal,
                        Body = (string)element.Element(ns + "body"),
                        Subject = (string)element.Element(ns + "subject"),
                        Thread = (string)element.Element(ns + "thread"),
                    };
                    break;
                case "presence":
                    string show = (string)element.Element(ns + "show");
                    // An unknown presence type becomes available here; Smack fails to parse a
                    // presence whose type it does not know.
                    stanza = new Presence
                    {
                        PresenceType = Presence.Type.Values.FirstOrDefault(t => t.name() == (string)element.Attribute("type")) ?? Presence.Type.available,
                        PresenceMode = Presence.Mode.Values.FirstOrDefault(m => m.name() == show) ?? Presence.Mode.available,
                        Status = (string)element.Element(ns + "status"),
                        Priority = int.TryParse((string)element.Element(ns + "priority"), out int priority) ? priority : 0,
                    };
                    break;
                case "iq":
                    var child = element.Elements().FirstOrDefault(e => e.Name != ns + "error");
                    var provider = child == null ? null : ProviderManager.GetIQProvider(child.Name);
                    var iq = provider != null ? provider.parse(ParserAt(child), 0, XmlEnvironment.Client) : new RawIQ(child);
                    iq.IqType = (string)element.Attribute("type");
                    stanza = iq;
                    break;
                default:
                    return null;
            }

            stanza.setStanzaId((string)element.Attribute("id"));
            stanza.setFrom(JidCreate.FromOrNull((string)element.Attribute("from")));
            stanza.setTo(JidCreate.FromOrNull((string)element.Attribute("to")));
            stanza.Received = element;
            var error = element.Element(ns + "error");
            stanza.Error = error == null ? null : StanzaError.Parse(error);
            if (stanza is not IQ)
            {
                stanza.Extensions.AddRange(element.Elements().Where(e => e.Name.Namespace != ns).Select(ParseExtension));
            }

            return stanza;
        }

        private static ExtensionElement ParseExtension(XElement element) =>
            ProviderManager.GetExtensionProvider(element.Name)?.parse(ParserAt(element), 0, XmlEnvironment.Client) as ExtensionElement
            ?? new XmlExtension(element);

        /// <summary>A parser standing on the element's start, as providers expect it.</summary>
        private static XmlPullParser ParserAt(XElement element)
        {
            var parser = SmackXmlParser.newXmlParser(new StringReader(element.ToString(SaveOptions.DisableFormatting)));
            while (parser.next() != XmlPullParser.Event.START_ELEMENT)
            {
            }

            return parser;
        }
    }
}

namespace org.jivesoftware.smackx.forward.packet
{
    /// <summary>A forwarded stanza (XEP-0297), as carbons wrap copies.</summary>
    public class Forwarded
    {
        private readonly XElement _element;
        private readonly Stanza _stanza;

        internal Forwarded(XElement element, Stanza stanza)
        {
            _element = element;
            _stanza = stanza;
        }

        public Stanza getForwardedStanza() => _stanza;

        public java.lang.CharSequence toXML() => _element.ToString(SaveOptions.DisableFormatting);
    }
}

namespace org.jivesoftware.smackx.forward.provider
{
    public static class ForwardedProvider
    {
        /// <summary>Reads the &lt;forwarded/&gt; element the parser stands on, with the stanza inside it.</summary>
        public static packet.Forwarded parseForwardedMessage(XmlPullParser parser, XmlEnvironment xmlEnvironment)
        {
            var element = ((smack.xml.stax.StaxXmlPullParser)parser).ReadElement();
            var inner = element.Elements().FirstOrDefault(e => e.Name.LocalName == "message");
            return new packet.Forwarded(element, inner == null ? null : smack.PacketParser.ParseStanza(inner));
        }
    }
}
