/*
 * Code-behind that does nothing but load the control's compiled XAML markup.
 */
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Control
{
    public partial class ComboboxView : UserControl
    {
        public ComboboxView()
        {
            this.InitializeComponent();
        }
    }
}
