using System.Windows.Documents;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Views
{
    /// <summary>
    /// Header link of the return options of a two-step rail search that shows the outbound options again.
    /// </summary>
    public partial class BackToOutboundOptionsControl : Span
    {
        public BackToOutboundOptionsControl()
        {
            InitializeComponent();
            DataContext = new BackToOutboundOptionsControlViewModel();
        }
    }
}
