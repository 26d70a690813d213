// Stand-in for the host's location model (a city or an airport).
namespace Fenvato.TravelData
{
    public class IataLocation
    {
        public IataLocation()
        {
        }

        public IataLocation(string code, LocationType type)
        {
            Code = code;
            Type = type;
        }

        public string Code { get; set; }
        public LocationType Type { get; set; }
        public bool IsAirport => Type == LocationType.Airport;
        public string CityCode { get; set; }
        public string CityName { get; set; }
        public string CountryCode { get; set; }
    }

    public enum LocationType
    {
        City,
        Airport
    }
}
