// Stand-in for the host's air availability search (one origin and destination on a date).
using System;

namespace Fenvato.TravelData.Search
{
    public class AirAvailabilitySearch
    {
        public AirAvailabilitySearch(string origin, string destination, DateTime departureDate)
        {
            Origin = origin;
            Destination = destination;
            DepartureDate = departureDate;
        }

        public string Origin { get; set; }

        public string Destination { get; set; }

        public DateTime DepartureDate { get; set; }

        public AirVendor SpecificAirline { get; set; }
    }
}
