using System.Windows;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Extensions;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels
{
    /// <summary>
    /// The return leg of a two-step rail search: the outbound option chosen here is priced by the content
    /// service together with the return options, so the rail command is issued again with the option stored.
    /// </summary>
    public partial class APIRailShoppingOptionViewModel
    {
        private void PerformReturnSearch()
        {
            // The second step prices against the shop request these options came from; once it has left the
            // local cache the agent can only shop again.
            LowCostFareSearch shopRequest = ShopCacheService.Instance.GetCachedData(ShoppingOption.ShopRequestLocalCacheKey ?? string.Empty);
            if (shopRequest == null)
            {
                if (UIHelper.Instance.ShowMessageBox(Resources.LOCALSHOPCACHEKEY_UNAVAILABLE_MESSAGE, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    CoreHelper.Instance.SendHostCommand(ShoppingOption.OriginalCrypticCommand, UIHelper.Instance.CurrentTEControl, true);
                }

                return;
            }

            // Without the option's key the service cannot find the option in its cached shop result.
            if (string.IsNullOrEmpty(ShoppingOption.ShopOption.OptionKey))
            {
                NotifyEventHelper.SendToNotifier(NonLocalizableResources.NOTIFIERSOURCESHOP, NonLocalizableResources.NOTIFIERTYPEWARNING, Resources.SERVICECACHEKEY_UNAVAILABLE_MESSAGE);
                return;
            }

            ShoppingOption.StoreForReturnSearch(SearchService.Instance.GetVendorFromLowCostFareSearch(shopRequest));
            KeepOutboundOptionsScreen();
            CoreHelper.Instance.SendHostCommand(NonLocalizableResources.RAIL_TWOSTEPS_SEARCH_COMMAND, UIHelper.Instance.CurrentTEControl, true);
        }

        /// <summary>The screen of outbound options, which the return options' back link shows again.</summary>
        private static void KeepOutboundOptionsScreen()
        {
            CoreHelper.Instance.StoreValueInGeneralStorage(NonLocalizableResources.OUTBOUND_OPTIONS_SCREEN, UIHelper.Instance.CurrentTEControl.TerminalRTB.Document);
        }
    }
}

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Extensions
{
    using Fenvato.Smartpoint.Helpers.Core;
    using ContentBrokerKeys = Fenvato.TravelData.ContentBroker.Properties.NonLocalizableResources;

    public static class ReturnSearchExtensions
    {
        /// <summary>
        /// Hands the chosen outbound option to the next rail search (SearchService.DoAPIRailSearch and
        /// ContentRetrieve.Search read and remove these entries).
        /// </summary>
        public static void StoreForReturnSearch(this ShoppingOptionModel option, AirVendor vendor)
        {
            CoreHelper.Instance.StoreValueInGeneralStorage(ContentBrokerKeys.RAIL_PRICE_CACHE_KEY, option.ShopResponseServiceCacheKey);
            CoreHelper.Instance.StoreValueInGeneralStorage(ContentBrokerKeys.RAIL_PRICE_SELECTED_SHOPPING_OPTION, option.ShopOption.OptionKey);
            CoreHelper.Instance.StoreValueInGeneralStorage(ContentBrokerKeys.RAIL_PRICE_VENDOR, vendor);
            CoreHelper.Instance.StoreValueInGeneralStorage(ContentBrokerKeys.RAIL_PRICE_SHOP_REQUEST_SHOPCACHE_KEY, option.ShopRequestLocalCacheKey);
            CoreHelper.Instance.StoreValueInGeneralStorage(NonLocalizableResources.HOSTTOKEN_KEY_ORIGINALCRYPTICCOMMAND, option.OriginalCrypticCommand);
        }
    }
}
