using System.Windows;
using System.Windows.Controls;

namespace SmartButtons.View
{
    /// <summary>
    /// Interaction logic for ImportScriptView.xaml
    /// </summary>
    public partial class ImportScriptView : UserControl
    {
        public ImportScriptView()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
