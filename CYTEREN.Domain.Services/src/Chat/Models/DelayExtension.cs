/*
 * Carries a delayed-delivery x element made of a stamp, an optional from and text content, filled
 * through setters and read back through getters. GetDate turns the stamp into a DateTime, and
 * ToXmlString writes the stamp, from and content as markup.
 */
using System;
using System.Globalization;
using NLog;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Domain.Services.Chat.Models;

public class DelayExtension : ExtensionBase
{
    public const string Namespace = "jabber:x:delay";
    private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();
    private string _from;
    private string _content;

    public DelayExtension()
        : base("jabber:x:delay")
    {
    }

    public DelayExtension(string nameSpace)
        : base(nameSpace)
    {
    }

    /// <summary>
    /// A null stamp is ignored, so _stamp keeps its previous value and never becomes null.
    /// </summary>
    public void SetStamp(string stamp)
    {
        if (stamp == null)
        {
            return;
        }

        _stamp = stamp;
    }

    public void SetFrom(string from)
    {
        _from = from;
    }

    public void SetContent(string content)
    {
        _content = content;
    }


    public string GetFrom()
    {
        return _from;
    }

    public string GetContent()
    {
        return _content;
    }

    private string _stamp = "";

    public string GetStamp()
    {
        return _stamp;
    }

    public DateTime GetDate()
    {
        var dateTime = DateTime.MinValue;
        try
        {
            // The stamp must match the whole pattern: a four-digit year, month, day, a literal T,
            // then hours, minutes and seconds. AssumeUniversal treats the stamp as UTC, and
            // without AdjustToUniversal the result comes back converted to local time.
            if (DateTime.TryParseExact(_stamp, "yyyyMMddTHH:mm:ss", CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal, out var retval))
            {
                dateTime = retval;
            }
            else
            {
                // A stamp that does not match leaves DateTime.MinValue as the result.
                Logger.Trace("Could not parse: " + _stamp);
            }
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return dateTime;
    }

    public override string getElementName()
    {
        return "x";
    }

    public override string ToXmlString()
    {
        var xmlString = string.Empty;
        try
        {
            var sw = new global::System.IO.StringWriter();
            var fromString = string.Empty;

            // The from attribute is written only when _from is set and not empty.
            if (!string.IsNullOrEmpty(_from))
            {
                fromString = "from='" + _from + "'";
            }

            sw.Write($"x xmlns='jabber:x:delay' stamp='{_stamp}' {fromString}>{_content}</x>");
            xmlString = sw.ToString();
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }

        return xmlString;
    }
}
