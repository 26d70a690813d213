/*
 * Builds the terminal control's search menu by listing item settings, turning each setting into a
 * menu element and replacing the menu's contents with the results. Cloud page settings become new
 * SmartMenuItems whose command opens their route. Settings with a CloneHeader reuse the existing
 * host item whose header text matches, so the host items are read before the menu is cleared. Host
 * items that cannot be found come back as null and are left out. The hotels-and-profiles flag is
 * read from the injected feature cache each time the menu is built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Container;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;
using HostResources = Fenvato.Smartpoint.Properties.Resources;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations
{
  /// <summary>
  /// Builds the search menu from a list of item settings: the cloud pages first, then the host's own search
  /// items taken from its existing menu. Host items that are not there are left out.
  /// </summary>
  internal class FlexNdcMenuStrategy : INdcMenuStrategy
  {
    /// <summary>
    /// ShowRoute compares against this value to call the plug-in helper's ShowWhatIsSpc instead of
    /// opening it as an ordinary page route.
    /// </summary>
    internal const string WhatIsSpcRoute = "/what-is-spc";

    private readonly IFeatureCacheProvider _featureCacheProvider;

    public FlexNdcMenuStrategy(IFeatureCacheProvider featureCacheProvider)
    {
      _featureCacheProvider = featureCacheProvider;
    }

    private List<MenuItemConfig> GetMenuItemConfigs(bool includeSearchSmartPanel)
    {
      // Read once and used for both the hotels and the profiles entries, so those two items appear
      // or disappear together.
      bool showHotelsAndProfiles = _featureCacheProvider.IsEnabled(ClassicNdcMenuStrategy.FeatureFlagShowMenuHotelProfile);
      var configs = new List<MenuItemConfig>
      {
        new MenuItemConfig { Name = "SmartpointCloudTitleMenuItem", Header = UnlocalizableResources.SearchMenuSmartpointCloudTitle },
        new MenuItemConfig { Name = "FlightSearchMenuItem", Header = Resources.SearchMenuFlightSearch, Route = "/flights" },
      };
      if (showHotelsAndProfiles)
      {
        configs.Add(new MenuItemConfig { Name = "HotelsSearchMenuItem", Header = Resources.SearchMenuHotels, Route = "/hotels" });
      }
      configs.Add(new MenuItemConfig { Name = "CarSearchMenuItem", Header = Resources.SearchMenuCar, Route = "/cars" });
      configs.Add(new MenuItemConfig { Name = "TrainlineSearchMenuItem", Header = Resources.SearchMenuTrainline, Route = "/trainline" });
      if (showHotelsAndProfiles)
      {
        configs.Add(new MenuItemConfig { Name = "ProfilesSearchMenuItem", Header = Resources.SearchMenuProfiles, Route = "/profiles" });
      }
      configs.Add(new MenuItemConfig { Name = "WhatIsSpcMenuItem", Header = Resources.SearchMenuWhatIsCloud, Route = WhatIsSpcRoute });
      configs.Add(new MenuItemConfig { IsSeparator = true });
      // These settings have no Header of their own, so the cloned host items keep their host text.
      // Only SmartMenuItem host items are searched for these headers.
      foreach (string header in new[] { HostResources.AIR_AVAILABILITY_SEARCH_MENUITEM, HostResources.FLIGHT_SHOPPING_SEARCH_MENUITEM, HostResources.HOTEL_AVAILABILITY_SEARCH_MENUITEM, HostResources.CAR_AVAILABILITY_SEARCH_MENUITEM })
      {
        configs.Add(new MenuItemConfig { CloneHeader = header, IsSmartMenu = true });
      }
      // The grid view passes false, so the search smart panel item is left out there; in other
      // views it is matched among all host items, not only SmartMenuItems.
      if (includeSearchSmartPanel)
      {
        configs.Add(new MenuItemConfig { CloneHeader = Resources.SearchSmartPanel });
      }
      return configs;
    }

    public void CreateMenu(SmartpointUserControl smartpointUserControl)
    {
      if (smartpointUserControl == null) return;

      var searchMenu = smartpointUserControl.IsInGridView ? UIHelper.Instance.GetSearchGridViewMenu(smartpointUserControl) : UIHelper.Instance.GetSearchMenu(smartpointUserControl);
      if (searchMenu == null) return;

      // A snapshot taken before the menu is cleared. OfType<MenuItem> skips the host's separators
      // and any other elements, so those are not carried over.
      List<MenuItem> hostItems = searchMenu.Items.OfType<MenuItem>().ToList();
      List<UIElement> items = GetMenuItemConfigs(!smartpointUserControl.IsInGridView).Select(config => CreateItem(config, hostItems)).Where(item => item != null).ToList();

      // Clearing detaches the host's items so that they can be added again.
      searchMenu.Items.Clear();
      items.ForEach(item => searchMenu.Items.Add(item));
    }

    private static UIElement CreateItem(MenuItemConfig config, List<MenuItem> hostItems)
    {
      if (config.IsSeparator)
      {
        return new Separator();
      }

      if (config.CloneHeader != null)
      {
        // The first host item whose header string equals the resource text wins; a header that is
        // null never matches.
        MenuItem hostItem = (config.IsSmartMenu ? hostItems.OfType<SmartMenuItem>() : hostItems.AsEnumerable()).FirstOrDefault(item => item.Header?.ToString() == config.CloneHeader);
        // A clone setting with its own Header renames the reused host item; without one, the host
        // text stays.
        if (hostItem != null && config.Header != null)
        {
          hostItem.Header = config.Header;
        }
        return hostItem;
      }

      // An item without a route is a title.
      return new SmartMenuItem
      {
        Name = config.Name,
        Header = config.Header,
        Command = config.Route == null ? null : new RelayCommand(a => ShowRoute(config.Route)),
        IsEnabled = config.Route != null,
      };
    }

    /// <summary>
    /// Every route except WhatIsSpcRoute is handed to ClassicNdcMenuStrategy.ShowRoute.
    /// </summary>
    private static void ShowRoute(string route)
    {
      if (route == WhatIsSpcRoute)
      {
        // The helper is resolved from the container at click time, not when the menu is built.
        SmartpointContainer.Instance.Resolve<IPluginHelperWrapper>().ShowWhatIsSpc();
      }
      else
      {
        ClassicNdcMenuStrategy.ShowRoute(route);
      }
    }
  }
}
