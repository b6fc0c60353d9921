/*
 * Builds the message-archive retrieve request for one collection, identified by contact and start,
 * and pages through its messages with at most 20 items per reply. The with and start values are
 * escaped and always written; start is sent exactly as the caller formatted it. The constructor
 * records a fresh stanza id and the creation time. Serialization errors are logged and yield an
 * empty string.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using NLog;
using org.jivesoftware.smack.packet;
using CYTEREN.Domain.Services.Chat;

namespace CYTEREN.Domain.Services.Chat.Models;

public sealed class IqCollectionRetrieveRequest : Stanza
{
    private static readonly Logger Logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass(MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// Sent as the result-set max, so each reply carries at most 20 items.
    /// </summary>
    private const int MaxCollectionsPerStanza = 20;

    private readonly int _nextIndex;

    public IqCollectionRetrieveRequest(string with, string start, int nextIndex)
    {
        setStanzaId(ChatService.StanzaIdSource.getNewStanzaId());

        With = with;
        Start = start;
        _nextIndex = nextIndex;

        Timestamp = DateTime.Now;
    }

    public string With { get; }

    public string Start { get; }

    internal DateTime Timestamp { get; }

    public override String toString()
    {
        var result = String.Empty;
        try
        {
            using var writer = new StringWriter();

            writer.WriteLine("<iq type='get' id='" + getStanzaId() + "'>");
            writer.WriteLine($"<retrieve xmlns='urn:xmpp:archive' with='{SecurityElement.Escape(With)}' start='{SecurityElement.Escape(Start)}'>");
            writer.WriteLine($"<set xmlns='http://jabber.org/protocol/rsm'><max>{MaxCollectionsPerStanza}</max>");
            // Zero means the first page, so no index element is sent. An index of 20 requests the
            // page that follows the first 20 items.
            if (_nextIndex != 0)
            {
                writer.WriteLine($"<index>{_nextIndex}</index>");
            }

            writer.WriteLine("</set>");
            writer.WriteLine("</retrieve>");
            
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
