namespace Fenvato.Smartpoint.Plugins.ClientProfileManager.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using Fenvato.Smartpoint.Plugins.ClientProfileManager.ViewModels;

    /// <summary>
    /// The Client Profile Manager dialog: the client profile search control on the view model's ChildDataContext,
    /// with the company name box the plug-in focuses.
    /// </summary>
    public partial class ClientProfileManagerView : UserControl
    {
        public ClientProfileManagerView()
        {
            this.InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ClientProfileManagerViewModel)?.LoadedCommand.Execute(null);
        }
    }
}
