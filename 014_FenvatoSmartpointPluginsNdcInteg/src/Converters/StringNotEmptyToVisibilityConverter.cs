/*
 * One-way WPF converter that shows an element only when the bound value is a string with at least
 * one non-whitespace character; null, non-string and blank values all give Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Converters
{
    internal class StringNotEmptyToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = value as string;
            return string.IsNullOrWhiteSpace(str) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
