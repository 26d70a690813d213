// Stand-in for the host's recent-trips gateway traveller-statistics request and response.
namespace Fenvato.RecentTripGateway.Models.TravellerStatistics
{
    public class TravellerStatisticsRequestModel
    {
        public string PCC { get; set; }
        public string MAR { get; set; }
        public string BAR { get; set; }
        public string PAR { get; set; }
    }

    public class TravellerStatisticsResponseModel
    {
    }
}
