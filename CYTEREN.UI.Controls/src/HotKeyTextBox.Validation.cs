using System.Windows.Input;

namespace CYTEREN.UI.Controls;

public partial class HotKeyTextBox
{
    /// <summary>
    /// A hot-key works system-wide, so a key that is typed as text (a letter, a digit, Shift with
    /// either) needs Control or Alt with it; the function keys F1 to F24 may stand alone.
    /// </summary>
    private static bool IsValidHotKey(ModifierKeys modifiers, Key key) =>
        (modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) != ModifierKeys.None ||
        key is >= Key.F1 and <= Key.F24;
}
