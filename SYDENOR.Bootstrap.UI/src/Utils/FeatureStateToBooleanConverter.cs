/*
 * Maps a feature's install state to a checkbox-style boolean and back. Only Local converts to
 * true. On the way back, true gives Local, false gives Absent, and a non-boolean gives Unknown.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace SYDENOR.Bootstrap.UI.Utils;

[ValueConversion(typeof(FeatureState), typeof(bool))]
public class FeatureStateToBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is FeatureState && (FeatureState)value == FeatureState.Local;
    }
        
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool)
        {
            return (bool)value ? FeatureState.Local : FeatureState.Absent;
        }

        return FeatureState.Unknown;
    }
}
