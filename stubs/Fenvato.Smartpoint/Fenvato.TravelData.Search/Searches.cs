// Stand-in for the host's search request models (air, hotel and car availability).
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Plugins.AirAvailability.Enums;

namespace Fenvato.TravelData.Search
{
    public class AirAvailabilitySearch
    {
        public AirAvailabilitySearch()
        {
        }

        public AirAvailabilitySearch(string origin, string destination, DateTime departureDate)
        {
            Origin = new IataLocation { Code = origin };
            Destination = new IataLocation { Code = destination };
            DepartureDate = departureDate;
        }

        public IataLocation Origin { get; set; }
        public IataLocation Destination { get; set; }
        public DateTime DepartureDate { get; set; }
        public ClassOfService ClassOfService { get; set; }
        public List<CarrierSearchItem> CarrierSearchItems { get; set; } = new List<CarrierSearchItem>();
        public AirVendor SpecificAirline { get; set; }
        public ResultSortOrder SortOrder { get; set; }
    }

    public class CarrierSearchItem
    {
        public List<AirVendor> Carriers { get; set; } = new List<AirVendor>();
    }

    public class HotelSearch
    {
        public IataLocation Location { get; set; }
        public DateTime CheckInDate { get; set; }
        public DateTime CheckOutDate { get; set; }
        public List<HotelChain> Chains { get; set; } = new List<HotelChain>();
        public List<string> PropertyIdentifiers { get; set; } = new List<string>();
        public int NumberOfAdults { get; set; }
        public bool IsHotelAvailabilityFlow { get; set; }
        public bool IsStandAloneCrypticEntry { get; set; }
    }

    public class CarAvailabilitySearch
    {
        public IataLocation Location { get; set; }
        public IataLocation DropOffLocation { get; set; }
        public DateTime PickupDateTime { get; set; }
        public DateTime DropOffDateTime { get; set; }
        public List<CarRentalVendor> CarRentalVendors { get; set; } = new List<CarRentalVendor>();
        public List<CarVendorLocation> SpecificLocations { get; set; } = new List<CarVendorLocation>();
    }
}
