/*
 * Holds one archived chat message and writes it as the to or from element that ChatIqProvider
 * parses back, where to means outbound and from means inbound.
 */
using System;
using System.IO;
using System.Security;

namespace CYTEREN.Domain.Services.Chat.Models;

public class ChatMessageElement(bool outbound, int seconds, string body, string jid, string messageId)
{
    public bool Outbound { get; set; } = outbound;
    public string Body { get; set; } = body;
    public int Seconds { get; set; } = seconds;
    public string Jid { get; set; } = jid;
    public string MessageId { get; set; } = messageId;

    /// <summary>
    /// The body is XML-escaped; the JID is inserted without XML escaping. If the JID is empty, the jid attribute
    /// is left out.
    /// </summary>
    public string ToXml()
    {
        var xmlString = string.Empty;
        try
        {
            var sw = new StringWriter();

            var jidString = string.Empty;
            if (!string.IsNullOrEmpty(Jid))
            {
                jidString = "jid='" + Jid + "'";
            }

            var bodyString = SecurityElement.Escape(Body);
            // Example: Outbound true, Seconds 5 and an empty Jid give "<to secs='5'
            // ><body>hi</body><messageid>m1</messageid></to>", with a space left where the jid
            // attribute would be; MessageId is inserted unescaped.
            sw.Write(Outbound
                ? $"<to secs='{Seconds}' {jidString}><body>{bodyString}</body><messageid>{MessageId}</messageid></to>"
                : $"<from secs='{Seconds}' {jidString}><body>{bodyString}</body><messageid>{MessageId}</messageid></from>");
            xmlString = sw.ToString();
        }
        catch (Exception)
        {
            // ignored
        }

        // Any exception while writing leaves this as the empty string.
        return xmlString;
    }
}
