// Stand-in for the host library's date extensions: dates in the reservation systems' formats (12MAY, 12MAY24).
using System;
using System.Globalization;

namespace Fenvato.Smartpoint.CommonLibrary.ExtensionMethods
{
    public static class DateTimeExtensions
    {
        public static string ToDDMMMFormatString(this DateTime date) => date.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpperInvariant();

        public static string ToDDMMMYYFormatString(this DateTime date) => date.ToString("ddMMMyy", CultureInfo.InvariantCulture).ToUpperInvariant();
    }
}
