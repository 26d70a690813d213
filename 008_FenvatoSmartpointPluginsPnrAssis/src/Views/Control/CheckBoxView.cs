using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Control
{
    /// <summary>
    /// Interaction logic for CheckBox.xaml
    /// </summary>
    public partial class CheckBox : UserControl
    {
        /// <summary>
        /// Wraps a single platform check box named CheckBoxControl.
        /// </summary>
        public CheckBox()
        {
            InitializeComponent();
        }
    }
}
