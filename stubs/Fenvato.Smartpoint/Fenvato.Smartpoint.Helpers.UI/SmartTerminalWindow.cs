// Stand-in for the host's terminal window (a WPF window).
using System.Windows;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public class SmartTerminalWindow : Window
    {
    }
}
