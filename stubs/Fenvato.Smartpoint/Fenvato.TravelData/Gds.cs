// Stand-in for the host's reservation systems.
namespace Fenvato.TravelData
{
    public enum Gds
    {
        Galileo,
        Apollo,
        Worldspan,
        Sabre,
        Amadeus,
    }
}
