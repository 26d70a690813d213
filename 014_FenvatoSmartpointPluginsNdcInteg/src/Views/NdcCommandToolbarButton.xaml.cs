/*
 * Code-behind that makes the command button a SmartCommandToolbarButton and loads its XAML markup
 * on construction.
 */
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.UI;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Views
{
  /// <summary>
  /// Interaction logic for NdcCommandToolbarButton.xaml
  /// </summary>
  public partial class NdcCommandToolbarButton : SmartCommandToolbarButton
  {
    public NdcCommandToolbarButton()
    {
      InitializeComponent();
    }
  }
}
