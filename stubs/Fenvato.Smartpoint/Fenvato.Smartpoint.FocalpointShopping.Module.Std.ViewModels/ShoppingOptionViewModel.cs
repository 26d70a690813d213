// Stand-in for the host's standard shopping module option view model.
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.Std.ViewModels
{
    public class ShoppingOptionViewModel : ShoppingOptionViewModelBase
    {
        public int ItineraryIndex { get; set; }
    }
}
