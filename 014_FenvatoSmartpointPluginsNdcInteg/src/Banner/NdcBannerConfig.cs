namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Banner
{
  /// <summary>
  /// What one launch source (a screen, a host command or a feature of the plug-in) turns on and opens:
  /// its feature flag, the page it launches, its telemetry event and its banner texts.
  /// </summary>
  public class NdcBannerConfig
  {
    public string FeatureFlag { get; set; }

    /// <summary>
    /// A second flag that, when on, turns the feature off for bookings that hold only airline-direct air segments.
    /// </summary>
    public string BookingFileDisplayFeatureFlag { get; set; }

    /// <summary>
    /// The page the source launches; "{name}" is filled from the launch parameter of that name.
    /// </summary>
    public string LaunchRouteKey { get; set; }

    public string LaunchRouteOption { get; set; }

    public string EventName { get; set; }

    public string BeforeText { get; set; }

    public string ClickText { get; set; }

    public string AfterText { get; set; }

    public int? Width { get; set; }

    public int? Height { get; set; }

    public bool LineBreakBeforeLink { get; set; }

    public bool NoLineBreaks { get; set; }
  }
}
