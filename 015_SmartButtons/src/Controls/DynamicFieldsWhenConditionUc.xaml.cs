/*
 * Code-behind for the when-condition control; it does nothing beyond loading its XAML markup in
 * the constructor.
 */
using SmartButtons.ViewModels;
using System.Windows.Controls;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for DynamicFieldsWhenConditionUc.xaml
    /// </summary>
    public partial class DynamicFieldsWhenConditionUc : UserControl
    {
        public DynamicFieldsWhenConditionUc()
        {
            InitializeComponent();
        }
    }
}
