namespace CYTEREN.Domain.Services.Annotations;

/// <summary>
/// Marks a property whose text is shown to the user as it stands and is a candidate for translation
/// (e.g. CountryInfo.CountryName). Nothing reads it at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class LocalizationAttribute : Attribute;
