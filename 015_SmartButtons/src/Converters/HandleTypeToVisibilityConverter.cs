/*
 * Maps a HandleActionType to a Visibility. By default only HandleConditionally is shown, and the
 * "ignoreCancelRequest" parameter also shows HandleAlways.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SmartButtons.Models;

namespace SmartButtons.Converters
{
    public class HandleTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty string collapses the element before any enum handling.
            if (value is string && string.IsNullOrEmpty(value.ToString()))
            {
                return Visibility.Collapsed;
            }

            // A value that is not a HandleActionType is treated as the enum member whose
            // underlying value is 0.
            var action = (HandleActionType)(value is HandleActionType ? value : 0);

            var isConditional = action == HandleActionType.HandleConditionally;
            var visibility = isConditional ? Visibility.Visible : Visibility.Collapsed;

            if (parameter != null && parameter.Equals("ignoreCancelRequest") && action == HandleActionType.HandleAlways)
            {
                visibility = Visibility.Visible;
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
