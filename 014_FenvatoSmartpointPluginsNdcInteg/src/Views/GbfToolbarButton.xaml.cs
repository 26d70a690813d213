using Autofac;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Container;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.HybridCommonModule.Enums;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.HybridCommonModule.Wrappers;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;
using static System.Net.WebRequestMethods;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Views
{
  /// <summary>
  /// Interaction logic for GbfToolbarButton.xaml
  /// </summary>
  public partial class GbfToolbarButton : SmartPnrContextualToolbarButton
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GbfToolbarButton"/> class.
    /// </summary>
    public GbfToolbarButton()
    {
      InitializeComponent();
    }
  }
}
