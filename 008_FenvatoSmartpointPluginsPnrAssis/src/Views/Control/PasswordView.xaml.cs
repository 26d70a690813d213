/*
 * Code-behind whose constructor just loads the control's compiled XAML markup, nothing more.
 */
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Control
{
    public partial class PasswordView : UserControl
    {
        public PasswordView()
        {
            this.InitializeComponent();
        }
    }
}
