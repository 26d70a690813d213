/*
 * Two WPF value converters. One picks a visibility from the selected ComboBoxItem and the
 * converter parameter; the other wraps non-empty text in parentheses.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SmartButtons.Converters
{
    public class TextToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var visibile = Visibility.Visible;
            // The recognized parameters are "1G" and "1P", each showing the target only when the
            // item's content equals one fixed label. Any other parameter, or a value that is not a
            // ComboBoxItem with content, leaves the target Visible.
            var param = (string) parameter;

            if (value != null)
            {
                var item = value as ComboBoxItem;
                if (item != null && item.Content != null)
                {
                    var content = item.Content.ToString();

                    if (param.Equals("1G"))
                    {
                        visibile = content != null && content.Equals("Galileo") ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else if (param.Equals("1P"))
                    {
                        visibile = content != null && content.Equals("Worldspan") ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
            else
            {
                // Only a null value collapses the target without looking at the parameter.
                visibile = Visibility.Collapsed;
            }

            return visibile;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the value unchanged; no visibility is mapped back to an item.
            return value;
        }
    }

    public class BracketsWrapperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-string values and empty strings give "", while "abc" becomes "(abc)".
            if (value is string)
            {
                if(!string.IsNullOrEmpty(value as string))
                    return "(" + value + ")";
                else
                    return "";
            }
            else
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
