/*
 * Provides a base view model for a shopping option. It wraps a ShoppingOptionModel and keeps that
 * model's detail padding in step with which action links are shown. The constructor builds the
 * model from the parameters and hooks property and toolbar change events. Whenever a listed
 * visibility property or the custom action toolbar changes, GetActionLinks rebuilds the link texts
 * and passes them to SetDetailPad. AddToWishlist and ShowCalculateView temporarily put the
 * selected fare quote on ShopOption and restore the original afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Interfaces;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services;
using Fenvato.Smartpoint.FocalpointShopping.Module.Std.ViewModels;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Helpers;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Views;
using Fenvato.Smartpoint.Plugins.MenuItemInjector.ViewModels;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels
{
    /// <summary>
    /// View Model for Rail Shopping Option. IShoppingOptionViewModel is a marker interface. It isn't related
    /// with the region of the same name.
    /// </summary>
    public class BaseStdShoppingOptionViewModel : ShoppingOptionViewModel, IShoppingOptionViewModel
    {
        protected const int MaxFamilyTitleLength = 10;

        #region Private Fields

        private bool isStoreFareLinkVisible;
        /// <summary>
        /// Protected so that derived classes' lazy command getters can cache their commands here.
        /// </summary>
        protected RelayCommand bookCommand;
        protected RelayCommand rebookCommand;
        protected RelayCommand addToWishlistCommand;
        protected RelayCommand calculateCommand;
        private ShoppingOptionModel shoppingOption;

        #endregion

        public BaseStdShoppingOptionViewModel(AirShoppingOptionParameters airShoppingOptionParameters)
            : base(airShoppingOptionParameters.ShopOption, airShoppingOptionParameters.IsUnbookedRequest, airShoppingOptionParameters.IsMoreDisplay, airShoppingOptionParameters.IsBestBuyDisplay,
                   airShoppingOptionParameters.ItineraryIndex, airShoppingOptionParameters.LineNumber, airShoppingOptionParameters.IsSameDayFlights, airShoppingOptionParameters.TwoFSInTEControl)
        {
            // Both handlers only recompute the detail padding; they must be attached before
            // anything that changes the watched properties or the toolbar.
            PropertyChanged += ShoppingOptionViewModel_PropertyChanged;
            CustomActionToolbar.CollectionChanged += CustomActionToolbar_CollectionChanged;
            FactoryName = airShoppingOptionParameters.Factory;

            // The model must exist before the lines below set flags on it and compute padding from
            // it.
            ShoppingOption = new ShoppingOptionModel(ShopOption, airShoppingOptionParameters.ItineraryIndex, airShoppingOptionParameters.IsBestBuyDisplay, airShoppingOptionParameters.IsPolicyEnabled, airShoppingOptionParameters.PoliciesAppliedPerSegment, airShoppingOptionParameters.RisksRelatedPerSegment);

            // We want to draw a line to indicate the end of 
            // the option, except if this is the first option.
            ShoppingOption.FirstLineBreak = airShoppingOptionParameters.LineNumber == 1 ? Environment.NewLine : shoppingOption.FirstLineBreak;
            ShoppingOption.IsMapRulesButtonVisible = false;
            ShoppingOption.BOOKVIAAPILinkVisibility = false;

            // Padding is computed once here with the link visibility the base constructor sees.
            // Later changes only update it through the two handlers.
            OptionDetail = new OptionDetails();
            ShoppingOption.ShopOptionPadding.SetDetailPad(GetActionLinks());

        }

        #region Public Properties

        /// <summary>
        /// Gets or sets information related to the Selected Option.
        /// </summary>
        public ShoppingOptionModel ShoppingOption
        {
            get
            {
                return shoppingOption;
            }
            set
            {
                // Raises a change notification every time it is set, even when the same instance
                // is assigned again.
                shoppingOption = value;
                OnPropertyChanged("ShoppingOption");
            }
        }

        public string OptionHeading
        {
            get
            {
                // Computed on each read from IsBestBuyDisplay and ShopOption; no value is cached.
                return ShoppingOptionServices.Instance.GetOptionHeading(IsBestBuyDisplay, ShopOption);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the custom action toolbar has elements.
        /// </summary>
        public bool CustomActionToolbarHasElements
        {
            // False for an empty toolbar; re-evaluated on every read.
            get { return CustomActionToolbar.Any(); }
        }

        public bool IsStoreFareLinkVisible
        {
            get { return isStoreFareLinkVisible; }
            set
            {
                isStoreFareLinkVisible = value;
                OnPropertyChanged("IsStoreFareLinkVisible");
            }
        }

        #endregion

        #region Protected methods

        protected void ShoppingOptionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name match ignores case; any property outside these six leaves the padding
            // unchanged.
            if (new[] { "TwoFSInTEControl", "IsBookLinkVisible", "IsRebookLinkVisible", "IsTripQuotesLoaded", "IsStoreFareLinkVisible", "IsBestBuyDisplay" }.Any(s => s.Equals(e.PropertyName, StringComparison.InvariantCultureIgnoreCase)))
            {
                ShoppingOption.ShopOptionPadding.SetDetailPad(GetActionLinks());
            }
        }

        protected void CustomActionToolbar_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShoppingOption.ShopOptionPadding.SetDetailPad(GetActionLinks());
        }

        protected List<string> GetActionLinks()
        {
            // Always six fixed entries in the same order, with an empty string for each hidden
            // link, so positions never shift. For example, with only the book link visible and
            // caption "SELECT", the list is "", "SELECT", "", "", "", "".
            var actions = new List<string> {
                IsStoreFareLinkVisible ? NonLocalizableResources.STORE_FARE_LINK_TEXT : string.Empty,
                IsBookLinkVisible ? ShoppingOption.BookSelectHyperlinkCaption : string.Empty,
                IsRebookLinkVisible ? NonLocalizableResources.REBOOK_LINK_TEXT : string.Empty,
                IsTripQuotesLoaded ? NonLocalizableResources.TRIP_QUOTES_LINK_TEXT : string.Empty,
                IsAdditionalFeeLinkVisible? NonLocalizableResources.ADDITIONAL_FEES_LINK : string.Empty,
                TwoFSInTEControl ? NonLocalizableResources.CALCULATOR_LINK_TEXT : string.Empty
                };

            // Custom toolbar links follow the six fixed entries, one per toolbar item, in toolbar
            // order.
            actions.AddRange(CustomActionToolbar.Select(c => c.LinkText));

            return actions;
        }

        protected void AddToWishlist(ICommand bookCommand, ICommand rebookCommand)
        {
            // The original quote is saved so the finally block can put it back even if the service
            // call throws.
            AirfareQuote initFareQuote = ShopOption.FareQuote;

            try
            {
                // The service reads the fare quote from ShopOption, so the selected quote is
                // swapped in only for the duration of the call.
                ShopOption.FareQuote = ShoppingOption.SelectedFareQuote;
                ShoppingOptionServices.Instance.AddToWishlist(ShopOption, bookCommand, rebookCommand, ItineraryIndex);
            }
            finally
            {
                ShopOption.FareQuote = initFareQuote;
            }
        }

        protected void ShowCalculateView(ICommand bookCommand, ICommand addToWishListCommand)
        {
            AirfareQuote initFareQuote = ShopOption.FareQuote;

            try
            {
                // Only document option actions that have at least one menu item are passed to the
                // calculator.
                var documentViewModels = CustomActionToolbar.OfType<DocumentOptionsViewModel>().Where(ca => ca.MenuItemCollection.Any());

                ShopOption.FareQuote = ShoppingOption.SelectedFareQuote;
                ShoppingOptionServices.Instance.ShowCalculateView(this, documentViewModels, bookCommand, addToWishListCommand);
            }
            finally
            {
                // Restores the original quote whether or not ShowCalculateView succeeded.
                ShopOption.FareQuote = initFareQuote;
            }
        }

        #endregion Protected methods
    }
}
