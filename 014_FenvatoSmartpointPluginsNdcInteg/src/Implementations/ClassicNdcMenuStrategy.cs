/*
 * Rebuilds the host's search menu for NDC use, mixing new items that open NDC routes with entries
 * taken from the existing classic menu. CreateMenu picks the grid-view or the regular search menu
 * and chooses the Apollo or Galileo layout from the current terminal control's GDS. It builds the
 * new item list from the old items, then clears the menu and inserts the list in order. Classic
 * entries are found by matching their header text to resource strings. A feature flag adds the
 * hotel and profile items to the Galileo layout, and selecting any new item goes through
 * ShowRoute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Container;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;
using Resources = Fenvato.Smartpoint.Properties.Resources;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations
{
    internal class ClassicNdcMenuStrategy : INdcMenuStrategy
    {
        private readonly IFeatureCacheProvider _featureCacheProvider;
        /// <summary>
        /// Feature key checked twice in the Galileo layout: once for the hotels item and once for
        /// the trailing separator plus profiles item.
        /// </summary>
        internal const string FeatureFlagShowMenuHotelProfile = "SHOW_MENU_HOTEL_PROFILE";

        public ClassicNdcMenuStrategy(IFeatureCacheProvider featureCacheProvider)
        {
            _featureCacheProvider = featureCacheProvider;
        }

        /// <summary>
        /// Galileo order is the NDC flight search, air availability, flight shopping and the
        /// optional smart panel. Next come a separator, the flagged hotels item, hotel
        /// availability, a separator, car availability, a separator and trainline, then the flagged
        /// separator and profiles item. A classic entry whose header matches nothing, or a null
        /// classicMenu, leaves a null slot in the list.
        /// </summary>
        private List<UIElement> GetGalileoMenuItems(ItemCollection? classicMenu, bool includeSearchSmartPanel)
        {
            var ndcGalileoMenu = new List<UIElement>();

            ndcGalileoMenu.Add(CreateMenuItem("FlightSearchMenuItem", Properties.Resources.NdcSearchMenuItemGalileoText, new RelayCommand(a => ShowRoute("/flights"))));

            ndcGalileoMenu.Add((classicMenu?.OfType<SmartMenuItem>()
                .FirstOrDefault(menuItem => menuItem.Header?.ToString() == Resources.AIR_AVAILABILITY_SEARCH_MENUITEM))!);
            ndcGalileoMenu.Add((classicMenu?.OfType<SmartMenuItem>()
                .FirstOrDefault(menuItem => menuItem.Header?.ToString() == Resources.FLIGHT_SHOPPING_SEARCH_MENUITEM))!);


            if (includeSearchSmartPanel)
            {
                // The smart panel is looked up as any MenuItem, not only as a SmartMenuItem like
                // the other classic entries.
                ndcGalileoMenu.Add((classicMenu?.OfType<MenuItem>()
                    .FirstOrDefault(menuItem => menuItem.Header?.ToString() == Properties.Resources.SearchSmartPanel))!);
            }

            ndcGalileoMenu.Add(new Separator());

            if (_featureCacheProvider.IsEnabled(FeatureFlagShowMenuHotelProfile))
            {
                ndcGalileoMenu.Add(CreateMenuItem("HotelsSearchMenuItem", Properties.Resources.SearchMenuHotels, new RelayCommand(a => ShowRoute("/hotels"))));
            }

            ndcGalileoMenu.Add((classicMenu?.OfType<SmartMenuItem>()
                .FirstOrDefault(menuItem => menuItem.Header?.ToString() == Resources.HOTEL_AVAILABILITY_SEARCH_MENUITEM))!);

            ndcGalileoMenu.Add(new Separator());

            ndcGalileoMenu.Add((classicMenu?.OfType<SmartMenuItem>()
                .FirstOrDefault(menuItem => menuItem.Header?.ToString() == Resources.CAR_AVAILABILITY_SEARCH_MENUITEM))!);

            ndcGalileoMenu.Add(new Separator());

            ndcGalileoMenu.Add(CreateMenuItem("TrainlineSearchMenuItem", Properties.Resources.SearchMenuTrainline, new RelayCommand(a => ShowRoute("/trainline"))));

            if (_featureCacheProvider.IsEnabled(FeatureFlagShowMenuHotelProfile))
            {
                ndcGalileoMenu.Add(new Separator());
                ndcGalileoMenu.Add(CreateMenuItem("ProfilesSearchMenuItem", Properties.Resources.SearchMenuProfiles, new RelayCommand(a => ShowRoute("/profiles"))));
            }

            return ndcGalileoMenu;
        }

        /// <summary>
        /// Apollo order has no separators and no feature flags: air, hotel and car availability and
        /// flight shopping from the classic menu, the optional smart panel, then the NDC flight
        /// search and trainline items at the end.
        /// </summary>
        private List<UIElement> GetApolloMenuItems(ItemCollection? classicMenu, bool includeSearchSmartPanel)
        {
            var ndcApolloMenu = new List<UIElement>();

            ndcApolloMenu.Add((classicMenu?.OfType<SmartMenuItem>()
                .FirstOrDefault(menuItem => menuItem.Header?.ToString() == Resources.AIR_AVAILABILITY_SEARCH_MENUITEM))!);
            ndcApolloMenu.Add((classicMenu?.OfType<SmartMenuItem>()
                .FirstOrDefault(menuItem => menuItem.Header?.ToString() == Resources.HOTEL_AVAILABILITY_SEARCH_MENUITEM))!);
            ndcApolloMenu.Add((classicMenu?.OfType<SmartMenuItem>()
                .FirstOrDefault(menuItem => menuItem.Header?.ToString() == Resources.CAR_AVAILABILITY_SEARCH_MENUITEM))!);
            ndcApolloMenu.Add((classicMenu?.OfType<SmartMenuItem>()
                .FirstOrDefault(menuItem => menuItem.Header?.ToString() == Resources.FLIGHT_SHOPPING_SEARCH_MENUITEM))!);

            if (includeSearchSmartPanel)
            {
                ndcApolloMenu.Add((classicMenu?.OfType<MenuItem>()
                    .FirstOrDefault(menuItem => menuItem.Header?.ToString() == Properties.Resources.SearchSmartPanel))!);
            }

            ndcApolloMenu.Add(CreateMenuItem("FlightSearchMenuItem", Properties.Resources.NdcSearchMenuItemApolloText, new RelayCommand(a => ShowRoute("/flights"))));
            ndcApolloMenu.Add(CreateMenuItem("TrainlineSearchMenuItem", Properties.Resources.SearchMenuTrainline, new RelayCommand(a => ShowRoute("/trainline"))));

            return ndcApolloMenu;
        }

        public void CreateMenu(SmartpointUserControl? smartpointUserControl)
        {
            if (smartpointUserControl == null) return;

            // Grid view has its own search menu, and the smart panel entry is carried over only
            // outside grid view.
            var searchMenuClassic = smartpointUserControl.IsInGridView ? UIHelper.Instance.GetSearchGridViewMenu(smartpointUserControl) : UIHelper.Instance.GetSearchMenu(smartpointUserControl);
            var includeSmartPanel = !smartpointUserControl.IsInGridView;

            List<UIElement> items;
            // Any GDS other than Apollo gets the Galileo layout.
            if (smartpointUserControl.CurrentTEControl.Gds == TravelData.Gds.Apollo)
            {
                items = GetApolloMenuItems(searchMenuClassic?.Items, includeSmartPanel);
            }
            else
            {
                items = GetGalileoMenuItems(searchMenuClassic?.Items, includeSmartPanel);

            }

            // The list is built before this check, so with no menu found the builders run on null
            // items and the method then returns without changing anything.
            if (searchMenuClassic == null) return;

            // Clearing first detaches the classic items the list reuses, so they can be inserted
            // again at their new positions.
            searchMenuClassic.Items.Clear();

            // Items are inserted in list order, and each distinct element's IndexOf equals its
            // position, so every insert lands at the current end; for example, the third element
            // goes in at index 2 after two inserts.
            items.ForEach(menuItem => searchMenuClassic.Items.Insert(items.IndexOf(menuItem), menuItem));
        }

        /// <summary>
        /// Trainline needs a logged-in user and is launched through a plugin command; every other
        /// route opens a window with the RouteOptionShop setting and passes the route through.
        /// </summary>
        internal static void ShowRoute(string route)
        {
            if (route == "/trainline")
            {
                NdcHelper.EnsureUserLoggedIn("/trainline", string.Empty);
                CoreHelper.Instance.InvokePluginCommand("LAUNCH_TRAINLINE_SEARCH", new Dictionary<string, object>(), new HostPlugin());
            }
            else
            {
                var pluginHelperWrapper = SmartpointContainer.Instance.Resolve<IPluginHelperWrapper>();
                pluginHelperWrapper.ShowWindow($"{Settings.Default.RouteOptionShop}", true, route, string.Empty);
            }
        }

        private SmartMenuItem CreateMenuItem(string name, object header, System.Windows.Input.ICommand command, bool isEnabled = true)
        {
            return new SmartMenuItem
            {
                Name = name,
                Header = header,
                Command = command,
                IsEnabled = isEnabled
            };
        }
    }
}
