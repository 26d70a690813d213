// Stand-in for the host's custom toolbar button control.
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Controls
{
    public class SmartCustomToolbarButton : Button
    {
    }
}
