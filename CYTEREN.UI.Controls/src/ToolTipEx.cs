/*
 * A ToolTip subclass that adds header settings and a UseExtended flag as dependency properties,
 * registered once in the static constructor. Each CLR property is a typed wrapper over GetValue
 * and SetValue on its field, so styles, bindings and triggers can set the same values. The default
 * style key is pointed at this type, so a style keyed on ToolTipEx supplies its look.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CYTEREN.UI.Controls;

/// <summary>
/// Tooltip that can show a header with its own background, foreground and padding.
/// </summary>
public class ToolTipEx : System.Windows.Controls.ToolTip
{
	public static readonly DependencyProperty HeaderBackgroundProperty;

	public static readonly DependencyProperty HeaderForegroundProperty;

	public static readonly DependencyProperty HeaderPaddingProperty;

	public static readonly DependencyProperty HeaderProperty;

	public static readonly DependencyProperty UseExtendedProperty;

	public Brush HeaderBackground
	{
		get
		{
			return (Brush)GetValue(HeaderBackgroundProperty);
		}
		set
		{
			SetValue(HeaderBackgroundProperty, value);
		}
	}

	public Brush HeaderForeground
	{
		get
		{
			return (Brush)GetValue(HeaderForegroundProperty);
		}
		set
		{
			SetValue(HeaderForegroundProperty, value);
		}
	}

	public Thickness HeaderPadding
	{
		get
		{
			return (Thickness)GetValue(HeaderPaddingProperty);
		}
		set
		{
			SetValue(HeaderPaddingProperty, value);
		}
	}

	public string Header
	{
		get
		{
			return (string)GetValue(HeaderProperty);
		}
		set
		{
			SetValue(HeaderProperty, value);
		}
	}

	public bool UseExtended
	{
		get
		{
			return (bool)GetValue(UseExtendedProperty);
		}
		set
		{
			SetValue(UseExtendedProperty, value);
		}
	}

	static ToolTipEx()
	{
		// An unset header background takes whatever default Panel's Background property declares.
		HeaderBackgroundProperty = DependencyProperty.Register(
			"HeaderBackground",
			typeof(Brush),
			typeof(ToolTipEx),
			new FrameworkPropertyMetadata(Panel.BackgroundProperty.DefaultMetadata.DefaultValue));
		// An unset header foreground uses the system control-text brush.
		HeaderForegroundProperty = DependencyProperty.Register(
			"HeaderForeground",
			typeof(Brush),
			typeof(ToolTipEx),
			new FrameworkPropertyMetadata(SystemColors.ControlTextBrush));
		// These three have no metadata, so unset values are a zero Thickness, a null string and
		// false.
		HeaderPaddingProperty = DependencyProperty.Register("HeaderPadding", typeof(Thickness), typeof(ToolTipEx));
		HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(ToolTipEx));
		UseExtendedProperty = DependencyProperty.Register("UseExtended", typeof(bool), typeof(ToolTipEx));
		// Without this override the control would keep ToolTip's default style key and use the
		// plain tooltip style.
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolTipEx),
			new FrameworkPropertyMetadata(typeof(ToolTipEx)));
	}
}
