// Stand-in for the host's recent-trips gateway booking-history request and response.
namespace Fenvato.RecentTripGateway.Models.BookingHistory
{
    public class BookingHistoryRequestModel
    {
        public string PCC { get; set; }
        public string MAR { get; set; }
        public string BAR { get; set; }
        public string PAR { get; set; }
        public int NumberOfLastRecentTrips { get; set; }
    }

    public class BookingHistoryResponseModel
    {
    }
}
