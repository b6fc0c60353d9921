using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace CYTEREN.Utils.Extensions;

public static class StringExtensions
{
    private static readonly string[] ImageExtensions = [".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp", ".tif", ".tiff"];

    // The files the ringer plays (NAudio's AudioFileReader reads these itself).
    private static readonly string[] RingingExtensions = [".wav", ".mp3"];

    // Query values that must not reach a log: token, password, joinPassword, access_token, ...
    private static readonly Regex SecretQueryValueRegex = new("(?<=[?&][^=&]*(?:token|password)=)[^&]*", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// The version at the start of the text, e.g. "3.5.1-beta" gives 3.5.1; null when there is none.
    /// </summary>
    public static Version? ParseVersion(this string? text)
    {
        var match = Regex.Match(text ?? string.Empty, @"\d+(\.\d+){1,3}");
        return match.Success && Version.TryParse(match.Value, out var version) ? version : null;
    }

    public static bool IsMailAddressValid(this string? address) =>
        !string.IsNullOrWhiteSpace(address) && MailAddress.TryCreate(address, out var mailAddress) && mailAddress.Address == address.Trim();

    /// <summary>
    /// True for a bare file name such as "ring.wav", false for a path.
    /// </summary>
    public static bool IsFileNameWithoutPath(this string? fileName) =>
        !string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(['\\', '/', ':']) < 0;

    public static bool IsImageFilename(this string? fileName) =>
        ImageExtensions.Contains(Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant());

    public static bool IsSupportedRingingFile(this string? fileName) =>
        RingingExtensions.Contains(Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant());

    /// <summary>
    /// The address with the values of its token and password parameters replaced by "***".
    /// </summary>
    public static string FilterTokenAndPassword(this string? uri) => SecretQueryValueRegex.Replace(uri ?? string.Empty, "***");

    public static string GetSha512HashStringLower(this string text) =>
        Convert.ToHexStringLower(SHA512.HashData(Encoding.UTF8.GetBytes(text)));
}
