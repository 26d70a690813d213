// Stand-in for the host's button on the terminal window's side command toolbar (a WPF button).
namespace Fenvato.Smartpoint.Controls
{
    public class SmartCommandToolbarButton : System.Windows.Controls.Button
    {
    }
}
