// Stand-in for the host's terminal user control (a WPF user control), shown in a window or in grid view.

namespace Fenvato.Smartpoint.Controls
{
    public class SmartpointUserControl : System.Windows.Controls.UserControl
    {
        public bool IsInGridView { get; set; }

        public TEControl CurrentTEControl { get; set; }
    }
}
