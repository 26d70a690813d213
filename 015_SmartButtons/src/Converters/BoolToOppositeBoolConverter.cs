/*
 * Negates a boolean in both binding directions and keeps null as null when the target is a
 * nullable boolean. The branch is chosen by targetType, not by the runtime type of the value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SmartButtons.Converters
{
    public class BoolToOppositeBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null passes through only in this nullable branch; in the bool branch below, unboxing
            // a null value throws.
            if (targetType == typeof(bool?))
            {
                var booleanNullable = (bool?)value;
                return booleanNullable == null
                    ? new bool?()
                    : !booleanNullable.GetValueOrDefault();
            }
            if (targetType == typeof(bool))
                return !(bool)value;
            // Any other target type, such as object or Visibility, gets an exception instead of a
            // result.
            throw new InvalidOperationException("The target must be a boolean");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(bool?))
            {
                var booleanNullable = (bool?)value;
                return booleanNullable == null
                    ? new bool?()
                    : !booleanNullable.GetValueOrDefault();
            }
            if (targetType == typeof(bool))
                return !(bool)value;
            throw new InvalidOperationException("The target must be a boolean or nullable boolean");
        }
    }
}
