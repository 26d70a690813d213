// Stand-in for the host's terminal text box (a rich text box).
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Controls
{
    public class SmartRichTextBox : RichTextBox
    {
    }
}
