/*
 * Models XMPP message carbons and parses them from the stream. CarbonExtensionProvider reads a
 * received or sent element, hands its forwarded child to Smack's ForwardedProvider, and wraps the
 * result together with the direction. GetFrom later finds that object on a Message, trying
 * received before sent. ToXmlString writes the direction and the forwarded content back out as
 * markup.
 */
using System;
using NLog;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smackx.forward.packet;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Domain.Services.Chat.Models;

/// <summary>
/// Indicates a message which was originally sent/received by another resource.
/// </summary>
internal class CarbonExtension(CarbonExtension.Direction direction, Forwarded forwarded) : ExtensionBase("urn:xmpp:carbons:2")
{
    public enum Direction
    {
        Received,
        Sent
    }

    /// <summary>
    /// This is the same literal that is passed to the base constructor, and From relies on it to
    /// find the element on a stanza.
    /// </summary>
    public const string Namespace = "urn:xmpp:carbons:2";

    private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

    private readonly Direction _direction = direction;

    private readonly Forwarded _forwarded = forwarded;

    public override string getElementName()
    {
        // The direction picks the element name, and ToXmlString uses it for both the opening and
        // the closing tag.
        return _direction == Direction.Received ? "received" : "sent";
    }

    public override string ToXmlString()
    {
        var xmlString = string.Empty;
        try
        {
            var sw = new global::System.IO.StringWriter();
            sw.Write($"{getElementName()} xmlns='{getNamespace()}'>{_forwarded.toXML()}</{getElementName()}>");
            xmlString = sw.ToString();
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return xmlString;
    }

    public Direction GetDirection()
    {
        return _direction;
    }

    public Forwarded GetForwarded()
    {
        return _forwarded;
    }

    public static CarbonExtension GetFrom(Message msg)
    {
        return From(msg);
    }

    private static CarbonExtension From(Stanza msg)
    {
        // The as casts give null when the element is missing or is not a CarbonExtension, so a
        // message with neither element yields null.
        return msg.getExtensionElement("received", Namespace) as CarbonExtension
               ?? msg.getExtensionElement("sent", Namespace) as CarbonExtension;
    }
}

internal class CarbonExtensionProvider : org.jivesoftware.smack.provider.ExtensionElementProvider
{
    public override org.jivesoftware.smack.packet.Element parse(org.jivesoftware.smack.xml.XmlPullParser xpp, int c, org.jivesoftware.smack.packet.XmlEnvironment xe)
    {
        var tagName = xpp.getName();
        CarbonExtension.Direction direction;

        // The parser starts on the received or sent element itself; any other name throws before
        // anything further is read.
        switch (tagName)
        {
            case "received":
                direction = CarbonExtension.Direction.Received;
                break;
            case "sent":
                direction = CarbonExtension.Direction.Sent;
                break;
            default:
                throw new java.lang.Exception("invalid element name, expected 'sent' or 'received'");
        }

        Forwarded forwarded = null;
        var done = false;
        // Reads until the end tag matching tagName; a second forwarded child would overwrite the
        // first.
        while (!done)
        {
            var eventType = xpp.next();

            if (eventType == org.jivesoftware.smack.xml.XmlPullParser.Event.START_ELEMENT && xpp.getName() == "forwarded")
            {
                forwarded = org.jivesoftware.smackx.forward.provider.ForwardedProvider.parseForwardedMessage(xpp, xe);
            }
            else
            {
                if (eventType == org.jivesoftware.smack.xml.XmlPullParser.Event.END_ELEMENT && tagName == xpp.getName())
                {
                    done = true;
                }
            }
        }

        // A received or sent element without a forwarded child is rejected with an exception
        // rather than producing a carbon with a null payload.
        if (forwarded == null)
        {
            throw new java.lang.Exception("sent/received must contain exactly one <forwarded> tag");
        }

        return new CarbonExtension(direction, forwarded);
    }
}
