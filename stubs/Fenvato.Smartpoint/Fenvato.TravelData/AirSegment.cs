// Stand-in for the host's air segment model.
namespace Fenvato.TravelData
{
    public class AirSegment
    {
    }
}
