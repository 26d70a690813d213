using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.DynamicFormLayout
{
    /// <summary>
    /// Interaction logic for Stack.xaml
    /// </summary>
    public partial class Stack : UserControl
    {
        /// <summary>
        /// The markup defines no content, so this shows nothing on its own.
        /// </summary>
        public Stack()
        {
            InitializeComponent();
        }
    }
}
