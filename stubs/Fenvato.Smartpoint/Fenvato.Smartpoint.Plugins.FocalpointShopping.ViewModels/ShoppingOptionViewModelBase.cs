// Stand-in for the host's Focalpoint Shopping option view model base.
using Fenvato.Smartpoint.CommonLibrary.Shopping;

namespace Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels
{
    public class ShoppingOptionViewModelBase
    {
        public FlightShopOption ShopOption { get; set; }
    }
}
