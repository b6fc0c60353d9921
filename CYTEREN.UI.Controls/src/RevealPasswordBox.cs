/*
 * Combines a PasswordBox, a plain TextBox and a ToggleButton from the control template into one
 * password field with a two-way Password property. Edits flow from Editor.PasswordChanged to
 * HiddenPassword and then to Password. OnPasswordChanged then recomputes IsPseudoPasswordPresent
 * and CanRevealPassword. When IsPasswordSaved is true, both properties are filled with a random
 * seven-character placeholder instead of a real password, and revealing stays disabled while that
 * placeholder is present. Unchecking the toggle copies the reveal TextBox text back through
 * HiddenPassword into the PasswordBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace CYTEREN.UI.Controls;

[TemplatePart(Name = PartEditor, Type = typeof(PasswordBox))]
[TemplatePart(Name = PartEditorReveal, Type = typeof(TextBox))]
[TemplatePart(Name = PartToggleReveal, Type = typeof(ToggleButton))]
public class RevealPasswordBox : Control, IDisposable
{
    const string PartEditor = "PART_Editor";
    const string PartEditorReveal = "PART_EditorReveal";
    const string PartToggleReveal = "PART_ToggleReveal";

    /// <summary>
    /// Placeholder unique to each instance: the first seven characters of a new GUID.
    /// OnPasswordChanged compares against it by equality to tell the placeholder from a typed
    /// password.
    /// </summary>
    readonly string _pseudoPassword = Guid.NewGuid().ToString().Substring(0, 7);

    /// <summary>
    /// Binds two-way and updates the source on every change. Because each PasswordBox edit is
    /// pushed through HiddenPassword into Password, a bound source sees every keystroke.
    /// </summary>
    public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(
        name: nameof(Password),
        propertyType: typeof(string),
        ownerType: typeof(RevealPasswordBox),
        typeMetadata: new FrameworkPropertyMetadata(
            defaultValue: string.Empty,
            flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            propertyChangedCallback: OnPasswordChanged,
            coerceValueCallback: null,
            isAnimationProhibited: false,
            defaultUpdateSourceTrigger: UpdateSourceTrigger.PropertyChanged));

    public string Password
    {
        get => (string)GetValue(PasswordProperty);
        set => SetValue(PasswordProperty, value);
    }

    private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((RevealPasswordBox)d).OnPasswordChanged((string)e.NewValue);
    }

    private void OnPasswordChanged(string password)
    {
        // An empty or null password clears both editors and disables revealing. The editors may
        // still be null before the template is applied.
        if (string.IsNullOrEmpty(password))
        {
            if (Editor != null)
            {
                Editor.Password = string.Empty;
            }

            if (EditorReveal != null)
            {
                EditorReveal.Text = string.Empty;
            }

            IsPseudoPasswordPresent = false;
            CanRevealPassword = false;
        }

        else
        {
            // A non-empty value only updates the flags here; it is not written into either editor.
            var isPseudoPasswordPresent = password.Equals(_pseudoPassword);
            IsPseudoPasswordPresent = isPseudoPasswordPresent;

            CanRevealPassword = !string.IsNullOrEmpty(password) && !isPseudoPasswordPresent;
        }
    }

    public static readonly DependencyProperty IsPasswordSavedProperty = DependencyProperty.Register(
        name: nameof(IsPasswordSaved),
        propertyType: typeof(bool),
        ownerType: typeof(RevealPasswordBox),
        typeMetadata: new FrameworkPropertyMetadata(
            defaultValue: false,
            propertyChangedCallback: OnIsPasswordSavedChanged));

    public bool IsPasswordSaved
    {
        get => (bool)GetValue(IsPasswordSavedProperty);
        set => SetValue(IsPasswordSavedProperty, value);
    }

    private static void OnIsPasswordSavedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((RevealPasswordBox)d).OnIsPasswordSavedChanged((bool)e.NewValue);
    }

    private void OnIsPasswordSavedChanged(bool isPasswordSaved)
    {
        // HiddenPassword is assigned first, which pushes the value into the PasswordBox, and then
        // Password. Setting the flag to false empties both, discarding whatever was typed.
        Password = HiddenPassword = isPasswordSaved ? _pseudoPassword : string.Empty;
    }

    /// <summary>
    /// Private mirror of the PasswordBox content. Apart from clearing and template setup, its
    /// change callback is the only place that writes into the editor.
    /// </summary>
    static readonly DependencyProperty HiddenPasswordProperty = DependencyProperty.Register(
        name: nameof(HiddenPassword),
        propertyType: typeof(string),
        ownerType: typeof(RevealPasswordBox),
        typeMetadata: new FrameworkPropertyMetadata(
            defaultValue: string.Empty,
            flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            propertyChangedCallback: OnHiddenPasswordChanged,
            coerceValueCallback: null,
            isAnimationProhibited: false,
            defaultUpdateSourceTrigger: UpdateSourceTrigger.PropertyChanged));

    private string HiddenPassword
    {
        get => (string)GetValue(HiddenPasswordProperty);
        set => SetValue(HiddenPasswordProperty, value);
    }

    private static void OnHiddenPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((RevealPasswordBox)d).OnHiddenPasswordChanged((string)e.NewValue);
    }

    private void OnHiddenPasswordChanged(string hiddenPassword)
    {
        // The hidden password is the one in the password box, which has no bindable property.
        if (Editor != null && Editor.Password != hiddenPassword)
        {
            // Skipped when the values are equal, because writing Editor.Password raises
            // PasswordChanged and would send the same value back through OnEditorPasswordChanged.
            Editor.Password = hiddenPassword;
        }

        // Setting Password then runs OnPasswordChanged, which updates the placeholder and reveal
        // flags.
        Password = hiddenPassword;
    }

    /// <summary>
    /// Read-only from outside: only this class can set it, through the key. It is true only for a
    /// non-empty password that is not the placeholder.
    /// </summary>
    static readonly DependencyPropertyKey CanRevealPasswordPropertyKey =
        DependencyProperty.RegisterReadOnly(
            name: nameof(CanRevealPassword),
            propertyType: typeof(bool),
            ownerType: typeof(RevealPasswordBox),
            typeMetadata: new FrameworkPropertyMetadata(
                defaultValue: false));

    public static readonly DependencyProperty CanRevealPasswordProperty = CanRevealPasswordPropertyKey.DependencyProperty;

    private bool CanRevealPassword
    {
        get => (bool)GetValue(CanRevealPasswordProperty);
        set => SetValue(CanRevealPasswordPropertyKey, value);
    }

    public static readonly DependencyProperty IsPseudoPasswordPresentProperty = DependencyProperty.Register(
        name: nameof(IsPseudoPasswordPresent),
        propertyType: typeof(bool),
        ownerType: typeof(RevealPasswordBox),
        typeMetadata: new FrameworkPropertyMetadata(
            defaultValue: false));

    /// <summary>
    /// Public and settable, but OnPasswordChanged overwrites it on every Password change.
    /// </summary>
    public bool IsPseudoPasswordPresent
    {
        get => (bool)GetValue(IsPseudoPasswordPresentProperty);
        set => SetValue(IsPseudoPasswordPresentProperty, value);
    }

    private PasswordBox Editor { get; set; }
    private TextBox EditorReveal { get; set; }
    private ToggleButton ToggleReveal { get; set; }

    static RevealPasswordBox()
    {
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(RevealPasswordBox),
            new FrameworkPropertyMetadata(
                typeof(RevealPasswordBox)));
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Each part is optional. A missing or differently typed part leaves its property null and
        // turns the related behaviour off.
        CreateEditor();
        CreateEditorReveal();
        CreateRevealToggle();
    }

    private void CreateEditor()
    {
        Editor = Template.FindName(PartEditor, this) as PasswordBox;

        if (Editor == null)
        {
            return;
        }

        // Restores the value held before the template existed. It is written before
        // PasswordChanged is subscribed, so it doesn't come back through OnEditorPasswordChanged.
        Editor.Password = HiddenPassword;
        Editor.PasswordChanged += OnEditorPasswordChanged;
        Editor.GotMouseCapture += OnEditorGotMouseCapture;
        Editor.LostMouseCapture += OnEditorLostMouseCapture;
        Editor.GotKeyboardFocus += OnEditorGotKeyboardFocus;
    }

    private void OnEditorPasswordChanged(object sender, RoutedEventArgs e)
    {
        HiddenPassword = Editor.Password;
    }

    private void CreateEditorReveal()
    {
        EditorReveal = Template.FindName(PartEditorReveal, this) as TextBox;
    }

    private void CreateRevealToggle()
    {
        ToggleReveal = Template.FindName(PartToggleReveal, this) as ToggleButton;
        if (ToggleReveal == null)
        {
            return;
        }

        ToggleReveal.Unchecked += OnToggleRevealUnchecked;
    }

    /// <summary>
    /// Selecting everything on mouse capture, on its loss and on keyboard focus means a click or
    /// tab into the box selects the whole password. Typing then replaces it, including the
    /// placeholder.
    /// </summary>
    private void OnEditorGotMouseCapture(object sender, MouseEventArgs e)
    {
        Editor.SelectAll();
    }

    private void OnEditorLostMouseCapture(object sender, MouseEventArgs e)
    {
        Editor.SelectAll();
    }

    private void OnEditorGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        Editor.SelectAll();
    }

    private void OnToggleRevealUnchecked(object sender, RoutedEventArgs e)
    {
        // When the toggle is unchecked, the reveal TextBox text is copied through HiddenPassword
        // into the PasswordBox and Password.
        if (EditorReveal != null)
        {
            HiddenPassword = EditorReveal.Text;
        }
    }

    /// <summary>
    /// Detaches the handlers added in CreateEditor and CreateRevealToggle. After this, PasswordBox
    /// edits no longer reach HiddenPassword.
    /// </summary>
    public void Dispose()
    {
        if (Editor != null)
        {
            Editor.PasswordChanged -= OnEditorPasswordChanged;
            Editor.GotMouseCapture -= OnEditorGotMouseCapture;
            Editor.LostMouseCapture -= OnEditorLostMouseCapture;
            Editor.GotKeyboardFocus -= OnEditorGotKeyboardFocus;
        }

        if (ToggleReveal != null)
        {
            ToggleReveal.Unchecked -= OnToggleRevealUnchecked;
        }

        GC.SuppressFinalize(this);
    }
}
