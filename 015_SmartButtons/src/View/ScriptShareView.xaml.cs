using System.Windows.Controls;

namespace SmartButtons.View
{
    /// <summary>
    /// Interaction logic for ScriptShareView.xaml
    /// </summary>
    public partial class ScriptShareView : UserControl
    {
        public ScriptShareView()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
