// Stand-in for the host's IATA location database: searches the locations the example or a test loaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenvato.TravelData
{
    public class IataLocation
    {
        public static List<IataLocation> Locations { get; } = new List<IataLocation>();

        public string Code { get; set; }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public static IEnumerable<IataLocation> Search(string text, bool includeAll)
        {
            return Locations.Where(l => string.IsNullOrEmpty(text) || l.Code.StartsWith(text, StringComparison.OrdinalIgnoreCase)).ToList();
        }
    }
}
