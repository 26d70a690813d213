// Stand-in for the host's unused-tickets and trips/statistics toolbar buttons (WPF buttons of the PNR toolbar). They
// derive from the toolbar button base: the host's PNR toolbar button type is plain here, since part 008 constrains a
// generic method to it and must load without WPF.
using Fenvato.Smartpoint.Controls;

namespace Fenvato.SmartpointPro.Utils.Views
{
    public class TripsStatsToolbarButtonView : SmartToolbarButtonBase
    {
    }

    public class UnusedTicketsToolbarButtonView : SmartToolbarButtonBase
    {
    }
}
