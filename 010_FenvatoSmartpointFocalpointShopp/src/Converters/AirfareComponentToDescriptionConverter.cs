/*
 * Produces a text label for one fare component, chosen by a string converter parameter. "F"
 * returns the description of the quote's flexibility. "C" returns the class-of-service description
 * for the component's origin-destination, but only when that flexibility is a number below 4. Any
 * other parameter or input shape yields an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Models;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Converters
{
    /// <summary>
    /// Defines the <see cref="AirfareComponentToDescriptionConverter" />.
    /// </summary>
    [System.CLSCompliant(false)]
    public class AirfareComponentToDescriptionConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts a binding source to target.
        /// </summary>
        /// <param name="values">values.</param>
        /// <param name="targetType">Type of target.</param>
        /// <param name="parameter">parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Description to the fare quote component.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string description = string.Empty;

            // Expects the component and its owning quote as values, and the label kind as a string
            // parameter.
            if (values != null && values[0] != null && values[0] is AirfareComponent && values[1] != null && values[1] is AirfareQuote && parameter != null && parameter is string)
            {
                AirfareComponent component = values[0] as AirfareComponent;
                AirfareQuote value = values[1] as AirfareQuote;
                string flexibility = string.Empty;
                string type = parameter as string;

                if (type != null && component != null && component.FareInfo != null)
                {
                    // Flexibility is read from the whole quote, not from the component, so every
                    // component of one quote gets the same "F" label.
                    flexibility = FareQuoteService.Instance.GetOriginalFlexibilityFromFareQuote(value);
                    // The comparison ignores case, so "f" and "F" both select the flexibility
                    // label.
                    if (type.Equals("F", StringComparison.InvariantCultureIgnoreCase))
                    {
                        description = FareQuoteService.Instance.GetFlexibilityDescription(flexibility);
                    }
                    else if (value != null && value.Fares != null && type.Equals("C", StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrWhiteSpace(flexibility) && System.Convert.ToInt32(flexibility) < 4)
                    {
                        // The component's position in the first fare is reused to index
                        // OriginDestinations, so the two lists must be in the same order.
                        int index = value.Fares.First().FareComponents.IndexOf(component);

                        // Takes the class of service of the first segment across that
                        // origin-destination's solutions. A null class is passed to the service as
                        // is.
                        ClassOfService? classOfService = value.OriginDestinations[index].Solutions.SelectMany(y => y.Segments).First().ClassOfService;

                        description = FareQuoteService.Instance.GetClassOfServiceDescription(classOfService);
                    }
                }
            }

            // The result is empty when the parameter is neither "F" nor "C", when the flexibility
            // is blank or 4 and above, or when the inputs don't match.
            return description;
        }

        /// <summary>
        /// Converts a binding target to source.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetTypes">Target types.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Source object and description of the fare quote component.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only source-to-target conversion is supported.
            throw new NotImplementedException();
        }
    }
}
