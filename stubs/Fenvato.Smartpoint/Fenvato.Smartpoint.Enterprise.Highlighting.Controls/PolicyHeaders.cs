// Stand-in for the host's policy header row of a result screen: an indent and the column titles of the
// client, agency and traveller indicators.
using System.Windows.Documents;

namespace Fenvato.Smartpoint.Enterprise.Highlighting.Controls
{
    public class PolicyHeaders : Span
    {
        public PolicyHeaders()
        {
            Inlines.Add(LineIndent);
            Inlines.Add(new Run("C A T"));
        }

        public Run LineIndent { get; } = new Run();
    }
}
