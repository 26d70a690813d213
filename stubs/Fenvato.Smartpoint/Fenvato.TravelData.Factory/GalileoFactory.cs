// Stand-in for the host's Galileo (and Apollo) communication factory: a sessioned terminal connection.
namespace Fenvato.TravelData.Factory
{
    public class GalileoFactory : SessionedCommunicationFactory
    {
    }
}
