// Stand-in for the host's menu item in its search menus (a WPF menu item).
namespace Fenvato.Smartpoint.Controls
{
    public class SmartMenuItem : System.Windows.Controls.MenuItem
    {
    }
}
