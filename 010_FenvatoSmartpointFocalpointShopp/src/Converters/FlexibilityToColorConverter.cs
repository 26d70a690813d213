using System;
using System.Globalization;
using System.Windows.Media;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services;
using Fenvato.TravelData;
namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Converters
{
    /// <summary>
    /// Defines the <see cref="FlexibilityToColorConverter" />.
    /// </summary>
    [System.CLSCompliant(false)]
    public class FlexibilityToColorConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts a binding source to target.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Type of target.</param>
        /// <param name="parameter">parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Color depending of the fare quote flexibility.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Flexibility "1", "2" and "3" each get their own colour; any other value keeps the
            // default dark colour.
            if (value != null && value is AirfareQuote)
            {
                string flexibility = FareQuoteService.Instance.GetOriginalFlexibilityFromFareQuote(value as AirfareQuote);
                var originalFlexibilityColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#2C2A29");
                switch (flexibility)
                {
                    case "1":
                        originalFlexibilityColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#00A3AD");
                        break;
                    case "2":
                        originalFlexibilityColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#78BE20");
                        break;
                    case "3":
                        originalFlexibilityColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#046A38");
                        break;
                }

                return originalFlexibilityColor;
            }

            // For a value that is not a quote, DoNothing leaves the target's current brush in
            // place.
            return System.Windows.Data.Binding.DoNothing;
        }

        /// <summary>
        /// Converts a binding target to source.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Type of target.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Source object.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
