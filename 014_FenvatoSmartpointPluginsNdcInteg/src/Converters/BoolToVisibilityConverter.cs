/*
 * WPF converter that maps a bool to Visible or Collapsed, and flips the result when the converter
 * parameter's text is "Invert" in any letter case; converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Converters
{
    internal class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isVisible = false;
            // A null or non-bool value counts as false, so it gives Collapsed, or Visible when
            // inverted.
            if (value is bool) isVisible = (bool)value;

            bool shouldInvert = parameter != null && string.Equals(parameter.ToString(), "Invert", StringComparison.OrdinalIgnoreCase);

            if (shouldInvert)
                isVisible = !isVisible;

            return isVisible ? Visibility.Visible : Visibility.Collapsed;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
