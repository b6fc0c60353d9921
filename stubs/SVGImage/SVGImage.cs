// Stand-in for the SVGImage package's SVGImage control (not served here; an SVG renderer is not rebuilt):
// it holds the image's address and takes the size it is given, and draws nothing.
using System.Windows;

namespace SVGImage.SVG;

/// <summary>
/// An element that would show the SVG drawing at <see cref="UriSource" />.
/// </summary>
public class SVGImage : FrameworkElement
{
    public static readonly DependencyProperty UriSourceProperty = DependencyProperty.Register(
        nameof(UriSource), typeof(Uri), typeof(SVGImage),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public Uri? UriSource
    {
        get => (Uri?)GetValue(UriSourceProperty);
        set => SetValue(UriSourceProperty, value);
    }
}
