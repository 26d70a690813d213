/*
 * Builds a Thickness from a four-part parameter separated by spaces, in left, top, right, bottom
 * order. Each part that parses as an integer is used as it is, and any other part takes the bound
 * double value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SmartButtons.Converters
{
    public class ActualWidthToMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var margin = new Thickness();
            // A value that is not a double, including null, counts as 0.
            var actualMargin = (value as double?).GetValueOrDefault();

            var margins = (parameter as string)?.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            // A parameter that is not a string, or does not split into exactly four parts, yields
            // a zero Thickness. Example: with value 120 and parameter "0 x 0 5", Left is 0, Top is
            // 120, Right is 0 and Bottom is 5. A part such as "1.5" also fails int.TryParse, so it
            // takes the value.
            if (margins == null || margins.Length != 4)
            {
                return margin;
            }

            int side;
            if (int.TryParse(margins[0], out side))
            {
                margin.Left = side;
            }
            else
            {
                margin.Left = actualMargin;
            }

            if (int.TryParse(margins[1], out side))
            {
                margin.Top = side;
            }
            else
            {
                margin.Top = actualMargin;
            }

            if (int.TryParse(margins[2], out side))
            {
                margin.Right = side;
            }
            else
            {
                margin.Right = actualMargin;
            }

            if (int.TryParse(margins[3], out side))
            {
                margin.Bottom = side;
            }
            else
            {
                margin.Bottom = actualMargin;
            }

            return margin;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
