/*
 * Transaction types; the ad context builder sends Availability by default and Sell for booked
 * segments.
 */
namespace Fenvato.Smartpoint.Advertisement.Search
{
    public enum TransTypeValue
    {
        Availability,
        Sell,
        List,
        Interstitial,
        Dashboard,
        Terminal,
        Details
    }
}
