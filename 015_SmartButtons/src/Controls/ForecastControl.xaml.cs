using System.Windows.Controls;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for ForecastControl.xaml
    /// </summary>
    public partial class ForecastControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML, which holds an empty Grid.
        /// </summary>
        public ForecastControl()
        {
            this.InitializeComponent();
        }
    }
}
