/*
 * A TextBox that holds watermark appearance settings as dependency properties, tracks whether it
 * contains any text, and can swap the roles of Enter and Shift+Enter in multi-line mode. The
 * static constructor points the control at its own default style. OnTextChanged keeps the
 * read-only HasText in step with Text. OnPreviewKeyDown hands Enter to InvertEnterKey before the
 * base TextBox handles the key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CYTEREN.UI.Controls;

public class WatermarkTextBox : TextBox
{
    /// <summary>
    /// Watermark has no default metadata, so it is null until set; the properties below default to
    /// opacity 1.0, font size 14 and a white brush.
    /// </summary>
    public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
        nameof(Watermark), typeof(string), typeof(WatermarkTextBox));

    public static readonly DependencyProperty WatermarkOpacityProperty = DependencyProperty.Register(
        nameof(WatermarkOpacity), typeof(double), typeof(WatermarkTextBox),
        new FrameworkPropertyMetadata(1.0d));

    public static readonly DependencyProperty WatermarkFontSizeProperty = DependencyProperty.Register(
        nameof(WatermarkFontSize), typeof(double), typeof(WatermarkTextBox),
        new FrameworkPropertyMetadata(14.0D));

    public static readonly DependencyProperty WatermarkFontStyleProperty = DependencyProperty.Register(
        nameof(WatermarkFontStyle), typeof(FontStyle), typeof(WatermarkTextBox),
        new FrameworkPropertyMetadata(FontStyles.Normal));

    public static readonly DependencyProperty WatermarkBrushProperty = DependencyProperty.Register(
        nameof(WatermarkBrush), typeof(System.Windows.Media.Brush), typeof(WatermarkTextBox),
        new FrameworkPropertyMetadata(System.Windows.Media.Brushes.White));

    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
        nameof(CornerRadius), typeof(CornerRadius), typeof(WatermarkTextBox),
        new FrameworkPropertyMetadata(new CornerRadius(5)));

    public static readonly DependencyProperty InvertAcceptsReturnProperty = DependencyProperty.Register(
        nameof(InvertAcceptsReturn), typeof(bool), typeof(WatermarkTextBox),
        new FrameworkPropertyMetadata(false));

    /// <summary>
    /// Registered read-only: only code holding this private key can set HasText, while bindings and
    /// styles can still read it.
    /// </summary>
    private static readonly DependencyPropertyKey HasTextPropertyKey = DependencyProperty.RegisterReadOnly(
        nameof(HasText), typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(false));

    public string Watermark
    {
        get { return (string)GetValue(WatermarkProperty); }
        set { SetValue(WatermarkProperty, value); }
    }

    public double WatermarkOpacity
    {
        get { return (double)GetValue(WatermarkOpacityProperty); }
        set { SetValue(WatermarkOpacityProperty, value); }
    }

    public double WatermarkFontSize
    {
        get { return (double)GetValue(WatermarkFontSizeProperty); }
        set { SetValue(WatermarkFontSizeProperty, value); }
    }

    public FontStyle WatermarkFontStyle
    {
        get { return (FontStyle)GetValue(WatermarkFontStyleProperty); }
        set { SetValue(WatermarkFontStyleProperty, value); }
    }

    public System.Windows.Media.Brush WatermarkBrush
    {
        get { return (System.Windows.Media.Brush)GetValue(WatermarkBrushProperty); }
        set { SetValue(WatermarkBrushProperty, value); }
    }

    public CornerRadius CornerRadius
    {
        get { return (CornerRadius)GetValue(CornerRadiusProperty); }
        set { SetValue(CornerRadiusProperty, value); }
    }

    public bool InvertAcceptsReturn
    {
        get { return (bool)GetValue(InvertAcceptsReturnProperty); }
        set { SetValue(InvertAcceptsReturnProperty, value); }
    }

    public bool HasText
    {
        get { return (bool)GetValue(HasTextPropertyKey.DependencyProperty); }
        private set { SetValue(HasTextPropertyKey, value); }
    }

    /// <summary>
    /// Makes WPF look up a default style keyed by WatermarkTextBox instead of the TextBox one.
    /// </summary>
    static WatermarkTextBox()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox),
            new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));
    }

    /// <summary>
    /// HasText is set after base.OnTextChanged raises TextChanged, so TextChanged handlers still
    /// see the previous value; an empty Text gives false.
    /// </summary>
    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        HasText = Text.Length != 0;
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        // Inversion applies only with AcceptsReturn on, since without it Enter does not insert a
        // newline and there is nothing to swap.
        if (AcceptsReturn && InvertAcceptsReturn)
        {
            InvertEnterKey(e);
        }

        base.OnPreviewKeyDown(e);
    }

    private void InvertEnterKey(KeyEventArgs e)
    {
        // Keys other than Enter, and Enter with exactly Shift held, pass through, so Shift+Enter
        // still inserts a newline; Ctrl+Enter or Shift+Ctrl+Enter do not match this check and are
        // taken over.
        if (e.Key != Key.Enter || Keyboard.Modifiers == ModifierKeys.Shift)
        {
            return;
        }

        // Plain Enter is processed as the "\r" access key, the key an IsDefault button registers
        // for, and is then marked handled so no newline is inserted.
        AccessKeyManager.ProcessKey(e.InputSource, "\r", false);
        e.Handled = true;
    }
}
