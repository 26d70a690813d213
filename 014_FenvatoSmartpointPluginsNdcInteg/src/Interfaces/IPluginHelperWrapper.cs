using System.Collections.Generic;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces
{
  /// <summary>
  /// Opens the plug-in's web window and fills its search panel.
  /// </summary>
  public interface IPluginHelperWrapper
  {
    /// <summary>
    /// Gets the route to the page currently being displayed.
    /// </summary>
    string CurrentCompanionPath { get; }

    void ShowWindow(string routeOption, bool isFullScreen, string companionPath = "", string AdRequest = "");

    void PopulateSeachPanel(NdcParameters ndcParameters, IWpfWebBrowserAdapter browser);

    void SubscribeOnKeyPress(IEnumerable<ISmartTerminalWindow> smartTerminalWindows);

    void ShowWhatIsSpc();
  }
}
