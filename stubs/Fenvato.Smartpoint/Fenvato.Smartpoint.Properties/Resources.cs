// Stand-in for the host's own resources: the headers of the host's search menu items.
namespace Fenvato.Smartpoint.Properties
{
    public static class Resources
    {
        public static string AIR_AVAILABILITY_SEARCH_MENUITEM => "Air Availability";

        public static string FLIGHT_SHOPPING_SEARCH_MENUITEM => "Flight Shopping";

        public static string HOTEL_AVAILABILITY_SEARCH_MENUITEM => "Hotel Availability";

        public static string CAR_AVAILABILITY_SEARCH_MENUITEM => "Car Availability";
    }
}
