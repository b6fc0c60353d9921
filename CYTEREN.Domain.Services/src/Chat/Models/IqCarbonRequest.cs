/*
 * Builds the XMPP message-carbons request that switches carbon copies on or off, writing the iq
 * stanza as raw text. The constructor's flag selects an enable or disable child in the
 * urn:xmpp:carbons:2 namespace. The from and id attributes are read from the stanza's own fields
 * when it is serialized. Serialization errors are logged and yield an empty string.
 */
using System;
using System.IO;
using System.Reflection;
using NLog;
using org.jivesoftware.smack.packet;

namespace CYTEREN.Domain.Services.Chat.Models
{
    public class IqCarbonRequest : Stanza
    {
        private static readonly Logger Logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly bool _enable;

        public IqCarbonRequest(Boolean enable)
        {
            _enable = enable;
        }

        private string InnerElementName => _enable ? "enable" : "disable";

        public override String toString()
        {
            var result = String.Empty;
            try
            {
                using var writer = new StringWriter();
                
                // Each part goes on its own line; XML treats those line breaks as whitespace
                // between attributes and elements.
                writer.WriteLine("<iq xmlns='jabber:client'");
                writer.WriteLine($"from='{getFrom()}'");
                writer.WriteLine("id='" + getStanzaId() + "'");
                // The type is set because the request changes the carbon setting held by the
                // server.
                writer.WriteLine($"type='set'>");
                writer.WriteLine($"<{InnerElementName} xmlns='urn:xmpp:carbons:2'/>");
                writer.WriteLine("</iq>");

                result = writer.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return result;
        }

        public override java.lang.CharSequence toXML(XmlEnvironment obj0)
        {
            return this.ToString();
        }

        public override String getElementName()
        {
            return "iq";
        }
    }
}
