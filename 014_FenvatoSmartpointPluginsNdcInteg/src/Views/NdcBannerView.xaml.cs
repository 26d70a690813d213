/*
 * Code-behind for a WPF view whose only logic is its constructor, which builds the visual tree
 * declared in the paired XAML markup.
 */
using Fenvato.Smartpoint.Container;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using System.Net;
using System.Windows;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;
using Fenvato.Smartpoint.HybridCommonModule.Enums;
using static System.Net.WebRequestMethods;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Views
{
  /// <summary>
  /// Interaction logic for NdcBannerView.xaml
  /// </summary>
  public partial class NdcBannerView
  {
    public NdcBannerView()
    {
      // InitializeComponent is generated from the XAML, and named elements are only usable after
      // it returns.
      InitializeComponent();
    }
  }
}
