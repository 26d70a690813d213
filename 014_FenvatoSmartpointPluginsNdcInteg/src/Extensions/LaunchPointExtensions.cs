using System.Collections.Generic;
using System.Text.RegularExpressions;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Banner;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions
{
  /// <summary>
  /// Maps a launch source to its feature flag, launch route, telemetry event and booking-file flag through
  /// the launch source configuration.
  /// </summary>
  public static class LaunchPointExtensions
  {
    private static readonly Regex RoutePlaceholder = new Regex(@"\{(\w+)\}");

    /// <summary>
    /// The feature flag of the source; empty for an unknown source.
    /// </summary>
    public static string ToFeatureName(this string source, Dictionary<string, object> parameters)
    {
      return NdcBannerConfigFactory.Instance.Get(source)?.FeatureFlag ?? string.Empty;
    }

    /// <summary>
    /// The page the source launches, with its "{name}" parts filled from the parameters; null when the source
    /// launches nothing, and an empty route key when a parameter it needs is missing.
    /// </summary>
    public static LaunchRouteConfig ToLaunchRoute(this string source, Dictionary<string, object> parameters)
    {
      NdcBannerConfig config = NdcBannerConfigFactory.Instance.Get(source);
      if (string.IsNullOrEmpty(config?.LaunchRouteKey))
      {
        return null;
      }

      bool missing = false;
      string routeKey = RoutePlaceholder.Replace(config.LaunchRouteKey, match =>
      {
        object value = null;
        if (parameters?.TryGetValue(match.Groups[1].Value, out value) != true || string.IsNullOrEmpty(value?.ToString()))
        {
          missing = true;
          return string.Empty;
        }
        return System.Uri.EscapeDataString(value.ToString());
      });

      return new LaunchRouteConfig { LaunchRouteKey = missing ? string.Empty : routeKey, LaunchRouteOption = config.LaunchRouteOption };
    }

    /// <summary>
    /// The telemetry event of a launch from the source; the source itself when it names none.
    /// </summary>
    public static string ToEventName(this string source, Dictionary<string, object> parameters)
    {
      return NdcBannerConfigFactory.Instance.Get(source)?.EventName ?? source;
    }

    public static string GetBookingFileDisplayFeatureFlag(string source, Dictionary<string, object> parameters)
    {
      return NdcBannerConfigFactory.Instance.Get(source)?.BookingFileDisplayFeatureFlag ?? string.Empty;
    }
  }
}
