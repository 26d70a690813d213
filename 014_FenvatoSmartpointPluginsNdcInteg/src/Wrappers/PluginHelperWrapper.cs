using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Input;
using Autofac;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Container;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Controls.BrowserControl;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.HybridCommonModule.Models;
using Fenvato.Smartpoint.HybridCommonModule.Wrappers;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;
using Fenvato.TravelData.Helpers;
using Logging = Fenvato.Logging;
using Traveldata = Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Wrappers
{
  /// <summary>
  /// Wrapper class for main NDC Plugin to help with testability.
  /// </summary>
  public class PluginHelperWrapper : IPluginHelperWrapper
  {
    /// <summary>
    /// Info helper wrapper to help check metadata for NDC carriers.
    /// </summary>
    private readonly IInfoHelperWrapper _infoHelperWrapper;

    /// <summary>
    /// PNR helper wrapper.
    /// </summary>
    private readonly IPnrHelperWrapper _pnrHelperWrapper;

    /// <summary>
    /// Helper methods to extract entries.
    /// </summary>
    private readonly IConversionHelperWrapper _conversionHelperWrapper;

    /// <summary>
    /// Browser wrapper for browser methods.
    /// </summary>
    private readonly IBrowserHelperWrapper _browserCommonWrapper;

    /// <summary>
    /// Route to the page currently being displayed.
    /// </summary>
    private string _currentCompanionPath;

    /// <summary>
    /// List of non companion paths without a '/api' prefix
    /// </summary>
    private readonly string[] _nonCompanionPaths = new string[] { "hotels" };

    /// <summary>
    /// Session token wrapper.
    /// </summary>
    private readonly ISessionTokenWrapper _sessionTokenWrapper;

    /// <summary>
    /// Constructor for NDC plugin wrapper.
    /// </summary>
    /// <param name="infoHelperWrapper">Helper to get metadata for NDC carriers.</param>
    /// <param name="pnrHelperWrapper">Helper wrapper to get current booking file.</param>
    /// <param name="conversionHelperWrapper">Helper wrapper to get user input commands.</param>
    /// <param name="browserCommonWrapper">Helper wrapper for browser wrapper methods.</param>
    /// <param name="sessionTokenWrapper">Session token wrapper.</param>
    public PluginHelperWrapper(
      IInfoHelperWrapper infoHelperWrapper,
      IPnrHelperWrapper pnrHelperWrapper,
      IConversionHelperWrapper conversionHelperWrapper,
      IBrowserHelperWrapper browserCommonWrapper,
      ISessionTokenWrapper sessionTokenWrapper)
    {
      _infoHelperWrapper = infoHelperWrapper;
      _pnrHelperWrapper = pnrHelperWrapper;
      _conversionHelperWrapper = conversionHelperWrapper;
      _browserCommonWrapper = browserCommonWrapper;
      _sessionTokenWrapper = sessionTokenWrapper;
      // Starts with no AD request and an empty path, so the first call with a non-empty path
      // counts as a path change.
      IsAdRequest = false;
      _currentCompanionPath = string.Empty;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the previous state of the NDC window was full screen.
    /// </summary>
    public bool PreviousFullScreen { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether Control key is being pressed
    /// </summary>
    public bool IsControlKeyPressed { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether Alt key is being pressed
    /// </summary>
    public bool IsAltKeyPressed { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether request is search from AD
    /// </summary>
    public bool IsAdRequest { get; set; }

    /// <summary>
    /// Gets or sets NDC query parameters on first openning of plugin from AD request.
    /// </summary>
    public NdcParameters AdParameters { get; set; }

    /// <inheritdoc/>
    public string CurrentCompanionPath
    {
      get { return _currentCompanionPath; }
    }

    /// <summary>
    /// Shows plugin window.
    /// </summary>
    /// <param name="routeOption">Route option string.</param>
    /// <param name="isFullScreen">Indicates whether full screen or small.</param>
    /// <param name="companionPath">Indicates the route to the page currently being displayed.</param>
    /// <param name="AdRequest">Ad string if request from AD icon.</param>
    public void ShowWindow(string routeOption, bool isFullScreen, string companionPath = "", string AdRequest = "")
    {
      // The component is opened before focusing so that the browser window exists when it is
      // looked up.
      OpenComponent(routeOption, isFullScreen, companionPath, AdRequest);

      Fenvato.Smartpoint.Common.ISmartpointWindow smartBrowserWindow = _browserCommonWrapper.GetUIHelperWrapper().GetSmartBrowserWindow();

      // With no browser window, for example when the user was not logged in, nothing is focused or
      // shown.
      if (smartBrowserWindow != null)
      {
        smartBrowserWindow.Focus();

        _browserCommonWrapper.GetUIHelperWrapper().ShowBrowserWindow();
      }
    }

    /// <inheritdoc/>
    public void PopulateSeachPanel(NdcParameters ndcParameters, IWpfWebBrowserAdapter browser)
    {
      // This call is made before the null-conditional checks below, so a null ndcParameters throws
      // here.
      string json = ndcParameters.GetSearchPanelInfo();

      Dictionary<string, OnD> onDs = ndcParameters?.SearchPanelCollection?.OnDs;
      if (onDs != null)
      {
        // The search panel is only pushed to the page for fare shop routes that have origin and
        // destination entries.
        if (ndcParameters.RouteOption == UnlocalizableResources.FareShop)
        {
          System.Threading.Tasks.Task.Run(() =>
            {
              // The script call is marshalled back to the UI thread because the browser must be
              // called from its dispatcher.
              System.Windows.Application.Current.Dispatcher.Invoke(() =>
              {
                browser?.ExecuteScriptAsync("window.populateSearchPanel", json);
              });
            });
        }
      }
    }

    /// <summary>
    /// Adding event for hot keys.
    /// </summary>
    /// <param name="smartTerminalWindows">Current terminal windows.</param>
    public void SubscribeOnKeyPress(IEnumerable<ISmartTerminalWindow> smartTerminalWindows)
    {
      // Handlers are added each time this is called, so calling it twice for the same window
      // subscribes them twice.
      if (smartTerminalWindows != null)
      {
        foreach (Fenvato.Smartpoint.Common.ISmartTerminalWindow smartpointWindow in smartTerminalWindows)
        {
          if (smartpointWindow.SmartpointUserControl != null)
          {
            smartpointWindow.SmartpointUserControl.PreviewKeyDown += CurrentSmartpointUserControl_PreviewKeyDown;
            smartpointWindow.SmartpointUserControl.PreviewKeyUp += CurrentSmartpointUserControl_PreviewKeyUp;
            smartpointWindow.SmartpointUserControl.KeyDown += CurrentSmartpointUserControl_KeyDown;
          }
        }
      }
    }

    /// <summary>
    /// Shows the what is spc article in a browser window.
    /// </summary>
    public void ShowWhatIsSpc()
    {
      // A missing or empty setting means the article window is simply not opened.
      string cloudArticle = Settings.Default.WhatIsSpcUrl ?? string.Empty;

      if (!string.IsNullOrEmpty(cloudArticle))
      {
        Uri uri = new Uri(cloudArticle);

        Fenvato.Smartpoint.Common.ISmartBrowserWindow smartBrowserWindow = UIHelper.Instance.CreateNewSmartBrowserWindow("WhatIsSpcBrowser");

        ((Fenvato.Smartpoint.Common.ISmartpointWindow)smartBrowserWindow).WindowStyle = System.Windows.WindowStyle.None;
        ((Fenvato.Smartpoint.Common.ISmartpointWindow)smartBrowserWindow).Title = Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties.Resources.SearchMenuWhatIsCloud;

        SmartWebView2BrowserControl browserControl = ((Fenvato.Smartpoint.Common.ISmartpointWindow)smartBrowserWindow).Content as SmartWebView2BrowserControl;

        // A reused window already has its content, so the control, navigation and owner hook are
        // only set up the first time.
        if (browserControl == null)
        {
          browserControl = new SmartWebView2BrowserControl(false, string.Empty, true);
          browserControl.Background = (System.Windows.Media.Brush)System.Windows.Application.Current.FindResource("DefaultcolorsColorsWhite");
          browserControl.NavigateTo(uri);

          ((Fenvato.Smartpoint.Common.ISmartpointWindow)smartBrowserWindow).Content = browserControl;

          ((Fenvato.Smartpoint.Common.ISmartpointWindow)smartBrowserWindow).Loaded += (sender, args) =>
          {
            ((Fenvato.Smartpoint.Common.ISmartpointWindow)smartBrowserWindow).Owner =
                    UIHelper.Instance.GetOwnerWindow(UIHelper.Instance.CurrentTEControl.SmartTerminalWindow);
          };
        }

        ((Fenvato.Smartpoint.Common.ISmartpointWindow)smartBrowserWindow).Show();
      }
    }

    /// <summary>
    /// Open plugin window.
    /// </summary>
    /// <param name="routeOption">Route option string.</param>
    /// <param name="isFullScreen">Indicates whether full screen or small.</param>
    /// <param name="companionPath">Indicates the route to the page currently being displayed.</param>
    /// <param name="adRequest">Ad string if request from AD icon.</param>
    private void OpenComponent(string routeOption, bool isFullScreen, string companionPath = "", string adRequest = "")
    {
      // Login is checked first with the route and path so that the requested page can be shown
      // after signing in.
      NdcHelper.EnsureUserLoggedIn(routeOption, companionPath);
      IUIHelperWrapper uiHelperWrapper = _browserCommonWrapper.GetUIHelperWrapper();

      // A PCC and a workflow id are both required; without either, an emulation message is shown
      // instead.
      if (!string.IsNullOrEmpty(uiHelperWrapper.GetCurrentPcc())
       && !string.IsNullOrEmpty(uiHelperWrapper.GetWorkflowId()))
      {
        var ndcParameters = new NdcParameters
        {
          Pcc = uiHelperWrapper.GetCurrentPcc(),
          Gds = uiHelperWrapper.GetCurrentGds(),
          SpVersion = _infoHelperWrapper.GetSmartpointDesktopVersion(),
          SearchSource = Settings.Default.Source,
          WorkflowId = uiHelperWrapper.GetWorkflowId(),
          FullScreen = isFullScreen,
          RouteOption = routeOption,
          Gtid = uiHelperWrapper.GetGtid(),
          Pnr = this._pnrHelperWrapper.GetCurrentRecordLocator() ?? string.Empty,
          DesktopSessionId = ApplicationsInsightsTraceListenerWrapper.GetDesktopSessionId(),
          AgencyCountry = uiHelperWrapper.GetAgencyCountry(),
          AgencyCity = uiHelperWrapper.GetAgencyCity(),
          AgencyState = uiHelperWrapper.GetAgencyState(),
          AgentSignOn = uiHelperWrapper.GetAgentSignOnInformation(),
          CurrentWorkArea = uiHelperWrapper.GetCurrentWorkArea(),
          PluginVersion = PluginVersionOverride.PluginVersion,
          CompanionPath = companionPath,
          app ="companion"
        };

        // Paths such as "hotels" are not companion pages, so the app marker is cleared for them.
        if (IsNonCompanionApp(companionPath))
        {
          ndcParameters.app = string.Empty;
        }

        // For Sabre sessions, both the companion path and the app marker are always cleared.
        if (uiHelperWrapper.GetCurrentGds().Equals(Traveldata::Gds.Sabre.ToCode()))
        {
          ndcParameters.CompanionPath = string.Empty;
          ndcParameters.app = string.Empty;
        }
        bool isCompanionPathChanges = false;
        // A change of path is recorded here so that the existing browser window can be closed and
        // reopened below.
        if (_currentCompanionPath!=companionPath)
        {
          isCompanionPathChanges = true;
          _currentCompanionPath = companionPath;
        }

        IsAdRequest = false;

        ndcParameters.ClearSearchPanelInfo();

        NdcSegmentHelper ndcSegmentHelper = Container.SmartpointContainer.Instance.Resolve<NdcSegmentHelper>();

        // A non-empty AD string takes priority over the pricing and fare shop prefill paths.
        IsAdRequest = !string.IsNullOrEmpty(adRequest);

        if (!IsAdRequest && uiHelperWrapper.IsPricing())
        {
          ndcParameters = ndcSegmentHelper.PopulateSearchFromSegments(ndcParameters);
        }

        if (!IsAdRequest && uiHelperWrapper.IsFareShop())
        {
          // The last terminal entry is parsed into routings to prefill the shop search.
          ndcParameters = ndcSegmentHelper.PopulateSearchFromShop(ndcParameters, _conversionHelperWrapper.GetRoutingObject(uiHelperWrapper.GetLastEntry()));
        }

        if (IsAdRequest)
        {
          ndcParameters = ndcSegmentHelper.PopulateSearchFromAdRequest(ndcParameters, adRequest);

          // Kept so the AD query can be reused when the plugin is first opened from an AD request.
          AdParameters = ndcParameters;

          // The route is switched only after prefill so that telemetry records an AD request
          // instead of the original route.
          routeOption = Settings.Default.RouteOptionAdRequest;
        }

        PreviousFullScreen = isFullScreen;

        var properties = new Dictionary<string, object>()
        {
          { "CloseNDCWindow", ndcParameters.CloseNDCWindow },
          { "SearchPanelCollection", ndcParameters.SearchPanelCollection },
        };

        if (UIHelper.Instance?.CurrentTEControl?.Gds.ToCode().Equals(Traveldata::Gds.Amadeus.ToCode()) == true)
        {
          // The token is passed as a delegate so that the page reads a current session token each
          // time it is called.
          properties.Add("Token", new Func<string>(() =>
          {
            return _sessionTokenWrapper.GetSessionToken();
          }));
        }

        if(isCompanionPathChanges)
        {
          // A forced close is needed so that the old window actually closes before the new path
          // opens; the flag is reset after Open.
          _browserCommonWrapper.SetForceCloseBrowserWindow();
          uiHelperWrapper.GetSmartBrowserWindow()?.Close();
        }

        _browserCommonWrapper.Open(
          model: ndcParameters,
          mute: string.Empty,
          properties: properties,
          jsFunctions: new JsCallBack(
            _pnrHelperWrapper,
            uiHelperWrapper.GetCurrentSmartTerminalWindow().Dispatcher),
          width: 0,
          height: 0,
          marginRight: 0);

        _browserCommonWrapper.ResetForceCloseBrowserWindow();

        SendClickTelemetry(routeOption);
      }
      else
      {
        uiHelperWrapper.ShowMessage(Resources.NdcEmulationMessage);
      }
    }

    /// <summary>
    /// Check if current displayed page is not compainion but mostly embedded at standard path (\nextgen)
    /// </summary>
    /// <param name="companionPath">Path of displayer page.</param>
    /// <returns>Return whether companion or not</returns>
    private bool IsNonCompanionApp(string companionPath)
    {
      if (string.IsNullOrEmpty(companionPath))
      {
        return false;
      }

      // The match is a case-insensitive substring test, so any path containing "hotels" counts.
      return _nonCompanionPaths.Any(path => companionPath.IndexOf(path, StringComparison.OrdinalIgnoreCase) >= 0);
    }

    /// <summary>
    /// Key down event.
    /// </summary>
    /// <param name="sender">Object sent to key down event.</param>
    /// <param name="e">Key event arguments.</param>
    private void CurrentSmartpointUserControl_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Alt arrives as SystemKey, not Key, so the check uses SystemKey.
      if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
      {
        IsAltKeyPressed = true;
      }
    }

    /// <summary>
    /// Key up event.
    /// </summary>
    /// <param name="sender">Object sent to key up event.</param>
    /// <param name="e">Key event arguments.</param>
    private void CurrentSmartpointUserControl_PreviewKeyUp(object sender, KeyEventArgs e)
    {
      if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
      {
        IsAltKeyPressed = false;
      }
    }

    private void CurrentSmartpointUserControl_KeyDown(object sender, KeyEventArgs e)
    {
      // Alt+A opens the shop route in full screen; the flag is cleared first so that a held Alt
      // does not reopen it.
      if (IsAltKeyPressed && e.SystemKey == Key.A)
      {
        IsAltKeyPressed = false;

        ShowWindow(Settings.Default.RouteOptionShop, true);
      }
    }

    /// <summary>
    /// Send link click telemetry when button is opening new window.
    /// </summary>
    /// <param name="routeOption">Route option string.</param>
    private void SendClickTelemetry(string routeOption)
    {
      // Only the shop, PNR and AD routes send click telemetry; other routes send none.
      if (routeOption == Settings.Default.RouteOptionShop)
      {
        ApplicationsInsightsTraceListenerWrapper.TraceEvent(
          NonLocalizableTelemetryResources.NdcFlightSearchTelemetry,
          Logging::TraceCustomEvent.EventType.Informational,
          NonLocalizableTelemetryResources.NdcTelemetryCategory,
          Settings.Default.BrowserId);
      }

      if (routeOption == Settings.Default.RouteOptionPnr)
      {
        ApplicationsInsightsTraceListenerWrapper.TraceEvent(
          NonLocalizableTelemetryResources.NdcPnrTelemetry,
          Logging::TraceCustomEvent.EventType.Informational,
          NonLocalizableTelemetryResources.NdcTelemetryCategory,
          Settings.Default.BrowserId);
      }

      if (routeOption == Settings.Default.RouteOptionAdRequest)
      {
        ApplicationsInsightsTraceListenerWrapper.TraceEvent(
          NonLocalizableTelemetryResources.NdcAdTelemetry,
          Logging::TraceCustomEvent.EventType.Informational,
          NonLocalizableTelemetryResources.NdcTelemetryCategory,
          Settings.Default.BrowserId);
      }
    }
  }
}
