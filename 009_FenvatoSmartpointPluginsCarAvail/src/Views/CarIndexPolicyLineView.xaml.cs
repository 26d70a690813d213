namespace Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting.Views
{
    /// <summary>
    /// The view to handle the graphical of Car Index in Highlighting Module.
    /// </summary>
    public partial class CarIndexPolicyLineView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CarIndexPolicyLineView"/> class.
        /// </summary>
        public CarIndexPolicyLineView()
        {
            // Builds the single vendor hyperlink declared in the XAML for one car index line.
            this.InitializeComponent();
        }
    }
}
