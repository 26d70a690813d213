/*
 * Turns the bound TextBoxValidationType into a bool that is false only for Select, and writes
 * Select back whatever the target sends.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SmartButtons.Models;

namespace SmartButtons.Converters
{
    public class ValidationTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a TextBoxValidationType is read as the member whose underlying
            // value is 0.
            var type = (TextBoxValidationType) (value is TextBoxValidationType ? value : 0);
            // True for any type except Select.
            return type != TextBoxValidationType.Select;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return TextBoxValidationType.Select;
        }
    }
}
