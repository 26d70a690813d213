// Stand-in for the host's Focalpoint Shopping option view model base: the option, how it is shown and the
// action links that plug-ins add to it.
using System.Collections.ObjectModel;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Helpers;
using Fenvato.Smartpoint.Plugins.MenuItemInjector.ViewModels;

namespace Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels
{
    public class ShoppingOptionViewModelBase : ViewModelBase
    {
        public FlightShopOption ShopOption { get; set; }

        public string FactoryName { get; set; }

        public bool IsBestBuyDisplay { get; set; }

        public bool TwoFSInTEControl { get; set; }

        public bool IsBookLinkVisible { get; set; } = true;

        public bool IsRebookLinkVisible { get; set; }

        public bool IsTripQuotesLoaded { get; set; }

        public bool IsAdditionalFeeLinkVisible { get; set; }

        public bool IsGroundTimeVisible { get; set; } = true;

        public OptionDetails OptionDetail { get; set; }

        /// <summary>The segments of the option's line.</summary>
        public Collection<ShoppingSegmentHelper> SegmentList { get; set; } = new Collection<ShoppingSegmentHelper>();

        public ObservableCollection<CustomActionViewModel> CustomActionToolbar { get; } = new ObservableCollection<CustomActionViewModel>();
    }
}
