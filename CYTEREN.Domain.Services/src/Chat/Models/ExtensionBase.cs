/*
 * Base class for hand-written XMPP extension elements. Subclasses supply the element name and a
 * ToXmlString serializer, and this class answers every Smack element interface from those two plus
 * the namespace given at construction. All toXML overloads return the same string whatever the
 * environment or enclosing namespace. Both language getters return null, so no xml:lang is
 * declared.
 */
using System.Collections.Concurrent;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smack.provider;
using org.jivesoftware.smack.util;
using org.jivesoftware.smack.xml;
using java.lang;
using javax.xml.@namespace;
using String = System.String;

namespace CYTEREN.Domain.Services.Chat.Models
{
    public abstract class ExtensionBase : ExtensionElement, FullyQualifiedElement, NamedElement, Element, XmlLangElement
    {
        private readonly String _nameSpace;

        public abstract String getElementName();
        public abstract String ToXmlString();

        protected ExtensionBase(String nameSpace)
        {
            _nameSpace = nameSpace;
        }

        public string getNamespace()
        {
            return _nameSpace;
        }

        public QName getQName()
        {
            // The qualified name pairs the constructor's namespace with the subclass's element
            // name.
            return new QName(_nameSpace, getElementName());
        }

        public CharSequence toXML(XmlEnvironment xe)
        {
            return ToXmlString();
        }

        public CharSequence toXML(string enclosingNamespace)
        {
            return ToXmlString();
        }

        CharSequence Element.toXML()
        {
            return ToXmlString();
        }

        string FullyQualifiedElement.getLanguage()
        {
            return null;
        }

        string XmlLangElement.getLanguage()
        {
            return null;
        }
    }
}
