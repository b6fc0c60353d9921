/*
 * Parses an archive chat result into an IqChatPacket by walking pull-parser events until the
 * closing chat element. The from and to elements set the direction, secs and jid that apply to
 * every later message, and body holds pending text. Each messageid turns the pending body into a
 * ChatMessageElement, while first, last and count fill the packet's paging fields. A parse error
 * is logged and the packet built so far is returned.
 */
using System;
using NLog;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Domain.Services.Chat.Models;

public class ChatIqProvider : org.jivesoftware.smack.provider.IQProvider
{
    private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

    /// <inheritdoc />
    public override org.jivesoftware.smack.packet.IQ parse(org.jivesoftware.smack.xml.XmlPullParser xpp, int i, org.jivesoftware.smack.packet.XmlEnvironment xe)
    {
        // The packet is created before the loop so that whatever was read before an exception is
        // still returned.
        var chatPacket = new IqChatPacket("chat", "urn:xmpp:archive", string.Empty);

        var outbound = true;
        var seconds = 0;
        var jid = string.Empty;
        var body = string.Empty;
        try
        {
            // Example: <from secs='5' jid='peer'/><body>hi</body><messageid>m1</messageid> adds
            // one inbound message with 5 seconds, text hi, jid peer and id m1.
            while (true)
            {
                var eventType = xpp.next();
                if (eventType == org.jivesoftware.smack.xml.XmlPullParser.Event.START_ELEMENT)
                {
                    var name = xpp.getName();

                    switch (name)
                    {
                        case "from":
                            outbound = false;
                            // Direction, seconds and jid stay in effect until the next from or to,
                            // so several messages can share them.
                            seconds = ParseInt(xpp.getAttributeValue("", "secs"));
                            jid = xpp.getAttributeValue("", "jid");
                            break;
                        case "to":
                            outbound = true;
                            seconds = ParseInt(xpp.getAttributeValue("", "secs"));
                            jid = xpp.getAttributeValue("", "jid");
                            break;
                        case "body":
                            body = xpp.nextText();
                            break;
                        case "messageid":
                            var messageId = xpp.nextText();
                            // A message is emitted only when messageid is read. If the body is
                            // empty the message is skipped; after a message is added the body is
                            // reset, so a later message without its own body is skipped too.
                            if (string.IsNullOrEmpty(body))
                            {
                                continue;
                            }

                            chatPacket.Messages.Add(new ChatMessageElement(outbound, seconds, body, jid, messageId));
                            body = string.Empty;
                            break;
                        case "first":
                            chatPacket.Set.IndexAt = ParseInt(xpp.getAttributeValue("", "index"));
                            chatPacket.Set.First = xpp.nextText();
                            break;
                        case "last":
                            chatPacket.Set.Last = xpp.nextText();
                            break;
                        case "count":
                            chatPacket.Set.Count = ParseInt(xpp.nextText());
                            break;
                    }

                    // Child elements not listed in the switch fall through to here and are
                    // ignored.
                    continue;
                }

                if (eventType != org.jivesoftware.smack.xml.XmlPullParser.Event.END_ELEMENT || xpp.getName() != "chat")
                {
                    continue;
                }

                break;
            }
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return chatPacket;
    }

    /// <summary>
    /// Null or empty input and any text that int.TryParse rejects, including values beyond int
    /// range, all give 0; "42" gives 42.
    /// </summary>
    private static int ParseInt(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return 0;
        }

        return !int.TryParse(str, out var i) ? 0 : i;
    }
}
