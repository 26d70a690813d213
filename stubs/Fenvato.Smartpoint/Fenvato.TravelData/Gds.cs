// Stand-in for the host's list of reservation systems.
namespace Fenvato.TravelData
{
    public enum Gds
    {
        Galileo,
        Apollo
    }
}
