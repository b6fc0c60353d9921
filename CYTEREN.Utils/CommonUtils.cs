namespace CYTEREN.Utils;

/// <summary>
/// Folders and names the client's parts share.
/// </summary>
public static class CommonUtils
{
    /// <summary>
    /// The folder that holds the user's settings files: {ApplicationData}/CYTEREN, created when missing.
    /// </summary>
    public static string GetSettingsPath()
    {
        var settingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "CYTEREN");
        TryCreateDirectoryIfNotExists(settingsPath);
        return settingsPath;
    }

    /// <summary>
    /// A file in the settings folder, e.g. "faxqueue.xml" gives {ApplicationData}/CYTEREN/faxqueue.xml.
    /// </summary>
    public static string GetCombinedSettingsPath(string fileName) => Path.Combine(GetSettingsPath(), fileName);

    /// <summary>
    /// A path below the program's folder, e.g. @"ringtones\ring.wav"; either separator may be used.
    /// </summary>
    public static string GetBaseDirectoryWithArgument(string relativePath) =>
        Path.Combine(AppContext.BaseDirectory, relativePath.Replace('\\', Path.DirectorySeparatorChar));

    /// <summary>
    /// True when the folder exists afterwards.
    /// </summary>
    public static bool TryCreateDirectoryIfNotExists(string path)
    {
        try
        {
            Directory.CreateDirectory(path);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// The name shown for a contact: "first last" when either is set, else the first non-empty of
    /// the further names (e.g. full name, then company).
    /// </summary>
    public static string MakeDisplayName(string? firstName, string? lastName, params string?[] furtherNames)
    {
        var name = $"{firstName} {lastName}".Trim();
        return name.Length > 0 ? name : furtherNames.FirstOrDefault(n => !string.IsNullOrWhiteSpace(n))?.Trim() ?? string.Empty;
    }

    /// <summary>
    /// The address as a Uri, or null when it is not a valid absolute address.
    /// </summary>
    public static Uri? CreateValidUri(string uriString) =>
        Uri.TryCreate(uriString, UriKind.Absolute, out var uri) ? uri : null;

    /// <summary>
    /// A new unique id of 22 characters that is safe in file names and addresses.
    /// </summary>
    public static string GetBase64EncodedGuid() =>
        Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=').Replace('/', '_').Replace('+', '-');
}
