// Stand-in for the Hotel Retail library's entry patterns: HOA searches (an optional /S<n> names the booking's
// segment the stay belongs to), HOC searches, and HOA entries that are no search (HOA*..., HOA<line>).
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Fenvato.Core.Helpers
{
    public static class CommandRegularExpressions
    {
        public static Regex SupportedHoaSearchCommand { get; } = new Regex(@"^(?<main>HOA.*?)(?:/S(?<segment>\d+))?$", RegexOptions.IgnoreCase);

        public static Regex CommandHocSearch { get; } = new Regex(@"^HOC\S+$", RegexOptions.IgnoreCase);

        public static IReadOnlyList<Regex> NotSupportedHoaCommands { get; } = new[]
        {
            new Regex(@"^HOA\*", RegexOptions.IgnoreCase),
            new Regex(@"^HOA\d+$", RegexOptions.IgnoreCase)
        };
    }
}
