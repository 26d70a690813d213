// Stand-in for the host's air fare quote model.
namespace Fenvato.TravelData
{
    public class AirfareQuote
    {
    }
}
