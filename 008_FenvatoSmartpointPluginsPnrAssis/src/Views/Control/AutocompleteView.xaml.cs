/*
 * Code-behind that only loads the control's markup compiled from its XAML file.
 */
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Control
{
    public partial class AutocompleteView : UserControl
    {
        public AutocompleteView()
        {
            this.InitializeComponent();
        }
    }
}
