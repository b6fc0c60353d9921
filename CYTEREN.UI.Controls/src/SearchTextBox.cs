/*
 * Extends WatermarkTextBox with an optional RightIconUri and a clear action: a left click on the
 * template part PART_ClearText empties Text. The handler is attached after each template
 * application and removed by Dispose through UnInitialize. Both look up the same part, so a
 * template without it simply has no clear action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CYTEREN.UI.Controls;

public class SearchTextBox : WatermarkTextBox, IDisposable
{
    public static readonly DependencyProperty RightIconUriProperty = DependencyProperty.Register(
        name: nameof(RightIconUri),
        propertyType: typeof(Uri),
        ownerType: typeof(SearchTextBox),
        typeMetadata: new PropertyMetadata(
            propertyChangedCallback: null));

    public Uri RightIconUri
    {
        get => (Uri)GetValue(RightIconUriProperty);
        set => SetValue(RightIconUriProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        Initialize();
    }

    /// <summary>
    /// Virtual so derived boxes can change what clearing does; Initialize attaches the overriding
    /// method.
    /// </summary>
    protected virtual void OnClearTextPressed(object sender, MouseButtonEventArgs e)
    {
        Text = string.Empty;
    }

    private void Initialize()
    {
        if (GetTemplateChild("PART_ClearText") is UIElement clearText)
        {
            clearText.MouseLeftButtonDown += OnClearTextPressed;
        }
    }

    protected virtual void UnInitialize()
    {
        if (GetTemplateChild("PART_ClearText") is UIElement clearText)
        {
            clearText.MouseLeftButtonDown -= OnClearTextPressed;
        }
    }

    private void ReleaseUnmanagedResources()
    {
        UnInitialize();
    }

    public void Dispose()
    {
        ReleaseUnmanagedResources();
        GC.SuppressFinalize(this);
    }
}
