// Stand-in for the host's menu item control.
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Controls
{
    public class SmartMenuItem : MenuItem
    {
    }
}
