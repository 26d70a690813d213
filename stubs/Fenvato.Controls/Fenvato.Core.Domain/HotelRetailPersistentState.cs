// Stand-in for the Hotel Retail library's state kept between sessions.
namespace Fenvato.Core.Domain
{
    public class HotelRetailPersistentState
    {
        public bool HotelRetailEnabled { get; set; } = true;
    }
}
