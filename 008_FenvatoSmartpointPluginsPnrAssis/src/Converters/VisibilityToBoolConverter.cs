/*
 * Maps true to Visible and false to Collapsed, and back again, where only Visible reads as true
 * and both Hidden and Collapsed give false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Converters
{
    internal sealed class VisibilityToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = (Visibility)value;

            return Visibility.Visible.Equals(visibility);
        }
    }
}
