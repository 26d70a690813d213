/*
 * Splits each string into digit and non-digit runs and compares them pair by pair, digit pairs by
 * value and others ordinally ignoring case; the first unequal pair decides, else fewer runs sorts
 * first.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Orders strings with their numbers by value ("A2" before "A10"), the rest ignoring case.
    /// </summary>
    public class NaturalStringComparer : IComparer<string>
    {
        private static readonly Regex Parts = new Regex(@"\d+|\D+");

        public int Compare(string x, string y)
        {
            if (x == null || y == null)
            {
                return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
            }
            MatchCollection xParts = Parts.Matches(x), yParts = Parts.Matches(y);
            for (int i = 0; i < Math.Min(xParts.Count, yParts.Count); i++)
            {
                string a = xParts[i].Value, b = yParts[i].Value;
                // Leading zeros are trimmed, so "07" and "7" tie and the next run decides.
                int result = char.IsDigit(a[0]) && char.IsDigit(b[0])
                    ? CompareNumbers(a.TrimStart('0'), b.TrimStart('0'))
                    : string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
                if (result != 0)
                {
                    return result;
                }
            }
            return xParts.Count.CompareTo(yParts.Count);
        }

        /// <summary>
        /// With no leading zeros the longer run is the bigger number: "9" before "10".
        /// </summary>
        private static int CompareNumbers(string a, string b) => a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b);
    }
}
