/*
 * Produces the caption text shown before a validation value field, based on the bound
 * TextBoxValidationType.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SmartButtons.Models;

namespace SmartButtons.Converters
{
    public class ValidationTypeLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only RegularExpression is labelled "Regular expression:"; every other type reads
            // "Value:".
            var type = (TextBoxValidationType) (value is TextBoxValidationType ? value : 0);

            var label = "Value";
            if (type == TextBoxValidationType.RegularExpression)
            {
                label = "Regular expression";
            }

            return label + ":";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack ignores the incoming text, so any write-back sets the source to Select.
            return TextBoxValidationType.Select;
        }
    }
}
