// Stand-in for the host's IATA location reference data (a city or an airport; equal by code): searched in the
// locations the example or a test gave it.
using System;
using System.Collections.Generic;
using System.Linq;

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

        public static List<IataLocation> Locations { get; } = new List<IataLocation>();

        public string Code { get; set; }

        public string CityCode { get; set; }

        public string Name { get; set; }

        public LocationType Type { get; set; }

        public bool IsAirport => Type == LocationType.Airport;

        public string CityName { get; set; }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public override string ToString() => Code;

        public override bool Equals(object obj) => obj is IataLocation other && Code == other.Code;

        public override int GetHashCode() => Code?.GetHashCode() ?? 0;

        public static IEnumerable<IataLocation> Search(string text, bool exact) =>
            Locations.Where(l => string.IsNullOrEmpty(text) || (exact ? string.Equals(l.Name, text, StringComparison.OrdinalIgnoreCase)
                : (l.Name ?? string.Empty).StartsWith(text, StringComparison.OrdinalIgnoreCase))).ToList();
    }

    public enum LocationType
    {
        City,
        Airport
    }
}
