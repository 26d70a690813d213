using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Fenvato.TravelData;
using System.Globalization;
using Fenvato.Smartpoint.Plugins.LccInterceptor.Properties;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    /// <summary>
    /// Interaction logic for PersonLineForSOA.xaml
    /// </summary>
    public partial class PersonLineForSOA : UserControl
    {
        /// <summary>
        /// The form of address list
        /// </summary>
        private string[] _formOfAddressList = new string[] 
        { 
            string.Empty, 
            Properties.Resources.PASSENGER_NAMES_MR_FORM_OF_ADDRESS_COMBO_ITEM,
            Properties.Resources.PASSENGER_NAMES_MRS_FORM_OF_ADDRESS_COMBO_ITEM,
            Properties.Resources.PASSENGER_NAMES_MS_FORM_OF_ADDRESS_COMBO_ITEM,
            Properties.Resources.PASSENGER_NAMES_MISS_FORM_OF_ADDRESS_COMBO_ITEM,
            Properties.Resources.PASSENGER_NAMES_MASTER_FORM_OF_ADDRESS_COMBO_ITEM 
        };
        /// <summary>
        /// Gets the form of address list.
        /// </summary>
        /// <value>The form of address list.</value>
        public string[] FormOfAddressList
        {
            // The blank first item lets a title be cleared back to no selection.
            get { return this._formOfAddressList; }
        }
        /// <summary>
        /// The gender list
        /// </summary>
        private string[] _genderList = new string[] 
        { 
            string.Empty, 
            Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_GENDER_MALE_COMBO_ITEM, 
            Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_GENDER_FEMALE_COMBO_ITEM 
        };
        /// <summary>
        /// Gets the gender list.
        /// </summary>
        /// <value>The gender list.</value>
        public string[] GenderList
        {
            // The blank first item can be picked; IsValid treats a blank gender the same as no
            // selection.
            get { return this._genderList; }
        }

        /// <summary>
        /// The passenger type list
        /// </summary>
        private string[] _passengerTypeList = new string[] 
        { 
            string.Empty, 
            Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_TYPE_CODE_ADT_COMBO_ITEM,
            Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_TYPE_CODE_CHD_COMBO_ITEM, 
            Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_TYPE_CODE_INF_COMBO_ITEM 
        };
        /// <summary>
        /// Gets the passenger type list.
        /// </summary>
        /// <value>The passenger type list.</value>
        public string[] PassengerTypeList
        {
            get { return _passengerTypeList; }
        }        
       
        /// <summary>
        /// Initializes a new instance of the <see cref="PersonLineForSOA"/> class.
        /// </summary>
        public PersonLineForSOA()
        {
            InitializeComponent();
            // The XAML bindings for the lists and country combos read properties of this control,
            // so the control must be its own binding source.
            DataContext = this; //set databinding source            
        }

        /// <summary>
        /// Gets the passport nationality countries.
        /// </summary>
        /// <value>The passport nationality countries.</value>
        public Dictionary<string, string> PassportNationalityCountries
        {
            // Each read builds a fresh dictionary through a full location search, so every binding
            // that reads this pays that cost again.
            get { return this.GetCountries(); }
        }
        /// <summary>
        /// Gets the passport issue countries.
        /// </summary>
        /// <value>The passport issue countries.</value>
        public Dictionary<string, string> PassportIssueCountries
        {
            // Keyed by country code, like the nationality list, because the combo's
            // SelectedValuePath is Key.
            get { return this.GetCountries(); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance exists.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance exists; otherwise, <c>false</c>.
        /// </value>
        public bool Exists
        {
            get
            {
                // A line counts as filled only when it is enabled and has a name; passport or
                // birth details without a name do not make it exist.
                return this.IsEnabled && !string.IsNullOrEmpty(this.Person.Text);
            }
        }

        /// <summary>
        /// Determines whether the specified error message is valid.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>
        /// 	<c>true</c> if the specified error message is valid; otherwise, <c>false</c>.
        /// </returns>
        internal bool IsValid(out string errorMessage)
        {
            // Restore control background in case of corrected control data entry
            this.RestoreControlsBackground();


            // Initialize a new instance of the control validator helper
            ControlValidatorHelper validator = new ControlValidatorHelper();

            // Initialize a brush colour to colour problem controls.
            SolidColorBrush _errorBackgroundBrush = Brushes.LightCoral;
            _errorBackgroundBrush.Freeze();
            // Initialize error message
            errorMessage = string.Empty;
            // Every check below runs even after a failure, so all problems are highlighted at
            // once. Each failing check adds one message ending in a newline.
            bool isValid = true;

            // if name line is not available - validating not required. return
            if (!this.IsEnabled)
            {
                // Backgrounds are restored before this return, so a disabled line also loses any
                // earlier error colouring.
                return isValid;
            }

            // If person name is provided
            if (!string.IsNullOrEmpty(this.Person.Text))
            {
                // An empty name is not an error here; only a name that is present gets validated.
                // The birth date below is parsed with the invariant culture, so "31/05/2001"
                // fails, because 31 is read as the month.
                string nameErrorMessage = string.Empty;

                // If person name is invalid
                if (!validator.IsValidControl(this.Person, out nameErrorMessage))
                {
                    // set validation to false
                    isValid = false;

                    // Update the control layout
                    LayoutHelper.UpdateControlLayout(this.Person, _errorBackgroundBrush, nameErrorMessage);

                    // Update the error message
                    errorMessage = errorMessage + nameErrorMessage + "\n";
                }
            }

            // Define a new instance of DateTime
            DateTime testDateTime;

            // check whether birth date is a valid date
            if (!string.IsNullOrEmpty(this.DateOfBirth.Text) &&
                !DateTime.TryParse(this.DateOfBirth.Text, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None,
                    out testDateTime))
            {
                // set validation to false
                isValid = false;

                // Initialize variable for invalid date string
                var _invalidDateString = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.INVALID_DATE_ERROR_MSG;

                // Update the control layout
                LayoutHelper.UpdateControlLayout(this.DateOfBirth, _errorBackgroundBrush, _invalidDateString);

                // Update the error message
                errorMessage = errorMessage + _invalidDateString + "\n";
            }
            
           // Gender is mandatory if the DOB is entered and vice versa.

            if (!string.IsNullOrEmpty(this.DateOfBirth.Text))
            {
                // This runs whenever birth date text is present, even if the date failed to parse.
                // Null means nothing is selected; an empty string means the blank first gender
                // item was picked.
                if (this.Gender.SelectedValue == null || string.IsNullOrEmpty(this.Gender.SelectedValue.ToString()))
                {
                    // set validation to false
                    isValid = false;

                    // Initialize variable for gender required string
                    var _genderReqdString = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.GENDER_REQUIRED;

                    // Update the control layout
                    LayoutHelper.UpdateControlLayout(this.Gender, _errorBackgroundBrush, _genderReqdString);

                    // Update the error message
                    errorMessage = errorMessage + _genderReqdString + "\n";
                }
            }
            // This is the reverse rule: a gender without a birth date. Null is excluded first so
            // that the ToString call below cannot fail.
            if (string.IsNullOrEmpty(this.DateOfBirth.Text) && this.Gender.SelectedValue != null)
            {
                // Picking the blank gender item counts as no gender, so it does not require a
                // birth date.
                if (!string.IsNullOrEmpty(this.Gender.SelectedValue.ToString()))
                {
                    // set validation to false
                    isValid = false;

                    // Initialize variable for birth date required string
                    var _birthDateReqdString = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.DATE_OF_BIRTH_REQUIRED;

                    // Update the control layout
                    LayoutHelper.UpdateControlLayout(this.DateOfBirth, _errorBackgroundBrush, _birthDateReqdString);

                    // Update the error message
                    errorMessage = errorMessage + _birthDateReqdString + "\n";
                }
            }

            // If passport number is entered, nationality, issuing country and expiry date must be entered

            if (!string.IsNullOrEmpty(this.PassportNumber.Text) && (this.Nationality.SelectedValue == null))
            {
                // Initialize variable for nationality error string
                var _nationalityErrorString = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.NATIONALITY_MANDATORY_ERROR_MSG;
                // set validation to false
                isValid = false;

                // Update the control layout
                LayoutHelper.UpdateControlLayout(this.Nationality, _errorBackgroundBrush, _nationalityErrorString);

                // Update the error message
                errorMessage = errorMessage + _nationalityErrorString + "\n";
            }

            // Only a null selection is tested for nationality and issuing country. Both checks
            // apply only when a passport number is present.
            if (!string.IsNullOrEmpty(this.PassportNumber.Text) && (this.PassportIssueCountry.SelectedValue == null))
            {
                // Initialize variable for issuing country error string
                var _issuingCountryString = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.ISSUING_COUNTRY_ERROR_MSG;

                // set validation to false
                isValid = false;

                // Update the control layout
                LayoutHelper.UpdateControlLayout(this.PassportIssueCountry, _errorBackgroundBrush, _issuingCountryString);

                // Update the error message
                errorMessage = errorMessage + _issuingCountryString + "\n";
            }

            // An empty expiry date is reported only here. The parse block below needs both fields
            // filled, so one problem does not produce two messages.
            if (!string.IsNullOrEmpty(this.PassportNumber.Text) && string.IsNullOrEmpty(this.PassportExpiryDate.Text))
            {
                // set validation to false
                isValid = false;

                // Initialize variable for expiry date required string
                var _expiryDateString = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.EXPIRYDATE_MANDATORY_ERROR_MSG;

                // Update the control layout
                LayoutHelper.UpdateControlLayout(this.PassportExpiryDate, _errorBackgroundBrush, _expiryDateString);

                // Update the error message
                errorMessage = errorMessage + _expiryDateString + "\n";
            }

            // Define a new instance of DateTime
            DateTime passportDateTime;            

            // A badly formed date and a past date give the same message. A date-only expiry parses
            // to midnight, so an expiry dated today already fails once the day has started.
            if(!string.IsNullOrEmpty(this.PassportNumber.Text)  && !string.IsNullOrEmpty(this.PassportExpiryDate.Text))//both passport number and expiry date are filled           
            {
                // check whether passport expiry date is a valid date
                if (!DateTime.TryParse(this.PassportExpiryDate.Text, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out passportDateTime))
                {
                    // set validation to false
                    isValid = false;

                    // Initialize variable for invalid date string
                    var _invalidExpiryDateString = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.INVALID_PAsSPORT_EXPIRYDATE_ERROR_MSG;

                    // Update the control layout
                    LayoutHelper.UpdateControlLayout(this.PassportExpiryDate, _errorBackgroundBrush, _invalidExpiryDateString);

                    // Update the error message
                    errorMessage = errorMessage + _invalidExpiryDateString + "\n";
                }
                else if (DateTime.Now > passportDateTime)
                {

                    // set validation to false
                    isValid = false;

                    // Initialize variable for invalid date string
                    var _invalidExpiryDateString = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.INVALID_PAsSPORT_EXPIRYDATE_ERROR_MSG;

                    // Update the control layout
                    LayoutHelper.UpdateControlLayout(this.PassportExpiryDate, _errorBackgroundBrush, _invalidExpiryDateString);

                    // Update the error message
                    errorMessage = errorMessage + _invalidExpiryDateString + "\n";
                }
            }
            // When this is false, errorMessage holds every message, one per line, in the order of
            // the checks.
            return isValid;
        }

        /// <summary>
        /// Restores the controls background.
        /// </summary>
        public void RestoreControlsBackground()
        {
            // Initialize a brush colour to restore controls.
            SolidColorBrush _okBackgroundBrush = Brushes.White;

            // Update the controls with ok background
            LayoutHelper.UpdateControlLayout(this.Person, _okBackgroundBrush, null);
            // PassengerType is not reset, because IsValid never colours it.
            LayoutHelper.UpdateControlLayout(this.FormOfAddress, _okBackgroundBrush, null);
            LayoutHelper.UpdateControlLayout(this.DateOfBirth, _okBackgroundBrush, null);
            LayoutHelper.UpdateControlLayout(this.PassportNumber, _okBackgroundBrush, null);
            LayoutHelper.UpdateControlLayout(this.PassportExpiryDate, _okBackgroundBrush, null);
            LayoutHelper.UpdateControlLayout(this.Nationality, _okBackgroundBrush, null);
            LayoutHelper.UpdateControlLayout(this.PassportIssueCountry, _okBackgroundBrush, null);
            LayoutHelper.UpdateControlLayout(this.Gender, _okBackgroundBrush, null);
        }

        /// <summary>
        /// Gets the countries.
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetCountries()
        {
            Dictionary<string, string> _countries = new Dictionary<string, string>();
            // Sorted by country name and de-duplicated on the "code/name" pair, because many
            // locations share one country. For example, code FR with name France becomes
            // "FR/France", which is split back into a key and a value below.
            foreach (string countryCodeName in IataLocation.Search(string.Empty, true).OrderBy(location => location.CountryName)
                                        .Select(location => location.CountryCode + "/" + location.CountryName)
                                        .Distinct())
            {
                string[] _codeNameSplit = countryCodeName.Split('/');
                string _code = _codeNameSplit[0];
                string _name = _codeNameSplit[1];
                _countries.Add(_code, _name);
            }
            return _countries;
        }        
    }
}
