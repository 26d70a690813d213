// Stand-in for the host's toolbar buttons (WPF buttons: plug-ins derive their toolbar buttons from them in XAML).
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Controls
{
    public class SmartToolbarButtonBase : Button
    {
    }

    public class SmartCommandToolbarButton : SmartToolbarButtonBase
    {
    }
}
