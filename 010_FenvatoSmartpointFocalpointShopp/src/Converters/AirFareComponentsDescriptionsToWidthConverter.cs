/*
 * Computes a column width for a fare-family label. It finds the component's position in its
 * quote's first fare, gathers the upper-cased fare family at that same position across all quotes,
 * measures the longest one in the bound font and adds padding. An optional integer converter
 * parameter caps the result. When the inputs don't match the expected shape, it returns NaN, which
 * WPF layout treats as automatic sizing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using  System.Windows.Media;
using System.Windows.Media.TextFormatting;
using Fenvato.TravelData;
namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Converters
{
    /// <summary>
    /// Defines the <see cref="AirFareComponentsDescriptionsToWidthConverter" />.
    /// </summary>
    [System.CLSCompliant(false)]
    public class AirFareComponentsDescriptionsToWidthConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts a binding source to target.
        /// </summary>
        /// <param name="values">values.</param>
        /// <param name="targetType">Type of target.</param>
        /// <param name="parameter">parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Width to be assigned to the column .</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // NaN is the result whenever the five inputs don't match or the component isn't found
            // in its quote's first fare.
            double minWidth = double.NaN;

            // The multi-binding must supply, in this order: the component, its owning quote, all
            // quotes, a font family, and the font size as a boxed double. A boxed int in the last
            // slot fails this check.
            if (values != null && values[0] != null && values[0] is AirfareComponent && values[1] != null && values[1] is AirfareQuote && values[2] != null && values[2] is List<AirfareQuote> && values[3] != null && values[3] is FontFamily && values[4] != null && values[4] is double)
            {
                AirfareComponent component = values[0] as AirfareComponent;
                AirfareQuote value = values[1] as AirfareQuote;
                List<AirfareQuote> airfares = values[2] as List<AirfareQuote>;
                FontFamily fontFamily = values[3] as FontFamily;
                double fontSize = (double)values[4];

                if (value != null && value.Fares != null && value.Fares.First() != null && value.Fares.First().FareComponents != null)
                {
                    // This index is the column position. The same position is then read from every
                    // quote so that all quotes line up in one column.
                    int index = value.Fares.First().FareComponents.IndexOf(component);

                    if (index > -1)
                    {
                        // Quotes with fewer than index+1 components in their first fare are
                        // skipped.
                        var text = airfares.Where(af => af.Fares.First().FareComponents.Count() > index).Select(af => af.Fares.First().FareComponents.ElementAt(index).FareInfo.FareFamily.ToUpper());
                        // For now minWidth holds a character count. For example, families "FLEX"
                        // and "LIGHT" give 5.
                        minWidth = text.Max(d => d.Length);
                        // When names tie on length, the one from the earliest quote is measured.
                        string longestFamilyName = text.First(d => d.Length == minWidth);
                        // Without a font source, the character count from above stays as the
                        // result.
                        if (fontFamily != null && fontFamily.Source != null)
                        {
                            var ty = new Typeface(fontFamily.Source);
                            // Measures the rendered width of the longest name, using the current
                            // UI culture and the bound font size.
                            var ft = new FormattedText(longestFamilyName, System.Globalization.CultureInfo.CurrentCulture,
                                System.Windows.FlowDirection.LeftToRight,
                                ty,
                                fontSize, System.Windows.Media.Brushes.Black);

                            // Ten units of padding are added. For example, a measured 42.3 becomes
                            // 52.3.
                            minWidth = ft.WidthIncludingTrailingWhitespace + 10;
                        }
                    }
                }

                if (parameter != null)
                {
                    int limitTop = 0;
                    // The parameter can only lower the width, and a non-integer parameter is
                    // ignored. For example, a parameter of "120" turns 152.3 into 120, but leaves
                    // 80 unchanged.
                    if (int.TryParse(parameter.ToString(), out limitTop) &&
                        minWidth > limitTop)
                    {
                        minWidth = limitTop;
                    }
                }
            }

            return minWidth;
        }

        /// <summary>
        /// Converts a binding target to source.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetTypes">Target types.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Source object and Width of the column.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only source-to-target conversion is supported.
            throw new NotImplementedException();
        }
    }
}
