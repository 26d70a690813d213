/*
 * A WPF user control that collects the first passenger's details, optional details for up to three
 * further passengers, and payment, address and phone data, and then validates them.
 * IsValidInputData resets every highlight, runs each check without stopping at the first failure,
 * tints failing controls through LayoutHelper and gathers messages in errorMessages; ShowErrors
 * then renders those messages into ErrorPanel. IsValidCreditCard reads terminal output and adds to
 * the same message list. Changing the form of payment saves the payment fields under the item
 * being left and restores any fields saved earlier for the newly chosen item. The control is its
 * own DataContext, so the XAML binds to the country and list properties below.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    /// <summary>
    /// Interaction logic for PassengerNamesForSOA.xaml
    /// </summary>
    public partial class PassengerNamesForSOA : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Each choice list starts with an empty string so the combo boxes offer a blank entry; the
        /// gender checks treat an empty selected value as nothing chosen.
        /// </summary>
        private string[] formOfAddressList = new string[] { string.Empty, Properties.Resources.PASSENGER_NAMES_MR_FORM_OF_ADDRESS_COMBO_ITEM, Properties.Resources.PASSENGER_NAMES_MRS_FORM_OF_ADDRESS_COMBO_ITEM, Properties.Resources.PASSENGER_NAMES_MS_FORM_OF_ADDRESS_COMBO_ITEM, Properties.Resources.PASSENGER_NAMES_MISS_FORM_OF_ADDRESS_COMBO_ITEM, Properties.Resources.PASSENGER_NAMES_MASTER_FORM_OF_ADDRESS_COMBO_ITEM };
        private string[] genderList = new string[] { string.Empty, Properties.Resources.PASSENGER_GENDER_MALE_COMBO_ITEM, Properties.Resources.PASSENGER_GENDER_FEMALE_COMBO_ITEM };
        private string[] passengerTypeList = new string[] { string.Empty,  Properties.Resources.PASSENGER_TYPE_CODE_ADT_COMBO_ITEM, Properties.Resources.PASSENGER_TYPE_CODE_CHD_COMBO_ITEM};
        /// <summary>
        /// Messages from the latest validation; IsValidInputData clears the list at its start, but
        /// IsValidCreditCard only appends to it.
        /// </summary>
        private List<string> errorMessages;
        private List<string> _fopList;
        /// <summary>
        /// Keyed by the ToString text of a form-of-payment item; each inner dictionary maps a
        /// payment field name to the text it held when that item was deselected.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _paymentDetailsCache = new Dictionary<string, Dictionary<string, string>>();

        public PassengerNamesForSOA()
        {
            errorMessages = new List<string>();
            this.InitializeComponent();

            // Binding against the control itself lets XAML reach Countries, the list properties
            // and FopList directly.
            DataContext = this;
        }

        /// <summary>
        /// Each read runs GetCountries again, so every binding to this property (and to the two
        /// passport variants below) builds a fresh dictionary from a new IataLocation search.
        /// </summary>
        public Dictionary<string, string> Countries
        {
            get
            {
                return GetCountries();
            }
        }

        public Dictionary<string, string> PassportNationalityCountries
        {
            get
            {
                return GetCountries();
            }
        }

        public Dictionary<string, string> PassportIssueCountries
        {
            get
            {
                return GetCountries();
            }
        }

        public string[] FormOfAddressList
        {
            get { return formOfAddressList; }
        }

        public string[] GenderList
        {
            get { return genderList; }
        }
        /// <summary>
        /// Stays null until a caller assigns a list.
        /// </summary>
        public List<string> FopList
        {
            get { return _fopList; }
            set { _fopList = value; }
        }

        public string[] PassengerTypeList
        {
            get { return passengerTypeList; }
        }

        /// <summary>
        /// Sets how many extra passenger panels IsValidInputData checks: a value of 3 validates
        /// Person2 and Person3, and any value of 1 or less validates none of them.
        /// </summary>
        public int NumberOfTravelerRequired { get; set; }

        /// <summary>
        /// Gives the first two characters of the card number, or an empty string when fewer than
        /// two characters are entered.
        /// </summary>
        public string PaymentCardCompany
        {
            get
            {
                var paymentCardCompany = string.Empty;
                // The control field is null until InitializeComponent has run, so the null test
                // keeps early reads from throwing; for a card number "4111" the result is "41".
                if (PaymentCardNumber != null && !string.IsNullOrEmpty(this.PaymentCardNumber.Text) && this.PaymentCardNumber.Text.Length >= 2)
                {
                    paymentCardCompany = this.PaymentCardNumber.Text.Substring(0, 2);
                }
                return paymentCardCompany;
            }
        }

        /// <summary>
        /// Returns true only if every check passes, and keeps running after a failure so that all
        /// problems are highlighted and listed together; the resets at the start remove tints and
        /// messages left from the previous run.
        /// </summary>
        public bool IsValidInputData()
        {
            this.errorMessages.Clear();
            this.ErrorPanel.Visibility = Visibility.Collapsed;
            this.RestoreControlsBackground();

            // Each extra passenger panel is reset even when NumberOfTravelerRequired means it will
            // not be validated.
            if (Person2 != null)
            {
                this.Person2.RestoreControlsBackground();
            }

            if (Person3 != null)
            {
                this.Person3.RestoreControlsBackground();
            }

            if (Person4 != null)
            {
                this.Person4.RestoreControlsBackground();
            }

            ControlValidatorHelper validator = new ControlValidatorHelper();
            SolidColorBrush warningBrush = Brushes.LightCoral;

            warningBrush.Freeze();

            string error = string.Empty;
            bool returnValue = true;

            string validationMsg = string.Empty;

            // The first passenger's messages are collected in the local error string and added to
            // errorMessages as one entry after the passport checks.
            if (!validator.IsValidControl(this.Person, out validationMsg))
            {
                returnValue = false;
                LayoutHelper.UpdateControlLayout(this.Person, warningBrush, validationMsg);
                error = error + string.Format("{0}: {1}", Properties.Resources.FIRST_PASSENGER_ERROR_PREFIX, error) + "\n" + validationMsg + "\n";
            }

            DateTime newDateTime; 
            // An empty date of birth passes here; whether it is required is decided by the checks
            // below. Parsing uses the invariant culture, so the accepted format does not depend on
            // the machine's settings.
            if (!string.IsNullOrEmpty(this.DateOfBirth.Text) && !DateTime.TryParse(this.DateOfBirth.Text, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out newDateTime))
            {
                returnValue = false;
                string er = Properties.Resources.INVALID_DATE_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.DateOfBirth, warningBrush, er);
                error = error + er + "\n";
            }

            // Gender, date of birth and passport number depend on one another: entering only a
            // passport number flags both gender and date of birth.
            if ((!string.IsNullOrEmpty(this.DateOfBirth.Text)) || (!string.IsNullOrEmpty(this.PassportNumber.Text)))
            {
                if (this.Gender.SelectedValue == null || string.IsNullOrEmpty(this.Gender.SelectedValue.ToString()))
                {
                    returnValue = false;
                    string er = Properties.Resources.GENDER_REQUIRED;
                    LayoutHelper.UpdateControlLayout(this.Gender, warningBrush, er);
                    error = error + er + "\n";
                }
            }

            // A chosen gender without a date of birth is also an error, so the gender and birth
            // date fields must be filled or left empty together.
            if (string.IsNullOrEmpty(this.DateOfBirth.Text))
            {
                if ((this.Gender.SelectedValue != null && !string.IsNullOrEmpty(this.Gender.SelectedValue.ToString())) || (!string.IsNullOrEmpty(this.PassportNumber.Text)))
                {
                    returnValue = false;
                    string er = Properties.Resources.DATE_OF_BIRTH_REQUIRED;
                    LayoutHelper.UpdateControlLayout(this.DateOfBirth, warningBrush, er);
                    error = error + er + "\n";
                }
            }

            // Passport Fields.
            if (!string.IsNullOrEmpty(this.PassportNumber.Text) && this.Nationality.SelectedValue == null)
            {
                string er = Properties.Resources.NATIONALITY_MANDATORY_ERROR_MSG;
                returnValue = false;
                LayoutHelper.UpdateControlLayout(this.Nationality, warningBrush, er);
                error = error + er + "\n";
            }

            if (!string.IsNullOrEmpty(this.PassportNumber.Text) && this.PassportIssuingCountry.SelectedValue == null)
            {
                string er = Properties.Resources.ISSUING_COUNTRY_ERROR_MSG;
                returnValue = false;
                LayoutHelper.UpdateControlLayout(this.PassportIssuingCountry, warningBrush, er);
                error = error + er + "\n";
            }

            if (!string.IsNullOrEmpty(this.PassportNumber.Text) && string.IsNullOrEmpty(this.PassportExpiryDate.Text))
            {
                returnValue = false;
                string er = Properties.Resources.EXPIRYDATE_MANDATORY_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.PassportExpiryDate, warningBrush, er);
                error = error + er + "\n";
            }

            // The expiry date must parse and must be later than the current local time; a date
            // with no time parses as midnight, so a passport expiring today already fails.
            if (!string.IsNullOrEmpty(this.PassportNumber.Text) && !string.IsNullOrEmpty(this.PassportExpiryDate.Text))
            {
                DateTime expiryDate;
                if (!DateTime.TryParse(this.PassportExpiryDate.Text, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out expiryDate))
                {
                    returnValue = false;
                    string er = Properties.Resources.INVALID_PAsSPORT_EXPIRYDATE_ERROR_MSG;
                    LayoutHelper.UpdateControlLayout(this.PassportExpiryDate, warningBrush, er);
                    error = error + er + "\n";
                }
                else if (DateTime.Now > expiryDate)
                {
                    returnValue = false;
                    string er = Properties.Resources.INVALID_PAsSPORT_EXPIRYDATE_ERROR_MSG;
                    LayoutHelper.UpdateControlLayout(this.PassportExpiryDate, warningBrush, er);
                    error = error + er + "\n";
                }
            }

            // Adds nothing when the first passenger passed every check.
            if (!string.IsNullOrEmpty(error))
            {
                this.errorMessages.Add(error);
            }

            if (this.NumberOfTravelerRequired > 1)
            {
                // The panel is enabled before its own IsValid runs, so a disabled panel for a
                // required traveller becomes editable when its errors are shown.
                this.Person2.IsEnabled = true;
  
                if (!this.Person2.IsValid(out error))
                {
                    errorMessages.Add(string.Format("{0} {1}", Properties.Resources.SECOND_PASSENGER_ERROR_PREFIX, error));
                    returnValue = false;
                }
            }

            if (this.NumberOfTravelerRequired > 2)
            {
                this.Person3.IsEnabled = true;

                if (!this.Person3.IsValid(out error))
                {
                    errorMessages.Add(string.Format("{0} {1}", Properties.Resources.THIRD_PASSENGER_ERROR_PREFIX, error));
                    returnValue = false;
                }
            }

            if (this.NumberOfTravelerRequired > 3)
            {
                this.Person4.IsEnabled = true;
                if (!this.Person4.IsValid(out error))
                {
                    errorMessages.Add(string.Format("{0} {1}", Properties.Resources.FOURTH_PASSENGER_ERROR_PREFIX, error));
                    returnValue = false;
                }
            }

            // Card number and expiration are checked only while AgencyID is disabled; when it is
            // enabled the agency ID checks further down run instead.
            if (!this.AgencyID.IsEnabled)
            {
                if (!validator.IsValidControl(this.PaymentCardNumber, out error))
                {
                    returnValue = false;
                    LayoutHelper.UpdateControlLayout(this.PaymentCardNumber, warningBrush, error);
                    this.errorMessages.Add(Properties.Resources.CC_NUMBER_ERROR_PREFIX + error);
                }

                if (!validator.IsValidControl(this.ExpirationDate, out error))
                {
                    returnValue = false;
                    LayoutHelper.UpdateControlLayout(this.ExpirationDate, warningBrush, error);
                    this.errorMessages.Add(Properties.Resources.EXPIRATION_DATE_ERROR_PREFIX + error);
                }
            }

            // Both address lines need at least four characters after trimming, so "12 " trims to
            // "12" and fails.
            if (string.IsNullOrEmpty(this.AddressLine1.Text) || this.AddressLine1.Text.Trim().Length < 4)
            {
                error = Properties.Resources.INVALID_ADDRESSLINE_1_ERROR_MSG;
                returnValue = false;
                LayoutHelper.UpdateControlLayout(this.AddressLine1, warningBrush, error);
                this.errorMessages.Add(error);
            }

            if (string.IsNullOrEmpty(this.AddressLine2.Text) || this.AddressLine2.Text.Trim().Length < 4)
            {
                error = Properties.Resources.INVALID_ADDRESSLINE_2_ERROR_MSG;
                returnValue = false;
                LayoutHelper.UpdateControlLayout(this.AddressLine2, warningBrush, error);
                this.errorMessages.Add(error);
            }

            if (string.IsNullOrEmpty(this.City.Text))
            {
                error = Properties.Resources.INVALID_CITY_STATE_OR_PROVINCE_ERROR_MSG;
                returnValue = false;
                LayoutHelper.UpdateControlLayout(this.City, warningBrush, error);
                this.errorMessages.Add(error);
            }

            // A SelectedIndex of -1 means no country is selected.
            if (this.Country.SelectedIndex <= -1)
            {
                error = Properties.Resources.COUNTRY_MANDATORY_ERROR_MSG;
                returnValue = false;
                LayoutHelper.UpdateControlLayout(this.Country, warningBrush, error);
                this.errorMessages.Add(error);
            }

            if (string.IsNullOrEmpty(this.PostalCode.Text))
            {
                error = Properties.Resources.POSTAL_CODE_ERROR;
                returnValue = false;
                LayoutHelper.UpdateControlLayout(this.PostalCode, warningBrush, error);
                this.errorMessages.Add(error);
            }

            if (this.AgencyID.IsEnabled)
            {
                // The pattern also matches an empty string, which is why the empty case is tested
                // first and gets its own message.
                var rx = new Regex("^[a-zA-Z0-9]*$");
                if (string.IsNullOrEmpty(this.AgencyID.Text))
                {
                    error = Properties.Resources.AGENCY_ID_MANDATORY_ERROR_MSG;
                    returnValue = false;
                    LayoutHelper.UpdateControlLayout(this.AgencyID, warningBrush, error);
                    this.errorMessages.Add(error);
                }
                else if (!rx.IsMatch(AgencyID.Text))
                {
                    error = Properties.Resources.AGENCY_ID_ONLY_ALPHANUMERIC_CHARACTERS_ALLOWED;
                    returnValue = false;
                    LayoutHelper.UpdateControlLayout(this.AgencyID, warningBrush, error);
                    this.errorMessages.Add(error);
                }
            }

            // Spaces are removed before checking, so "12 34 56" becomes "123456": six digits,
            // which passes; any other non-digit character, or fewer than 6 or more than 16 digits,
            // fails.
            string telePhone = TelephoneTextBox.Text.Replace(" ", string.Empty);

            if (string.IsNullOrEmpty(telePhone) || Regex.IsMatch(telePhone, "[^0-9]") ||
                telePhone.Trim().Length < 6 || telePhone.Trim().Length > 16)
            {
                returnValue = false;

                // The choice uses the raw text, so a box holding only spaces gets the format
                // message rather than the mandatory one.
                string err = String.IsNullOrEmpty(TelephoneTextBox.Text) ? Properties.Resources.PHONE_MANDATORY_ERROR_MSG : "\n  " + Properties.Resources.PHONE_FORMAT_ERROR_MSG; 
                LayoutHelper.UpdateControlLayout(this.TelephoneTextBox, warningBrush, err);

                this.errorMessages.Add(Properties.Resources.TELEPHONE_NUMBER_ERROR_PREFIX + err);
            }

            // Messages are shown once, after all checks have added theirs.
            this.ShowErrors();

            return returnValue;
        }

        /// <summary>
        /// Looks only at the first line of the terminal output; when it starts with either
        /// payment-error prefix, the card number is tinted, the line becomes an error message and
        /// false is returned. Empty output, or a first line without these prefixes, returns true.
        /// </summary>
        public bool IsValidCreditCard(ReadOnlyCollection<string> currentTerminalOutput)
        {
            SolidColorBrush warningBrush = Brushes.LightCoral;
            warningBrush.Freeze();

            string firstLine = currentTerminalOutput.FirstOrDefault();
            if (!string.IsNullOrEmpty(firstLine))
            {
                if (firstLine.StartsWith("FOP ERR") || firstLine.StartsWith("CHECK PAYMENT TYPE"))
                {
                    LayoutHelper.UpdateControlLayout(this.PaymentCardNumber, warningBrush, firstLine);
                    this.errorMessages.Add(firstLine);
                    // Earlier messages are still in errorMessages, so the panel shows them along
                    // with this one.
                    this.ShowErrors();
                    return false;
                }
            }
            return true;
        }

        internal void HidePhone()
        {
            // Only the label and box are collapsed; their contents are left as they are.
            this.TelephoneLabel.Visibility = Visibility.Collapsed;
            this.TelephoneTextBox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Rebuilds the panel from the whole message list each time; with no messages the panel is
        /// left untouched, which after IsValidInputData's reset means collapsed.
        /// </summary>
        private void ShowErrors()
        {
            if (this.errorMessages.Count > 0)
            {
                this.ErrorPanel.Children.Clear();
                this.ErrorPanel.Visibility = Visibility.Visible;

                this.errorMessages.ForEach((err) =>
                {
                    this.ErrorPanel.Children.Add(new TextBlock() { Text = err, Foreground = Brushes.Red, Margin = new Thickness(3, 0, 3, 0) });
                });
            }
        }

        /// <summary>
        /// A white brush with a null message clears the tint and text that a failed check left on
        /// each control, including fields such as Cryptogram and Email that this class does not
        /// validate itself.
        /// </summary>
        private void RestoreControlsBackground()
        {
            SolidColorBrush normalBrush = Brushes.White;
            normalBrush.Freeze();

            LayoutHelper.UpdateControlLayout(this.Person, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.FormOfAddress, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.DateOfBirth, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.Cryptogram, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.PaymentCardNumber, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.ExpirationDate, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.AddressLine1, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.AddressLine2, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.City, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.Country, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.PostalCode, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.Email, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.PassportNumber, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.PassportExpiryDate, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.TelephoneTextBox, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.Nationality, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.PassportIssuingCountry, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.Gender, normalBrush, null);
            LayoutHelper.UpdateControlLayout(this.AgencyID, normalBrush, null);
        }

        /// <summary>
        /// Produces a code-to-name map of every country that has an IATA location. Locations are
        /// sorted by country name, turned into "code/name" strings such as "FR/France", and made
        /// distinct so that a country with many locations appears once, and each string is then
        /// split back into its key and value.
        /// </summary>
        private Dictionary<string, string> GetCountries()
        {
            Dictionary<string, string> countries = new Dictionary<string, string>();

            foreach (string country in (from IataLocation location in from
                                                                         IataLocation location in IataLocation.Search(string.Empty, true)
                                                                     orderby location.CountryName
                                                                     select location
                                       select location.CountryCode + "/" + location.CountryName).Distinct())
            {
                // The code is the text before the first slash and the name is the text between the
                // first and second slash.
                string[] countryInfo = country.Split('/');
                string id = countryInfo[0];
                string name = countryInfo[1];

                countries.Add(id, name);
            }

            return countries;
        }

        /// <summary>
        /// The order matters: the outgoing method's fields are saved before the controls are
        /// cleared, and restored values are written after the clearing. A method chosen for the
        /// first time is left with blank fields.
        /// </summary>
        private void FormOfPayment_SelectionChanged(object sender, SelectionChangedEventArgs selectionChangeArg)
        {
            PopulatePaymentDetailsCache(selectionChangeArg);
            this.PaymentCardNumber.Text = string.Empty;
            this.ExpirationDate.Text = string.Empty;
            this.Cryptogram.Text = string.Empty;
            this.CardHolderName.Text = string.Empty;
            this.AgencyPassword.Text = string.Empty;
            this.AgencyID.Text = string.Empty;
            PopulateLastEnteredPaymentDetail(selectionChangeArg);
        }

        /// <summary>
        /// RemovedItems is empty on the first selection, so nothing is saved then.
        /// </summary>
        private void PopulatePaymentDetailsCache(SelectionChangedEventArgs selectionChangeArg)
        {
            if (selectionChangeArg.RemovedItems != null && selectionChangeArg.RemovedItems.Count > 0)
            {
                //Construct the cache
                Dictionary<string, string> paymentDetailsdictionary = new Dictionary<string, string>();
                // These key strings must match the cases in PopulateLastEnteredPaymentDetail, or
                // restored values will not reach their controls.
                paymentDetailsdictionary.Add("CardHolderName", this.CardHolderName.Text);
                paymentDetailsdictionary.Add("PaymentCardNumber", this.PaymentCardNumber.Text);
                paymentDetailsdictionary.Add("Cryptogram", this.Cryptogram.Text);
                paymentDetailsdictionary.Add("ExpirationDate", this.ExpirationDate.Text);
                paymentDetailsdictionary.Add("AgencyID", this.AgencyID.Text);
                paymentDetailsdictionary.Add("AgencyPassword", this.AgencyPassword.Text);

                //update existing entry in cache
                string paymentMethod = selectionChangeArg.RemovedItems[0].ToString();

                // Saving again for the same method replaces the whole earlier entry.
                if (this._paymentDetailsCache.ContainsKey(paymentMethod))
                {
                    this._paymentDetailsCache[paymentMethod] = paymentDetailsdictionary;
                }
                else //Add and entry to the cache for the removed item.
                {
                    _paymentDetailsCache.Add(paymentMethod, paymentDetailsdictionary);
                }
            }
        }

        private void PopulateLastEnteredPaymentDetail(SelectionChangedEventArgs selectionChangeArg)
        {
            if (selectionChangeArg.AddedItems != null && selectionChangeArg.AddedItems.Count > 0)
            {
                // Only the first added item is used, in the same way that only the first removed
                // item is used when saving.
                string paymentMethod = selectionChangeArg.AddedItems[0].ToString();
                if (this._paymentDetailsCache.ContainsKey(paymentMethod))
                {
                    foreach (KeyValuePair<string, string> item in _paymentDetailsCache[paymentMethod])
                    {
                        // The switch sends each saved value back to the control it was read from;
                        // any key not listed would be ignored.
                        switch (item.Key)
                        {
                            case "CardHolderName":
                                this.CardHolderName.Text = item.Value;
                                break;
                            case "PaymentCardNumber":
                                this.PaymentCardNumber.Text = item.Value;
                                break;
                            case "Cryptogram":
                                this.Cryptogram.Text = item.Value;
                                break;
                            case "ExpirationDate":
                                this.ExpirationDate.Text = item.Value;
                                break;
                            case "AgencyID":
                                this.AgencyID.Text = item.Value;
                                break;
                            case "AgencyPassword":
                                this.AgencyPassword.Text = item.Value;
                                break;
                        }
                    }
                }
            }
        }
    }
}
