// Stand-in for the host's PNR toolbar button.
namespace Fenvato.Smartpoint.Controls
{
    public class SmartPnrCustomToolbarButton
    {
    }
}
