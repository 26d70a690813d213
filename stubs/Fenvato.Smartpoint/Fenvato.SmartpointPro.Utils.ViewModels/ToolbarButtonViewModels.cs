// Stand-in for the host's unused-tickets and trips/statistics toolbar button view models and their menu items
// (WPF menu items for the multi-window layout's history button).
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Fenvato.MvvmHelper;
using Fenvato.SmartpointPro.Utils.Proxies;
using Fenvato.UnusedTicketGateway.Models;

namespace Fenvato.SmartpointPro.Utils.ViewModels
{
    public class TripsStatsToolbarButtonViewModel
    {
        private readonly Action displayRecentTrips;
        private readonly Action displayTravellerStatistics;

        public TripsStatsToolbarButtonViewModel(Action displayRecentTrips, Action displayTravellerStatistics, bool isMultiWindowLayout)
        {
            this.displayRecentTrips = displayRecentTrips;
            this.displayTravellerStatistics = displayTravellerStatistics;
        }

        public IList<MenuItem> GetFlexibleMenuOptions() => new List<MenuItem>
        {
            new MenuItem { Header = "Recent Trips", Command = new RelayCommand(o => displayRecentTrips()) },
            new MenuItem { Header = "Traveller Statistics", Command = new RelayCommand(o => displayTravellerStatistics()) }
        };
    }

    public class UnusedTicketsToolbarButtonViewModel
    {
        public UnusedTicketsToolbarButtonViewModel(bool isMultiWindowLayout)
        {
        }

        public IUnusedTicketsProxy UnusedTicketsProxy { get; set; }

        public IList<MenuItem> GetFlexibleMenuOptions() => new List<MenuItem>
        {
            new MenuItem { Header = "Unused Tickets", Command = new RelayCommand(o => UnusedTicketsProxy?.DisplayUTT(UttRequestModeEnum.SinglePnrAllData)) }
        };
    }
}
