using System.Xml.Serialization;

namespace CYTEREN.Utils;

/// <summary>
/// Settings files written and read with the XmlSerializer.
/// </summary>
public static class XmlUtils
{
    public static void SaveXmlFile<T>(string filePath, T value, string? xmlRoot = null)
    {
        var directory = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // Written to a temporary file first, so a failed write leaves the previous file whole.
        var temporaryPath = filePath + ".tmp";
        using (var stream = File.Create(temporaryPath))
        {
            CreateSerializer<T>(null, xmlRoot).Serialize(stream, value);
        }

        File.Move(temporaryPath, filePath, true);
    }

    /// <summary>
    /// The file's content, or default when the file is missing or can't be read.
    /// </summary>
    public static T? LoadXmlFile<T>(string filePath, string? defaultNamespace = null, string? xmlRoot = null)
    {
        if (!File.Exists(filePath))
        {
            return default;
        }

        try
        {
            using var stream = File.OpenRead(filePath);
            return (T?)CreateSerializer<T>(defaultNamespace, xmlRoot).Deserialize(stream);
        }
        catch (InvalidOperationException)
        {
            return default;
        }
    }

    private static XmlSerializer CreateSerializer<T>(string? defaultNamespace, string? xmlRoot) =>
        xmlRoot == null
            ? new XmlSerializer(typeof(T), defaultNamespace)
            : new XmlSerializer(typeof(T), null, [], new XmlRootAttribute(xmlRoot), defaultNamespace);
}
