using System.Windows;
using System.Windows.Controls;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for ShareKeyPanel.xaml
    /// </summary>
    public partial class ShareKeyPanel : UserControl
    {
        public ShareKeyPanel()
        {
            // Builds the visual tree defined in the matching XAML file.
            InitializeComponent();
        }
    }
}
