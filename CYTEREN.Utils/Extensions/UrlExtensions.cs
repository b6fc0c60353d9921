using System.Text.RegularExpressions;

namespace CYTEREN.Utils.Extensions;

/// <summary>
/// Finds addresses and phone numbers in plain text, so that they can be shown as links.
/// </summary>
public static class UrlExtensions
{
    // A scheme as in RFC 3986 followed by "://", e.g. "https://"; the same prefix decides both
    // matching and HasProtocolPrefix, so every match without it is a phone number. An address
    // does not end in sentence punctuation.
    private const string ProtocolPrefix = @"[A-Za-z][A-Za-z0-9+.\-]*://";

    private static readonly Regex UrlOrPhoneNumberRegex = new(
        $@"\b{ProtocolPrefix}[^\s<>""]*[^\s<>"".,;:!?)]|\+?\d(?:[\d \-/()]*\d)?", RegexOptions.Compiled);

    private static readonly Regex ProtocolPrefixRegex = new($"^{ProtocolPrefix}", RegexOptions.Compiled);

    /// <summary>
    /// The first address or phone number at or after <paramref name="startPosition" />. Example:
    /// "call +49 30 1234 or see https://example.com" gives "+49 30 1234", then "https://example.com".
    /// </summary>
    public static Match UrlOrPhoneNumberMatch(this string text, int startPosition) =>
        UrlOrPhoneNumberRegex.Match(text, startPosition);

    /// <summary>
    /// True when the text starts with a scheme and "://", e.g. "https://example.com".
    /// </summary>
    public static bool HasProtocolPrefix(this string text) => ProtocolPrefixRegex.IsMatch(text);
}
