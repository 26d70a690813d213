// Stand-in for the host's standard shopping module option view model: the option as the shopping screen shows it.
using System.Windows.Input;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.Std.ViewModels
{
    public class ShoppingOptionViewModel : ShoppingOptionViewModelBase
    {
        public ShoppingOptionViewModel()
        {
        }

        public ShoppingOptionViewModel(FlightShopOption shopOption)
        {
            ShopOption = shopOption;
        }

        public ShoppingOptionViewModel(FlightShopOption shopOption, bool isUnbookedRequest, bool isMoreDisplay, bool isBestBuyDisplay, int itineraryIndex, int lineNumber, bool isSameDayFlights, bool twoFSInTEControl)
            : this(shopOption)
        {
            IsUnbookedRequest = isUnbookedRequest;
            IsMoreDisplay = isMoreDisplay;
            IsBestBuyDisplay = isBestBuyDisplay;
            ItineraryIndex = itineraryIndex;
            LineNumber = lineNumber;
            IsSameDayFlights = isSameDayFlights;
            TwoFSInTEControl = twoFSInTEControl;
        }

        public int ItineraryIndex { get; set; }

        public bool IsUnbookedRequest { get; set; }

        public bool IsMoreDisplay { get; set; }

        public int LineNumber { get; set; }

        public bool IsSameDayFlights { get; set; }

        /// <summary>The host's commands that book or rebook the option (set by the host's shopping module).</summary>
        public ICommand BookCommand { get; set; }

        public ICommand RebookCommand { get; set; }
    }
}
