// Stand-in for the host's shared-services shopping module option view model.
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.SharedServices.ViewModels
{
    public class ShoppingOptionViewModel : ShoppingOptionViewModelBase
    {
        public int ItineraryIndex { get; set; }
    }
}
