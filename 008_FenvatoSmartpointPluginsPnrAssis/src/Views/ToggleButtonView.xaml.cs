/*
 * Code-behind that only loads the toggle's markup compiled from its XAML file.
 */
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views
{
    public partial class ToggleButtonView : UserControl
    {
        public ToggleButtonView()
        {
            this.InitializeComponent();
        }
    }
}
