using System.Windows.Documents;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Views
{
    /// <summary>
    /// Header warning of a rail shop that modifies a booking: the change cannot be made from the terminal.
    /// </summary>
    public partial class ModifyShoppingWarningControl : Span
    {
        public ModifyShoppingWarningControl()
        {
            InitializeComponent();
        }
    }
}
