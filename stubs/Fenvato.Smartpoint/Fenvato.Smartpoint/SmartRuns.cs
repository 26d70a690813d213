// Stand-in for the host's terminal text elements: paragraphs and clickable runs of the terminal screen.
using System.Windows.Documents;
using System.Windows.Input;

namespace Fenvato.Smartpoint
{
    public class SmartParagraph : Paragraph
    {
    }

    public class SmartRun : Run
    {
        public ICommand PreviewMouseLeftButtonDownCommand { get; set; }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            PreviewMouseLeftButtonDownCommand?.Execute(this);
        }
    }

    public class SmartRunHyperlink : SmartRun
    {
    }

    public class SmartRunBackLink : SmartRun
    {
    }

    public class SmartRunEditable : SmartRun
    {
    }
}
