using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views
{
    /// <summary>
    /// Interaction logic for TextBoxView.xaml
    /// </summary>
    public partial class TextBoxView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout, which is an empty grid.
        /// </summary>
        public TextBoxView()
        {
            InitializeComponent();
        }
    }
}
