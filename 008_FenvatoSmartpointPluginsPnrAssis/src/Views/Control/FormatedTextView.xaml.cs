/*
 * Code-behind that only builds the control from its compiled XAML markup file.
 */
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Control
{
    public partial class FormatedTextView : UserControl
    {
        public FormatedTextView()
        {
            this.InitializeComponent();
        }
    }
}
