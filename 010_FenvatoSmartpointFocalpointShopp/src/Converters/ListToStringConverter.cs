using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Collections.Generic;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Interfaces;
namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Converters
{
    /// <summary>
    /// Defines the <see cref="ListToStringConverter" />.
    /// </summary>
    [System.CLSCompliant(false)]
    public class ListToStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts a binding source to target.
        /// </summary>
        /// <param name="value">IEnumerable of strings.</param>
        /// <param name="targetType">Type of target.</param>
        /// <param name="parameter">parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>String with all the enumerable concatenate.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a List<string> is joined; other enumerables and empty lists give an empty
            // string.
            if (value != null && value is List<string> && (value as List<string>).Any())
            {
                // One item per line using the platform newline, for example ["A","B"] gives
                // "A\r\nB" on Windows.
                return string.Join(Environment.NewLine, (List<string>)value);
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts a binding target to source.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Type of target.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Source Object.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
