// Stand-in for the host's terminal screen box: a rich text box whose text is the terminal control's screen lines.
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using Fenvato.Smartpoint.Common;

namespace Fenvato.Smartpoint.Controls
{
    public class SmartRichTextBox : RichTextBox
    {
        private readonly TEControl teControl;

        public SmartRichTextBox(TEControl teControl)
        {
            this.teControl = teControl;
            Document = new FlowDocument(new Paragraph(new Run(string.Join(Environment.NewLine, teControl.ScreenLines))));
        }

        public new void AppendText(string text)
        {
            base.AppendText(text);
            if (teControl.ScreenLines.Count == 0) teControl.ScreenLines.Add(text);
            else teControl.ScreenLines[teControl.ScreenLines.Count - 1] += text;
        }
    }
}
