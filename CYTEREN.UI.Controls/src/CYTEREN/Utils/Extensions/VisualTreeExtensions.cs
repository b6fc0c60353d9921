using System.Windows;
using System.Windows.Media;

namespace CYTEREN.Utils.Extensions;

/// <summary>
/// Finds elements of a type above or below an element in the visual tree.
/// </summary>
public static class VisualTreeExtensions
{
    /// <summary>
    /// The nearest parent, grandparent, … of type <typeparamref name="T" />; the element itself is not
    /// considered. Null when there is none.
    /// </summary>
    public static T? GetVisualAncestor<T>(this DependencyObject element) where T : class
    {
        for (var parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
        {
            if (parent is T ancestor)
                return ancestor;
        }

        return null;
    }

    /// <summary>
    /// The first element of type <typeparamref name="T" /> below the element, depth first in child
    /// order; the element itself is not considered. Null when there is none.
    /// </summary>
    public static T? GetVisualDescendent<T>(this DependencyObject element) where T : class
    {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            var child = VisualTreeHelper.GetChild(element, i);
            if ((child as T ?? child.GetVisualDescendent<T>()) is { } descendent)
                return descendent;
        }

        return null;
    }
}
