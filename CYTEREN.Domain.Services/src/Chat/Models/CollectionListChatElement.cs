/*
 * Holds the with and start values of one archived chat and writes them as a self-closing chat
 * element.
 */
using System;
using System.IO;

namespace CYTEREN.Domain.Services.Chat.Models;

public class CollectionListChatElement
{
    public string With { get; set; }
    public string Start { get; set; }

    public CollectionListChatElement(string with, string start)
    {
        With = with;
        Start = start;
    }

    public string ToXml()
    {
        var xmlString = string.Empty;
        try
        {
            var sw = new StringWriter();
            // Values are inserted as given, and WriteLine adds a trailing line break to the
            // result.
            sw.WriteLine($"<chat with='{With}' start='{Start}'/>");
            xmlString = sw.ToString();
        }
        catch (Exception)
        {
            // ignored
        }

        return xmlString;
    }
}
