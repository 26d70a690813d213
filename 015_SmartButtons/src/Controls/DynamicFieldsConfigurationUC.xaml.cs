/*
 * Code-behind that loads the control's markup and disposes its view model when the control
 * unloads.
 */
using SmartButtons.ViewModels;
using System.Windows.Controls;

namespace SmartButtons.Controls
{
    // Interaction logic for DynamicFieldsConfigurationUC.xaml
    public partial class DynamicFieldsConfigurationUC : UserControl
    {
        public DynamicFieldsConfigurationUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the DataContext only if it is a DynamicFieldConfigurationVm; a null or other
        /// context is ignored.
        /// </summary>
        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            (DataContext as DynamicFieldConfigurationVm)?.Dispose();
        }
    }
}
