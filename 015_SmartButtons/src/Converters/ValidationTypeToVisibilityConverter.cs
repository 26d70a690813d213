/*
 * Decides whether validation input fields are shown for a TextBoxValidationType. The four length
 * and number-limit types form the numeric group, and the parameter picks which group is visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SmartButtons.Models;

namespace SmartButtons.Converters
{
    public class ValidationTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = (TextBoxValidationType) (value is TextBoxValidationType ? value : 0);

            var isNumeric = type == TextBoxValidationType.MaxLength ||
                            type == TextBoxValidationType.MinLength ||
                            type == TextBoxValidationType.MaxNumberValue ||
                            type == TextBoxValidationType.MinNumberValue;

			// With "numeric", only the numeric types show. With "checkValue", every type shows
			// except the four character-class and required checks. Any other or missing parameter
			// shows every type except the numeric ones.
			if (parameter != null)
            {
				if (parameter.Equals("numeric"))
				{
					return isNumeric ? Visibility.Visible : Visibility.Collapsed;
				}

				if (parameter.Equals("checkValue"))
                {
					return type == TextBoxValidationType.AlphaNumericOnly || type == TextBoxValidationType.AlphabeticalOnly || type == TextBoxValidationType.NumericOnly || type == TextBoxValidationType.Require
						? Visibility.Collapsed : Visibility.Visible;
                }
			}

            return isNumeric ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A write-back always sets the source to Select.
            return TextBoxValidationType.Select;
        }
    }
}
