// Stand-in for the host car availability plug-in's model of one offer line.
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.CarAvailability.Models
{
    public class CarAvailabilityLineModel
    {
        public CarRentalSegment Segment { get; set; }
    }
}
