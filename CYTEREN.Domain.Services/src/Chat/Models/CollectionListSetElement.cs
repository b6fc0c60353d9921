/*
 * Holds the paging values of a result set and writes them as an RSM set element.
 */
using System;
using System.IO;

namespace CYTEREN.Domain.Services.Chat.Models;

/// <summary>
/// implements results from service https://xmpp.org/extensions/xep-0059.html
/// </summary>

public class CollectionListSetElement
{
    /// <summary>
    /// With these defaults, ToXml on a new instance writes an empty first with index 0, an empty
    /// last and a count of 0.
    /// </summary>
    public CollectionListSetElement()
    {
        First = "";
        Last = "";
        Count = 0;
        IndexAt = 0;
    }

    public string First { get; set; }
    public string Last { get; set; }
    public int Count { get; set; }
    public int IndexAt { get; set; }

    public string ToXml()
    {
        var xmlString = string.Empty;
        try
        {
            var sw = new StringWriter();
            // Each WriteLine ends its piece with a line break, so the returned text has one line
            // per call.
            sw.WriteLine("<set xmlns='http://jabber.org/protocol/rsm'>");
            sw.WriteLine($"<first index='{IndexAt}'>{First}</first>");
            sw.WriteLine("<last>" + Last + "</last>");
            sw.WriteLine($"<count>{Count}</count>");
            sw.WriteLine("</set>");
            xmlString = sw.ToString();
        }
        catch (Exception)
        {
            // ignored
        }

        return xmlString;
    }
}
