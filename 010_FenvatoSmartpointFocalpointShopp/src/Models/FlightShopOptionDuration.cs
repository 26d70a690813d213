using System;
using Fenvato.Smartpoint.CommonLibrary.Shopping;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models
{
    /// <summary>
    /// A shop option with its journey time, for ordering options by journey time.
    /// </summary>
    public class FlightShopOptionDuration
    {
        public FlightShopOptionDuration(FlightShopOption shopOption, TimeSpan duration)
        {
            ShopOption = shopOption;
            Duration = duration;
        }

        public FlightShopOption ShopOption { get; }

        public TimeSpan Duration { get; }
    }
}
