using System.Text.RegularExpressions;

namespace CYTEREN.Utils.Extensions;

/// <summary>
/// Helpers for the chat's addresses (user@domain/resource), room nicknames ("Display Name &lt;user@domain&gt;") and
/// the stanzas it logs.
/// </summary>
public static class JabberIdExtensions
{
    private static readonly Regex ChatRoomNickNameRegex = new(@"^(?<name>.*\S)\s*<(?<jid>[^<>\s]+@[^<>\s]+)>$", RegexOptions.Compiled);

    private static readonly Regex BodyRegex = new("(<body[^>]*>).*?(</body>)", RegexOptions.Singleline | RegexOptions.Compiled);

    /// <summary>The user part of the address, e.g. "alice@example.test/pc" gives "alice"; the address itself
    /// when it has none.</summary>
    public static string GetUserIdFromJabberId(this string? jabberId)
    {
        var bare = jabberId?.Split('/')[0] ?? string.Empty;
        var at = bare.IndexOf('@');
        return at < 0 ? bare : bare[..at];
    }

    /// <summary>What follows the first "/", e.g. the nickname of a room occupant; "" when there is none.</summary>
    public static string GetResourceFromJabberId(this string? jabberId)
    {
        var slash = jabberId?.IndexOf('/') ?? -1;
        return slash < 0 ? string.Empty : jabberId![(slash + 1)..];
    }

    /// <summary>"Alice Adler &lt;alice@example.test&gt;" gives "Alice Adler"; "" for another nickname.</summary>
    public static string GetDisplayNameFromChatRoomNickName(this string? nickName) =>
        ChatRoomNickNameRegex.Match(nickName ?? string.Empty) is { Success: true } match ? match.Groups["name"].Value : string.Empty;

    /// <summary>"Alice Adler &lt;alice@example.test&gt;" gives "alice@example.test"; "" for another nickname.</summary>
    public static string GetRealJabberIdFromChatRoomNickName(this string? nickName) =>
        ChatRoomNickNameRegex.Match(nickName ?? string.Empty) is { Success: true } match ? match.Groups["jid"].Value : string.Empty;

    /// <summary>The name without the characters an address's user part must not hold (space " &amp; ' / : &lt; &gt; @).</summary>
    public static string RemoveInvalidCharactersFromChatRoomName(this string chatRoomName) =>
        new(chatRoomName.Where(c => !char.IsWhiteSpace(c) && !char.IsControl(c) && "\"&'/:<>@".IndexOf(c) < 0).ToArray());

    /// <summary>The stanza with the text of its message bodies left out, for the log.</summary>
    public static string StripChatMessageBody(this string? stanza) => BodyRegex.Replace(stanza ?? string.Empty, "$1$2");

    /// <summary>Message text with its line breaks as Windows shows them ("\r\n"); Smack hands them on as "\n".</summary>
    public static string FixSmackLineBreak(this string? text) => text?.ReplaceLineEndings("\r\n") ?? string.Empty;
}
