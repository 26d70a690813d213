/*
 * Shows a list of ticket records, each labelled by its ticket number, and copies the selected
 * ticket's fields into child controls found by the ending of their unique names. The
 * form-of-payment type dropdown gets six fixed options, and its Value changes decide which payment
 * detail controls are shown. UpdateFop hides all of them first. It then reveals the ones for
 * Invoice, NonRef or CreditCard, each only if that control's own IsVisible setting is true. The
 * constructor fills the fields from the first ticket before it sets up the dropdown, so the
 * starting type already decides what is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.PNRBuilderCustomModel;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group
{
    internal class TicketGroupViewModel : SelectableGroupViewModel<TicketInfo>
    {
        /// <summary>
        /// These strings are both the dropdown item values and the case labels in UpdateFop, so
        /// changing one changes what the switch matches.
        /// </summary>
        private const string Cash = "Cash";
        private const string CreditCard = "CreditCard";
        private const string Invoice = "Invoice";
        private const string NonRef = "NonRef";
        private const string Unknown = "Unknown";
        private const string Miscellaneous = "Miscellaneous";

        public TicketGroupViewModel(AccountActivityGroup group, List<TicketInfo> TiketInfos)
            : base(group)
        {
            Items = new List<ComboboxItem<TicketInfo>>();

            foreach (var ticketInfo in TiketInfos)
            {
                // Each ticket is listed under its ticket number.
                Items.Add(new ComboboxItem<TicketInfo>(ticketInfo, ticketInfo.TicketNumer));
            }

            // The first ticket is preselected. With an empty list nothing is selected, and the
            // children keep their initial values.
            var first = Items.FirstOrDefault();
            if (first != null)
            {
                selectedValue = first.Value;
                PopulateGroupControls(selectedValue);
            }

            // This runs after the fields are filled, so UpdateFop sees the type written by
            // PopulateTicketType and reveals the matching controls straight away.
            SetUpFormOfPaymentTypes();
        }

        protected override void SelectedTextChanged(string value)
        {
            // Typed combo text goes into the ticket number child as both Value and Description,
            // the same as when a listed ticket is picked.
            var ticketNoVM = GetChildByUniqueNameEnding(".TICKETNUMBER");
            ticketNoVM.Value = value;
            ticketNoVM.Description = value;
        }

        public override bool IsComboEditable
        {
            get { return true; }
        }

        private void SetUpFormOfPaymentTypes()
        {
            // The cast throws InvalidCastException if the FOPTYPE child is not a
            // DropdownViewModel.
            var formOfPaymentTypeVM = (DropdownViewModel)GetChildByUniqueNameEnding(".FOPTYPE");
            formOfPaymentTypeVM.PropertyChanged += FopTypesViewModelOnPropertyChanged;
            // This replaces any configured items with the six constants, with Unknown first.
            formOfPaymentTypeVM.ComboboxItems = new List<ComboboxItem<string>>();
            formOfPaymentTypeVM.ComboboxItems.Add(new ComboboxItem<string>(Unknown, Unknown));
            formOfPaymentTypeVM.ComboboxItems.Add(new ComboboxItem<string>(Cash, Cash));
            formOfPaymentTypeVM.ComboboxItems.Add(new ComboboxItem<string>(CreditCard, CreditCard));
            formOfPaymentTypeVM.ComboboxItems.Add(new ComboboxItem<string>(Invoice, Invoice));
            formOfPaymentTypeVM.ComboboxItems.Add(new ComboboxItem<string>(NonRef, NonRef));
            formOfPaymentTypeVM.ComboboxItems.Add(new ComboboxItem<string>(Miscellaneous, Miscellaneous));
            formOfPaymentTypeVM.GroupName = "TICKETNUMBER";

            UpdateFop(formOfPaymentTypeVM);
        }

        private void FopTypesViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only Value changes matter; any other property change on the dropdown is ignored.
            if (propertyChangedEventArgs.PropertyName.Equals("Value") == false)
            {
                return;
            }

            var formOfPaymentTypeVM = sender as DropdownViewModel;
            UpdateFop(formOfPaymentTypeVM);
        }

        private void UpdateFop(DropdownViewModel formOfPaymentTypeVM)
        {
            // Hiding all six detail controls first means a switch from CreditCard to Cash leaves
            // no card fields showing.
            foreach (var control in controls.Where(c =>
                c.UniqueName.EndsWith(".FOPINVOICENUMBER", StringComparison.InvariantCultureIgnoreCase) ||
                c.UniqueName.EndsWith(".FOPCARDVENDOR", StringComparison.InvariantCultureIgnoreCase) ||
                c.UniqueName.EndsWith(".FOPCARDNUMBER", StringComparison.InvariantCultureIgnoreCase) ||
                c.UniqueName.EndsWith(".FOPEXPIRATIONDATE", StringComparison.InvariantCultureIgnoreCase) ||
                c.UniqueName.EndsWith(".FOPCARDHOLDERNAME", StringComparison.InvariantCultureIgnoreCase) ||
                c.UniqueName.EndsWith(".FOPNONREFTEXT", StringComparison.InvariantCultureIgnoreCase)
            ))
            {
                control.Visibility = System.Windows.Visibility.Collapsed;
            }

            // With no type chosen, every detail control stays hidden.
            if (string.IsNullOrEmpty(formOfPaymentTypeVM.Value))
            {
                return;
            }

            // The switch is case-sensitive, so "cash" matches no case and throws.
            switch (formOfPaymentTypeVM.Value)
            {
                case Invoice:
                    PopulateAsInvoice();
                    break;

                case NonRef:
                    PopulateAsNonRef();
                    break;

                case CreditCard:
                    PopulateAsCreditCard();
                    break;

                case "Unknown":
                case Miscellaneous:
                case Cash:
                    break;

                default:
                    throw new Exception("Form of payment not supported");
            }
        }

        protected sealed override void PopulateGroupControls(TicketInfo ticket)
        {
            if (ticket == null)
            {
                // A null ticket clears every child's Value and writes nothing else.
                this.Controls.ForEach(c => c.Value = string.Empty);
                return;
            }

            PopulateGroupTicketNumber(ticket);
            PopulateGroupTicketInvoiceNumber(ticket);
            PopulatePlatingCarrier(ticket);
            PopulateVendorLocator(ticket);
            PopulateTotalAmount(ticket);
            PopulateTicketPcc(ticket);
            PopulateEndorsement(ticket);
            PopulateAssociatedSegments(ticket);
            PopulateTicketType(ticket);
            PopulateCardVendor(ticket);
            PopulateCardNumber(ticket);
            PopulateExpirationDate(ticket);
            PopulateOriginalIssueDate(ticket);
            PopulateCardHolderName(ticket);
            PopulateTourCode(ticket);
        }

        private void PopulateAsCreditCard()
        {
            // Single throws if no child, or more than one, ends with the suffix. Unlike the other
            // lookups, this suffix has no leading dot.
            var formOfPaymentCardHolderNameVM = controls.Single(c =>
                c.UniqueName.EndsWith("FOPCARDHOLDERNAME",
                    StringComparison.InvariantCultureIgnoreCase));

            // When no ticket is selected, the current values stay, but the visibility is still
            // applied.
            if (selectedValue != null)
            {
                formOfPaymentCardHolderNameVM.Value = selectedValue.CardHolderName;
            }

            formOfPaymentCardHolderNameVM.Visibility = formOfPaymentCardHolderNameVM.control.IsVisible
                ? System.Windows.Visibility.Visible
                : System.Windows.Visibility.Collapsed;

            var formOfPaymentvCardVendor = controls.Single(c =>
                c.UniqueName.EndsWith("FOPCARDVENDOR",
                    StringComparison.InvariantCultureIgnoreCase));
            if (selectedValue != null)
            {
                formOfPaymentvCardVendor.Value = selectedValue.Vendor;
            }

            formOfPaymentvCardVendor.Visibility = formOfPaymentvCardVendor.control.IsVisible
                 ? System.Windows.Visibility.Visible
                 : System.Windows.Visibility.Collapsed;

            var formOfPaymentCardNumberVM = controls.Single(c =>
                              c.UniqueName.EndsWith("FOPCARDNUMBER",
                                  StringComparison.InvariantCultureIgnoreCase));
            if (selectedValue != null)
            {
                formOfPaymentCardNumberVM.Value = selectedValue.CardNumber;
            }

            formOfPaymentCardNumberVM.Visibility = formOfPaymentCardNumberVM.control.IsVisible
                ? System.Windows.Visibility.Visible
                : System.Windows.Visibility.Collapsed;

            var formOfPaymentCardExpiratonDateVM = controls.Single(c =>
                 c.UniqueName.EndsWith("FOPEXPIRATIONDATE",
                     StringComparison.InvariantCultureIgnoreCase));

            if (selectedValue != null)
            {
                // The raw Expiry text stays only when PopulateExpirationDate cannot reformat it
                // as MMyy.
                formOfPaymentCardExpiratonDateVM.Value = selectedValue.Expiry;
                PopulateExpirationDate(selectedValue);
            }

            formOfPaymentCardExpiratonDateVM.Visibility = formOfPaymentCardExpiratonDateVM.control.IsVisible
                ? System.Windows.Visibility.Visible
                : System.Windows.Visibility.Collapsed;
        }

        private void PopulateAsNonRef()
        {
            var formOfPaymentNonRefVM = controls.Single(c =>
                     c.UniqueName.EndsWith("FOPNONREFTEXT",
                         StringComparison.InvariantCultureIgnoreCase));
            formOfPaymentNonRefVM.Visibility = formOfPaymentNonRefVM.control.IsVisible
               ? System.Windows.Visibility.Visible
               : System.Windows.Visibility.Collapsed;
        }

        private void PopulateAsInvoice()
        {
            var formOfPaymentInvoiceNumberVM = controls.Single(c =>
                                 c.UniqueName.EndsWith("FOPINVOICENUMBER",
                                     StringComparison.InvariantCultureIgnoreCase));
            // The invoice number is copied only when the ticket carries a form-of-payment type.
            if (selectedValue != null && selectedValue.FOPType != null)
            {
                formOfPaymentInvoiceNumberVM.Value = selectedValue.InvoiceNumber;
            }

            formOfPaymentInvoiceNumberVM.Visibility = formOfPaymentInvoiceNumberVM.control.IsVisible
                ? System.Windows.Visibility.Visible
                : System.Windows.Visibility.Collapsed;
        }

        private void PopulateCardHolderName(TicketInfo ticket)
        {
            GetChildByUniqueNameEnding(".FOPCARDHOLDERNAME").Value = ticket.CardHolderName;
        }

        private void PopulateTourCode(TicketInfo ticket)
        {
            GetChildByUniqueNameEnding(".TOURCODE").Value = ticket.TourCode;
        }

        private void PopulateExpirationDate(TicketInfo ticket)
        {
            var formOfPaymentExpiratonDateVM = GetChildByUniqueNameEnding(".FOPEXPIRATIONDATE");
            var expDate = DateTime.MinValue;

            // TryParse uses the current culture. Text it cannot parse leaves the field unchanged,
            // and text it can parse is rewritten as two-digit month and year, for example March of
            // a year ending in 25 becomes "0325".
            if (DateTime.TryParse(ticket.Expiry, out expDate))
            {
                formOfPaymentExpiratonDateVM.Value = expDate.ToString("MMyy");
            }
        }

        private void PopulateOriginalIssueDate(TicketInfo ticket)
        {
            // The as-cast makes this do nothing when the child is not a calendar.
            var originalIssueDateVM = GetChildByUniqueNameEnding(".ISSUEDATE") as CalendarViewModel;
            if (originalIssueDateVM != null)
            {
                var issDate = DateTime.MinValue;
                // The text must be exactly eight digits, year then month then day. Assigning
                // SelectedTime also rewrites the calendar's text Value in its own pattern.
                if (DateTime.TryParseExact(ticket.IssueDate, "yyyyMMdd", new CultureInfo("en-US"), DateTimeStyles.None, out issDate))
                {
                    originalIssueDateVM.SelectedTime = issDate;
                }
            }
        }

        private void PopulateCardNumber(TicketInfo ticket)
        {
            GetChildByUniqueNameEnding(".FOPCARDNUMBER").Value = ticket.CardNumber;
        }

        private void PopulateCardVendor(TicketInfo ticket)
        {
            GetChildByUniqueNameEnding(".FOPCARDVENDOR").Value = ticket.Vendor;
        }

        private void PopulateTicketType(TicketInfo ticket)
        {
            var formOfPaymentTypeVM = GetChildByUniqueNameEnding(".FOPTYPE");
            TypeOfPayment fopType = default(TypeOfPayment);
            // Enum.TryParse also accepts numeric text, so IsDefined rejects numbers that are not
            // members. A defined number is written back as the member's name.
            if (Enum.TryParse(ticket.FOPType, out fopType) && Enum.IsDefined(typeof(TypeOfPayment), fopType))
            {
                formOfPaymentTypeVM.Value = fopType.ToString();
            }
        }

        private void PopulateAssociatedSegments(TicketInfo ticket)
        {
            var controlViewModelBase = GetChildByUniqueNameEnding(".ASSOCIATEDSEGMENTS");
            // The control type is reset to None on every populate, even when no segments are
            // written.
            controlViewModelBase.ControlType = eControlType.None;
            if (ticket.AirSegments != null && ticket.AirSegments.Any())
            {
                // Segment numbers 1, 3 and 4 become "S1.3.4". Without segments, the previous value
                // stays.
                controlViewModelBase.Value = "S" + string.Join(".", ticket.AirSegments.Select(n => n.SegmentNumber.ToString(CultureInfo.InvariantCulture)));
            }
        }

        private void PopulateEndorsement(TicketInfo ticket)
        {
            GetChildByUniqueNameEnding(".ENDORSEMENT").Value = ticket.Endorsement1;
        }

        private void PopulateTicketPcc(TicketInfo ticket)
        {
            GetChildByUniqueNameEnding(".TICKETINGPCC").Value = ticket.TicketingPCC;
        }

        private void PopulateTotalAmount(TicketInfo ticket)
        {
            GetChildByUniqueNameEnding(".TOTALAMOUNT").Value = ticket.TotalAmount;
        }

        private void PopulateVendorLocator(TicketInfo ticket)
        {
            GetChildByUniqueNameEnding(".VENDORLOCATOR").Value = ticket.VendorLocator;
        }

        private void PopulatePlatingCarrier(TicketInfo ticket)
        {
            GetChildByUniqueNameEnding(".PLATINGCARRIER").Value = ticket.PlatingCarrier;
        }

        private void PopulateGroupTicketInvoiceNumber(TicketInfo ticket)
        {
            GetChildByUniqueNameEnding(".FOPINVOICENUMBER").Value = ticket.InvoiceNumber;
        }

        private void PopulateGroupTicketNumber(TicketInfo ticket)
        {
            var ticketNoVM = GetChildByUniqueNameEnding(".TICKETNUMBER");
            ticketNoVM.Value = ticket.TicketNumer;
            // This keeps Value and Description equal, matching what SelectedTextChanged writes.
            ticketNoVM.Description = ticket.TicketNumer;
        }
    }
}
