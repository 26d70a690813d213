namespace Fenvato.Smartpoint.Plugins.ClientProfileManager.Commands
{
    using System;
    using System.Windows.Input;
    using Fenvato.ClientProfileViewer.Models;
    using Fenvato.ClientProfileViewer.ViewModels;
    using Fenvato.Smartpoint.Helpers.PNR;

    /// <summary>
    /// Move client profile command
    /// </summary>
    public class MoveProfileCommand : ICommand
    {
        /// <summary>
        /// Can execute changed event
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveProfileCommand" /> class
        /// </summary>
        /// <param name="viewModel">The ViewModel</param>
        /// <param name="moveClientProfileAction">action for Move Client Profile</param>
        /// <param name="defaultNotFoundCompany">Company that stands for no company found</param>
        public MoveProfileCommand(ClientProfileSearchControlViewModel viewModel, Func<ClientProfileSearchControlViewModel, bool> moveClientProfileAction, Company defaultNotFoundCompany)
        {
            this.ViewModel = viewModel;
            // Subscribing lets the command re-raise CanExecuteChanged whenever the move selection
            // changes. The view model keeps a reference to this command while the subscription
            // lasts, and viewModel must not be null.
            this.ViewModel.SelectedMoveItemChanged += this.ViewModel_SelectedMoveItemChanged;
            this.MoveClientProfileAction = moveClientProfileAction;
            this.NotFoundCompany = defaultNotFoundCompany;
        }

        /// <summary>
        /// Gets or sets ViewModel
        /// </summary>
        private ClientProfileSearchControlViewModel ViewModel { get; set; }

        /// <summary>
        /// Gets or sets MoveClientProfileAction
        /// </summary>
        private Func<ClientProfileSearchControlViewModel, bool> MoveClientProfileAction { get; set; }

        /// <summary>
        /// Gets or sets NotFoundCompany
        /// </summary>
        private Company NotFoundCompany { get; set; }

        /// <summary>
        /// Checks whether move command can be executed
        /// </summary>
        /// <param name="parameter">Expected Company</param>
        /// <returns>True - if command can be executed, False - in other case</returns>
        public bool CanExecute(object parameter)
        {
            // The parameter is compared with NotFoundCompany through its own Equals, so the
            // not-found company disables the command.
            return this.MoveClientProfileAction != null && parameter != null && !parameter.Equals(this.NotFoundCompany);
        }

        /// <summary>
        /// Executes command
        /// </summary>
        /// <param name="parameter">Expected Company</param>
        public void Execute(object parameter)
        {
            // Unlike CanExecute, this does not compare the parameter with NotFoundCompany.
            if (this.MoveClientProfileAction != null && parameter != null)
            {
                if (this.ViewModel.IsClosingAutomatically)
                {
                    // The close command is raised before the move action runs.
                    ApplicationCommands.Close.Execute(null, null);
                }

                this.MoveClientProfileAction(this.ViewModel);

                // The booking file is refreshed whatever the move action returns.
                Fenvato.Smartpoint.Helpers.PNR.PnrHelper.Instance.RefreshCurrentBookingFile();
            }
        }

        /// <summary>
        /// Handles move Selected Item changed
        /// </summary>
        /// <param name="sender">Sender element</param>
        /// <param name="e">Event arguments</param>
        private void ViewModel_SelectedMoveItemChanged(object sender, EventArgs e)
        {
            if (this.CanExecuteChanged != null)
            {
                // Forwards the view model's sender and arguments rather than this command.
                this.CanExecuteChanged(sender, e);
            }
        }
    }
}
