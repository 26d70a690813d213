using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Banner
{
  /// <summary>
  /// The launch sources the plug-in knows, by source name (case ignored). Every feature flag the plug-in
  /// checks is the flag of one of them, so that the feature cache loads them all in one request.
  /// </summary>
  public sealed class NdcBannerConfigFactory
  {
    internal const string BookingFileNdcOnlyFeatureFlag = "HIDE_FOR_NDC_ONLY_BOOKING";

    private readonly Dictionary<string, NdcBannerConfig> configs;

    private NdcBannerConfigFactory()
    {
      configs = new Dictionary<string, NdcBannerConfig>(StringComparer.OrdinalIgnoreCase);
      foreach (string flag in new[] { UnlocalizableResources.FF_SHOW_NEW_NDC_ICON, UnlocalizableResources.FF_SHOW_GDS_ICON, ClassicNdcMenuStrategy.FeatureFlagShowMenuHotelProfile, NdcHelper.FeatureFlagFlexMenu, BookingFileNdcOnlyFeatureFlag })
      {
        configs[flag] = new NdcBannerConfig { FeatureFlag = flag };
      }

      configs["AirAvailability"] = new NdcBannerConfig
      {
        FeatureFlag = "SHOW_AIR_BANNER",
        LaunchRouteKey = "/flights",
        LaunchRouteOption = Settings.Default.RouteOptionShop,
        EventName = "NdcAirBanner",
        BeforeText = Resources.NdcBannerText,
        ClickText = Resources.NdcBannerHyperlinkText,
        AfterText = Resources.NdcBannerMoreText,
      };
      configs["HotelAvailability"] = new NdcBannerConfig
      {
        FeatureFlag = "SHOW_HOTEL_BANNER",
        LaunchRouteKey = "/hotels",
        LaunchRouteOption = Settings.Default.RouteOptionShop,
        EventName = "NdcHotelBanner",
        BeforeText = Resources.NdcHotelBannerText,
        ClickText = Resources.NdcHotelBannerHyperLinkText,
        AfterText = string.Empty,
        LineBreakBeforeLink = true,
      };
      configs["CarAvailability"] = new NdcBannerConfig
      {
        FeatureFlag = "SHOW_CAR_BANNER",
        LaunchRouteKey = "/cars",
        LaunchRouteOption = Settings.Default.RouteOptionShop,
        EventName = "NdcCarBanner",
        BeforeText = Resources.NdcCarBannerText,
        ClickText = Resources.NdcCarBannerHyperLinkText,
        AfterText = string.Empty,
        LineBreakBeforeLink = true,
      };
      configs[Resources.HostCommand + "BookingFile"] = new NdcBannerConfig
      {
        FeatureFlag = "SHOW_BOOKING_FILE_BANNER",
        BookingFileDisplayFeatureFlag = BookingFileNdcOnlyFeatureFlag,
        LaunchRouteKey = "/trip-summary/{recordLocator}",
        LaunchRouteOption = Settings.Default.RouteOptionPnr,
        EventName = "NdcBookingFileBanner",
        BeforeText = Resources.NdcBannerText,
        ClickText = Resources.NdcBannerHyperlinkText,
        AfterText = string.Empty,
        NoLineBreaks = true,
      };
    }

    public static NdcBannerConfigFactory Instance { get; } = new NdcBannerConfigFactory();

    public Dictionary<string, NdcBannerConfig> GetAll() => configs;

    /// <summary>
    /// The configuration of a source, or null for an unknown one.
    /// </summary>
    public NdcBannerConfig Get(string source) => source != null && configs.TryGetValue(source, out var config) ? config : null;
  }
}
