using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace CYTEREN.Localization;

/// <summary>
/// Shows an enum member as the localized text its <see cref="EnumLocalizationAttribute"/> names; a
/// member without the attribute, or whose key has no text, shows its own name.
/// </summary>
public class EnumLocalizationConverter(Type type) : EnumConverter(type)
{
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
    {
        if (destinationType != typeof(string) || value == null || !EnumType.IsInstanceOfType(value))
        {
            return base.ConvertTo(context, culture, value, destinationType);
        }

        var attribute = EnumType.GetField(value.ToString()!)?.GetCustomAttribute<EnumLocalizationAttribute>();
        var resourceManager = attribute?.ResourceType
            .GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?
            .GetValue(null) as ResourceManager;
        return resourceManager?.GetString(attribute!.ResourceKey, culture ?? CultureInfo.CurrentUICulture) ?? value.ToString();
    }
}
