// Stand-in for the host air availability plug-in's model of one screen line.
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.AirAvailability.Models
{
    public class AvailabilityScreenModel
    {
        public AirSegment Segment { get; set; }

        public bool DeparturesNotOnRequestedDateExist { get; set; }
    }
}
