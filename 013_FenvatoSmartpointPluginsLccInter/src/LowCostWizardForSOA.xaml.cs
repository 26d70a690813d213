/*
 * Runs a dialog that collects traveller, contact, address and payment details for one booking
 * segment and writes them to the host reservation as terminal commands. On construction it fills
 * the passenger control from the booking file. That covers names, passenger types, date of birth,
 * gender and passport data taken from DOCS manual SSRs or name remarks, plus the address, country
 * and email. When the apply button is pressed and the input validates, it sends name entries for
 * up to four on-screen travellers, then DOCS SSRs, email, phone, address and finally the form of
 * payment. Many steps replace the shared BookingFile property with a freshly refreshed copy, so
 * numbering read after each send reflects entries just made.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.LccInterceptor.Properties;
using Fenvato.SharedServicesHelper.Booking;
using Fenvato.SharedServicesHelper.Cache;
using Fenvato.SharedServicesHelper.ValidationHelper;
using Fenvato.SmartPoint.SharedServices;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;
using Fenvato.Smartpoint.CommonLibrary.ExtensionMethods;
using System.Text;
using System.Text.RegularExpressions;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    /// <summary>
    /// Interaction logic for LowCostWizardForSharedServices.xaml
    /// </summary>
    public partial class LowCostWizardForSOA : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the SOA LowCostWizard
        /// </summary>
        /// <param name="segment"> Segment which has a carrier as low cost</param>
        /// <param name="bookingFile"> PNR </param>
        /// <param name="isApisNeeded">Is Apis needed</param>
        public LowCostWizardForSOA(Segment segment, BookingFile bookingFile, bool isApisNeeded)
        {
            // InitializeComponent must run first because the load steps below write straight into
            // PassengerControl, LowCostVendorImage and the vendor label, which exist only after
            // the XAML is built. The communication factory is read once from the current terminal
            // control and then handed to ExtrasControl.
            InitializeComponent();
            Segment = segment;
            BookingFile = bookingFile;
            IsApisNeeded = isApisNeeded;
            CommunicationFactory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
            LoadCarrierImage();
            LoadPreviousData();
            IsCancelled = false;
            ExtrasControl.CommuncationFactory = CommunicationFactory;
            ExtrasControl.IsIntoSmartpoint = true;
            // The next-step button shows the apply resource text; NextStepButton_Click performs
            // every host step in a single press.
            NextStepButton.Content = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties
                   .Resources.APPLY_BUTTON;
        }

        /// <summary>
        /// Gets the segment with the low cost carrier
        /// </summary>
        public Segment Segment { get; private set; }

        /// <summary>
        /// Gets the booking file
        /// </summary>
        public BookingFile BookingFile { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the APIS is needed to be shown
        /// </summary>
        public bool IsApisNeeded { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether use clicked cancel option
        /// </summary>
        public bool IsCancelled { get; set; }

        /// <summary>
        /// Gets or sets the communication factory used for the sending host commands
        /// </summary>
        public CommunicationFactory CommunicationFactory { get; set; }

        /// <summary>
        /// Load Booking file data to screen
        /// </summary>
        private void LoadPreviousData()
        {
            // The seat count of the air segment with the same segment number sets how many
            // travellers the passenger control requires; when no such segment is found, the
            // control keeps its default.
            var airSegment = BookingFile.AirSegments.FirstOrDefault(seg => seg.SegmentNumber == Segment.SegmentNumber);
            if (airSegment != null)
            {
                PassengerControl.NumberOfTravelerRequired = airSegment.NumberOfSeats;
            }

            LoadPassengerData();

            LoadFormOfPaymentType();

            if (BookingFile.CustomerAddress != null)
            {
                // CityAndCountry goes whole into the City box after trimming, with null turned
                // into an empty string first so Trim cannot fail.
                string cityandCountry = (BookingFile.CustomerAddress.CityAndCountry ?? string.Empty).Trim();

                PassengerControl.AddressLine1.Text = BookingFile.CustomerAddress.Name;
                PassengerControl.AddressLine2.Text = BookingFile.CustomerAddress.Street;
                PassengerControl.City.Text = cityandCountry;
                PassengerControl.PostalCode.Text = BookingFile.CustomerAddress.PostalCode;

                // The country has two sources: OptionalLine1 when it holds a known country code,
                // otherwise State, but only when OptionalLine1 is empty and State is exactly two
                // characters and a known code. Example: OptionalLine1 empty and State "AA" selects
                // AA if AA is a known code; OptionalLine1 "XYZ" that is not a code selects nothing
                // at all. SendAddress writes the chosen country back into OptionalLine1, so the
                // first branch finds it next time.
                if (!string.IsNullOrEmpty(BookingFile.CustomerAddress.OptionalLine1) && IsCountryCode(BookingFile.CustomerAddress.OptionalLine1.Trim()))
                {
                    PassengerControl.Country.SelectedValue = BookingFile.CustomerAddress.OptionalLine1.Trim();
                }
                else if (string.IsNullOrEmpty(BookingFile.CustomerAddress.OptionalLine1)
                         && !string.IsNullOrEmpty(BookingFile.CustomerAddress.State)
                         && BookingFile.CustomerAddress.State.Length == 2
                         && IsCountryCode(BookingFile.CustomerAddress.State))
                {
                    PassengerControl.Country.SelectedValue = BookingFile.CustomerAddress.State;
                }
            }

            // Load Email Address
            if (BookingFile.EmailAddresses.Count > 0)
            {
                // Only the first address flagged IsToAddress is shown; when none is flagged, the
                // box is left as it was.
                if (BookingFile.EmailAddresses.Any(em => em.IsToAddress))
                {
                    PassengerControl.Email.Text = BookingFile.EmailAddresses.Where(em => em.IsToAddress).FirstOrDefault().Address;
                }
            }
        }

        /// <summary>
        /// Load the FormOfPayment Type from config
        /// </summary>
        private void LoadFormOfPaymentType()
        {
            // Required-field settings are looked up for this segment's carrier code on the current
            // GDS, and the Type of each possible value of the form-of-payment field becomes a
            // choice in the passenger control. With no required fields configured, the list keeps
            // its default.
            string vendorCode = this.GetVendorCode();
            var collection = new Collection<string> { vendorCode };
            var requiredFieldManager = new RequiredFieldManager();
            var requiredFields =
                requiredFieldManager.GetRequiredFields(
                    collection,
                    UIHelper.Instance.CurrentTEControl.Gds,
                    string.Empty);

            if (requiredFields != null
                && requiredFields.Any())
            {
                FieldDefinition field = requiredFields.GetByRequiredFieldType(RequiredFieldType.FormOfPayment);
                this.PassengerControl.FopList = field.PossibleValues.Select(type => type.Type).ToList();
            }
        }

        /// <summary>
        /// check whether string is valid country code
        /// </summary>
        /// <param name="countryCode"> string country code</param>
        /// <returns> bool result</returns>
        private bool IsCountryCode(string countryCode)
        {
            // Each call scans every location the search returns, and a code counts as valid only
            // when some location has exactly that CountryCode, compared case-sensitively.
            return IataLocation.Search(string.Empty, true)
                .Any(location => location.CountryCode == countryCode);
        }

        /// <summary>
        /// Load previous data
        /// </summary>
        private void LoadPassengerData()
        {
            // The first passenger fills the main fields of PassengerControl, passengers two to
            // four fill the PersonLineForSOA rows, and anyone after the fourth is not shown.
            if (BookingFile.Passengers.Count > 0)
            {
                string prefix = string.Empty;
                string lastName = BookingFile.Passengers[0].LastName;
                string firstName = BookingFile.Passengers[0].FirstName;
                // GetName returns the "LAST/FIRST" text and sets prefix through the ref argument,
                // so prefix is read only after this call.
                PassengerControl.Person.Text = GetName(ref prefix, BookingFile.Passengers[0].Prefix, PassengerControl.FormOfAddressList, firstName, lastName);
                PassengerControl.FormOfAddress.SelectedValue = prefix;
                PassengerControl.PassengerType.SelectedValue = GetSOAPassengerType(BookingFile.Passengers[0].PassengerType, BookingFile.Passengers[0].NameRemark);

                string dateOfBirth;
                string gender;
                // The SSR lookups below take the name text just built, so DOCS entries are matched
                // by that "LAST/FIRST" form rather than by passenger number.
                var ssrCollection = GetSsrCollection();
                if (this.GetGenderAndDOBFromManualSSR(PassengerControl.Person.Text, out dateOfBirth, out gender, ssrCollection))
                {
                    PassengerControl.DateOfBirth.Text = !string.IsNullOrEmpty(dateOfBirth) ? dateOfBirth.ToUpper() : string.Empty;
                    PassengerControl.Gender.SelectedValue = gender;
                }

                string passportIssuingCountry;
                string passportNumber;
                string nationality;
                string passportExpiryDate;
                if (this.GetPassportFromManualSSR(PassengerControl.Person.Text, out passportIssuingCountry, out passportNumber, out nationality, out passportExpiryDate, ssrCollection))
                {
                    if (!string.IsNullOrEmpty(passportIssuingCountry))
                    {
                        PassengerControl.PassportIssuingCountry.SelectedValue = passportIssuingCountry;
                    }

                    PassengerControl.PassportNumber.Text = passportNumber;

                    if (!string.IsNullOrEmpty(nationality))
                    {
                        PassengerControl.Nationality.SelectedValue = nationality;
                    }

                    PassengerControl.PassportExpiryDate.Text = !string.IsNullOrEmpty(passportExpiryDate) ? passportExpiryDate.ToUpper() : string.Empty;
                }

                // Date of birth falls back in order. The DOCS SSR comes first, then a date parsed
                // from the name remark, then the stored DateOfBirth formatted as ddMMMyy and
                // upper-cased, for example 12JAN85 under an English current culture. Each fallback
                // runs only while the box is still empty.
                if (string.IsNullOrEmpty(PassengerControl.DateOfBirth.Text)
                    && this.GetDOBFromNameRemark(BookingFile.Passengers[0].NameRemark, out dateOfBirth))
                {
                    PassengerControl.DateOfBirth.Text = !string.IsNullOrEmpty(dateOfBirth) ? dateOfBirth.ToUpper() : string.Empty;
                }

                // In case NameRemark not available, use SpItemDateOfBirth value (if exists)
                if ((string.IsNullOrEmpty(PassengerControl.DateOfBirth.Text))
                    && (BookingFile.Passengers[0].DateOfBirth.HasValue))
                {
                    PassengerControl.DateOfBirth.Text = BookingFile.Passengers[0].DateOfBirth.Value.ToString("ddMMMyy").ToUpper();
                }
            }

            // Rows Person2 to Person4 take the passengers at indexes 1 to 3; the count checks stop
            // at the booking's passenger count, so the rows of missing travellers stay untouched.
            if (BookingFile.Passengers.Count > 1)
            {
                LoadDetailsOnPersonLineControl(PassengerControl.Person2, BookingFile.Passengers[1]);
            }

            if (BookingFile.Passengers.Count > 2)
            {
                LoadDetailsOnPersonLineControl(PassengerControl.Person3, BookingFile.Passengers[2]);
            }

            if (BookingFile.Passengers.Count > 3)
            {
                LoadDetailsOnPersonLineControl(PassengerControl.Person4, BookingFile.Passengers[3]);
            }
        }

        /// <summary>
        /// Replace Prefix
        /// </summary>
        /// <param name="firstName">Pasenger First Name</param>
        /// <param name="prefix">Passenger Prefix</param>
        /// <returns>Replaced Firstname</returns>
        private static string ReplacePrefix(string firstName, ref string prefix)
        {
            // A first name is changed only when it ends with the
            // PASSENGER_NAMES_MSTR_FORM_OF_ADDRESS_COMBO_ITEM resource text, compared without
            // case. That ending is swapped for the
            // PASSENGER_NAMES_MASTER_FORM_OF_ADDRESS_COMBO_ITEM text and prefix is set to the same
            // text, so GetName strips exactly that many characters afterwards.
            if (firstName.EndsWith(Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_NAMES_MSTR_FORM_OF_ADDRESS_COMBO_ITEM, StringComparison.InvariantCultureIgnoreCase))
            {
                firstName = firstName.Substring(0, firstName.Length - Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_NAMES_MSTR_FORM_OF_ADDRESS_COMBO_ITEM.Length) + Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_NAMES_MASTER_FORM_OF_ADDRESS_COMBO_ITEM;
                prefix = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_NAMES_MASTER_FORM_OF_ADDRESS_COMBO_ITEM;
            }

            return firstName;
        }

        /// <summary>
        /// Finds the most recent DOCS manual SSR matching the traveller name, using LastOrDefault
        /// so a later entry wins. The text is split on '/'. Field 4, when DateTime.TryParse accepts
        /// it, gives the date of birth as ddMMMyy. Field 5 gives gender: "M" or "MI" (what
        /// AddSsrDocForPassenger writes for a male infant) map to M, and any other non-empty value
        /// maps to F. Example: "P/AA/123/BB/12JAN85/MI/..." yields a date and M. Returns true
        /// whenever such an SSR exists, even if both outputs stay null.
        /// </summary>
        private bool GetGenderAndDOBFromManualSSR(string name, out string dateOfBirth, out string gender, ReadOnlyCollection<BookingFileManualSsr> ssrCollection)
        {
            dateOfBirth = null;
            gender = null;

            if (ssrCollection != null && ssrCollection.Count > 0)
            {
                // The name test is MatchTravelerNameInSsr on the trimmed name, whereas
                // GetPassportFromManualSSR uses a plain Contains test.
                var ssr = ssrCollection.LastOrDefault(ms =>
                {
                    return ms.Code.Equals(Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.SSRCODEDOCS)
                           && ACHValidationHelper.MatchTravelerNameInSsr(ms.Text, name.Trim());
                });

                if (ssr != null)
                {
                    var strArray = ssr.Text.Split('/');
                    DateTime dateTimeResult;
                    // Each field is read only when the SSR has enough fields for its index.
                    if (strArray.Length > 4 &&
                        !string.IsNullOrEmpty(strArray[4]) && DateTime.TryParse(strArray[4], out dateTimeResult))
                    {
                        dateOfBirth = dateTimeResult.ToString("ddMMMyy");
                    }

                    if (strArray.Length > 5 && !string.IsNullOrEmpty(strArray[5]))
                    {
                        gender = (strArray[5] == "M" || strArray[5] == "MI") ? GenderType.M.ToString() : GenderType.F.ToString();
                    }
                    
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for the last DOCS manual SSR whose text contains the traveller name and starts
        /// with "P/", the shape AddSsrDocs stores when a passport number is present; stored entries
        /// without one start with '/' and are skipped here. After splitting on '/', field 1 is the
        /// issuing country, field 2 the passport number, field 3 the nationality and field 6 the
        /// expiry date as ddMMMyy. The number is kept only when field 4 also parses as a date;
        /// otherwise it becomes an empty string rather than null. Returns true when a matching SSR
        /// is found.
        /// </summary>
        private bool GetPassportFromManualSSR(string name, out string passportIssuingCountry, out string passportNumber, out string nationality, out string passportExpiryDate, ReadOnlyCollection<BookingFileManualSsr> ssrCollection)
        {
            passportIssuingCountry = null;
            passportNumber = null;
            nationality = null;
            passportExpiryDate = null;

            if (ssrCollection != null && ssrCollection.Count > 0)
            {
                var ssr = ssrCollection.LastOrDefault(ms =>
                {
                    return ms.Code.Equals(Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.SSRCODEDOCS)
                    && (ms.Text.Contains(name.Trim()) && ms.Text.StartsWith("P/"));
                });

                if (ssr != null)
                {
                    var strArray = ssr.Text.Split('/');
                    if (strArray.Length > 0 && !string.IsNullOrEmpty(strArray[1]))
                    {
                        passportIssuingCountry = strArray[1];
                    }

                    DateTime dateTimeResult;
                    if (strArray.Length > 4 && !string.IsNullOrEmpty(strArray[2])  && DateTime.TryParse(strArray[4], out dateTimeResult))
                    {
                        passportNumber = strArray[2];
                    }
                    else
                    {
                        passportNumber = string.Empty;
                    }

                    if (strArray.Length > 3 && !string.IsNullOrEmpty(strArray[3]))
                    {
                        nationality = strArray[3];
                    }

                    DateTime dt;
                    if (strArray.Length > 6 && !string.IsNullOrEmpty(strArray[6]) && DateTime.TryParse(strArray[6], out dt))
                    {
                        passportExpiryDate = dt.ToString("ddMMMyy");
                    }

                    return true;
                }
             }

            return false;
        }

        private ReadOnlyCollection<BookingFileManualSsr> GetSsrCollection()
        {
            // When the service cache holds manual SSRs, they are merged with the booking file's
            // SSRs, so entries recorded by AddSsrDocs are also seen; otherwise only the booking
            // file's own SSRs are used.
            if (ServiceCacheHelper.CachedBookingFile.ManualSsrs != null &&
                ServiceCacheHelper.CachedBookingFile.ManualSsrs.Count > 0)
            {
                return ServiceCacheHelper.SyncCacheSSRsWithBookingFileSSRs(
                                                BookingFile.ManualSsrs,
                                                ServiceCacheHelper.CachedBookingFile.ManualSsrs);
            }

            return BookingFile.ManualSsrs;
        }
        /// <summary>
        /// Load Passenger Details
        /// </summary>
        /// <param name="person"> person</param>
        /// <param name="personLine"> person Line instance</param>
        private void LoadDetailsOnPersonLineControl(PersonLineForSOA personLine, Person person)
        {
            // Mirrors the first-passenger logic in LoadPassengerData for one row, with the same
            // order of date-of-birth sources. It writes into the row's own controls, where the
            // issuing country box is PassportIssueCountry rather than PassportIssuingCountry.
            string prefix = string.Empty;
            string lastName = person.LastName;
            string firstName = person.FirstName;
            personLine.Person.Text = GetName(ref prefix, person.Prefix, PassengerControl.FormOfAddressList, firstName, lastName);
            personLine.FormOfAddress.SelectedValue = prefix;
            personLine.PassengerType.SelectedValue = GetSOAPassengerType(person
                                                                    .PassengerType, person.NameRemark);

            string dateOfBirth;
            string gender;
            var ssrCollection = GetSsrCollection();
            if (this.GetGenderAndDOBFromManualSSR(personLine.Person.Text, out dateOfBirth, out gender, ssrCollection))
            {
                personLine.DateOfBirth.Text = !string.IsNullOrEmpty(dateOfBirth) ? dateOfBirth.ToUpper() : string.Empty;
                personLine.Gender.SelectedValue = gender;
            }

            string passportIssuingCountry;
            string passportNumber;
            string nationality;
            string passportExpiryDate;
            if (this.GetPassportFromManualSSR(personLine.Person.Text, out passportIssuingCountry, out passportNumber, out nationality, out passportExpiryDate, ssrCollection))
            {
                if (!string.IsNullOrEmpty(passportIssuingCountry))
                {
                    personLine.PassportIssueCountry.SelectedValue = passportIssuingCountry;
                }

                personLine.PassportNumber.Text = passportNumber;

                if (!string.IsNullOrEmpty(nationality))
                {
                    personLine.Nationality.SelectedValue = nationality;
                }

                personLine.PassportExpiryDate.Text = !string.IsNullOrEmpty(passportExpiryDate) ? passportExpiryDate.ToUpper() : string.Empty;
            }

            if (string.IsNullOrEmpty(personLine.DateOfBirth.Text)
                && this.GetDOBFromNameRemark(person.NameRemark, out dateOfBirth))
            {
                personLine.DateOfBirth.Text = !string.IsNullOrEmpty(dateOfBirth) ? dateOfBirth.ToUpper() : string.Empty;
            }

            // In case NameRemark not available, use SpItemDateOfBirth value (if exists)
            if ((string.IsNullOrEmpty(personLine.DateOfBirth.Text))
                && (person.DateOfBirth.HasValue))
            {
                personLine.DateOfBirth.Text = person.DateOfBirth.Value.ToString("ddMMMyy").ToUpper();
            }
        }

        /// <summary>
        /// Get DOB from Nameremark
        /// </summary>
        /// <param name="nameRemark"> Name Remark</param>
        /// <param name="dateOfBirth">Extracted Date Of Birth</param>
        /// <returns>result</returns>
        private bool GetDOBFromNameRemark(string nameRemark, out string dateOfBirth)
        {
            // With an empty remark, or a remark holding no date, the result is false and the
            // output stays null.
            dateOfBirth = null;

            if (!string.IsNullOrEmpty(nameRemark))
            {
                // The pattern allows one optional letter from the set D, O, B before a one- or
                // two-digit day, three capital letters and two to four year digits, and takes the
                // first match. Example: "DOB12JAN1985" matches at "B12JAN1985", and the four-digit
                // year is cut to its last two digits, giving 12JAN85; a two-digit year is kept as
                // is.
                var match = Regex.Match(nameRemark, @"[DOB]?(?<day>[0-9]{1,2})(?<month>[A-Z]{3})(?<year>([0-9]{2,4}))");
                if (match.Success)
                {
                    var year = match.Groups["year"].Value;
                    year = (year.Length == 4) ? year.Substring(2) : year;
                    dateOfBirth = match.Groups["day"].Value + match.Groups["month"].Value + year;
                }

                return match.Success;
            }

            return false;
        }

        /// <summary>
        /// Extract Name from input string
        /// </summary>
        /// <param name="prefix">Passed Prefix</param>
        /// <param name="bookingFilePrefix">Booking File Prefix</param>
        /// <param name="predefinedPrefixes">Predefined</param>
        /// <param name="firstName">FirstName</param>
        /// <param name="lastName">LastName</param>
        /// <returns></returns>
        private string GetName(ref string prefix, string bookingFilePrefix, IEnumerable<string> predefinedPrefixes, string firstName, string lastName)
        {
            // A prefix stored on the booking passenger wins; otherwise the first non-empty
            // predefined form of address whose upper-case text ends the first name is taken, and
            // ReplacePrefix may then adjust both.
            if (!string.IsNullOrEmpty(bookingFilePrefix))
            {
                prefix = bookingFilePrefix;
            }
            else
            {
                if (!string.IsNullOrEmpty(firstName))
                {
                    // Master WIZARD Add prefix name to the title
                    foreach (string address in predefinedPrefixes.Where((address) => !string.IsNullOrEmpty(address)))
                    {
                        if (firstName.EndsWith(address.ToUpper()))
                        {
                            prefix = address;
                            break;
                        }
                    }

                    firstName = ReplacePrefix(firstName, ref prefix);
                }
            }

            // With no first name, only the last name is returned. Otherwise prefix.Length
            // characters are cut from the end of the first name: first name "JOHNMR" with a list
            // entry "MR" and last name SMITH gives "SMITH/JOHN". With no prefix found, the full
            // first name is kept.
            if (string.IsNullOrEmpty(firstName))
            {
                return lastName;
            }

            return lastName + "/" + firstName.Substring(0, firstName.Length - prefix.Length);
        }

        /// <summary>
        /// Load Carrier Image
        /// </summary>
        private void LoadCarrierImage()
        {
            // Loads images/<carrier>.gif relative to the application. When the image has no width
            // or height, or loading throws, the carrier name goes into the label instead.
            try
            {
                string carrier = GetVendorCode();
                var imageSource = new BitmapImage(new Uri("images/" + carrier + ".gif", UriKind.Relative));
                LowCostVendorImage.Source = imageSource;
                if (imageSource.Width <= 0.0
                    || imageSource.Height <= 0.0)
                {
                    LowCostVendorLabel.Content = GetVendorName();
                }
            }
            catch (Exception)
            {
                LowCostVendorLabel.Content = GetVendorName();
            }
        }

        /// <summary>
        /// Get Vendor Code
        /// </summary>
        /// <returns></returns>
        private string GetVendorCode()
        {
            // Only AirSegment and OpenAirSegment supply a carrier; any other segment type gives an
            // empty code, which LoadCarrierImage turns into "images/.gif" and the required-field
            // lookup receives as is.
            var carrier = string.Empty;
            AirSegment airSegment = Segment as AirSegment;
            if (airSegment != null)
            {
                carrier = airSegment.Carrier.Code;
            }
            else
            {
                OpenAirSegment openairSegment = Segment as OpenAirSegment;
                if (openairSegment != null)
                {
                    carrier = openairSegment.Carrier.Code;
                }
            }

            return carrier;
        }

        /// <summary>
        /// Get VendorName
        /// </summary>
        /// <returns></returns>
        private string GetVendorName()
        {
            // Uses the same type checks as GetVendorCode but returns the carrier's Name, and an
            // empty string for other segment types.
            var carrier = string.Empty;
            AirSegment airSegment = Segment as AirSegment;
            if (airSegment != null)
            {
                carrier = airSegment.Carrier.Name;
            }
            else
            {
                OpenAirSegment openairSegment = Segment as OpenAirSegment;
                if (openairSegment != null)
                {
                    carrier = openairSegment.Carrier.Name;
                }
            }

            return carrier;
        }

        /// <summary>
        /// Add Name to Host
        /// </summary>
        private bool SendNameEntries()
        {
            // Reports success once AddPassengertoBookingFile returns; failures surface only as
            // exceptions, and the finally block in NextStepButton_Click then closes the window.
            this.AddPassengertoBookingFile();

            return true;
        }

        private void AddPassengertoBookingFile()
        {
            // Passengers after the fourth are captured from the booking file before anything is
            // sent, because the four on-screen rows cover only the first four and BookingFile is
            // replaced by refreshed copies later on.
            Collection<Person> additionalPassengers = null;
            if (BookingFile.Passengers.Count > 4)
            {
                additionalPassengers = new Collection<Person>();
                for (int index = 4; index < BookingFile.Passengers.Count; index++)
                {
                    additionalPassengers.Add(BookingFile.Passengers[index]);
                }
            }

            Collection<Person> passengerList = new Collection<Person>();
            Person tempPassenger = new Person();
            // The "LAST/FIRST" text is upper-cased and split on '/'. Token 0 is the last name and
            // token 1, when present, the first name, so "smith/john" gives SMITH and JOHN; any
            // further tokens are ignored.
            string[] tokens = PassengerControl.Person.Text.ToUpper().Split('/');
            tempPassenger.LastName = tokens[0];
            tempPassenger.PassengerNumber = 1;
            if (tokens.Length > 1)
            {
                tempPassenger.FirstName = tokens[1];
            }

            if (PassengerControl.FormOfAddress.SelectedValue != null)
            {
                tempPassenger.Prefix = PassengerControl.FormOfAddress.SelectedValue.ToString().ToUpper();
            }

            if (PassengerControl.DateOfBirth.Text != null)
            {
                if (!string.IsNullOrEmpty(PassengerControl.DateOfBirth.Text) || PassengerControl.DateOfBirth.Text.Length > 1)
                {
                    // Both dates are parsed with the invariant culture, so the text must be in a
                    // form DateTime.Parse accepts there; otherwise a FormatException is thrown.
                    tempPassenger.DateOfBirth = DateTime.Parse(PassengerControl.DateOfBirth.Text, CultureInfo.InvariantCulture);
                }
            }

            if (PassengerControl.Gender.SelectedValue != null)
            {
                tempPassenger.Gender = GetGenderType(PassengerControl.Gender.SelectedValue.ToString());
            }

            if (PassengerControl.PassengerType.SelectedValue != null)
            {
                tempPassenger.PassengerType = GetPassengerType(PassengerControl.PassengerType.SelectedValue.ToString());
            }

            if (PassengerControl.PassportNumber.Text != null)
            {
                tempPassenger.PassportNumber = PassengerControl.PassportNumber.Text;
            }

            if (PassengerControl.Nationality.SelectedValue != null)
            {
                tempPassenger.Nationality = PassengerControl.Nationality.SelectedValue.ToString();
            }

            if (PassengerControl.PassportExpiryDate.Text != null)
            {
                if (!string.IsNullOrEmpty(PassengerControl.PassportExpiryDate.Text) || PassengerControl.PassportExpiryDate.Text.Length > 1)
                {
                    tempPassenger.PassportExpiryDate = DateTime.Parse(PassengerControl.PassportExpiryDate.Text, CultureInfo.InvariantCulture);
                }
            }

            if (PassengerControl.PassportIssuingCountry.SelectedValue != null)
            {
                tempPassenger.PassportIssuingCountry = PassengerControl.PassportIssuingCountry.SelectedValue.ToString();
            }

            // When the booking already has a first passenger, its FirstNameNumber is carried over.
            // ValidateAndBuildTravelerScript then builds the name entry for position 1, and an
            // empty script sends nothing.
            if (BookingFile.Passengers.Count >= 1)
            {
                tempPassenger.FirstNameNumber = BookingFile.Passengers[0].FirstNameNumber;
            }

            passengerList.Add(tempPassenger);

            // Gets Passenger data
            var nameEntry = HostBookingCreationHelper.ValidateAndBuildTravelerScript(tempPassenger, BookingFile, 1);
            // Add this name to host
            if (!string.IsNullOrEmpty(nameEntry))
            {
                UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.SendTerminalCommand(nameEntry);
            }

            // Loop values 1 to 3 pick rows Person2 to Person4 and pass positions 2 to 4 to
            // UpdatePassenger, while value 4 picks no row and is skipped. UpdatePassenger returns
            // null for rows without a traveller, and those nulls go into passengerList, where
            // AddSsrDocs filters them out.
            for (int i = 1; i < 5; i++)
            {
                PersonLineForSOA person = null;
                switch (i)
                {
                    case 1:
                        person = PassengerControl.Person2;
                        break;
                    case 2:
                        person = PassengerControl.Person3;
                        break;
                    case 3:
                        person = PassengerControl.Person4;
                        break;
                }

                if (person == null)
                {
                    continue;
                }

                tempPassenger = UpdatePassenger(person, i + 1);
                passengerList.Add(tempPassenger);
            }

            // Travellers after the fourth are sent again only on Apollo connections, numbered from
            // 5 upward. The booking file is refreshed before each one so every script is built
            // against the state the previous entry left.
            if (UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds == Fenvato.TravelData.Gds.Apollo
                && additionalPassengers != null)
            {
                int passengerCounter = 5;
                foreach (var passenger in additionalPassengers)
                {
                    this.BookingFile = PnrHelper.Instance.RefreshCurrentBookingFile();
                    nameEntry = HostBookingCreationHelper.ValidateAndBuildTravelerScript(passenger, BookingFile, passengerCounter);

                    // Add this name to host
                    if (!string.IsNullOrEmpty(nameEntry))
                    {
                        UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.SendTerminalCommand(nameEntry);
                    }

                    passengerCounter++;
                }
            }

            // DOCS, email and phone go out after all name entries, since AddSsrDocs looks the
            // newly named passengers up in a refreshed booking file.
            AddSsrDocs(passengerList);
            AddEmailAddress();
            AddPhone();
        }

        private void AddSsrDocs(IEnumerable<Person> passengerList)
        {
            // The refresh lets the Apollo branch of AddSsrDocForPassenger find the names sent
            // moments earlier. The position counter advances only for non-null passengers, so with
            // rows 2 and 3 empty, a filled row 4 is numbered 2 here although UpdatePassenger used
            // 4.
            var index = 1;
            this.BookingFile = PnrHelper.Instance.RefreshCurrentBookingFile();

            var manualSSRList = new List<BookingFileManualSsr>();
            foreach (var passenger in passengerList.Where(passenger => passenger != null))
            {
                string ssrDocsEntry = this.AddSsrDocForPassenger(passenger, index);

                if (!string.IsNullOrEmpty(ssrDocsEntry))
                {
                    var ms = new BookingFileManualSsr();
                    // The lazy pattern captures the first two slashes, and the index of the second
                    // one marks where the command header ends. For "SI.P1/SSRDOCSXXHK1/P/AA/..."
                    // the stored text is "P/AA/...", the shape GetPassportFromManualSSR searches
                    // for. Without a match, indexSlash stays -1 and the whole entry is stored.
                    var match = System.Text.RegularExpressions.Regex.Match(ssrDocsEntry, @"((/).*?){2}");
                    int indexSlash = -1;
                    if (match.Success)
                    {
                        indexSlash = match.Groups[2].Captures[1].Index;
                    }

                    ms.Code = "DOCS";
                    ms.Text = ssrDocsEntry.Substring(indexSlash + 1);

                    // Entries already in the cache are not resent. An entry is recorded for the
                    // cache only when a host reply line contains '*'.
                    if (!ServiceCacheHelper.CheckForDuplicateManualSsrInCache(ms))
                    {
                        // Add this name to host
                        var responseData = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.SendTerminalCommand(ssrDocsEntry);
                        if (responseData != null && responseData.Any(x => x.Contains("*")))
                        {
                            manualSSRList.Add(ms);
                        }
                    }
                }

                index++;
            }

            // All recorded entries are pushed to the cache in one call at the end, and only when
            // at least one was recorded.
            if (manualSSRList.Count > 0)
            {
                ServiceCacheHelper.SyncManualSsrToCache(manualSSRList);
            }
        }

        /// <summary>
        /// Add SSR Docs out of Entered data in Passenger control
        /// </summary>
        private string AddSsrDocForPassenger(Person passenger, int passengerNumber)
        {
            // A passenger with no date of birth, gender or passport field gets no entry at all.
            if (!this.IsSsrDataAvailableFor(passenger))
            {
                return string.Empty;
            }

            var ssrDocsStringBuilder = new StringBuilder();
            // The carrier code is taken from either an AirSegment or an OpenAirSegment.
            var carrierCode = GetVendorCode();
            // The header depends on the connection. Galileo uses the passenger position, and
            // Apollo uses name numbers from the booking when a name matches. Any other connection
            // gets no header, so its text starts directly with the field slashes.
            switch (UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds)
            {
                case Fenvato.TravelData.Gds.Galileo:
                    ssrDocsStringBuilder.AppendFormat("SI.P{0}/SSRDOCS{1}HK1/{2}", passengerNumber, carrierCode, !string.IsNullOrEmpty(passenger.PassportNumber) ? "P" : string.Empty);

                    break;
                case Fenvato.TravelData.Gds.Apollo:
                    // Get the passenger from Bookingfile using lastname and firstnames
                    Fenvato.TravelData.Person bookingPassenger =
                            BookingFile.PassengerList.FirstOrDefault(
                                    x =>
                                    string.Format("{0}/{1}", x.LastName, x.FirstName) == string.Format("{0}/{1}{2}", passenger.LastName, passenger.FirstName, passenger.Prefix));

                    // The booking name is compared as "LAST/FIRST" against "LAST/FIRSTPREFIX", so
                    // only a booking first name with the prefix joined to it matches. A match
                    // gives N{LastNameNumber}-{FirstNameNumber}; otherwise N{position} is used.
                    if (bookingPassenger != null)
                    {
                        ssrDocsStringBuilder.AppendFormat("{4}:3SSRDOCS{0}HK1/N{1}-{2}/{3}", carrierCode,  bookingPassenger.LastNameNumber, bookingPassenger.FirstNameNumber, !string.IsNullOrEmpty(passenger.PassportNumber) ? "P" : string.Empty, GetApolloSsrModifier());
                    }
                    else
                    {
                        ssrDocsStringBuilder.AppendFormat("{3}:3SSRDOCS{0}HK1/N{1}/{2}", carrierCode, passengerNumber, !string.IsNullOrEmpty(passenger.PassportNumber) ? "P" : string.Empty, GetApolloSsrModifier());
                    }
                    break;
            }

            // Issuing country, number, nationality and expiry are written only when all four are
            // present, and otherwise their slots stay empty so later field positions do not shift.
            // Worked example on Galileo at position 2 with complete data, for a male infant:
            // "SI.P2/SSRDOCSXXHK1/P/AA/123/BB/<dob>/MI/<expiry>/SMITH/JOHN//", with dates from
            // ToDDMMMYYFormatString.
            ssrDocsStringBuilder.AppendFormat("/{0}", this.IsCompletePassportInformationAvailable(passenger) ? passenger.PassportIssuingCountry : string.Empty);
            ssrDocsStringBuilder.AppendFormat("/{0}", this.IsCompletePassportInformationAvailable(passenger) ? passenger.PassportNumber : string.Empty);
            ssrDocsStringBuilder.AppendFormat("/{0}", this.IsCompletePassportInformationAvailable(passenger) ? passenger.Nationality : string.Empty);
            ssrDocsStringBuilder.AppendFormat("/{0}", passenger.DateOfBirth.HasValue ? passenger.DateOfBirth.Value.ToDDMMMYYFormatString().ToUpper() : string.Empty);
            // Gender and the infant marker share one field. TOSSRGender gives F for female and M
            // for every other value, and "I" is appended only for INF, so an infant boy gives MI.
            ssrDocsStringBuilder.AppendFormat("/{0}{1}", passenger.Gender.HasValue ? this.TOSSRGender(passenger.Gender.Value) : string.Empty, passenger.PassengerType == PassengerType.INF ? this.TOSSRPassengerType(passenger.PassengerType) : string.Empty);
            ssrDocsStringBuilder.AppendFormat("/{0}", this.IsCompletePassportInformationAvailable(passenger) && passenger.PassportExpiryDate.HasValue ? passenger.PassportExpiryDate.Value.ToDDMMMYYFormatString() : string.Empty);
            ssrDocsStringBuilder.AppendFormat("/{0}", passenger.LastName);
            ssrDocsStringBuilder.AppendFormat("/{0}//", passenger.FirstName);

            return ssrDocsStringBuilder.ToString();
        }

        private static char GetApolloSsrModifier()
        {
            // Apollo SSR commands start with '¤' when the terminal's special-character mode is on
            // and with '@' otherwise, the same swap AddEmailAddress applies.
            return UIHelper.Instance.CurrentTEControl.IsApolloSpecialCharactersModeEnabled ? '¤' : '@';
        }

        private bool IsSsrDataAvailableFor(Person passenger)
        {
            // True when at least one DOCS-relevant field is set; names alone do not count.
            return passenger.DateOfBirth.HasValue || passenger.Gender.HasValue
                   || !string.IsNullOrEmpty(passenger.PassportIssuingCountry)
                   || !string.IsNullOrEmpty(passenger.PassportNumber)
                   || !string.IsNullOrEmpty(passenger.Nationality)
                   || passenger.PassportExpiryDate.HasValue;
        }

        private bool IsCompletePassportInformationAvailable(Person passenger)
        {
            // All four passport fields must be present, and a partial set counts as missing.
            return !string.IsNullOrEmpty(passenger.PassportIssuingCountry)
                   && !string.IsNullOrEmpty(passenger.PassportNumber)
                   && !string.IsNullOrEmpty(passenger.Nationality)
                   && passenger.PassportExpiryDate.HasValue;
        }

        private void AddEmailAddress()
        {
            // Refreshing first gives the current Number of an existing "to" email address for the
            // command below.
            this.RefreshPNR();

            // Build the command
            string addEmail;
            switch (UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds)
            {
                case Fenvato.TravelData.Gds.Apollo:
                    // On Apollo, an existing "to" address is targeted with "C:{Number}MT:{email}",
                    // and otherwise "MT:{email}" is sent. In special-character mode every '@',
                    // including the one inside the email itself, becomes '¤'.
                    if (this.BookingFile.EmailAddresses.Count > 0
                        && BookingFile.EmailAddresses.Any(em => em.IsToAddress))
                    {
                        addEmail = string.Format(
                            "C:{0}MT:{1}",
                            BookingFile.EmailAddresses.Where(em => em.IsToAddress)
                                       .FirstOrDefault()
                                       .Number,
                            PassengerControl.Email.Text);
                    }
                    else
                    {
                        addEmail = "MT:" + PassengerControl.Email.Text;
                    }

                    if (UIHelper.Instance.CurrentTEControl.IsApolloSpecialCharactersModeEnabled)
                    {
                        // Apollo doesn't accept @ at the middle of this command. Replace by its special character
                        addEmail = addEmail.Replace("@", "¤");
                    }
                    break;

                default:
                    // Other connections send "MT.{Number}@{email}" when a "to" address exists and
                    // "MT.{email}" otherwise; the inner break skips the fallback assignment.
                    if (this.BookingFile.EmailAddresses.Count > 0)
                    {
                        if (BookingFile.EmailAddresses.Any(em => em.IsToAddress))
                        {
                            addEmail = string.Format(
                                "MT.{0}@{1}",
                                BookingFile.EmailAddresses.Where(em => em.IsToAddress)
                                           .FirstOrDefault()
                                           .Number,
                                PassengerControl.Email.Text);
                            break;
                        }
                    }

                    addEmail = "MT." + PassengerControl.Email.Text;

                    break;
            }

            // Add this name to host
            this.CommunicationFactory.SendTerminalCommand(addEmail);
        }

        private void AddPhone()
        {
            // Nothing is sent when the telephone box is empty. Spaces are stripped, so "020 123"
            // becomes "020123". Apollo then sends "P:{city}R/020123" using the agent's local city
            // code, or an empty code when none is set, and other connections send "P.H*020123".
            if (!string.IsNullOrEmpty(PassengerControl.TelephoneTextBox.Text))
            {
                var phone = PassengerControl.TelephoneTextBox.Text.Replace(" ", string.Empty);
                string addPhone;

                switch (UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds)
                {
                    case Fenvato.TravelData.Gds.Apollo:
                        var cityCode = string.Empty;
                        if (UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.LocalCity != null)

                        {
                            cityCode = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.LocalCity.Code;
                        }

                        addPhone = string.Format("P:{0}R/{1}", cityCode, phone);
                        break;
                    default:
                        addPhone = "P.H*" + phone;
                        break;
                }

                // Add this name to host
                this.CommunicationFactory.SendTerminalCommand(addPhone);
            }
        }

        /// <summary>
        /// Method to accept new passenger or update passenger data
        /// </summary>
        /// <param name="personLine">UI object to be read</param>
        /// <param name="index">Index of the passenger  to add or update</param>
        private Person UpdatePassenger(PersonLineForSOA personLine, int index)
        {
            // The booking file is refreshed before each row so that the new PassengerNumber,
            // PassengerList.Count + 1, counts names sent for earlier rows. Only rows whose Exists
            // flag is set are built and sent; the rest return null.
            this.BookingFile = PnrHelper.Instance.RefreshCurrentBookingFile();
            // Check whether this passanger already exists
            if (personLine.Exists)
            {
                // New passenger. Add Passenger.
                // Add Name to host
                Person tempPassenger = new Person();
                string[] tokens = personLine.Person.Text.ToUpper().Split('/');
                tempPassenger.LastName = tokens[0];
                tempPassenger.PassengerNumber = BookingFile.PassengerList.Count + 1;
                if (tokens.Length > 1)
                {
                    tempPassenger.FirstName = tokens[1];
                }

                if (personLine.FormOfAddress.SelectedValue != null)
                {
                    tempPassenger.Prefix = personLine.FormOfAddress.SelectedValue.ToString().ToUpper();
                }

                if (personLine.DateOfBirth.Text != null)
                {
                    if (!string.IsNullOrEmpty(personLine.DateOfBirth.Text) || personLine.DateOfBirth.Text.Length > 1)
                    {
                        // This parse uses the invariant culture, as for the first traveller.
                        tempPassenger.DateOfBirth = DateTime.Parse(personLine.DateOfBirth.Text, CultureInfo.InvariantCulture);
                    }
                }

                if (personLine.Gender.SelectedValue != null)
                {
                    tempPassenger.Gender = GetGenderType(personLine.Gender.SelectedValue.ToString());
                }

                if (personLine.PassengerType.SelectedValue != null)
                {
                    tempPassenger.PassengerType = GetPassengerType(personLine.PassengerType.SelectedValue.ToString());
                }

                if (personLine.PassportNumber.Text != null)
                {
                    tempPassenger.PassportNumber = personLine.PassportNumber.Text;
                }

                if (personLine.Nationality.SelectedValue != null)
                {
                    tempPassenger.Nationality = personLine.Nationality.SelectedValue.ToString();
                }

                if (personLine.PassportExpiryDate.Text != null)
                {
                    if (!string.IsNullOrEmpty(personLine.PassportExpiryDate.Text) || personLine.PassportExpiryDate.Text.Length > 1)
                    {
                        tempPassenger.PassportExpiryDate = DateTime.Parse(personLine.PassportExpiryDate.Text, CultureInfo.InvariantCulture);
                    }
                }

                if (personLine.PassportIssueCountry.SelectedValue != null)
                {
                    tempPassenger.PassportIssuingCountry = personLine.PassportIssueCountry.SelectedValue.ToString();
                }

                // FirstNameNumber is copied from the booking passenger at the same position (index
                // 2 reads Passengers[1]) when the booking has that many passengers.
                if (BookingFile.Passengers.Count >= index)
                {
                    tempPassenger.FirstNameNumber = BookingFile.Passengers[index - 1].FirstNameNumber;
                }

                // Gets Passenger data
                var nameEntry = HostBookingCreationHelper.ValidateAndBuildTravelerScript(tempPassenger, BookingFile, index);

                // Add this name to host
                if (!string.IsNullOrEmpty(nameEntry))
                {
                    UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.SendTerminalCommand(nameEntry);
                }

                return tempPassenger;
            }

            return null;
        }

        private GenderType GetGenderType(string gender)
        {
            // Only "MALE" and "FEMALE", in any case, map to M and F; empty or other text gives U.
            var genderType = GenderType.U;
            if (string.IsNullOrEmpty(gender))
            {
                return genderType;
            }

            switch (gender.ToUpper())
            {
                case "MALE":
                    genderType = GenderType.M;
                    break;

                case "FEMALE":
                    genderType = GenderType.F;
                    break;
            }

            return genderType;
        }

        private string TOSSRGender(GenderType gender)
        {
            return gender == GenderType.F ? "F" : "M";
        }

        private string TOSSRPassengerType(PassengerType type)
        {
            // Maps ADT, CHD and INF to A, C and I, and other types to an empty string;
            // AddSsrDocForPassenger calls it only for INF.
            switch (type)
            {
                case PassengerType.ADT:
                    return "A";
                case PassengerType.CHD:
                    return "C";
                case PassengerType.INF:
                    return "I";
                default:
                    return string.Empty;
            }
        }

        private PassengerType GetPassengerType(string value)
        {
            // Upper-cased ADT, CHD or INF map to the matching type, and empty or unknown text
            // gives NA.
            var pax = PassengerType.NA;
            if (string.IsNullOrEmpty(value))
            {
                return pax;
            }

            switch (value.ToUpper())
            {
                case "ADT":
                    pax = PassengerType.ADT;
                    break;
                case "CHD":
                    pax = PassengerType.CHD;
                    break;
                case "INF":
                    pax = PassengerType.INF;
                    break;
            }

            return pax;
        }

        private string GetSOAPassengerType(PassengerType value, string nameRemark)
        {
            // Maps the booking passenger type to its combo item resource text. When the type is
            // none of ADT, CHD or INF, a name remark starting with "P-CNN" still selects the CHD
            // item, and anything else leaves the selection empty.
            var returnVal = string.Empty;
            switch (value)
            {
                case PassengerType.ADT:
                    returnVal = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_TYPE_CODE_ADT_COMBO_ITEM;
                    break;
                case PassengerType.CHD:
                    returnVal = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_TYPE_CODE_CHD_COMBO_ITEM;
                    break;
                case PassengerType.INF:
                    returnVal = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_TYPE_CODE_INF_COMBO_ITEM;
                    break;
            }

            if (string.IsNullOrEmpty(returnVal) && !string.IsNullOrEmpty(nameRemark))
            {
                returnVal = nameRemark.StartsWith("P-CNN") ? Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.PASSENGER_TYPE_CODE_CHD_COMBO_ITEM : string.Empty;
            }

            return returnVal;
        }

        private void SendFOPToHost(string command)
        {
            // NextStepButton_Click calls this only after the window has closed, with a command
            // built beforehand.
            CoreHelper.Instance.SendHostCommand(command, UIHelper.Instance.CurrentTEControl, true, true);
        }

        public string GetPaymentTypeCode(PassengerNamesForSOA passengerControl)
        {
            // The selected payment is matched against the TravelData resource texts for card,
            // debit and agency payment, giving CC, DC or AP. Any other selection yields an empty
            // code, which makes GetFOPCommand return an empty string.
            string paymentTypeCode = passengerControl.FormOfPayment.SelectedValue.ToString();
            if (Fenvato.TravelData.Properties.Resources.FormOfPayment_Card == paymentTypeCode)
            {
                return "CC";
            }
            else if (Fenvato.TravelData.Properties.Resources.FormOfPayment_Debit == paymentTypeCode)
            {
                return "DC";
            }
            else if (Fenvato.TravelData.Properties.Resources.FormOfPayment_AgencyPayment == paymentTypeCode)
            {
                return "AP";
            }
            return string.Empty;
        }

        public bool IsAgencyPayment(PassengerNamesForSOA passengerControl)
        {
            // Agency payment is detected from whether the AgencyID box is enabled, not from the
            // selected payment type.
            return passengerControl.AgencyID.IsEnabled;
        }

        /// <summary>
        /// Generates the command to send to host
        /// </summary>
        /// <param name="passengerControl">Passenger control holding these details</param>
        /// <returns>Command to be send</returns>
        public string GetFOPCommand(PassengerNamesForSOA passengerControl)
        {
            string formOfPayment = GetPaymentTypeCode(passengerControl);

            if (string.IsNullOrEmpty(formOfPayment))
            {
                return string.Empty;
            }

            string command = "ZF/{0}{1}{2}{3}{4}";

            // Agency payment fills the first three slots, giving for example
            // "ZF/AP/<id>/<password>", where the password part is left out when blank. The card
            // branch fills all five slots as "ZF/CC/<number>/D<expiry>/S<code>/NM-<holder>", and
            // the NM part is left out when the holder name is empty.
            if (IsAgencyPayment(passengerControl))
            {
                command = string.Format(
                                        command,
                                        
                                        formOfPayment + "/",
                                        passengerControl.AgencyID.Text,
                                        string.IsNullOrEmpty(passengerControl.AgencyPassword.Text) ? string.Empty : "/" + passengerControl.AgencyPassword.Text,
                                        string.Empty,
                                        string.Empty).Trim();
            }
            else
            {
                command = string.Format(
                                            command,
                                            formOfPayment + "/",
                                            PassengerControl.PaymentCardNumber.Text + "/",
                                            "D" + PassengerControl.ExpirationDate.Text + "/",
                                            "S" + PassengerControl.Cryptogram.Text,
                                            PassengerControl.CardHolderName.Text == string.Empty ? "" : "/NM-" + PassengerControl.CardHolderName.Text).Trim();
            }

            // Doubled slashes from an empty field are collapsed, so an empty card number turns
            // "ZF/CC//D<expiry>..." into "ZF/CC/D<expiry>...".
            command = command.Replace("//", "/");

            return command;
        }

        private void SendAddress()
        {
            // No address is sent unless the first line is filled.
            if (string.IsNullOrEmpty(PassengerControl.AddressLine1.Text))
            {
                return;
            }

            // Commas are removed from the name and street lines, so "1, High St" becomes "1 High
            // St". The selected country goes into OptionalLine1, which LoadPreviousData reads back
            // as the country.
            var customerAddress = new Address
            {
                Name = RemoveAddressInvalidChars(PassengerControl.AddressLine1.Text),
                Street = RemoveAddressInvalidChars(PassengerControl.AddressLine2.Text),
                CityAndCountry = PassengerControl.City.Text,
                OptionalLine1 = PassengerControl.Country.SelectedValue != null ? PassengerControl.Country.SelectedValue.ToString() : null,
                PostalCode = PassengerControl.PostalCode.Text
            };

            // Send Address Host String
            HostBookingCreationHelper.AddAddress(customerAddress, this.BookingFile);
        }

        private string RemoveAddressInvalidChars(string address)
        {
            // Only commas are stripped; all other characters pass through unchanged.
            address = address.Replace(",", string.Empty);

            return address;
        }

        /// <summary>
        /// Retrieve BF
        /// </summary>
        private void RefreshPNR()
        {
            // A null refresh result keeps the current BookingFile, unlike the direct assignments
            // elsewhere.
            BookingFile pnr = PnrHelper.Instance.RefreshCurrentBookingFile();
            if (pnr != null)
            {
                this.BookingFile = pnr;
            }
        }

        private void NextStepButton_Click(object sender, RoutedEventArgs e)
        {
            // isClosing starts true, so the finally block closes the window when the passenger
            // control is hidden or any step throws. It is cleared when validation fails, keeping
            // the dialog open for corrections, and after the explicit close so the window is not
            // closed twice.
            bool isClosing = true;

            try
            {
                if (PassengerControl.IsVisible)
                {
                    // The required traveller count is reset to the rows actually filled, replacing
                    // the seat count set at load time, before validation.
                    PassengerControl.NumberOfTravelerRequired = GetPassengerCount();
                    if (PassengerControl.IsValidInputData())
                    {
                        // Host order is names (together with DOCS, email and phone), then the
                        // address, then a refresh and the payment command.
                        if (SendNameEntries())
                        {
                            SendAddress();

                            RefreshPNR();
                            // The payment command is built from the control values while the
                            // window is still open, and it is sent only after the window has
                            // closed.
                            string formOfPayment = GetFOPCommand(PassengerControl);

                            this.CloseParentWindow();
                            isClosing = false;

                            SendFOPToHost(formOfPayment);
                        }
                    }
                    else
                    {
                        // Do not close since error happened
                        isClosing = false;
                    }
                }
            }
            finally
            {
                if (isClosing)
                {
                    CloseParentWindow();
                }
            }
        }

        private void CloseParentWindow()
        {
            // Closes the hosting ISmartpointWindow when one is found; otherwise nothing happens.
            ISmartpointWindow parentWindow = UIHelper.Instance.GetParentWindow(this);
            if (parentWindow != null)
            {
                parentWindow.Close();
            }
        }

        private int GetPassengerCount()
        {
            // Counts the main traveller plus each of rows two to four whose Exists flag is set,
            // giving a result from 1 to 4.
            var numberOfPax = 1;
            if (PassengerControl.Person2 != null && PassengerControl.Person2.Exists)
            {
                numberOfPax++;
            }

            if (PassengerControl.Person3 != null && PassengerControl.Person3.Exists)
            {
                numberOfPax++;
            }

            if (PassengerControl.Person4 != null && PassengerControl.Person4.Exists)
            {
                numberOfPax++;
            }

            return numberOfPax;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // IsCancelled lets the caller tell a cancel from an applied close, since both close
            // the same parent window.
            IsCancelled = true;
            CloseParentWindow();
        }
    }
}
