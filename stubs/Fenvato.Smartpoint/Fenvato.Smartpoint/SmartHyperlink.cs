// Stand-in for the host's terminal hyperlink.
using System.Windows.Documents;

namespace Fenvato.Smartpoint
{
    public class SmartHyperlink : Hyperlink
    {
    }
}
