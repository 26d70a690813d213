// Stand-in for the Hotel Retail library's entry clean-up: a postal code typed with spaces (/PC-SW1A 1AA)
// is joined into one word.
using System.Text.RegularExpressions;

namespace Fenvato.Core.Helpers
{
    public static class TerminalEntryHelper
    {
        private static readonly Regex PostalCode = new Regex(@"(?<=/PC-)[A-Z0-9 ]+?(?=\s*(/|$))", RegexOptions.IgnoreCase);

        public static string UpdatePostalCode(string terminalEntry) =>
            terminalEntry == null ? null : PostalCode.Replace(terminalEntry, m => m.Value.Replace(" ", string.Empty));
    }
}
