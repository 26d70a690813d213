/*
 * Code-behind whose only work is loading the markup compiled from its XAML.
 */
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Control
{
    public partial class CalendarView : UserControl
    {
        public CalendarView()
        {
            this.InitializeComponent();
        }
    }
}
