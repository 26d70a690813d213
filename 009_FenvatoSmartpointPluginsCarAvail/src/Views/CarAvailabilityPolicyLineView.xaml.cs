namespace Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting.Views
{
    /// <summary>
    /// The view to handle the graphical of Car Availability in Highlighting Module.
    /// </summary>
    public partial class CarAvailabilityPolicyLineView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CarAvailabilityPolicyLineView"/> class.
        /// </summary>
        public CarAvailabilityPolicyLineView()
        {
            // Builds the vendor, car type, rate and trip quote hyperlinks declared in the XAML for
            // one availability line.
            this.InitializeComponent();
        }
    }
}
