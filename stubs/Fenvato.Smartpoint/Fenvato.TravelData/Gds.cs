// Stand-in for the host's reservation-system enumeration.
namespace Fenvato.TravelData
{
    public enum Gds { Galileo, Apollo, Worldspan, Sabre, Amadeus }
}
