using System.Windows.Controls;

namespace SmartButtons.View
{
    /// <summary>
    /// Interaction logic for ToggleButtonView.xaml
    /// </summary>
    public partial class ToggleButtonView : UserControl
    {
        public ToggleButtonView()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
