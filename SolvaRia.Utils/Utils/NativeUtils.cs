namespace SolvaRia.Utils.Utils;

/// <summary>The user's standard folders the parts ask for.</summary>
public enum KnownFolder
{
    Downloads
}

public static class NativeUtils
{
    /// <summary>The folder's path, e.g. Downloads: the user's "Downloads" folder in the user profile.</summary>
    public static string GetKnownFolderPath(KnownFolder knownFolder) => knownFolder switch
    {
        KnownFolder.Downloads => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"),
        _ => throw new ArgumentOutOfRangeException(nameof(knownFolder))
    };
}
