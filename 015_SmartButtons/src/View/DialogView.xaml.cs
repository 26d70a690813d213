using System.Windows.Controls;

namespace SmartButtons.View
{
    /// <summary>
    /// The window content of a script's question form: the form (in MainSv), its validation messages and the
    /// submit and cancel buttons. DataContext is the DialogWindowProcessor.
    /// </summary>
    public partial class DialogView : UserControl
    {
        public DialogView()
        {
            InitializeComponent();
        }
    }
}
