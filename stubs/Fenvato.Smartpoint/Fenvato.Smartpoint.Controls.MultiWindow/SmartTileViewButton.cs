// Stand-in for the host's button on the multi-window header toolbar (a WPF button).
namespace Fenvato.Smartpoint.Controls.MultiWindow
{
    public class SmartTileViewButton : System.Windows.Controls.Button
    {
    }
}
