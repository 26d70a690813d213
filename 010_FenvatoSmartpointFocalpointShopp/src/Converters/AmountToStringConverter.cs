using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Interfaces;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Converters
{
    /// <summary>
    /// Defines the <see cref="AmountToStringConverter" />.
    /// </summary>
    [System.CLSCompliant(false)]
    public class AmountToStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts a binding source to target.
        /// </summary>
        /// <param name="values">values.</param>
        /// <param name="targetType">Type of target.</param>
        /// <param name="parameter">parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>String with the amount in the currency specification.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;

            // Needs exactly two bound values, the amount as double and the decimal places as int;
            // anything else gives an empty string.
            if (values != null && values.Length == 2 && values[0] is double && values[1] is int)
            {
                double shopOptionValue = (double)values[0];
                int decimalPlaces = (int)values[1];

                if (parameter != null && parameter is string && !string.IsNullOrWhiteSpace(parameter.ToString()))
                {
                    // A non-blank string parameter is shown instead of the amount when the amount
                    // is exactly zero.
                    result = shopOptionValue != 0 ? shopOptionValue.ToCurrencyFormat(decimalPlaces) : parameter.ToString();
                }
                else
                {
                    result = shopOptionValue.ToCurrencyFormat(decimalPlaces);
                }
            }

            return result;
        }


        /// <summary>
        /// Converts a binding target to source.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetTypes">Target types.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Source Object.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
