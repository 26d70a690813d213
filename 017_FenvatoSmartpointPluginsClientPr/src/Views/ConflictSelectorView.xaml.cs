namespace Fenvato.Smartpoint.Plugins.ClientProfileManager.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The conflicts dialog: one profile for every conflict, or one line per conflict type; Accept resolves them,
    /// Cancel closes the dialog and so cancels the move.
    /// </summary>
    public partial class ConflictSelectorView : UserControl
    {
        public ConflictSelectorView()
        {
            this.InitializeComponent();
            this.AcceptButton.Content = Properties.Resource.AcceptConflictManagerResolution;
            this.CancelButton.Content = Properties.Resource.CancelConflictManagerResolution;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this)?.Close();
        }
    }
}
