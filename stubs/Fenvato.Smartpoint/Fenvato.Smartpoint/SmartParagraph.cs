// Stand-in for the host's terminal-output controls: the paragraph, hyperlink and editable run that
// plug-ins put in the terminal window (plain WPF document elements here).
using System.Windows.Documents;

namespace Fenvato.Smartpoint
{
    public class SmartParagraph : Paragraph
    {
    }

    public class SmartHyperlink : Hyperlink
    {
    }

    public class SmartRunEditable : Run
    {
    }
}
