// Stand-in for the host's terminal document position: the terminal's rich text box and the blocks it held.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public class PositionedFlowDocument
    {
        public PositionedFlowDocument(RichTextBox richTextBox)
        {
            RichTextBox = richTextBox;
            Blocks = richTextBox.Document.Blocks.ToList();
        }

        public RichTextBox RichTextBox { get; }

        public List<Block> Blocks { get; }
    }
}
