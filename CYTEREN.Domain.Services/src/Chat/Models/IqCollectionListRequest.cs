/*
 * Builds the message-archive list request that asks the server for chat collections, optionally
 * narrowed to one contact and a time window. Results are paged with a result set of at most 30
 * collections per reply. Each instance takes a fresh stanza id from ChatService's id source and
 * records its creation time, and toString writes the iq as raw text. Optional filters are left out
 * of the XML when they hold their unset value.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using NLog;
using org.jivesoftware.smack.packet;
using CYTEREN.Domain.Services.Chat;

namespace CYTEREN.Domain.Services.Chat.Models;

/// <summary>
/// Collection ID listing request.
/// </summary>
public sealed class IqCollectionListRequest : Stanza
{
    private static readonly Logger Logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass(MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// Sent as the result-set max, so each reply lists at most this many collections.
    /// </summary>
    private const int MaxCollectionsPerStanza = 30;

    private readonly string _with;
    private readonly int _nextIndex;
    private DateTime _startUtc;
    private DateTime _endUtc;

    public IqCollectionListRequest(String with, DateTime startUtc, DateTime endUtc, int nextIndex)
    {
        setStanzaId(ChatService.StanzaIdSource.getNewStanzaId());

        _with = with;
        _startUtc = startUtc;
        _endUtc = endUtc;
        _nextIndex = nextIndex;

        // Creation time is recorded in local time, not UTC.
        Timestamp = DateTime.Now;
    }

    public DateTime StartUtc => _startUtc;

    internal DateTime Timestamp { get; }

    public override String toString()
    {
        var result = String.Empty;
        try
        {
            using var writer = new StringWriter();

            var with = string.Empty;
            var start = string.Empty;
            var end = string.Empty;
            if (!string.IsNullOrEmpty(_with))
            {
                // The contact is XML-escaped because it is placed inside a single-quoted
                // attribute.
                with = $" with='{SecurityElement.Escape(_with)}'";
            }
            // DateTime.MinValue means no lower bound, so the start attribute is dropped.
            if (_startUtc != DateTime.MinValue)
            {
                // The Z is literal and no conversion to UTC happens here, so callers must pass UTC
                // times. The colons are escaped so the culture's time separator is never used.
                var startUtc = _startUtc.ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffZ", CultureInfo.InvariantCulture);
                start = " start='" + startUtc + "'";
            }

            // DateTime.MaxValue means no upper bound, so the end attribute is dropped.
            if (_endUtc != DateTime.MaxValue)
            {
                var endUtc = _endUtc.ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffZ", CultureInfo.InvariantCulture);
                end = " end='" + endUtc + "'";
            }
            
            writer.WriteLine("<iq type='get' id='" + getStanzaId() + "'>");
            writer.WriteLine($"<list xmlns='urn:xmpp:archive'{with}{start}{end}>");
            writer.WriteLine($"<set xmlns='http://jabber.org/protocol/rsm'><max>{MaxCollectionsPerStanza}</max>");
            // Index zero means the first page and is sent as no index element. An index of 30 asks
            // for the page that begins at the 31st collection.
            if (_nextIndex != 0)
            {
                writer.WriteLine($"<index>{_nextIndex}</index>");
            }

            writer.WriteLine("</set>");
            writer.WriteLine("</list>");
            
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
