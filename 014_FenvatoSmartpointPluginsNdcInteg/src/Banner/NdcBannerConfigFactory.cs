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

      configs["AirAvailability"] = Banner("SHOW_AIR_BANNER", "/flights", "NdcAirBanner", Resources.NdcBannerText, Resources.NdcBannerHyperlinkText, Resources.NdcBannerMoreText);
      configs["HotelAvailability"] = Banner("SHOW_HOTEL_BANNER", "/hotels", "NdcHotelBanner", Resources.NdcHotelBannerText, Resources.NdcHotelBannerHyperLinkText, string.Empty);
      configs["CarAvailability"] = Banner("SHOW_CAR_BANNER", "/cars", "NdcCarBanner", Resources.NdcCarBannerText, Resources.NdcCarBannerHyperLinkText, string.Empty);
      configs["HotelAvailability"].LineBreakBeforeLink = configs["CarAvailability"].LineBreakBeforeLink = true;

      // The booking file banner opens the booking's trip summary; it is off for bookings of only airline-direct
      // air segments when the booking-file flag is on.
      NdcBannerConfig bookingFile = Banner("SHOW_BOOKING_FILE_BANNER", "/trip-summary/{recordLocator}", "NdcBookingFileBanner", Resources.NdcBannerText, Resources.NdcBannerHyperlinkText, string.Empty);
      bookingFile.LaunchRouteOption = Settings.Default.RouteOptionPnr;
      bookingFile.BookingFileDisplayFeatureFlag = BookingFileNdcOnlyFeatureFlag;
      bookingFile.NoLineBreaks = true;
      configs[Resources.HostCommand + "BookingFile"] = bookingFile;
    }

    private static NdcBannerConfig Banner(string featureFlag, string route, string eventName, string beforeText, string clickText, string afterText) => new NdcBannerConfig
    {
      FeatureFlag = featureFlag,
      LaunchRouteKey = route,
      LaunchRouteOption = Settings.Default.RouteOptionShop,
      EventName = eventName,
      BeforeText = beforeText,
      ClickText = clickText,
      AfterText = afterText,
    };

    public static NdcBannerConfigFactory Instance { get; } = new NdcBannerConfigFactory();

    public Dictionary<string, NdcBannerConfig> GetAll() => configs;

    /// <summary>
    /// The configuration of a source, or null for an unknown one.
    /// </summary>
    public NdcBannerConfig Get(string source) => source != null && configs.TryGetValue(source, out var config) ? config : null;
  }
}
