// Stand-in for the host's built-in Trip Quotes (wishlist) plug-in: it takes the shop options that plug-ins add to
// the wishlist and records each one with its fare quote as it was when added.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.StandIn
{
    [Guid("D47A9E36-67F3-4768-8ACE-9B12A18AD78E")]
    public class TripQuotesPlugin : HostPlugin
    {
        /// <summary>The options added, in order: the option, its fare quote when added and the command's parameters.</summary>
        public List<(FlightShopOption Option, AirfareQuote FareQuote, Dictionary<string, object> Parameters)> Added { get; } =
            new List<(FlightShopOption, AirfareQuote, Dictionary<string, object>)>();

        [PluginInvokedMethod(Command = "AddFlightShopOptionToWhislistCommand")]
        public Dictionary<string, object> AddFlightShopOptionToWishlist(IPlugin sender, Dictionary<string, object> parameters)
        {
            var option = (FlightShopOption)parameters["ShopOption"];
            Added.Add((option, option.FareQuote, new Dictionary<string, object>(parameters)));
            return null;
        }
    }
}
