// Stand-in for the host's button on the booking viewer's contextual toolbar (a WPF button).
namespace Fenvato.Smartpoint.Controls
{
    public class SmartPnrContextualToolbarButton : System.Windows.Controls.Button
    {
    }
}
