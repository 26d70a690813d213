// Stand-in for the host's booking file (PNR) model and its passengers.
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public class BookingFile
    {
        public Collection<AirSegment> AirSegments { get; set; } = new Collection<AirSegment>();

        public Collection<Person> Passengers { get; set; } = new Collection<Person>();
    }

    public class Person
    {
    }
}
