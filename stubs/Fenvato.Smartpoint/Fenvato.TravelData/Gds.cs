// Stand-in for the host's GDS enumeration.
namespace Fenvato.TravelData
{
    public enum Gds
    {
        Apollo,
        Galileo,
        Worldspan,
        Amadeus
    }
}
