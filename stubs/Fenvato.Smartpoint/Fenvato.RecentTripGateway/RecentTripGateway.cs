// Stand-in for the host's recent-trips gateway (a remote booking-history service): configured by the tenant's
// provider; its views are the service's own screens, none here, and it records each request.
using System.Collections.Generic;
using System.Windows;
using Fenvato.RecentTripGateway.Models.BookingHistory;
using Fenvato.RecentTripGateway.Models.TravellerStatistics;
using Fenvato.Smartpoint.Enterprise.Model;

namespace Fenvato.RecentTripGateway
{
    public class RecentTripGateway
    {
        public static RecentTripGateway Instance { get; internal set; } = new RecentTripGateway();

        public ProviderConfiguration ProviderConfiguration { get; set; }

        public List<object> Requests { get; } = new List<object>();

        public bool IsProviderConfigured() => ProviderConfiguration != null;

        public UIElement ShowBookingHistory(BookingHistoryRequestModel request)
        {
            Requests.Add(request);
            return null;
        }

        public UIElement DisplayTravellerStatistics(TravellerStatisticsRequestModel request)
        {
            Requests.Add(request);
            return null;
        }
    }
}
