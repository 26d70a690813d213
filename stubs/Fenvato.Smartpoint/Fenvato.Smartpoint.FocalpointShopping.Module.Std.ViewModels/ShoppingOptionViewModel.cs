// Stand-in for the host's standard shopping module option view model: the option and its book/rebook commands.
using System.Windows.Input;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.Std.ViewModels
{
    public class ShoppingOptionViewModel : ShoppingOptionViewModelBase
    {
        public ShoppingOptionViewModel(FlightShopOption shopOption)
        {
            ShopOption = shopOption;
        }

        public ShoppingOptionViewModel(FlightShopOption shopOption, bool a, bool b, bool c, int itineraryIndex, int d, bool e, bool f)
            : this(shopOption)
        {
            ItineraryIndex = itineraryIndex;
        }

        public int ItineraryIndex { get; set; }

        /// <summary>The host's commands that book or rebook the option (set by the host's shopping module).</summary>
        public ICommand BookCommand { get; set; }

        public ICommand RebookCommand { get; set; }
    }
}
