/*
 * Code-behind with no logic of its own; the constructor only loads the compiled XAML.
 */
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Control
{
    public partial class SelectorDropdownView : UserControl
    {
        public SelectorDropdownView()
        {
            this.InitializeComponent();
        }
    }
}
