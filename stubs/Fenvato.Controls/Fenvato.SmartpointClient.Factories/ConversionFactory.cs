// Stand-in for the Hotel Retail library's conversion of hotel entries to searches. It reads
// HOA|HOC [check-in ddMMM] place [/modifier]...; the modifiers it converts are N<nights>, R<rooms>, A<adults>
// and PC-<postal code>. An entry without a place is no search.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Fenvato.CrypticConverter;
using Fenvato.SmartpointClient.Factories.Interfaces;

namespace Fenvato.SmartpointClient.Factories
{
    public class ConversionFactory : IConversionFactory
    {
        private static readonly Regex Entry = new Regex(@"^HO[AC](?<date>\d{1,2}[A-Z]{3})?(?<place>[A-Z][A-Z0-9]{2,})?(?<modifiers>(/[^/]*)*)$", RegexOptions.IgnoreCase);
        private static readonly Regex Modifier = new Regex(@"^([NRA]\d{1,2}|PC-[A-Z0-9]+)$", RegexOptions.IgnoreCase);

        public bool ValidateTerminalCommand(string command)
        {
            var match = Entry.Match(command ?? string.Empty);
            if (!match.Success || !match.Groups["place"].Success)
            {
                return false;
            }

            string date = match.Groups["date"].Value;
            if (date.Length > 0 && !DateTime.TryParseExact(date, new[] { "dMMM", "ddMMM" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            {
                throw new InvalidCrypticEntryException($"INVALID CHECK-IN DATE {date}");
            }

            string unsupported = match.Groups["modifiers"].Value.Split('/').Skip(1).FirstOrDefault(m => !Modifier.IsMatch(m));
            if (unsupported != null)
            {
                throw new UnsupportedCrypticEntryException($"MODIFIER {unsupported} NOT SUPPORTED IN HOTEL RETAIL");
            }
            return true;
        }
    }
}
