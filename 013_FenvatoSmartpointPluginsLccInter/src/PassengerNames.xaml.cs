/*
 * Collects the first passenger's name and form of address, up to three more PersonLine rows
 * (Person2 to Person4), payment card data, a postal address, an email and a phone number.
 * IsValidInputData first clears earlier results and resets backgrounds. It then checks every field
 * in turn, colours each failing control light coral through LayoutHelper, and gathers the messages
 * that ShowErrors lists in ErrorPanel. The country choices come from GetCountries, which is built
 * from TravelData.IataLocation. HidePhone may be called beforehand to drop the phone requirement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    /// <summary>
    /// Passenger names, payment card and address input
    /// </summary>
    public partial class PassengerNames : UserControl
    {
        /// <summary>
        /// Filled anew on each IsValidInputData call and read by ShowErrors. The list holds only
        /// the messages for this control's own fields, not those of the PersonLine rows.
        /// </summary>
        private List<string> errorMessages;
        /// <summary>
        /// Index 0 is an empty entry, so the check SelectedIndex &lt; 1 treats both "no selection"
        /// (-1) and the blank item (0) as a missing form of address.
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
        public PassengerNames()
        {
            errorMessages = new List<string>();
            InitializeComponent();
            // Points bindings at this control, so its public properties such as Countries and
            // FormOfAddressList are the binding sources.
            this.DataContext = this;
        }

        /// <summary>
        /// Gets the countries dictionary.
        /// </summary>
        public Dictionary<string, string> Countries
        {
            get
            {
                // Each read runs the full location query again; no result is cached.
                return this.GetCountries();
            }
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
        /// Gets the payment card company.
        /// </summary>
        public string PaymentCardCompany
        {
            get 
            {
                string ret = string.Empty;
                // The null check covers reads that happen before InitializeComponent has created
                // the named text box.
                if ((this.PaymentCardNumber != null) && !string.IsNullOrEmpty(this.PaymentCardNumber.Text) && this.PaymentCardNumber.Text.Length >= 2)
                {
                    // Returns the first two characters exactly as typed, so "4111111111111111"
                    // gives "41". A shorter text gives an empty string.
                    ret = this.PaymentCardNumber.Text.Substring(0, 2);
                }

                return ret;
            }
        }

        /// <summary>
        /// Checks whether entered data is valid
        /// </summary>
        /// <returns>True in valid, False otherwise</returns>
        public bool IsValidInputData()
        {
            // Removes the messages, panel and highlights left by an earlier run, so only the
            // current failures are shown.
            this.errorMessages.Clear();
            this.ErrorPanel.Visibility = Visibility.Collapsed;
            this.RestoreControlsBackground();

            ControlValidatorHelper validator = new ControlValidatorHelper();
            var errorBackground = System.Windows.Media.Brushes.LightCoral;
            errorBackground.Freeze();

            string errorString = string.Empty;
            bool isValid = true;
            //pasengers.
            errorString = string.Empty;
            // The rules for the name field live in ControlValidatorHelper; its message is shown
            // with the first-passenger prefix.
            if (!validator.IsValidControl(this.Person, out errorString))
            {
                isValid = false;
                LayoutHelper.UpdateControlLayout(this.Person, errorBackground, errorString);
                errorMessages.Add(Properties.Resources.FIRST_PASSENGER_ERROR_PREFIX + errorString);
            }

            // Unlike the optional rows, the first passenger must always have a real form of
            // address chosen.
            if (this.FormOfAddress.SelectedIndex < 1)
            {
                isValid = false;
                string errorMessage = Properties.Resources.PASSENGER_NAMES_FORM_OF_ADDRESS_FIRST_PAX_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.FormOfAddress, errorBackground, errorMessage);
                errorMessages.Add(errorMessage);
            }

            // A PersonLine row returns true when it is disabled or its name is empty, so only rows
            // that are filled in can fail here. They highlight their own controls but add nothing
            // to errorMessages.
            if (!this.Person2.IsValid())
            {
                isValid = false;
            }

            if (!this.Person3.IsValid())
            {
                isValid = false;
            }

            if (!this.Person4.IsValid())
            {
                isValid = false;
            }

            errorString = string.Empty;
            // Card fields and email use ControlValidatorHelper, and each message gets a
            // field-specific prefix; the address fields below only test for emptiness.
            if (!validator.IsValidControl(this.Cryptogram, out errorString))
            {
                isValid = false;
                LayoutHelper.UpdateControlLayout(this.Cryptogram, errorBackground, errorString);
                errorMessages.Add(Properties.Resources.CVV_ERROR_PREFIX + errorString);
            }

            errorString = string.Empty;
            if (!validator.IsValidControl(this.PaymentCardNumber, out errorString))
            {
                isValid = false;
                LayoutHelper.UpdateControlLayout(this.PaymentCardNumber, errorBackground, errorString);
                errorMessages.Add(Properties.Resources.CC_NUMBER_ERROR_PREFIX + errorString);
            }

            errorString = string.Empty;
            if (!validator.IsValidControl(this.ExpirationDate, out errorString))
            {
                isValid = false;
                LayoutHelper.UpdateControlLayout(this.ExpirationDate, errorBackground, errorString);
                errorMessages.Add(Properties.Resources.EXPIRATION_DATE_ERROR_PREFIX + errorString);
            }

            // IsNullOrEmpty lets text made only of spaces pass, so "  " counts as filled in.
            if (string.IsNullOrEmpty(this.AddressLine1.Text))
            {
                string errorMessage = Properties.Resources.PASSENGER_NAMES_ADDRESS_LINE1_MANDATORY_ERROR_MSG;
                isValid = false;
                LayoutHelper.UpdateControlLayout(this.AddressLine1, errorBackground, errorMessage);
                errorMessages.Add(errorMessage);
            }

            if (string.IsNullOrEmpty(this.AddressLine2.Text))
            {
                isValid = false;
                string errorMessage = Properties.Resources.PASSENGER_NAMES_ADDRESS_LINE2_MANDATORY_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.AddressLine2, errorBackground, errorMessage);
                errorMessages.Add(errorMessage);
            }

            if (string.IsNullOrEmpty(this.City.Text))
            {
                isValid = false;
                string errorMessage = Properties.Resources.PASSENGER_NAMES_CITY_MANDATORY_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.City, errorBackground, errorMessage);
                errorMessages.Add(errorMessage);
            }

            // SelectedValue is null when no country is picked; a value whose string form is empty
            // also fails.
            if ((this.Country.SelectedValue == null) || string.IsNullOrEmpty(this.Country.SelectedValue.ToString()))
            {
                isValid = false;
                string errorMessage = Properties.Resources.PASSENGER_NAMES_COUNTRY_MANDATORY_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.Country, errorBackground, errorMessage);
                errorMessages.Add(errorMessage);
            }

            if (string.IsNullOrEmpty(this.PostalCode.Text))
            {
                isValid = false;
                string errorMessage = Properties.Resources.PASSENGER_NAMES_POST_CODE_MANDATORY_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.PostalCode, errorBackground, errorMessage);
                errorMessages.Add(errorMessage);
            }

            errorString = string.Empty;
            if (!validator.IsValidControl(this.Email, out errorString))
            {
                isValid = false;
                LayoutHelper.UpdateControlLayout(this.Email, errorBackground, errorString);
                errorMessages.Add(Properties.Resources.EMAIL_ERROR_PREFIX + errorString);
            }

            errorString = string.Empty;
            // The phone is required only while its text box is visible, so after HidePhone an
            // empty number passes.
            if ((this.TelephoneTextBox.Visibility == Visibility.Visible) &&
                string.IsNullOrEmpty(this.TelephoneTextBox.Text))
            {
                isValid = false;
                string errorMessage = Properties.Resources.PHONE_MANDATORY_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.TelephoneTextBox, errorBackground, errorMessage);
                errorMessages.Add(Properties.Resources.TELEPHONE_NUMBER_ERROR_PREFIX + errorMessage);
            }

            // Runs once after all checks, so every failure is listed together. If only Person2 to
            // Person4 failed, the result is false but no messages were collected, and the panel
            // stays collapsed.
            this.ShowErrors();
            return isValid;
        }

        /// <summary>
        /// Hides phone controls
        /// </summary>
        internal void HidePhone()
        {
            // Collapsing the text box is what switches off the phone check in IsValidInputData.
            this.TelephoneLabel.Visibility = Visibility.Collapsed;
            this.TelephoneTextBox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows errors collection in UI
        /// </summary>
        private void ShowErrors()
        {
            // With no messages nothing is drawn, and the panel stays collapsed from the reset at
            // the start of IsValidInputData.
            if (this.errorMessages.Count > 0)
            {
                this.ErrorPanel.Children.Clear();
                this.ErrorPanel.Visibility = Visibility.Visible;

                // Each message becomes its own red TextBlock with a trailing newline, added in the
                // order the checks ran.
                this.errorMessages.ForEach(err => 
                {
                    this.ErrorPanel.Children.Add(new TextBlock()
                    {
                        Text = err + "\n",
                        Foreground = System.Windows.Media.Brushes.Red,
                        Margin = new Thickness(3, 0, 3, 0)
                    });
                });
            }
        }

        /// <summary>
        /// Restore controls background before validation
        /// </summary>
        private void RestoreControlsBackground()
        {
            // White with a null message puts each checked control back to its unhighlighted state.
            // The phone text box is not in this list.
            var noErrorbackground = System.Windows.Media.Brushes.White;
            noErrorbackground.Freeze();

            LayoutHelper.UpdateControlLayout(this.Person, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.FormOfAddress, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.Cryptogram, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.PaymentCardNumber, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.ExpirationDate, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.AddressLine1, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.AddressLine2, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.City, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.Country, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.PostalCode, noErrorbackground, null);
            LayoutHelper.UpdateControlLayout(this.Email, noErrorbackground, null);
        }

        /// <summary>
        /// Gets the countries dictionary.
        /// </summary>
        /// <returns>Countries dictionary</returns>
        private Dictionary<string, string> GetCountries()
        {   
            // Every location returned by Search is turned into a "code/name" string and ordered by
            // country name. For example, a location in France gives "FR/France".
            var locations = from l in TravelData.IataLocation.Search(string.Empty, true)
                            orderby l.CountryName
                            select l.CountryCode + "/" + l.CountryName;

            // Many locations share one country, so Distinct reduces them to a single string per
            // code and name pair.
            var countries = locations.Distinct();

            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (string country in countries)
            {   
                // Splitting "FR/France" gives key "FR" and value "France". A name that contains
                // '/' keeps only its part before that character. If one code appears with two
                // different names, Add throws an ArgumentException.
                string[] items = country.Split('/');
                string key = items[0];
                string value = items[1];
                dic.Add(key, value);
            }
            return dic;
        }
    }
}
