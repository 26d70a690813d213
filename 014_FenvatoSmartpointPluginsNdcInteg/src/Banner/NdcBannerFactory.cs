using System.Collections.Generic;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.ViewModels;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Views;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Banner
{
  /// <summary>
  /// Makes the banner of a launch source: its texts and size come from the source's configuration; a source
  /// without banner texts gets the default banner.
  /// </summary>
  public static class NdcBannerFactory
  {
    public static NdcBannerView Create(ISmartpointCloudFacade spc, Dictionary<string, object> parameters)
    {
      object source = null;
      parameters?.TryGetValue("source", out source);
      NdcBannerConfig config = NdcBannerConfigFactory.Instance.Get(source?.ToString());

      NdcBannerViewModel viewModel = config?.ClickText == null
        ? new NdcBannerViewModel(spc, parameters)
        : new NdcBannerViewModel(spc, parameters, config.BeforeText, config.ClickText, config.AfterText, config.Width, config.Height, config.LineBreakBeforeLink, config.NoLineBreaks);

      return new NdcBannerView { DataContext = viewModel };
    }
  }
}
