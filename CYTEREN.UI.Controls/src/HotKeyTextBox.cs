using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CYTEREN.UI.Controls;

/// <summary>
/// Provides functionality to detect a hot-key for a certain action.
/// </summary>
public partial class HotKeyTextBox : TextBox
{
    private ModifierKeys _lastEnteredModifiers;
    private Key          _lastEnteredKey;

    /// <summary>
    /// Dependency property for property <see cref="HotKey" />.
    /// </summary>
    public static readonly DependencyProperty HotKeyProperty
      = DependencyProperty.Register(nameof(HotKey), typeof(HotKey), typeof(HotKeyTextBox),
                                    new FrameworkPropertyMetadata(HotKeyChanged));

    /// <summary>
    /// Dependency property for property <see cref="IsValid" />.
    /// </summary>
    public static readonly DependencyProperty IsValidProperty
      = DependencyProperty.Register(nameof(IsValid), typeof(bool), typeof(HotKeyTextBox),
                                    new FrameworkPropertyMetadata(true));

    // OnHotKeyChanged
    private static void HotKeyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        // Keeps the shown text in step whenever HotKey is set from outside, e.g. by binding.
        if (sender is HotKeyTextBox hotKeyTextBox)
            hotKeyTextBox.Text = hotKeyTextBox.HotKey.GetHotKeyText() ?? string.Empty;
    }

    /// <summary>
    /// <see cref="HotKey" />-instance which is associated with this instance of <see cref="HotKeyTextBox" />.
    /// </summary>
    public HotKey HotKey
    {
        get => (HotKey)GetValue(HotKeyProperty);
        set => SetValue(HotKeyProperty, value);
    }

    /// <summary>
    /// Returns true, if a valid combination of new <see cref="HotKey" /> was detected; otherwise false.
    /// </summary>
    public bool IsValid
    {
        get => (bool)GetValue(IsValidProperty);
        set => SetValue(IsValidProperty, value);
    }

    /// <summary>
    /// Initializes a new instance of <see cref="HotKeyTextBox" />.
    /// </summary>
    public HotKeyTextBox()
    {
        // Read-only so typed keys never enter the text; the text is only set from the captured
        // hotkey.
        IsReadOnly           = true;
        IsReadOnlyCaretVisible = false;
        IsUndoEnabled        = false;

        // disable context menu
        if (ContextMenu != null)
            ContextMenu.Visibility = Visibility.Collapsed;

        Text = HotKey.GetHotKeyText() ?? string.Empty;
    }

    /// <summary>
    /// Overrides the event <see cref="UIElement.PreviewKeyDown" />.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        // Marks every key handled so the box never processes input itself.
        e.Handled = true;
        _lastEnteredModifiers = Keyboard.Modifiers;
        var key = e.Key == Key.System ? e.SystemKey : e.Key;

        switch (key)
        {
            // A lone modifier is not a complete hotkey: it is shown but flagged invalid until a
            // real key follows.
            case Key.None:
            case Key.LeftShift:
            case Key.RightShift:
            case Key.LeftCtrl:
            case Key.RightCtrl:
            case Key.LeftAlt:
            case Key.RightAlt:
            {
                IsValid            = false;
                _lastEnteredKey = Key.None;
                break;
            }
            // Back, Escape and Delete clear the hotkey, and an empty hotkey counts as valid.
            case Key.Back:
            case Key.Escape:
            case Key.Delete:
            {
                IsValid               = true;
                _lastEnteredModifiers = ModifierKeys.None;
                _lastEnteredKey    = Key.None;
                break;
            }
            default:
            {
                IsValid         = IsValidHotKey(_lastEnteredModifiers, key);
                _lastEnteredKey = key;
                break;
            }
        }

        // Only key and modifiers are replaced; the assigned action type is kept.
        HotKey = HotKey with
        {
          Key       = _lastEnteredKey,
          Modifiers = _lastEnteredModifiers
        };

        Text = HotKey.GetHotKeyText()!;
    }
}
