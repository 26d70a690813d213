// Stand-in for the host's separator line of the terminal document (as wide as the terminal when asked).
using System.Windows.Documents;

namespace Fenvato.Smartpoint.Controls
{
    public class SeparatorLine : Run
    {
        public bool UseCurrentTEControlWidth { get; set; }
    }
}
