/*
 * Picks the item template for a package feature according to whether that feature may be left
 * absent. Items that are not PackageFeature objects go to the base selector, which chooses the
 * template in the default way.
 */
using System.Windows;
using System.Windows.Controls;
using SYDENOR.Bootstrap.UI.Models;

namespace SYDENOR.Bootstrap.UI.Utils;

public class PackageFeatureTemplateSelector : DataTemplateSelector
{
    public DataTemplate AbsentAllowedDataTemplate { get; set; }
    public DataTemplate AbsentDisallowedDataTemplate { get; set; }
        
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is PackageFeature feature)
        {
            if (!feature.IsAbsentAllowed)
            {
                return AbsentDisallowedDataTemplate;
            }
            return AbsentAllowedDataTemplate;
        }
        
        return base.SelectTemplate(item, container);
    }
}
