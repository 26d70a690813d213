// Stand-in for the host's enumerations of reservation systems and of direct-connect carrier sources.
namespace Fenvato.TravelData
{
    public enum Gds
    {
        Galileo,
        Apollo,
        Worldspan,
        Sabre,
        Amadeus,
        Nipponia
    }

    public enum DirectConnectCarrierSource
    {
        None,
        Speedgate
    }
}
