namespace Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.Views
{
  /// <summary>
  ///     Interaction logic for HotelRateRulesScreenView.xaml
  /// </summary>
  public partial class HotelRateRulesScreenView
  {
    /// <summary>
    /// Builds the rate rules paragraph; the named spans and runs in the XAML are filled through the
    /// data context.
    /// </summary>
    public HotelRateRulesScreenView()
    {
      InitializeComponent();
    }
  }
}
