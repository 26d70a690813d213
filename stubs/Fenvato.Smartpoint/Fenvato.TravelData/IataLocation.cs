// Stand-in for the host's IATA location reference data: searched in the locations the example or a test gave it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenvato.TravelData
{
    public class IataLocation
    {
        public static List<IataLocation> Locations { get; } = new List<IataLocation>();

        public string Code { get; set; }

        public string CityCode { get; set; }

        public string Name { get; set; }

        public static IEnumerable<IataLocation> Search(string text, bool exact) =>
            Locations.Where(l => exact ? string.Equals(l.Name, text, StringComparison.OrdinalIgnoreCase)
                : (l.Name ?? string.Empty).StartsWith(text ?? string.Empty, StringComparison.OrdinalIgnoreCase)).ToList();
    }
}
