// Stand-in for the host's attached properties of terminal documents (the text that the terminal highlights)
// and its amount format.
using System.Globalization;
using System.Windows;
using System.Windows.Documents;

namespace Fenvato.Smartpoint.Common
{
    public static class SmartpointAttachProperties
    {
        public static readonly DependencyProperty HighLigthedRegexProperty =
            DependencyProperty.RegisterAttached("HighLigthedRegex", typeof(string), typeof(SmartpointAttachProperties));

        public static void SetHighLigthedRegex(FlowDocument document, string regex) => document.SetValue(HighLigthedRegexProperty, regex);
    }

    public static class AmountExtensions
    {
        /// <summary>The amount with group separators and the given decimals (1234.5, 2: "1,234.50").</summary>
        public static string ToCurrencyFormat(this double amount, int decimalPlaces) => amount.ToString("N" + decimalPlaces, CultureInfo.InvariantCulture);
    }
}
