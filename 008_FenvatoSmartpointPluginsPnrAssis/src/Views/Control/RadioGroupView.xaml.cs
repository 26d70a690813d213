/*
 * Code-behind that only loads the markup compiled from this control's XAML file.
 */
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Control
{
    public partial class RadioGroupView : UserControl
    {
        public RadioGroupView()
        {
            this.InitializeComponent();
        }
    }
}
