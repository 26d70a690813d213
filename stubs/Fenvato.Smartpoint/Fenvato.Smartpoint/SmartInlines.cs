// Stand-in for the host's terminal text elements: runs, hyperlinks and paragraphs of the terminal document.
using System.Windows.Documents;

namespace Fenvato.Smartpoint
{
    public class SmartRun : Run
    {
    }

    public class SmartHyperlink : Hyperlink
    {
    }

    public class SmartRunHyperlink : Hyperlink
    {
    }

    public class SmartParagraph : Paragraph
    {
    }
}
