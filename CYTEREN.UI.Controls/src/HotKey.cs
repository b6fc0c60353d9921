/*
 * Holds a hotkey binding made of an action type, a key and modifier flags, and renders it as
 * localized text in two ways: the key combination for display, and the name of the bound action.
 * Equality and hashing use all three fields, so two bindings with the same key but different
 * actions are unequal.
 */
using System;
using System.Text;
using System.Windows.Input;
using CYTEREN.Localization;

namespace CYTEREN.UI.Controls;

[Serializable]
public struct HotKey : IEquatable<HotKey>
{
    public HotKeyType   HotKeyType { get; set; }
    public Key          Key        { get; set; }
    public ModifierKeys Modifiers  { get; set; }

    public HotKey(HotKeyType hotKeyType, Key key, ModifierKeys modifiers)
    {
        HotKeyType = hotKeyType;
        Key        = key;
        Modifiers  = modifiers;
    }

    /// <summary>
    /// Method to get given HotKey as raw text.
    /// </summary>
    /// <returns>Raw text representation of given HotKey.</returns>
    public string GetHotKeyText()
    {
        // A binding counts as empty only when both the key and the modifiers are None. A None key
        // with modifiers still falls through, and its text ends with the key's name.
        if (Key     == Key.None     &&
            Modifiers == ModifierKeys.None)
            // no Hotkey was selected
            return $"< {LocalizationResource.SettingsBasicsHotKeysNone} >";

        var hotkeyBuilder = new StringBuilder();

        // Modifiers always appear in the order Control, Alt, Shift, and flags other than these
        // three are not rendered. Example: Control|Shift with Key.D gives the Control text, " + ",
        // the Shift text, " + ", then "D".
        if (Modifiers.HasFlag(ModifierKeys.Control)) hotkeyBuilder.Append($"{LocalizationResource.SettingsBasicsHotKeysKeyControl} + ");
        if (Modifiers.HasFlag(ModifierKeys.Alt))     hotkeyBuilder.Append($"{LocalizationResource.SettingsBasicsHotKeysKeyAlt} + ");
        if (Modifiers.HasFlag(ModifierKeys.Shift))   hotkeyBuilder.Append($"{LocalizationResource.SettingsBasicsHotKeysKeyShift} + ");

        // Appends the Key enum member's name, not a localized label.
        hotkeyBuilder.Append(Key);

        return hotkeyBuilder.ToString();
    }

    /// <summary>
    /// Gets the localized name of the action this <see cref="HotKey" /> is assigned to.
    /// </summary>
    /// <returns>Returns the localized action name of this <see cref="HotKey" />.</returns>
    public override string ToString()
    {
        var sb = new StringBuilder();

        // Hotkey types not listed here produce an empty string.
        switch (HotKeyType)
        {
            case HotKeyType.DialSelectedString:
                sb.Append(LocalizationResource.SettingsBasicsHotkeysDialNumber);
                break;
            case HotKeyType.DialClipboardString:
                sb.Append(LocalizationResource.SettingsBasicsHotkeysDialNumberClipboard);
                break;
            case HotKeyType.AcceptCall:
                sb.Append(LocalizationResource.SettingsBasicsHotkeysAcceptCall);
                break;
            case HotKeyType.DisconnectCall:
                sb.Append(LocalizationResource.SettingsBasicsHotkeysDisconnectCall);
                break;
            case HotKeyType.ToggleView:
                sb.Append(LocalizationResource.SettingsBasicsHotkeysToggleView);
                break;
        }

        return sb.ToString();
    }

    public bool Equals(HotKey other) =>
        HotKeyType == other.HotKeyType && Key == other.Key && Modifiers == other.Modifiers;

    public override bool Equals(object? obj) => obj is HotKey other && Equals(other);

    public override int GetHashCode()
    {
        // unchecked lets the multiplications wrap on overflow instead of throwing in a checked
        // build. Multiplying by 397 mixes each field before the next one is combined.
        unchecked
        {
            return (((int)HotKeyType * 397) ^ (int)Key) * 397 ^ (int)Modifiers;
        }
    }
}
