/*
 * Converts a boolean to a WPF Visibility in reverse, so true hides the element and false or a
 * non-boolean value shows it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CYTEREN.Updater.UI.Converters
{
    public sealed class InverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object parameter, CultureInfo culture)
        {
            var boolValue = (value as bool?) == true;

            // A null or unparsable parameter leaves returnHidden false, so hiding falls back to
            // Collapsed rather than Hidden.
            bool.TryParse((string)parameter, out var returnHidden);

            if (boolValue)
            {
                return returnHidden ? Visibility.Hidden : Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value other than Visible, including null, converts back to true.
            return (value as Visibility?) != Visibility.Visible;
        }
    }
}
