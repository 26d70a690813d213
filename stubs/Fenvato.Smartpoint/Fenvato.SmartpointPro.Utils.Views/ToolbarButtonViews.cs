// Stand-in for the host's unused-tickets and trips/statistics toolbar buttons (WPF buttons of the PNR toolbar).
using Fenvato.Smartpoint.Controls;

namespace Fenvato.SmartpointPro.Utils.Views
{
    public class TripsStatsToolbarButtonView : SmartPnrCustomToolbarButton
    {
    }

    public class UnusedTicketsToolbarButtonView : SmartPnrCustomToolbarButton
    {
    }
}
