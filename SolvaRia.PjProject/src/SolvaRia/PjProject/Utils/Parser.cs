using System.Text;

namespace SolvaRia.PjProject.Utils;

/// <summary>
/// Reads the SIP header values the native layer hands over as text: addresses (remote info,
/// P-Asserted-Identity), Diversion and message-summary (MWI) bodies.
/// </summary>
public static class Parser
{
    private static readonly Encoding AnsiEncoding;

    static Parser()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        AnsiEncoding = Encoding.GetEncoding(1252, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
    }

    /// <summary>
    /// Splits a name-addr or addr-spec, e.g. <c>"Max Muster" &lt;sip:1234@pbx;user=phone&gt;;tag=1</c>, into its
    /// display name and the user part of its URI (for tel: URIs the number). Of a list, the first entry counts.
    /// </summary>
    public static (string Name, string Number) ParseSipAddress(string? address)
    {
        var value = FirstEntry(address ?? string.Empty).Trim();
        var name = string.Empty;
        string uri;

        if (value.StartsWith('"'))
        {
            var builder = new StringBuilder();
            var i = 1;
            for (; i < value.Length && value[i] != '"'; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length) i++;
                builder.Append(value[i]);
            }

            name = builder.ToString().Trim();
            value = value[Math.Min(i + 1, value.Length)..];
        }

        var open = value.IndexOf('<');
        if (open >= 0)
        {
            if (name.Length == 0) name = value[..open].Trim();
            var close = value.IndexOf('>', open);
            uri = close > open ? value[(open + 1)..close] : value[(open + 1)..];
        }
        else
        {
            // Without angle brackets, parameters after ';' belong to the header, not to the URI.
            uri = value.Split(';')[0];
        }

        return (name, UserPart(uri.Trim()));
    }

    /// <summary>
    /// Redirecting party of a Diversion header value (with or without its "Diversion:" name); of several
    /// diversions, the first (the most recent) counts.
    /// </summary>
    public static (string Name, string Number) ParseDiversionInfo(string? diversionInfo)
    {
        var value = (diversionInfo ?? string.Empty).Trim();
        if (value.StartsWith("Diversion:", StringComparison.OrdinalIgnoreCase))
        {
            value = value["Diversion:".Length..];
        }

        return ParseSipAddress(value.Split('\n')[0]);
    }

    /// <summary>
    /// New and old voice messages of a message-summary body (RFC 3842), e.g. "Voice-Message: 2/8 (0/2)" gives
    /// (2, 8); (0, 0) without that line.
    /// </summary>
    public static (int NewMessages, int OldMessages) ParseMwiInfo(string? mwiInfo)
    {
        foreach (var line in (mwiInfo ?? string.Empty).Split('\n'))
        {
            var colon = line.IndexOf(':');
            if (colon < 0 || !line[..colon].Trim().Equals("Voice-Message", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            var counts = line[(colon + 1)..].Split('(')[0].Split('/');
            if (counts.Length == 2 && int.TryParse(counts[0], out var newMessages) && int.TryParse(counts[1], out var oldMessages))
            {
                return (newMessages, oldMessages);
            }
        }

        return (0, 0);
    }

    /// <summary>
    /// Native strings arrive decoded with the ANSI code page; a name sent as UTF-8 reads e.g. "MÃ¼ller" and is
    /// turned back into "Müller". Text that is not such a misread comes back unchanged.
    /// </summary>
    public static string ConvertFromUtf8(string text)
    {
        try
        {
            return new UTF8Encoding(false, true).GetString(AnsiEncoding.GetBytes(text));
        }
        catch (ArgumentException)
        {
            return text;
        }
    }

    /// <summary>First entry of a comma-separated list, ignoring commas in quotes and angle brackets.</summary>
    private static string FirstEntry(string value)
    {
        var quoted = false;
        var inUri = false;
        for (var i = 0; i < value.Length; i++)
        {
            switch (value[i])
            {
                case '\\' when quoted: i++; break;
                case '"': quoted = !quoted; break;
                case '<' when !quoted: inUri = true; break;
                case '>' when !quoted: inUri = false; break;
                case ',' when !quoted && !inUri: return value[..i];
            }
        }

        return value;
    }

    /// <summary>User part of a sip:/sips: URI without password and parameters, the number of a tel: URI.</summary>
    private static string UserPart(string uri)
    {
        var colon = uri.IndexOf(':');
        var scheme = colon > 0 ? uri[..colon].ToLowerInvariant() : string.Empty;
        if (scheme is "sip" or "sips" or "tel")
        {
            uri = uri[(colon + 1)..];
        }

        var at = uri.IndexOf('@');
        var user = scheme == "tel" ? uri : at >= 0 ? uri[..at] : scheme.Length > 0 ? string.Empty : uri;
        user = user.Split(';')[0];
        if (scheme != "tel") user = user.Split(':')[0];
        return Uri.UnescapeDataString(user.Trim());
    }
}
