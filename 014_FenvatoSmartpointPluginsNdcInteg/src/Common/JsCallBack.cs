/*
 * Exposes callbacks to COM clients through an automatically generated dual class interface. Each
 * callback runs synchronously on the dispatcher's thread, so UI objects are touched on that
 * thread. ReadySignal fills the browser's search panel with parameters built from the browser
 * address and then from the PNR segments, the last fare-shop entry or stored ad parameters.
 * CloseNdcWindow hides the browser window and refreshes the PNR viewer.
 */
namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common
{
  using System.Runtime.InteropServices;
  using System.Windows.Threading;

  using Autofac;

  using Fenvato.Smartpoint.Container;
  using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Wrappers;

  [ClassInterface(ClassInterfaceType.AutoDual)]
  [ComVisible(true)]
  public class JsCallBack
  {
    private readonly IPnrHelperWrapper _pnrHelperWrapper;
    private readonly Dispatcher _dispatcher;
    public JsCallBack(
      IPnrHelperWrapper pnrHelperWrapper,
      Dispatcher dispatcher)
    {
      this._pnrHelperWrapper = pnrHelperWrapper;
      this._dispatcher = dispatcher;
    }

    public void RefreshPnrViewer()
    {
      this._dispatcher.Invoke(() =>
      {
        this._pnrHelperWrapper.RefreshPnrViewer();
      });
    }

    public void ReadySignal()
    {
      this._dispatcher.Invoke(() =>
     {
       var uiHelperWrapper = SmartpointContainer.Instance.ResolveKeyed<IBrowserHelperWrapper>("BrowserHelper").GetUIHelperWrapper();
       var chromiumWebBrowser = uiHelperWrapper.GetSmartChromiumWebBrowser();
       // With no browser there is nothing to fill, so the callback ends without populating the
       // panel.
       if (chromiumWebBrowser is null)
         return;

       var ndcSegmentHelper = SmartpointContainer.Instance.Resolve<NdcSegmentHelper>();
       var conversionHelper = SmartpointContainer.Instance.Resolve<IConversionHelperWrapper>();

       var ndcParameters = new NdcParameters(chromiumWebBrowser.Address);

       // The cast requires the registered IPluginHelperWrapper to be a PluginHelperWrapper; any
       // other implementation makes it throw InvalidCastException.
       var pluginWrapper = (PluginHelperWrapper)SmartpointContainer.Instance.Resolve<IPluginHelperWrapper>();

       if (!pluginWrapper.IsAdRequest)
       {
         if (uiHelperWrapper.IsPricing())
         {
           ndcParameters = ndcSegmentHelper.PopulateSearchFromSegments(ndcParameters);
         }

         // The pricing and fare-shop checks are independent. When both hold, the fare-shop routing
         // is applied to the parameters already filled from segments.
         if (uiHelperWrapper.IsFareShop())
         {
           ndcParameters = ndcSegmentHelper.PopulateSearchFromShop(ndcParameters, conversionHelper.GetRoutingObject(uiHelperWrapper.GetLastEntry()));
         }
       }
       else
       {
         ndcParameters = pluginWrapper.IsAdRequest ? pluginWrapper.AdParameters : ndcParameters;
       }

       SmartpointContainer.Instance.Resolve<IPluginHelperWrapper>().PopulateSeachPanel(ndcParameters, chromiumWebBrowser);
     });
    }

    public void CloseNdcWindow()
    {
      this._dispatcher.Invoke(() =>
      {
        var uiHelperWrapper = SmartpointContainer.Instance.ResolveKeyed<IBrowserHelperWrapper>("BrowserHelper").GetUIHelperWrapper();
        uiHelperWrapper.HideBrowserWindow();
        // The viewer is refreshed after the window is hidden, within the same dispatcher call.
        this._pnrHelperWrapper.RefreshPnrViewer();
      });
    }
  }
}
