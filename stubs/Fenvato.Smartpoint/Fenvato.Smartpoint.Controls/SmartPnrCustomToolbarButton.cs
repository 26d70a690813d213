// Stand-in for the host's PNR toolbar button (WPF button).
namespace Fenvato.Smartpoint.Controls
{
    public class SmartPnrCustomToolbarButton : SmartToolbarButtonBase
    {
    }
}
