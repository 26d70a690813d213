namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common
{
  using System.Collections.Generic;

  using Autofac;
  using Autofac.Features.Indexed;

  using Fenvato.Smartpoint.Common;
  using Fenvato.Smartpoint.Container;
  using Fenvato.Smartpoint.Helpers.UI;
  using Fenvato.Smartpoint.Helpers;
  using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
  using Fenvato.Smartpoint.HybridCommonModule.Wrappers;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.ViewModels;

  /// <summary>
  /// Puts the airline-direct search into the search menus of the terminal windows and shows or hides the
  /// plug-in's buttons on the side and header toolbars.
  /// </summary>
  public class NdcHelper
  {
    /// <summary>
    /// When on, the search menus get the configurable (flex) layout instead of the classic one.
    /// </summary>
    internal const string FeatureFlagFlexMenu = "SHOW_FLEX_SEARCH_MENU";

    private readonly ButtonController _buttonController;
    private readonly IIndex<bool, INdcMenuStrategy> _menuStrategies;
    private readonly IFeatureCacheProvider _featureCacheProvider;

    public NdcHelper(ButtonController buttonController, IIndex<bool, INdcMenuStrategy> menuStrategies, IFeatureCacheProvider featureCacheProvider)
    {
      this._buttonController = buttonController;
      this._menuStrategies = menuStrategies;
      this._featureCacheProvider = featureCacheProvider;
    }

    /// <summary>
    /// The cloud pages need a signed-on agent: without one, the attempt to open the route is logged and
    /// reported; the caller goes on and shows its own message.
    /// </summary>
    public static void EnsureUserLoggedIn(string route, string companionPath)
    {
      string agent = SmartpointContainer.Instance.Resolve<IUIHelperWrapper>().GetAgentSignOnInformation();
      if (!string.IsNullOrEmpty(agent))
      {
        return;
      }

      Tracing.LogWarning($"NDC: no agent signed on while opening route '{route}' {companionPath}");
      ApplicationsInsightsTraceListenerWrapper.TraceEvent(
        NonLocalizableTelemetryResources.NdcUserNotSignedOn,
        Fenvato.Logging.TraceCustomEvent.EventType.Custom,
        NonLocalizableTelemetryResources.NdcUserNotSignedOnTelemetryCategory,
        Settings.Default.BrowserId);
    }

    public void AddNdcSearchInAllWindows(IEnumerable<ISmartTerminalWindow> smartTerminalWindows)
    {
      foreach (ISmartTerminalWindow smartTerminalWindow in smartTerminalWindows ?? new ISmartTerminalWindow[0])
      {
        this.AddNdcSearchInWindow(smartTerminalWindow);
      }
    }

    public void AddNdcSearchInWindow(ISmartTerminalWindow smartTerminalWindow)
    {
      this.AddNdcSearchInGridWindow(smartTerminalWindow?.SmartpointUserControl);
    }

    public void AddNdcSearchInGridWindow(SmartpointUserControl smartpointUserControl)
    {
      this._menuStrategies[this._featureCacheProvider.IsEnabled(FeatureFlagFlexMenu)].CreateMenu(smartpointUserControl);
    }

    public void ShowNdcButton()
    {
      this._buttonController.ShowNdcSideToolbarButton(new NdcCommandToolbarButtonViewModel());
      this._buttonController.ShowNdcHeaderToolbarButton(new NdcSmartTileViewButtonViewModel());
    }

    public void HideNdcButton()
    {
      this._buttonController.HideNdcSideToolbarButton();
      this._buttonController.HideNdcHeaderToolbarButton();
    }
  }
}
