/*
 * Multiplies a bound number by the parameter going to the target and divides by it coming back,
 * parsing both from text with the binding culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SmartButtons.Converters
{
    public class ScalarValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var doubleValue = double.Parse(value.ToString(), culture);
            if (parameter != null)
            {
                // Example: value 10 with parameter "0.5" gives 5, and ConvertBack of 5 gives 10.
                // With no parameter, the value passes through as a double.
                doubleValue *= double.Parse(parameter.ToString(), culture);
            }

            return doubleValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var doubleValue = double.Parse(value.ToString(), culture);
            if (parameter != null)
            {
                doubleValue /= double.Parse(parameter.ToString(), culture);
            }

            return doubleValue;
        }
    }
}
