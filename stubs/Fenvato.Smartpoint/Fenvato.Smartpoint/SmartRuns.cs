// Stand-in for the host's terminal text elements: paragraphs, hyperlinks and clickable runs of the terminal screen.
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace Fenvato.Smartpoint
{
    public class SmartParagraph : Paragraph
    {
    }

    public class SmartHyperlink : Hyperlink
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

    /// <summary>A run the agent clicks to run its command.</summary>
    public class SmartRunHyperlink : SmartRun
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(SmartRunHyperlink));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            Command?.Execute(this);
        }
    }

    public class SmartRunBackLink : SmartRun
    {
    }

    public class SmartRunEditable : SmartRun
    {
    }
}
