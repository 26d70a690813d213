/*
 * Provides one optional passenger row: a name, a form of address, a date of birth and an infant
 * check box. IsValid checks the row only when it is enabled and has a name, colouring failing
 * controls through LayoutHelper. Exists builds on that to say whether the row holds a usable
 * passenger. The chosen form-of-address index decides whether a date of birth is required and
 * whether the infant box may be ticked.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    /// <summary>
    /// Person line from UI
    /// </summary>
    public partial class PersonLine : UserControl
    {
        /// <summary>
        /// This has the same order as the list in PassengerNames. IsValid splits it by index:
        /// entries 1 to 3 forbid the infant box, and entries 4 and 5 require a date of birth.
        /// </summary>
        private string[] formOfAddressList = new string[]
        {
            string.Empty,
            Properties.Resources.PASSENGER_NAMES_MR_FORM_OF_ADDRESS_COMBO_ITEM,
            Properties.Resources.PASSENGER_NAMES_MRS_FORM_OF_ADDRESS_COMBO_ITEM,
            Properties.Resources.PASSENGER_NAMES_MS_FORM_OF_ADDRESS_COMBO_ITEM,
            Properties.Resources.PASSENGER_NAMES_MISS_FORM_OF_ADDRESS_COMBO_ITEM,
            Properties.Resources.PASSENGER_NAMES_MSTR_FORM_OF_ADDRESS_COMBO_ITEM
        };
        
        
        /// <summary>
        /// Constructor
        /// </summary>
        public PersonLine()
        {
            InitializeComponent();
            // Bindings such as FormOfAddressList resolve against this row itself.
            this.DataContext = this;
        }

        /// <summary>
        /// True, if the line is enabled, valid and filled in, False otherwise
        /// </summary>
        public bool Exists
        {
            // Calling IsValid here also repaints the row's highlights, so reading Exists changes
            // how the row looks.
            get { return this.IsEnabled && IsValid() && !string.IsNullOrEmpty(this.Person.Text); }
        }

        /// <summary>
        /// Form of address list
        /// </summary>
        public string[] FormOfAddressList
        {
            get
            {
                return this.formOfAddressList;
            }
        }

        /// <summary>
        /// Is person line valid?
        /// </summary>
        /// <returns>True if valid, False otherwise</returns>
        internal bool IsValid()
        {
            // Highlights are reset before the enabled and empty test, so a row that was flagged
            // and then cleared or disabled goes back to white.
            this.RestoreControlsBackground();
            ControlValidatorHelper validator = new ControlValidatorHelper();
            var errorBackground = System.Windows.Media.Brushes.LightCoral;
            errorBackground.Freeze();

            string errorString = string.Empty;
            bool isValid = true;
            // A disabled row or one with no name skips every check and returns true.
            if (this.IsEnabled && !string.IsNullOrEmpty(this.Person.Text))
            {
                errorString = string.Empty;
                if (!validator.IsValidControl(this.Person, out errorString))
                {
                    isValid = false;
                    LayoutHelper.UpdateControlLayout(this.Person, errorBackground, errorString);
                }

                if (this.FormOfAddress.SelectedIndex < 1)
                {
                    isValid = false;
                    string errorMessage = Properties.Resources.PASSENGER_NAMES_FORM_OF_ADDRESS_MANDATORY_ERROR_MSG;
                    LayoutHelper.UpdateControlLayout(this.FormOfAddress, errorBackground, errorMessage);
                }

                // Index 4 or 5 makes the date of birth mandatory, even when it is empty. With
                // index 2 and a blank date the check is skipped, but any date that is typed in is
                // always validated.
                if ((this.FormOfAddress.SelectedIndex > 3) || !string.IsNullOrEmpty(this.DateOfBirth.Text))
                {
                    errorString = string.Empty;
                    if (!validator.IsValidControl(this.DateOfBirth, out errorString))
                    {
                        isValid = false;
                        LayoutHelper.UpdateControlLayout(this.DateOfBirth, errorBackground, errorString);
                    }
                }

                // This also covers indexes 0 and -1, so an unselected row with the infant box
                // ticked gets both this error and the one above. IsChecked is read with .Value,
                // which throws if the check box is ever in its null (indeterminate) state.
                if (this.FormOfAddress.SelectedIndex <= 3)
                {
                    if (this.IsInfant.IsChecked.Value)
                    {
                        isValid = false;
                        string errorMessage = Properties.Resources.PASSENGER_NAMES_FORM_OF_ADDRESS_BAD_SELECTED_ERROR_MSG;
                        LayoutHelper.UpdateControlLayout(this.IsInfant, errorBackground, errorMessage);
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Resets the four row controls to white with no message. IsValid calls this first on every
        /// run.
        /// </summary>
        private void RestoreControlsBackground()
        {
            var noErrorbackground = System.Windows.Media.Brushes.White;
            LayoutHelper.UpdateControlLayout(this.Person, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.FormOfAddress, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.DateOfBirth, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.IsInfant, noErrorbackground, null);
        }
    }
}
