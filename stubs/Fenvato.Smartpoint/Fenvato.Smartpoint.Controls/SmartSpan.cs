// Stand-in for the host's terminal spans: a span of the terminal document and the marker where result lines begin.
using System.Windows.Documents;

namespace Fenvato.Smartpoint.Controls
{
    public class SmartSpan : Span
    {
    }

    public class InlineIterator : Span
    {
    }
}
