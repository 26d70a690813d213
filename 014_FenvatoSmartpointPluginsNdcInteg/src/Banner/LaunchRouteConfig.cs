namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Banner
{
  /// <summary>
  /// The page a launch opens (its route key) and the window route option it opens in.
  /// </summary>
  public class LaunchRouteConfig
  {
    public string LaunchRouteKey { get; set; }

    public string LaunchRouteOption { get; set; }
  }
}
