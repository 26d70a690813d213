/*
 * Booking vendor categories, with Unkown as the default zero value.
 */
namespace Fenvato.Smartpoint.Advertisement.Search
{
    public enum BookVendorType
    {
        Unkown,
        Air,
        Hotel,
        Car
    }
}
