namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form
{
    using System.Windows;
    using System.Windows.Media;

    using Fenvato.MvvmHelper;
    using Fenvato.Smartpoint.Enterprise.Model;
    using Fenvato.SmartpointPro.Utils.Properties;

    /// <summary>
    /// The ProfileCreationFormViewModel class
    /// </summary>
    public class ProfileCreationFormViewModel : DynamicFormViewModel
    {
        /// <summary>
        /// The hasError
        /// </summary>
        private bool hasError;

        /// <summary>
        /// The lostFocus
        /// </summary>
        private RelayCommand lostFocus;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileCreationFormViewModel"/> class from scratch.
        /// </summary>
        /// <param name="accountActivity">The account activity.</param>
        /// <param name="logoStrem">The logo strem.</param>
        /// <param name="title">The title.</param>
        public ProfileCreationFormViewModel(AccountActivity accountActivity, ImageSource logoStrem, string title) : base(accountActivity, logoStrem, title)
        {
        }

        /// <summary>
        /// Gets or sets the name of the client file.
        /// </summary>
        /// <value>
        /// The name of the client file.
        /// </value>
        public string ClientFileName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has error.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has error; otherwise, <c>false</c>.
        /// </value>
        public bool HasError
        {
            get
            {
                return this.hasError;
            }

            set
            {
                this.hasError = value;
                this.OnPropertyChanged("HasError");
            }
        }

        /// <summary>
        /// Gets the lost focus.
        /// </summary>
        /// <value>
        /// The lost focus.
        /// </value>
        public RelayCommand LostFocus
        {
            get
            {
                // The field is never assigned, so each read returns a new command instance.
                return this.lostFocus ?? new RelayCommand(this.LostFocusAction);
            }
        }

        /// <summary>
        /// Gets or sets the client file name visibility.
        /// </summary>
        /// <value>
        /// The client file name visibility.
        /// </value>
        public Visibility ClientFileNameVisibility { get; set; }

        /// <summary>
        /// Validates this form.
        /// </summary>
        /// <returns>Flag indicating whether or not if valid</returns>
        public override bool ValidateForm()
        {
            // HasError covers only the client file name; a failure in the base validation leaves
            // it false.
            this.HasError = false;

            // The client file name is required only while its field is visible; an empty string
            // counts as missing the same as null.
            if (string.IsNullOrEmpty(this.ClientFileName) && this.ClientFileNameVisibility == Visibility.Visible)
            {
                // On this failure the base checks are skipped, so other field errors only show
                // once a file name is entered.
                this.ErrorMessage = Resources.DefaultErrorMessage;
                this.HasError = true;
                return false;
            }

            // The base method clears ErrorMessage before validating the groups.
            return base.ValidateForm();
        }

        /// <summary>
        /// Lost focuse action
        /// </summary>
        /// <param name="obj">The object</param>
        private void LostFocusAction(object obj)
        {
            // Validation runs on every focus loss so the error message refreshes as the user
            // leaves a field; the result is ignored.
            this.ValidateForm();
        }
    }
}
