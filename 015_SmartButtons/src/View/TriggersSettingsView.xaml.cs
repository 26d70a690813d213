using System.Windows.Controls;

namespace SmartButtons.View
{
    /// <summary>
    /// Interaction logic for TriggersSettingsView.xaml
    /// </summary>
    public partial class TriggersSettingsView : UserControl
    {
        public TriggersSettingsView()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
