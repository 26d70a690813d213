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
  /// Interaction logic for NdcToolbarButton.xaml
  /// </summary>
  public partial class NdcToolbarButton : SmartPnrContextualToolbarButton
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="NdcToolbarButton"/> class.
    /// </summary>
    public NdcToolbarButton()
    {
      InitializeComponent();
    }
  }
}
