/*
 * Builds the view model for one API rail shopping option on top of the shared base view model. The
 * constructor copies search details, cache keys and session data from the parameters onto the
 * ShoppingOption model, and adjusts every segment. It then chooses the book/select link caption
 * based on whether the search is two-step, and builds fare families. BookCommand either starts the
 * return search (two-step) or opens the booking response screen and booking assistant.
 * AddToWishlistCommand and CalculateCommand reuse BookCommand and the base class helpers.
 */
using System;
using System.Reflection;
using System.Windows;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Extensions;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Interfaces;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Views;
using Fenvato.Smartpoint.FocalpointShopping.Module.Std.ViewModels;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Views;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Models;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels
{
    /// <summary>
    /// View Model for Rail Shopping Option. IShoppingOptionViewModel is a marker interface. It isn't related
    /// with the region of the same name.
    /// </summary>
    [View(ViewType = typeof(ShoppingOptionView))]
    public partial class APIRailShoppingOptionViewModel : BaseStdShoppingOptionViewModel
    {
        public APIRailShoppingOptionViewModel(RailShoppingOptionParameters railShoppingOptionParameters)
            : base(railShoppingOptionParameters)
        {
            // Keeps DetailsLines in step with whichever fare quote the user selects; see
            // OnSelectedFareQuoteChanged.
            ShoppingOption.OnSelectedFareQuoteChanged += OnSelectedFareQuoteChanged;
            ShoppingOption.CurrentSearchDetails = railShoppingOptionParameters.SearchDetails;
            // Reading BookCommand here creates and caches the command in the base field, so the
            // total amount link and the book link share one instance.
            ShoppingOption.TotalAmountCommand = BookCommand;
            ShoppingOption.ShopRequestLocalCacheKey = railShoppingOptionParameters.ShopRequestLocalCacheKey;
            ShoppingOption.ShopResponseServiceCacheKey = railShoppingOptionParameters.ShopResponseServiceCacheKey;
            ShoppingOption.ShopResponseSessionInfos = railShoppingOptionParameters.ShopResponseSessionInfos;
            // A null cryptic command is stored as an empty string, so later readers of
            // OriginalCrypticCommand do not receive null from this path.
            ShoppingOption.OriginalCrypticCommand = railShoppingOptionParameters.OriginalCrypticCommand ?? string.Empty;

            // Every rail segment hides its fare basis and shows the same instant purchase
            // identifier.
            foreach (var segmentViewModel in ShoppingOption.SegmentViewModels)
            {
                segmentViewModel.FareBasisVisible = false;
                segmentViewModel.InstantPurchaseIdentifier = NonLocalizableResources.INSTANTPURCHASEIDENTIFIER;
            }

            // A non-empty service cache key means a two-step search, and the link offers the
            // return journey with ground time hidden. Otherwise, any non-availability search gets
            // the select link. An availability search without a cache key keeps whatever caption
            // the model already has.
            if (IsTwoStepsSearch())
            {
                ShoppingOption.BookSelectHyperlinkCaption = NonLocalizableResources.RETURN_LINK_TEXT;
                ShoppingOption.BookSelectHyperlinkTooltip = NonLocalizableResources.RETURN_LINK;
                IsGroundTimeVisible = false;
            }
            else if (railShoppingOptionParameters.SearchDetails.Type != OperationType.Availability)
            {
                ShoppingOption.BookSelectHyperlinkCaption = NonLocalizableResources.SELECT_LINK_TEXT;
                ShoppingOption.BookSelectHyperlinkTooltip = NonLocalizableResources.SELECT_LINK;
            }
            IsAdditionalFeeLinkVisible = false;
          
            // A fresh GUID per view model instance, so two options built from the same data still
            // get distinct family IDs.
            ShoppingOption.FamilyShopOptionID = Guid.NewGuid().ToString();
            ShoppingOption.CreateFaresFamiliesByFlexibility();
        }

        /// <summary>
        /// Gets the book command to perform the process for creating a trip.
        /// </summary>
        public RelayCommand BookCommand
        {
            get
            {
                // Created on first access and cached in the protected base field; later reads
                // return the same command.
                return bookCommand ?? (bookCommand = new RelayCommand(o => PerformBook()));
            }
        }

        /// <summary>
        /// Gets the add to the tripFiles command to perform the process for creating a trip.
        /// </summary>
        public RelayCommand AddToWishlistCommand
        {
            get
            {
                // Rail options have no rebook command, so null is passed in its place.
                return addToWishlistCommand ?? (addToWishlistCommand = new RelayCommand(x => AddToWishlist(BookCommand, null)));
            }
        }

        /// <summary>
        /// Gets the Calculate command to perform the process for creating a trip.
        /// </summary>
        public RelayCommand CalculateCommand
        {
            get
            {
                // The calculator view is given this option's book and wishlist commands, both
                // cached on first use.
                return calculateCommand ?? (calculateCommand = new RelayCommand(x => ShowCalculateView(BookCommand, AddToWishlistCommand)));
            }
        }

        private bool IsTwoStepsSearch()
        {
            // For example, a cache key of an empty string or null gives false (one-step), and any
            // other value gives true.
            return !string.IsNullOrEmpty(ShoppingOption.ShopResponseServiceCacheKey);
        }

        private void PerformBook()
        {
            try
            {
                // Two-step path: the stored outbound options screen is discarded before the return
                // search runs.
                if (IsTwoStepsSearch())
                {
                    CoreHelper.Instance.RemoveGeneralStorageFor(NonLocalizableResources.OUTBOUND_OPTIONS_SCREEN);
                    PerformReturnSearch();
                }
                else
                {
                    // One-step path: the busy indicator covers building the response screen and
                    // opening the booking assistant.
                    CommonHelper.Instance.ShowBusy();

                    var bookResponseScreenViewModel = new BookResponseScreenViewModel();
                    var bookResponseScreenView = new BookResponseScreenView { DataContext = bookResponseScreenViewModel };
                    UIHelper.Instance.SetTerminalContent(UIHelper.Instance.CurrentTEControl, bookResponseScreenView, true);
                    ShoppingOptionServices.Instance.OpenBookingAssistant(ShoppingOption);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failed booking leaves the UI
                // running.
                Tracing.LogError(ex, string.Format("ERROR in PerfomBook: {0}", ex.Message));
            }
            finally
            {
                // Runs on both paths, including the two-step path, where ShowBusy was never
                // called.
                CommonHelper.Instance.HideBusy();
            }
        }

        private void OnSelectedFareQuoteChanged(object sender)
        {
            // Recomputes the detail lines from the newly selected quote each time the model raises
            // the change.
            ShoppingOption.DetailsLines = ShoppingOptionServices.Instance.GetDetailsFromFareQuote(ShoppingOption.SelectedFareQuote);
          }
    }
}
