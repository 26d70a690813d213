using System.Windows.Documents;
using AvailabilityLineViewModel = Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.ViewModels.AvailabilityLineViewModel;

namespace Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.Views
{
    /// <summary>
    /// Interaction logic for AvailabilityLine.xaml
    /// </summary>
    public partial class AvailabilityLine : Span
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AvailabilityLine" /> class
        /// </summary>
        public AvailabilityLine()
        {
            // Loads the line's content declared in the XAML, bound to the line's view model.
            InitializeComponent();
        }
        #endregion
    }
}
