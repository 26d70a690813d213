/*
 * Code-behind for a SmartTileViewButton subclass whose only logic is loading its XAML content, so
 * its behaviour comes from the base class and the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Container;
using Fenvato.Smartpoint.Controls.MultiWindow;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.HybridCommonModule.Wrappers;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Wrappers;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Views
{
  /// <summary>
  /// Interaction logic for NdcSmartTileViewButton.xaml
  /// </summary>
  public partial class NdcSmartTileViewButton : SmartTileViewButton
  {
    public NdcSmartTileViewButton()
    {
      // Must run before any element named in the XAML is accessed.
      InitializeComponent();
    }
  }
}
