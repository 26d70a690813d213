/*
 * Chooses a Visibility for a TriggerType according to the named parameter the binding passes, so
 * one converter can serve several parts of a view. An unknown or missing parameter shows the
 * element only for TerminalCommand.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SmartButtons.Models;

namespace SmartButtons.Converters
{
    public class TriggerTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty string collapses the element. Any other value that is not a TriggerType is
            // treated as the enum member whose underlying value is 0.
            if (value is string && string.IsNullOrEmpty(value.ToString()))
            {
                return Visibility.Collapsed;
            }
            var type = (TriggerType) (value is TriggerType ? value : 0);

            if (Equals(parameter, "EndTransactionType"))
            {
                return type == TriggerType.EndTransaction ? Visibility.Visible : Visibility.Collapsed;
            }

            if (Equals(parameter, "OnLoaded"))
            {
                // Select counts as no trigger chosen and is hidden alongside OnSbLoaded.
                return type == TriggerType.OnSbLoaded || type == TriggerType.Select ? Visibility.Collapsed : Visibility.Visible;
            }

            // Hides the same two types as "OnLoaded", and also OpenBookingFile and
            // TerminalResponse.
            if (Equals(parameter, "OnLoadedAndBfOpened"))
            {
	            return type == TriggerType.OnSbLoaded || type == TriggerType.OpenBookingFile || type == TriggerType.Select || type == TriggerType.TerminalResponse
		            ? Visibility.Collapsed
		            : Visibility.Visible;
            }

            // Shows the element for both terminal trigger types, unlike the default below, which
            // shows it only for TerminalCommand.
            if (Equals(parameter, "MatchTypeAndInput"))
            {
				return type == TriggerType.TerminalCommand || type == TriggerType.TerminalResponse
				  ? Visibility.Visible
				  : Visibility.Collapsed;
			}
			return type == TriggerType.TerminalCommand ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
