using System.Windows.Controls;

namespace SmartButtons.View
{
    /// <summary>
    /// Interaction logic for NewVersionAlert.xaml
    /// </summary>
    public partial class NewVersionAlert : UserControl
    {
        public NewVersionAlert()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
