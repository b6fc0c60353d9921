namespace CYTEREN.Localization;

/// <summary>
/// Names the resource that holds an enum member's display text: the key and the generated resource
/// class whose ResourceManager holds it.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class EnumLocalizationAttribute(string resourceKey, Type resourceType) : Attribute
{
    public string ResourceKey { get; } = resourceKey;

    public Type ResourceType { get; } = resourceType;
}
