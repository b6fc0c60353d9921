/*
 * Parses an archive list reply into an IqCollectionListPacket by reading forward from the list
 * element to its closing tag. Each chat element adds one collection entry built from its with and
 * start attributes. The first, last and count elements fill the result-set paging values. Parsing
 * errors are logged, and whatever was read so far is returned.
 */
using System;
using System.Reflection;
using NLog;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smack.provider;
using org.jivesoftware.smack.xml;

namespace CYTEREN.Domain.Services.Chat.Models;

public class ListIqProvider : IQProvider
{
    private static readonly Logger Logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass(MethodBase.GetCurrentMethod()?.DeclaringType);

    private static int ParseInt(string str)
    {
        // Missing or non-numeric values become 0: "25" gives 25, while "" and "abc" both give 0.
        if (string.IsNullOrEmpty(str))
        {
            return 0;
        }

        var success = int.TryParse(str, out var result);
        return success ? result : 0;
    }

    public override IQ parse(XmlPullParser xpp, int i, XmlEnvironment xe)
    {
        var result = new IqCollectionListPacket("list", "urn:xmpp:archive", string.Empty);
        try
        {

            while (true)
            {
                // next() is called before any check, so the list start tag the parser stands on is
                // skipped.
                var eventType = xpp.next();
                if (eventType == XmlPullParser.Event.START_ELEMENT)
                {
                    var tag = xpp.getName();
                    switch (tag)
                    {
                        case "chat":
                            // The empty namespace selects attributes that carry no namespace
                            // prefix.
                            var with = xpp.getAttributeValue("", "with");
                            var start = xpp.getAttributeValue("", "start");
                            result.Chats.Add(new CollectionListChatElement(with, start));
                            break;
                        case "first":
                            // The index attribute must be read before nextText, which moves the
                            // parser past this element.
                            result.Set.IndexAt = ParseInt(xpp.getAttributeValue("", "index"));
                            result.Set.First = xpp.nextText();
                            break;
                        case "last":
                            result.Set.Last = xpp.nextText();
                            break;
                        case "count":
                            result.Set.Count = ParseInt(xpp.nextText());
                            break;
                    }
                }
                else if (eventType == XmlPullParser.Event.END_ELEMENT && xpp.getName() == "list")
                {
                    // Only the end of list stops the loop; end tags of chat, set and other
                    // elements are passed over.
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
        return result;
    }
}
