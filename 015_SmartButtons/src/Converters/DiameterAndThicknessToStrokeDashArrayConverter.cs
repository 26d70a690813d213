/*
 * Computes a stroke dash pattern that draws three quarters of a circle's circumference and leaves
 * a one-quarter gap. The lengths are divided by the thickness because WPF dash lengths are
 * multiples of the stroke thickness.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace SmartButtons.Converters
{
    public class DiameterAndThicknessToStrokeDashArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two values, or text that won't parse, gives a single zero entry. Example:
            // diameter 40 and thickness 4 give an arc of 125.66, a fill of 94.25 and a gap of
            // 31.42, so the result is 23.56, 7.85.
            if (values.Length < 2 ||
                !double.TryParse(values[0].ToString(), out var diameter) ||
                !double.TryParse(values[1].ToString(), out var thickness))
            {
                return new DoubleCollection(new double[1]);
            }

            var arc = Math.PI * diameter;
            var fill = arc * 0.75;
            var gap = arc - fill;

            return new DoubleCollection(new[] {fill / thickness, gap / thickness});
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
