// Stand-in for the host's availability search requests: air, hotel and car.
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Plugins.AirAvailability.Enums;

namespace Fenvato.TravelData.Search
{
    public class AirAvailabilitySearch
    {
        public IataLocation Origin { get; set; }
        public IataLocation Destination { get; set; }
        public DateTime DepartureDate { get; set; }
        public ResultSortOrder SortOrder { get; set; }
    }

    public class HotelSearch
    {
        public IataLocation Location { get; set; }
        public DateTime CheckInDate { get; set; }
    }

    public class CarAvailabilitySearch
    {
        public IataLocation Location { get; set; }
        public IataLocation DropOffLocation { get; set; }
        public DateTime PickupDateTime { get; set; }
        public List<CarVendorLocation> SpecificLocations { get; set; } = new List<CarVendorLocation>();
        public List<Vendor> CarRentalVendors { get; set; } = new List<Vendor>();
    }
}
