/*
 * Drives a multi-step booking form for one flight segment. The steps are a passenger form, an
 * optional APIS form shown once per passenger, and an optional extras mask, and the Next and Back
 * clicks decide which of them is visible. The wizard is built either from a segment index, which
 * reads the current booking file from the session, or from a segment and booking file handed in,
 * which sets IsIntoSmartpoint. On creation it pre-fills the passenger form from the booking file,
 * and leaving that form sends name, contact and fare-quote entries to the host. The last step
 * sends address and card entries, ends the booking, and then either refreshes the terminal and
 * booking file or shows the output and shuts the application down.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.TravelData;
using System.Collections.ObjectModel;
using Fenvato.TravelData.Factory;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Plugins.LccInterceptor.Properties;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    /// <summary>
    /// Interaction logic for LowCostWizard.xaml
    /// </summary>
    public partial class LowCostWizard : UserControl
    {
        /// <summary>
        /// Chooses how the flow ends: true refreshes the terminal view and the booking file, false
        /// shows host output in a message box and shuts the application down. It also decides
        /// whether SendNameEntries reloads the booking file.
        /// </summary>
        private bool IsIntoSmartpoint;
        /// <summary>
        /// Result of ExtrasControl.LoadMask, used to decide whether the extras step is shown or
        /// skipped. Only the segment/booking-file constructor assigns it, so with the
        /// segment-number constructor it keeps the enum's default value.
        /// </summary>
        private ExtrasFoundEnum ThereAreExtras;

        /// <summary>
        /// Builds the wizard from an index into the session's current booking file. A negative
        /// index, or one past the last segment, reports an error and closes the main window
        /// instead.
        /// </summary>
        public LowCostWizard(int segmentNumber)
        {
            // No session exists in the designer, so all host and booking-file access is skipped
            // there.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                if (segmentNumber >= 0)
                {
                    this.SegmentNumber = segmentNumber;
                    this.IsIntoSmartpoint = false;
                    this.CommuncationFactory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
                    // The cast throws InvalidCastException if the connection's factory is not a
                    // SessionedCommunicationFactory, and the booking file is read from that
                    // session.
                    this.BookingFile = ((SessionedCommunicationFactory)this.CommuncationFactory).RetrieveCurrentBookingFile();
                    this.InitializeComponent();
                    // The extras control gets the same factory and mode flag, so its entries go
                    // over the same connection.
                    this.ExtrasControl.CommuncationFactory = this.CommuncationFactory;
                    this.ExtrasControl.IsIntoSmartpoint = this.IsIntoSmartpoint;

                    // Guards the index: with 3 segments, indexes 0 to 2 load a segment and 3 falls
                    // through to the error path.
                    if (segmentNumber < this.BookingFile.Segments.Count)
                    {
                        this.Segment = this.BookingFile.Segments[segmentNumber];
                        this.InitializeComponent();
                        this.LoadCarrierImage();
                        this.LoadPreviousData();
                    }
                    else
                    {
                        this.NoLowcostDataFound();
                    }
                }
                else
                {
                    this.NoLowcostDataFound();
                }
            }
        }

        /// <summary>
        /// Reports the missing segment and closes the application's main window, not the wizard's
        /// parent window. Components are still initialized before the close.
        /// </summary>
        private void NoLowcostDataFound()
        {
            UIHelper.Instance.ShowMessageBox(Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.LOW_COST_SEGMENT_NOT_FOUND, MessageBoxImage.Error);
            this.InitializeComponent();
            Application.Current.MainWindow.Close();
        }


        /// <summary>
        /// Joins the lines with a newline after each one, so ["A", "B"] shows as "A\nB\n". The
        /// application then exits with code 0, and this path is only used outside terminal mode.
        /// </summary>
        private static void ShowIntoMessageBox(ReadOnlyCollection<string> terminalLines)
        {
            string msg = string.Empty;
            terminalLines.ToList().ForEach(i => msg = msg + i + "\n");
            UIHelper.Instance.ShowMessageBox(msg, MessageBoxImage.Information);
            Application.Current.Shutdown(0);
        }

        /// <summary>
        /// Builds the wizard for a segment and booking file supplied by the caller and marks it as
        /// running inside the terminal application. Unlike the other constructor, it loads the
        /// extras mask up front, so it is known before the first Next click whether an extras step
        /// follows.
        /// </summary>
        public LowCostWizard(Segment segment, BookingFile bookingFile, bool isApisNeeded)
        {
            this.IsIntoSmartpoint = true;
            this.Segment = segment;
            this.BookingFile = bookingFile;
            this.IsApisNeeded = isApisNeeded;
            this.CommuncationFactory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
            this.InitializeComponent();
            this.LoadCarrierImage();
            this.LoadPreviousData();

            this.ExtrasControl.CommuncationFactory = this.CommuncationFactory;
            this.ExtrasControl.IsIntoSmartpoint = this.IsIntoSmartpoint;
            this.ThereAreExtras = this.ExtrasControl.LoadMask();
            // With no extras and no APIS step, the first Next click goes straight from the
            // passenger form to DoEndBookingSteps, so the button reads Finish from the start.
            if (this.ThereAreExtras == ExtrasFoundEnum.NoExtras && !this.IsApisNeeded)
            {
                this.NextStepButton.Content = Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.FINISH_BUTTON;
            }
        }
        #region Properties
        public int SegmentNumber { get; set; }
        public Segment Segment { get; private set; }
        /// <summary>
        /// Replaced by RefreshPNR whenever a refreshed booking file is returned, so later steps may
        /// read newer data than the constructor loaded.
        /// </summary>
        public BookingFile BookingFile { get; private set; }
        public bool IsApisNeeded { get; set; }
        /// <summary>
        /// The connection that every host entry in this class and in ExtrasControl is sent through.
        /// </summary>
        public CommunicationFactory CommuncationFactory { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Pre-fills the passenger form from the booking file: up to four passengers, the customer
        /// address, the first email, and whether the phone field is needed. It can also send a host
        /// entry for an incomplete delivery address. PassengerControl must already exist, so this
        /// has to run after InitializeComponent.
        /// </summary>
        private void LoadPreviousData()
        {
            //Passenger 1 Data
            if (this.BookingFile.Passengers.Count > 0)
            {
                string formOfAddress = string.Empty;
                string lastName = this.BookingFile.Passengers[0].LastName;
                string firstName = this.BookingFile.Passengers[0].FirstName;
                if (!string.IsNullOrEmpty(this.BookingFile.Passengers[0].Prefix))
                {
                    formOfAddress = this.BookingFile.Passengers[0].Prefix;
                }
                else
                {
                    // With no prefix, the form of address is read off the end of the first name,
                    // and the loop keeps the last matching entry of FormOfAddressList. For
                    // FirstName "JOHNMR" and a list holding "MR", formOfAddress becomes "MR".
                    foreach (string form in this.PassengerControl.FormOfAddressList)
                    {
                        if (firstName.EndsWith(form, StringComparison.InvariantCultureIgnoreCase))
                        {
                            formOfAddress = form;
                        }
                    }
                }

                // The matched suffix is cut from the first name, so LastName "SMITH" and FirstName
                // "JOHNMR" fill the field as "SMITH/JOHN".
                this.PassengerControl.Person.Text = lastName + "/" + firstName.Substring(0, firstName.Length - formOfAddress.Length);
                this.PassengerControl.FormOfAddress.SelectedValue = formOfAddress;
            }

            //Another passengers
            if (this.BookingFile.Passengers.Count > 1)
            {
                // Passengers two to four map to Person2 to Person4; any passenger beyond the
                // fourth has no line on the form.
                this.LoadDetailsOnPersonLineControl(this.PassengerControl.Person2, this.BookingFile.Passengers[1]);
            }
            if (this.BookingFile.Passengers.Count > 2)
            {
                this.LoadDetailsOnPersonLineControl(this.PassengerControl.Person3, this.BookingFile.Passengers[2]);
            }
            if (this.BookingFile.Passengers.Count > 3)
            {
                this.LoadDetailsOnPersonLineControl(this.PassengerControl.Person4, this.BookingFile.Passengers[3]);
            }

            //Passenger Address Data
            if (this.BookingFile.CustomerAddress != null)
            {
                this.PassengerControl.AddressLine1.Text = this.BookingFile.CustomerAddress.Name;
                this.PassengerControl.AddressLine2.Text = this.BookingFile.CustomerAddress.Street;
                this.PassengerControl.City.Text = this.BookingFile.CustomerAddress.CityAndCountry;
                this.PassengerControl.PostalCode.Text = this.BookingFile.CustomerAddress.PostalCode;
                // OptionalLine1 serves as the key for the country selection.
                this.PassengerControl.Country.SelectedValue = this.BookingFile.CustomerAddress.OptionalLine1;
            }
            //Delivery Address Data
            if (this.BookingFile.DeliveryAddress != null)
            {
                // A delivery address missing any of these five fields triggers
                // RemoveWrongDeliveryAddress, so constructing the wizard can send a host entry. A
                // complete delivery address is left alone and is not shown on the form.
                if (string.IsNullOrEmpty(this.BookingFile.DeliveryAddress.Name) ||
                    string.IsNullOrEmpty(this.BookingFile.DeliveryAddress.Street) ||
                    string.IsNullOrEmpty(this.BookingFile.DeliveryAddress.CityAndCountry) || 
                    string.IsNullOrEmpty(this.BookingFile.DeliveryAddress.OptionalLine1) ||
                    string.IsNullOrEmpty(this.BookingFile.DeliveryAddress.OptionalLine2))
                {
                    this.RemoveWrongDeliveryAddress();
                }
            }

            //Passenger Email Data
            if (this.BookingFile.EmailAddresses.Count > 0)
            {
                // Only the first email is shown, and SendNameEntries later sends the form's text
                // in its place.
                this.PassengerControl.Email.Text = this.BookingFile.EmailAddresses[0].Address;
            }
            
            //Passenger Phone Data
            if (this.BookingFile.PhoneNumbers != null && this.BookingFile.PhoneNumbers.Count > 0 && this.AcceptedPhoneNumbers(this.BookingFile.PhoneNumbers))
            {
                // When the booking already has a phone with type B, T or R, the phone field is
                // hidden. SendNameEntries tests the inverse of this condition, so it then skips
                // the phone entry.
                this.PassengerControl.HidePhone();
            }
        }

        /// <summary>
        /// Sends a fixed entry and ignores the host's response.
        /// </summary>
        private void RemoveWrongDeliveryAddress()
        {
            string entry = "D.@";
            this.CommuncationFactory.SendTerminalCommand(entry);
        }

        /// <summary>
        /// Returns true if at least one phone has TypeCode B, T or R, and false for an empty
        /// collection. For type codes ["H", "T"] the result is true.
        /// </summary>
        private bool AcceptedPhoneNumbers(ReadOnlyCollection<BookingFilePhone> phones)
        {
            bool result = false;
            foreach (BookingFilePhone phone in phones)
            {
                string type = phone.TypeCode;
                if (type == "B" || type == "T" || type == "R")
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the same prefix-or-suffix logic used for the first passenger in LoadPreviousData
        /// to one extra person line.
        /// </summary>
        private void LoadDetailsOnPersonLineControl(PersonLine personLine, Person person)
        {
            string formOfAddress = string.Empty;
            string lastName = person.LastName;
            string firstName = person.FirstName;
            if (!string.IsNullOrEmpty(person.Prefix))
            {
                formOfAddress = person.Prefix;
            }
            else
            {
                foreach (string form in this.PassengerControl.FormOfAddressList)
                {
                    if (firstName.EndsWith(form, StringComparison.InvariantCultureIgnoreCase))
                    {
                        formOfAddress = form;
                    }
                }
            }
            personLine.Person.Text = lastName + "/" + firstName.Substring(0, firstName.Length - formOfAddress.Length);
            personLine.FormOfAddress.SelectedValue = formOfAddress;
        }

        /// <summary>
        /// Shows images/&lt;carrier code&gt;.gif as the header logo. If the bitmap reports no size,
        /// or creating it throws, the carrier name goes into the label instead.
        /// </summary>
        private void LoadCarrierImage()
        {
            try
            {
                string vendor = this.GetVendorCode();

                ImageSource source = new BitmapImage(new Uri("images/" + vendor + ".gif", UriKind.Relative));
                this.LowCostVendorImage.Source = source;

                if (source.Width <= 0 || source.Height <= 0)
                {
                    this.LowCostVendorLabel.Content = this.GetVendorName();
                }
            }
            catch (Exception)
            {
                this.LowCostVendorLabel.Content = this.GetVendorName();
            }
        }

        /// <summary>
        /// Returns the carrier code for air and open air segments, and an empty string for any
        /// other segment type, which makes the image path "images/.gif".
        /// </summary>
        private string GetVendorCode()
        {
            string vendor = string.Empty;
            if (this.Segment is AirSegment)
            {
                AirSegment segment = this.Segment as AirSegment;
                vendor = segment.Carrier.Code;
            }
            else if (this.Segment is OpenAirSegment)
            {
                OpenAirSegment segment = this.Segment as OpenAirSegment;
                vendor = segment.Carrier.Code;
            }
            return vendor;
        }

        /// <summary>
        /// Mirrors GetVendorCode but returns the carrier name, so other segment types leave the
        /// label empty.
        /// </summary>
        private string GetVendorName()
        {
            string vendor = string.Empty;
            if (this.Segment is AirSegment)
            {
                AirSegment segment = this.Segment as AirSegment;
                vendor = segment.Carrier.Name;
            }
            else if (this.Segment is OpenAirSegment)
            {
                OpenAirSegment segment = this.Segment as OpenAirSegment;
                vendor = segment.Carrier.Name;
            }
            return vendor;
        }

        /// <summary>
        /// Sends the passenger form to the host in a fixed order: names, the T.T* entry, sign,
        /// email, phone, fare quotes, sign, end. It returns false when the kept fare-quote output
        /// contains LCCERR, and the Next handler then closes the wizard.
        /// </summary>
        private bool SendNameEntries()
        {
            //stepA: sending terminal command to generate name field
            ReadOnlyCollection<string> getLines = null;
            string addEntry = string.Empty;

            // Name Entry
            if (this.BookingFile.Passengers.Count > 0)
            {
                // With passengers already in the booking, passenger 1 is sent in the @ form;
                // otherwise a plain N. entry adds a name. The form of address is upper-cased and
                // appended, so "SMITH/JOHN" with "mr" gives "N.P1@SMITH/JOHNMR".
                addEntry = string.Format("N.P1@{0}{1}", this.PassengerControl.Person.Text, this.PassengerControl.FormOfAddress.SelectedValue.ToString().ToUpper());
                getLines = this.CommuncationFactory.SendTerminalCommand(addEntry);
            }
            else
            {
                addEntry = string.Format("N.{0}{1}", this.PassengerControl.Person.Text, this.PassengerControl.FormOfAddress.SelectedValue.ToString().ToUpper());
                getLines = this.CommuncationFactory.SendTerminalCommand(addEntry);
            }

            PersonLine personLine;
            // i runs from 1 to 3 for Person2 to Person4, and booking-file passenger i is passenger
            // number i + 1. That passenger is updated when it exists and added otherwise: with two
            // passengers, Person2 updates P2 while Person3 and Person4 are added.
            for (int i = 1; i < 4; i++)
            {
                personLine = null;
                switch (i)
                {
                    case 1:
                        personLine = this.PassengerControl.Person2;
                        break;
                    case 2:
                        personLine = this.PassengerControl.Person3;
                        break;
                    case 3:
                        personLine = this.PassengerControl.Person4;
                        break;
                }
                if (BookingFile.Passengers.Count > i)
                {
                    UpdatePassenger(personLine, i + 1);
                }
                else
                {
                    AddPassenger(personLine);
                }
            }

            // Telephone Entry
            addEntry = "T.T*";
            // Each host call overwrites getLines; only the fare-quote outputs below are kept for
            // display and for the success check.
            getLines = this.CommuncationFactory.SendTerminalCommand(addEntry);
            getLines = SignReservation();

            // Email Entry
            if (this.BookingFile.EmailAddresses.Count > 0)
            {
                // The @ form is used when an email already exists, following the same pattern as
                // the name and address entries, which also switch to @ when a value is present.
                addEntry = "MF.@" + this.PassengerControl.Email.Text;
            }
            else
            {
                addEntry = "MF." + this.PassengerControl.Email.Text;
            }

            getLines = this.CommuncationFactory.SendTerminalCommand(addEntry);

            // Phone Entry
            if (this.BookingFile.PhoneNumbers == null || this.BookingFile.PhoneNumbers.Count == 0 || !this.AcceptedPhoneNumbers(this.BookingFile.PhoneNumbers))
            {
                // Sent only when LoadPreviousData left the phone field visible, meaning no phone
                // of type B, T or R exists.
                addEntry = "P.H*" + this.PassengerControl.TelephoneTextBox.Text;
                getLines = this.CommuncationFactory.SendTerminalCommand(addEntry);
            }

            //Fare Quote
            addEntry = "ZFQ:P1";
            // auxOutput keeps the most recent non-null fare-quote output: ZFQ:P1 always runs, and
            // each GetFareQuotes result replaces it only when an entry was sent. With passengers 2
            // and 3 quoted and passenger 4 an infant, the output for passenger 3 is the one shown
            // and checked.
            ReadOnlyCollection<string> auxOutput = getLines = this.CommuncationFactory.SendTerminalCommand(addEntry);
            if (getLines != null)
            {
                auxOutput = getLines;
            }

            getLines = this.GetFareQuotes(this.CommuncationFactory, this.PassengerControl.Person2, 2);
            if (getLines != null)
            {
                auxOutput = getLines;
            }
            getLines = this.GetFareQuotes(this.CommuncationFactory, this.PassengerControl.Person3, 3);
            if (getLines != null)
            {
                auxOutput = getLines;
            }
            getLines = this.GetFareQuotes(this.CommuncationFactory, this.PassengerControl.Person4, 4);
            if (getLines != null)
            {
                auxOutput = getLines;
            }

            if (auxOutput != null)
            {
                // The kept output is drawn in the terminal view before the sign and end entries
                // are sent.
                this.RefreshTEControl(auxOutput);
            }

            getLines = SignReservation();
            getLines = this.EndAndRefresh();

            if (this.IsIntoSmartpoint)
            {
                // Refreshing here lets the APIS step and later steps read passengers after the
                // name entries. Outside terminal mode, the booking file loaded at construction is
                // kept.
                RefreshPNR();
            }

            // Return false if fails something
            return this.HostOutputSucceed(auxOutput);
        }

        /// <summary>
        /// Scans every line and stays true only if no line contains "LCCERR", so an empty output
        /// counts as success. For ["OK", "LCCERR 01"] the result is false.
        /// </summary>
        private bool HostOutputSucceed(ReadOnlyCollection<string> auxOutput)
        {
            bool success = true;
            auxOutput.ToList().ForEach((line) =>
            {
                success = success && !line.Contains("LCCERR");
            });
            return success;
        }

        /// <summary>
        /// Sends a name only for person lines marked as existing; an empty line sends nothing.
        /// Infants use the I/ form with DateOfBirth after "*", and other passengers get "*P-CNN
        /// DOB" plus the date only when a date was entered.
        /// </summary>
        private void AddPassenger(PersonLine personLine)
        {
            string addEntry = string.Empty;
            if (personLine.Exists)
            {
                if (personLine.IsInfant.IsChecked.Value)
                {
                    addEntry = string.Format("N.I/{0}{1}*{2}", personLine.Person.Text, personLine.FormOfAddress.SelectedValue.ToString().ToUpper(), personLine.DateOfBirth.Text);
                }
                else
                {
                    addEntry = string.Format("N.{0}{1}", personLine.Person.Text, personLine.FormOfAddress.SelectedValue.ToString().ToUpper());
                    if (!string.IsNullOrEmpty(personLine.DateOfBirth.Text))
                    {
                        addEntry += "*P-CNN DOB" + personLine.DateOfBirth.Text;
                    }
                }
                this.CommuncationFactory.SendTerminalCommand(addEntry);
            }
        }

        /// <summary>
        /// Sends the same entries as AddPassenger, but addressed to passenger number index with
        /// P{index}@. For example, index 3 gives "N.P3@SMITH/ANNMRS" for a non-infant without a
        /// date of birth.
        /// </summary>
        private void UpdatePassenger(PersonLine personLine, int index)
        {
            string addEntry = string.Empty;
            if (personLine.Exists)
            {
                if (personLine.IsInfant.IsChecked.Value)
                {
                    addEntry = string.Format("N.P{0}@I/{1}{2}*{3}", index, personLine.Person.Text, personLine.FormOfAddress.SelectedValue.ToString().ToUpper(), personLine.DateOfBirth.Text);
                }
                else
                {
                    addEntry = string.Format("N.P{0}@{1}{2}", index, personLine.Person.Text, personLine.FormOfAddress.SelectedValue.ToString().ToUpper());
                    if (!string.IsNullOrEmpty(personLine.DateOfBirth.Text))
                    {
                        addEntry += "*P-CNN DOB" + personLine.DateOfBirth.Text;
                    }
                }

                this.CommuncationFactory.SendTerminalCommand(addEntry);
            }
        }

        private bool SendExtras()
        {
            // The result decides whether the Next handler goes on to DoEndBookingSteps; false
            // leaves the extras step showing.
            return this.ExtrasControl.SendFilledMask();
        }

        /// <summary>
        /// Sends a fare-quote entry for one extra passenger and returns its output. It returns null
        /// when the line does not exist or is an infant, which SendNameEntries treats as no new
        /// output. A form of address past index 3 in the list adds *CNN, so passenger 2 with index
        /// 4 sends "ZFQ:P2*CNN".
        /// </summary>
        private ReadOnlyCollection<string> GetFareQuotes(CommunicationFactory communcationFactory, PersonLine personLine, int passengerNumber)
        {
            string addEntry = string.Empty;
            ReadOnlyCollection<string> outputLines = null;
            if (personLine.Exists)
            {
                if (!personLine.IsInfant.IsChecked.Value)
                {
                    addEntry = "ZFQ:P" + passengerNumber.ToString();
                    if (personLine.FormOfAddress.SelectedIndex > 3)
                    {
                        addEntry += "*CNN";
                    }
                    outputLines = communcationFactory.SendTerminalCommand(addEntry);
                }
            }
            return outputLines;
        }

        private void SendCreditCardNumber()
        {
            // Builds one entry from the card number, expiry and cryptogram: card C, expiry E and
            // code V give "ZF1.C/DE/SV". The host response is not read.
            string entry = string.Format("ZF1.{0}/D{1}/S{2}", this.PassengerControl.PaymentCardNumber.Text, this.PassengerControl.ExpirationDate.Text, this.PassengerControl.Cryptogram.Text);
            this.CommuncationFactory.SendTerminalCommand(entry);
        }

        /// <summary>
        /// Sends the customer address as one entry with five "*"-separated fields, using the @ form
        /// when the booking already has a customer address. Empty inputs become empty fields, so
        /// the field positions stay fixed.
        /// </summary>
        private void SendAddress()
        {
            string addressEntry = string.Empty;
            if (this.BookingFile.CustomerAddress == null)
            {
                addressEntry = "W.{0}*{1}*{2}*{3}*P/{4}";
            }
            else
            {
                addressEntry = "W.@{0}*{1}*{2}*{3}*P/{4}";
            }

            // fill address
            string firstLine = string.Empty;
            // Commas are stripped only from the two address lines; city and postal code are sent
            // as typed.
            if (!string.IsNullOrEmpty(this.PassengerControl.AddressLine1.Text))
            {
                firstLine = this.RemoveAddressInvalidChars(this.PassengerControl.AddressLine1.Text);
            }
            string secondLine = string.Empty;
            if (!string.IsNullOrEmpty(this.PassengerControl.AddressLine2.Text))
            {
                secondLine = this.RemoveAddressInvalidChars(this.PassengerControl.AddressLine2.Text);
            }
            string city = string.Empty;
            if (!string.IsNullOrEmpty(this.PassengerControl.City.Text))
            {
                city = this.PassengerControl.City.Text;
            }
            string country = string.Empty;
            if (!string.IsNullOrEmpty(this.PassengerControl.Country.SelectedValue.ToString()))
            {
                country = this.PassengerControl.Country.SelectedValue.ToString();
            }
            string postalCode = string.Empty;
            if (!string.IsNullOrEmpty(this.PassengerControl.PostalCode.Text))
            {
                postalCode = this.PassengerControl.PostalCode.Text;
            }
            string entry = string.Format(addressEntry, firstLine, secondLine, city, country, postalCode);
            this.CommuncationFactory.SendTerminalCommand(entry);
        }

        /// <summary>
        /// Removes every comma, so "12, High St" becomes "12 High St".
        /// </summary>
        private string RemoveAddressInvalidChars(string address)
        {
            address = address.Replace(",", string.Empty);
            return address;
        }

        /// <summary>
        /// Sent after the name entries, before each end entry in SendNameEntries and
        /// DoEndBookingSteps, and after the configurable entries.
        /// </summary>
        private ReadOnlyCollection<string> SignReservation()
        {
            string command = "R.SCRIPT";
            return this.CommuncationFactory.SendTerminalCommand(command);
        }

        private ReadOnlyCollection<string> EndAndRefresh()
        {
            // The host's response to this entry is what DoEndBookingSteps shows, either in the
            // terminal or in a message box.
            string command = "ER";
            return this.CommuncationFactory.SendTerminalCommand(command);
        }

        /// <summary>
        /// Keeps the current BookingFile when PnrHelper returns null, so a failed refresh leaves
        /// the older data in place.
        /// </summary>
        private void RefreshPNR()
        {
            BookingFile bookingFile = PnrHelper.Instance.RefreshCurrentBookingFile();

            if (bookingFile != null)
            {
                this.BookingFile = bookingFile;
            }
        }

        #region UserControls list and next & back Methods

        /// <summary>
        /// With APIS needed, switches to the APIS form for the booking file's first passenger and
        /// passes the number of air segments. Otherwise it moves to extras, or straight to the end
        /// when there are none.
        /// </summary>
        private void PassengerControlShowNextForm()
        {
            if (this.IsApisNeeded)
            {
                LoadControlAndSettings(this.PassengerControl, this.ApisControlInstance, true, Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.NEXT_BUTTON);
                this.ApisControlInstance.Passenger = this.BookingFile.Passengers[0];
                this.ApisControlInstance.NumberOfSegments = this.BookingFile.AirSegments.Count;
                this.ApisControlInstance.LoadPassengerLabel();
            }
            else
            {
                this.ShowExtrasFrom(this.PassengerControl);
            }
        }

        /// <summary>
        /// Steps through the passengers one at a time. Indexing Passengers by PassengerNumber
        /// relies on numbers being 1-based list positions: passenger 2 sits at index 1, so index 2
        /// is the next passenger. After the last passenger, the extras step or the end follows.
        /// </summary>
        private void ApisControlShowNextForm()
        {
            if (this.ApisControlInstance.Passenger != this.BookingFile.Passengers.Last())
            {
                this.ApisControlInstance.Passenger = this.BookingFile.Passengers[this.ApisControlInstance.Passenger.PassengerNumber];
                this.ApisControlInstance.Clean();
                this.ApisControlInstance.LoadPassengerLabel();
            }
            else
            {
                this.ShowExtrasFrom(this.ApisControlInstance);
            }
        }

        /// <summary>
        /// When extras exist, shows the extras mask with a Finish label. An ErrorNamesNeeded result
        /// is first re-evaluated with LoadMask, now that SendNameEntries has sent the names. With
        /// no extras, the booking is finished at once.
        /// </summary>
        private void ShowExtrasFrom(UserControl control)
        {
            if (this.ThereAreExtras != ExtrasFoundEnum.NoExtras)
            {
                if (this.ThereAreExtras == ExtrasFoundEnum.ErrorNamesNeeded)
                {
                    this.ThereAreExtras = this.ExtrasControl.LoadMask();
                }
                LoadControlAndSettings(control, this.ExtrasControl, true, Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.FINISH_BUTTON);
            }
            else
            {
                this.DoEndBookingSteps();
            }
        }

        /// <summary>
        /// Swaps the visibility of two forms. Both click handlers choose their branch from which
        /// form is visible, so the form shown decides what Next and Back do.
        /// </summary>
        private void LoadControlAndSettings(UserControl oldControl, UserControl newControl, bool isEnabledBackButton, string nextButtonContent)
        {
            oldControl.Visibility = Visibility.Hidden;
            newControl.Visibility = Visibility.Visible;
            this.BackStepButton.IsEnabled = isEnabledBackButton;
            this.NextStepButton.Content = nextButtonContent;
        }

        /// <summary>
        /// Finishes the booking. The Z*FF1 output is captured before the address and card entries
        /// are sent, and it is later handed to CustomEntriesHelper. The wizard window closes before
        /// the follow-up work; in terminal mode that work refreshes the view and booking file, adds
        /// configurable entries, and refreshes again.
        /// </summary>
        private void DoEndBookingSteps()
        {
            //Get total screen lines
            ReadOnlyCollection<string> totalScreenLines = this.GetTotalScreeen();

            this.SendAddress();
            this.SendCreditCardNumber();
            this.SignReservation();
            ReadOnlyCollection<string> outputLines = this.EndAndRefresh();

            //Close the wizard window
            UIHelper.Instance.GetParentWindow(this).Close();

            //If is Into Smartpoint, refresh the current PNR
            if (this.IsIntoSmartpoint)
            {
                this.RefreshTEControl(outputLines);
                RefreshPNR();
                // Works on the just-refreshed booking file, and the second RefreshPNR picks up
                // what these entries and their end entry produced.
                this.AddConfigurableEntries(totalScreenLines);
                RefreshPNR();
            }
            else
            {
                // Outside terminal mode, the host output goes to a message box and the application
                // exits.
                ShowIntoMessageBox(outputLines);
            }
        }

        private ReadOnlyCollection<string> GetTotalScreeen()
        {
            string entry = "Z*FF1";
            return this.CommuncationFactory.SendTerminalCommand(entry);
        }

        private void AddConfigurableEntries(ReadOnlyCollection<string> totalScreenLines)
        {
            // Builds entries from the earlier screen output and the current booking file, then
            // sends the sign and end entries for them.
            CustomEntriesHelper.AddEntries(totalScreenLines, this.BookingFile);

            //Sign and End Configurable entries
            this.SignReservation();
            this.EndAndRefresh();
        }
        #endregion

        /// <summary>
        /// Wraps the lines in a TerminalOutputScreen, which turns marked sections into clickable
        /// links, and puts it into the current terminal control.
        /// </summary>
        private void RefreshTEControl(ReadOnlyCollection<string> terminalLines)
        {
            var paragraph = new TerminalOutputScreen(terminalLines);
            UIHelper.Instance.SetTerminalContent(UIHelper.Instance.CurrentTEControl, paragraph, true);
        }
        #endregion Methods

        #region Click Event Handler
        /// <summary>
        /// Acts on whichever form is visible. On the passenger form, invalid input stops here, a
        /// host error closes the wizard, and success advances. On the APIS form, an all-blank form
        /// skips the entry for that passenger. On extras, a failed send keeps the step open.
        /// </summary>
        private void NextStepButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.PassengerControl.IsVisible)
            {
                if (this.PassengerControl.IsValidInputData())
                {
                    if (this.SendNameEntries())
                    {
                        this.PassengerControlShowNextForm();
                    }
                    else
                    {
                        UIHelper.Instance.GetParentWindow(this).Close();
                    }
                }
            }
            else if (this.ApisControlInstance.IsVisible)
            {
                if (this.ApisControlInstance.IsAllFieldsBlank())
                {
                    this.ApisControlShowNextForm();
                }
                else if (this.ApisControlInstance.IsValid())
                {
                    this.ApisControlInstance.SendEntry();
                    this.ApisControlShowNextForm();
                }
                else
                {
                    this.ApisControlInstance.ShowErrors();
                }
            }
            else if (this.ExtrasControl.IsVisible)
            {
                if (this.ExtrasControl.IsValidInputData())
                {
                    if(this.SendExtras())
                    {
                        this.DoEndBookingSteps();
                    }
                }
                else
                {
                    this.ExtrasControl.ShowError();
                }
            }
        }

        /// <summary>
        /// Moves one step back. From the first passenger's APIS form it returns to the passenger
        /// form; from a later passenger it goes to the previous one, since PassengerNumber - 2 is
        /// the previous index under 1-based numbering; from extras it returns to APIS or to the
        /// passenger form.
        /// </summary>
        private void BackStepButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ApisControlInstance.IsVisible)
            {
                if (this.ApisControlInstance.Passenger == this.BookingFile.Passengers.First())
                {
                    this.LoadControlAndSettings(this.ApisControlInstance, this.PassengerControl, false, Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.NEXT_BUTTON);
                    // Returning to the passenger form disables Back and clears Cryptogram, so the
                    // code must be typed again before the form is sent.
                    this.PassengerControl.Cryptogram.Text = string.Empty;
                }
                else
                {
                    this.ApisControlInstance.Passenger = this.BookingFile.Passengers[this.ApisControlInstance.Passenger.PassengerNumber - 2];
                    this.ApisControlInstance.Clean();
                    this.ApisControlInstance.LoadPassengerLabel();
                }
            }
            else if (this.ExtrasControl.IsVisible)
            {
                if (this.IsApisNeeded)
                {
                    this.LoadControlAndSettings(this.ExtrasControl, this.ApisControlInstance, true, Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.NEXT_BUTTON);
                    
                }
                else
                {
                    this.LoadControlAndSettings(this.ExtrasControl, this.PassengerControl, false, Fenvato.Smartpoint.Plugins.LccInterceptor.Properties.Resources.NEXT_BUTTON);
                    this.PassengerControl.Cryptogram.Text = string.Empty;
                }
            }
            else
            {
                // Reached when neither the APIS form nor the extras form is visible; it only
                // writes a trace message.
                System.Diagnostics.Trace.Write("There were some trouble into BackStepButton_Click method of LowCostWizard.xaml.cs at the LLC Interceptor plugin.");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the wizard's parent window without sending anything more; entries already
            // sent by earlier steps are not undone.
            UIHelper.Instance.GetParentWindow(this).Close();
        }
        #endregion
    }
}
