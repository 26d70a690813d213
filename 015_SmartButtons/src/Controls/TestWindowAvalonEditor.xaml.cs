using System.Windows;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for TestWindowAvalonEditor.xaml
    /// </summary>
    public partial class TestWindowAvalonEditor : Window
    {
        public TestWindowAvalonEditor()
        {
            // Loads the paired XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
