/*
 * Collects a passenger's travel document details in a WPF form and turns them into ZAPIS terminal
 * commands. The control is its own DataContext, so the XAML binds to Countries, DocumentTypeList
 * and GenderTypeList. Passenger and NumberOfSegments must be set by the caller before
 * LoadPassengerLabel or SendEntry. IsValid fills errorMessages and colours failing fields through
 * LayoutHelper, and ShowErrors then renders that list. SendEntry reads the combo selections that
 * IsValid checked, so IsValid must pass first. Clean resets the inputs and the error panel.
 */
namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.Smartpoint.Plugins.LccInterceptor.Properties;
    using Fenvato.TravelData;
    using Fenvato.TravelData.Factory;

    /// <summary>
    /// Interaction logic for ApisControl.xaml
    /// </summary>
    public partial class ApisControl : UserControl
    {
        /// <summary>
        /// Messages from the latest IsValid run; cleared at its start and read by ShowErrors.
        /// </summary>
        private List<string> errorMessages;

        private List<string> documentTypeList = new List<string>() { Properties.Resources.DOCUMENT_TYPE_PASSPORT_COMBO_ITEM, Properties.Resources.DOCUMENT_TYPE_ID_CARD_COMBO_ITEM, Properties.Resources.DOCUMENT_TYPE_VISA_COMBO_ITEM };
        /// <summary>
        /// Order matters: GetGenderTypeSelected sends M for index 0, F for index 1 and nothing otherwise.
        /// </summary>
        private List<string> genderTypeList = new List<string>() { Properties.Resources.GENDER_TYPE_MALE_COMBO_ITEM, Properties.Resources.GENDER_TYPE_FEMALE_COMBO_ITEM};
        public ApisControl()
        {
            this.errorMessages = new List<string>();
            InitializeComponent();
            // Countries is filled before DataContext is set, so bindings evaluated when
            // DataContext changes already see the filled dictionary; the auto-property setter
            // raises no change notification of its own.
            this.Countries = this.GetCountries();
            this.DataContext = this;
        }

        /// <summary>
        /// Source of the passenger number in the built command and of the names in
        /// LoadPassengerLabel; it must be set before either is used.
        /// </summary>
        public Person Passenger { get; set; }

        /// <summary>
        /// How many ZAPIS commands SendEntry sends, one per segment numbered from 1; zero or a
        /// negative value sends none.
        /// </summary>
        public int NumberOfSegments { get; set; }

        public Dictionary<string, string> Countries { get; set; }

        public List<string> DocumentTypeList
        {
            get { return this.documentTypeList; }
        }

        public List<string> GenderTypeList
        {
            get { return this.genderTypeList; }
        }

        #region Public methods

        /// <summary>
        /// Checks every field and collects all errors instead of stopping at the first, so one
        /// ShowErrors call can list everything. Highlights are reset first so fields fixed since
        /// the last run lose their colour. Gender is never checked here, and an empty selection
        /// leaves the gender slot empty.
        /// </summary>
        internal bool IsValid()
        {
            this.errorMessages.Clear();
            // The panel stays hidden even when checks fail; the caller must call ShowErrors to
            // display the collected list.
            this.ErrorPanel.Visibility = Visibility.Collapsed;
            this.RestoreControlsBackground();
            var redColor = Brushes.LightCoral;
            redColor.Freeze();
            bool isOk = true;
            // SelectedIndex is -1 when nothing is picked, so any value below zero means the combo
            // is empty.
            if (this.DocumentType.SelectedIndex < 0)
            {
                isOk = false;
                var err = Properties.Resources.DOCUMENT_TYPE_MANDATORY_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.DocumentType, redColor, err);
                this.errorMessages.Add(err);
            }

            if (this.DocumentCountryIssue.SelectedIndex < 0)
            {
                isOk = false;
                var err = Properties.Resources.DOCUMENT_COUNTRY_MANDATORY_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.DocumentCountryIssue, redColor, err);
                this.errorMessages.Add(err);
            }

            if (string.IsNullOrEmpty(this.DocumentNumber.Text))
            {
                isOk = false;
                var err = Properties.Resources.DOCUMENT_NUMBER_MANDATORY_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.DocumentNumber, redColor, err);
                this.errorMessages.Add(err);
            }

            // Runs only when text is present, so an empty number gets the mandatory message alone.
            // Otherwise only letters and digits are allowed: "AB123" passes, while "AB 123" or
            // "AB-123" fail.
            if (!string.IsNullOrEmpty(this.DocumentNumber.Text) && !Regex.IsMatch(this.DocumentNumber.Text, @"^([a-zA-Z0-9]+)$"))
            {
                isOk = false;
                var err = Properties.Resources.DOCUMENT_NUMBER_FORMAT_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.DocumentNumber, redColor, err);
                this.errorMessages.Add(err);
            }

            if (this.Nationality.SelectedIndex < 0)
            {
                isOk = false;
                var err = Properties.Resources.PASSENGER_NATIONALITY_MANDATORY_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.Nationality, redColor, err);
                this.errorMessages.Add(err);
            }

            // Shared parse target for all three dates. TryParseExact sets it to MinValue on
            // failure, and the range checks that follow use this to skip a date that did not
            // parse.
            DateTime result = DateTime.MinValue;

            // Date of birth is optional. When given, it must match ddMMMyyyy exactly in the
            // invariant culture: a two-digit day, an English three-letter month and a four-digit
            // year. A two-digit year or surrounding spaces fail.
            if (!string.IsNullOrEmpty(this.DateOfBirth.Text) && !DateTime.TryParseExact(
                                   this.DateOfBirth.Text,
                                   "ddMMMyyyy",
                                   CultureInfo.InvariantCulture,
                                   DateTimeStyles.AssumeUniversal, out result))
            {
                isOk = false;
                var err = Properties.Resources.DOB_FORMAT_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.DateOfBirth, redColor, err);
                this.errorMessages.Add(err);
            }

            if (!string.IsNullOrEmpty(this.DateOfBirth.Text) && result != DateTime.MinValue)
            {
                // A birth date of today or later fails; only dates strictly before today's local
                // date pass.
                if (result.Date >= DateTime.Now.Date)
                {
                    isOk = false;
                    var err = Properties.Resources.DOB_INVALID_ERROR_MSG;
                    LayoutHelper.UpdateControlLayout(this.DateOfBirth, redColor, err);
                    this.errorMessages.Add(err);
                }
            }

            // Reset so this field's range check never sees the birth date parsed above.
            result = DateTime.MinValue;
            if (!string.IsNullOrEmpty(this.DocumentIssueDate.Text) && !DateTime.TryParseExact(
                        this.DocumentIssueDate.Text,
                        "ddMMMyyyy",
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal,
                        out result))
            {
                isOk = false;
                var err = Properties.Resources.DOCUMENT_ISSUE_DATE_FORMAT_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.DocumentIssueDate, redColor, err);
                this.errorMessages.Add(err);
            }

            if (!string.IsNullOrEmpty(this.DocumentIssueDate.Text) && result != DateTime.MinValue)
            {
                // Unlike the birth date, an issue date equal to today passes; only a future date
                // fails.
                if (result.Date > DateTime.Now.Date)
                {
                    isOk = false;
                    var err = Properties.Resources.DOCUMENT_ISSUE_DATE_INVALID_ERROR_MSG;
                    LayoutHelper.UpdateControlLayout(this.DocumentIssueDate, redColor, err);
                    this.errorMessages.Add(err);
                }
            }

            // Expiry is the only mandatory date; birth and issue dates may be left empty.
            if (string.IsNullOrEmpty(this.DocumentExpirtyDate.Text))
            {
                isOk = false;
                var err = Properties.Resources.DOCUMENT_EXPIRITY_DATE_MANDATORY_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.DocumentExpirtyDate, redColor, err);
                this.errorMessages.Add(err);
            }

            result = DateTime.MinValue;

            if (!string.IsNullOrEmpty(this.DocumentExpirtyDate.Text) && !DateTime.TryParseExact(
            this.DocumentExpirtyDate.Text,
            "ddMMMyyyy",
            CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal,
            out result))
            {
                isOk = false;
                var err = Properties.Resources.DOCUMENT_EXPIRITY_DATE_FORMAT_ERROR_MSG;
                LayoutHelper.UpdateControlLayout(this.DocumentExpirtyDate, redColor, err);
                this.errorMessages.Add(err);
            }

            if (!string.IsNullOrEmpty(this.DocumentExpirtyDate.Text) && result != DateTime.MinValue)
            {
                // A document expiring today already fails; the expiry date must be strictly after
                // today.
                if (result.Date <= DateTime.Now.Date)
                {
                    isOk = false;
                    var err = Properties.Resources.DOCUMENT_EXPIRITY_DATE_INVALID_ERROR_MSG;
                    LayoutHelper.UpdateControlLayout(this.DocumentExpirtyDate, redColor, err);
                    this.errorMessages.Add(err);
                }
            }

            return isOk;
        }

        /// <summary>
        /// True only when every input, gender included, is unset. Text fields are trimmed, so
        /// whitespace-only text counts as blank.
        /// </summary>
        internal bool IsAllFieldsBlank()
        {
            return this.DocumentType.SelectedIndex < 0
                && this.DocumentCountryIssue.SelectedIndex < 0
                && string.IsNullOrEmpty(this.DocumentNumber.Text.Trim())
                && this.Nationality.SelectedIndex < 0
                && string.IsNullOrEmpty(this.DateOfBirth.Text.Trim())
                && this.Gender.SelectedIndex < 0
                && string.IsNullOrEmpty(this.DocumentIssueDate.Text.Trim())
                && string.IsNullOrEmpty(this.DocumentExpirtyDate.Text.Trim());
        }

        /// <summary>
        /// Rebuilds the panel from the messages of the last IsValid call, one red TextBlock each.
        /// Called without a prior failing IsValid, it shows an empty panel.
        /// </summary>
        internal void ShowErrors()
        {
            this.ErrorPanel.Children.Clear();
            this.ErrorPanel.Visibility = Visibility.Visible;
            this.errorMessages.ForEach(err =>
            {
                this.ErrorPanel.Children.Add(new TextBlock()
                {
                    Text = err + "\n",
                    Foreground = Brushes.Red,
                    Margin = new Thickness(3, 0, 3, 0)
                });
            });
        }

        internal void SendEntry()
        {
            // Built once; only the segment number differs between the commands sent below.
            string ApisEntry = BuildApisEntry();

            CommunicationFactory commu = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory as CommunicationFactory;

            // Each pass fills the {0} placeholder in the passenger part. Passenger 2 with three
            // segments sends commands containing P2S1, P2S2 and P2S3.
            for (int i = 1; i <= this.NumberOfSegments; i++)
            {
                var entry = string.Format(ApisEntry, i);
                commu.SendTerminalCommand(entry);
            }
        }

        /// <summary>
        /// Background colours and tooltips are not touched here; the next IsValid run resets them.
        /// </summary>
        internal void Clean()
        {
            this.DocumentType.SelectedIndex = -1;
            this.DocumentCountryIssue.SelectedIndex = -1;
            this.DocumentNumber.Text = string.Empty;
            this.Nationality.SelectedIndex = -1;
            this.DateOfBirth.Text = string.Empty;
            this.Gender.SelectedIndex = -1;
            this.DocumentIssueDate.Text = string.Empty;
            this.DocumentExpirtyDate.Text = string.Empty;
            this.ErrorPanel.Children.Clear();
            this.ErrorPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Passes first name and last name to the PASSENGER_LABEL resource as format arguments 0
        /// and 1; Passenger must already be set.
        /// </summary>
        internal void LoadPassengerLabel()
        {
            var pasLabel = Properties.Resources.PASSENGER_LABEL;
            this.PassengerText.Text = string.Format(pasLabel, Passenger.FirstName, Passenger.LastName);
        }
        #endregion
        #region private methods

        /// <summary>
        /// Clears colour and tooltip on the seven fields IsValid can mark.
        /// </summary>
        private void RestoreControlsBackground()
        {
            var whiteColor = Brushes.White;
            whiteColor.Freeze();
            LayoutHelper.UpdateControlLayout(this.DocumentType, whiteColor, null);
            LayoutHelper.UpdateControlLayout(this.DocumentCountryIssue, whiteColor, null);
            LayoutHelper.UpdateControlLayout(this.DocumentNumber, whiteColor, null);
            LayoutHelper.UpdateControlLayout(this.Nationality, whiteColor, null);
            LayoutHelper.UpdateControlLayout(this.DateOfBirth, whiteColor, null);
            LayoutHelper.UpdateControlLayout(this.DocumentIssueDate, whiteColor, null);
            LayoutHelper.UpdateControlLayout(this.DocumentExpirtyDate, whiteColor, null);
        }

        /// <summary>
        /// Builds a code-to-name map from all IATA locations. Several locations share a country, so
        /// each one is reduced to a "code/name" string and Distinct drops the repeats before the
        /// string is split back into key and value.
        /// </summary>
        private Dictionary<string, string> GetCountries()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            var countriesList = IataLocation.Search(string.Empty, true)
                                            .OrderBy(location => location.CountryName)
                                            .Select(location => location.CountryCode + "/" + location.CountryName)
                                            .Distinct();

            foreach (string countryInfo in countriesList)
            {
                var parts = countryInfo.Split('/');
                string countryCode = parts[0];
                string countryName = parts[1];
                // Add throws on a repeated key, so a country code paired with two different names
                // in the location data would stop construction here.
                dictionary.Add(countryCode, countryName);
            }

            return dictionary;
        }

        /// <summary>
        /// Joins ten fields with slashes. For example, passenger 1 with a passport, document number
        /// AB123 and male gender gives
        /// ZAPIS/P1S{0}/P/country/SAB123/nationality/birth/M/issue/expiry. Empty gender or empty
        /// optional dates leave empty slots such as //, so every field keeps its position. The {0}
        /// is left for SendEntry to fill per segment.
        /// </summary>
        private string BuildApisEntry()
        {
            string Command = "ZAPIS";
            string Passenger = "P" + this.Passenger.PassengerNumber + "S{0}";
            string DocumentType = GetDocumentTypeSelected();
            // SelectedValue.ToString() throws when nothing is selected, so this depends on IsValid
            // having confirmed both country combos.
            string DocumentCountryIssue = this.DocumentCountryIssue.SelectedValue.ToString();
            string DocumentNumber = "S" + this.DocumentNumber.Text;
            string PassengerNacionality = this.Nationality.SelectedValue.ToString();
            string DateOfBirth = this.DateOfBirth.Text;
            string PassengerGender = GetGenderTypeSelected();
            string DocumentIssueDate = this.DocumentIssueDate.Text;
            string DocumentExpirityDate = this.DocumentExpirtyDate.Text;

            string[] entryBuilder = new string[]
            {
                Command,
                Passenger,
                DocumentType,
                DocumentCountryIssue,
                DocumentNumber,
                PassengerNacionality,
                DateOfBirth,
                PassengerGender,
                DocumentIssueDate,
                DocumentExpirityDate
            };

            return string.Join("/", entryBuilder);
        }

        private string GetGenderTypeSelected()
        {
            string GenderType = string.Empty;

            if (this.Gender.SelectedIndex == 0)
            {
                GenderType = "M";
            }
            else if (this.Gender.SelectedIndex == 1)
            {
                GenderType = "F";
            }

            return GenderType;
        }

        private string GetDocumentTypeSelected()
        {
            string DocumentType = string.Empty;

            if (this.DocumentType.SelectedIndex == 0)
            {
                DocumentType = "P";
            }
            else if (this.DocumentType.SelectedIndex == 1)
            {
                DocumentType = "I";
            }
            else if (this.DocumentType.SelectedIndex == 2)
            {
                DocumentType = "V";
            }

            return DocumentType;
        }

        #endregion
    }
}
