/*
 * Presents a form-of-payment group where the chosen payment type decides which child controls show
 * and what they hold. The constructor builds the type choices, replaces a null payment with an
 * Unknown one, sets the expiration calendar's pattern, and then calls PopulateGroupControls with
 * the stored payment's type. That method hides every control except the type selector, writes the
 * chosen type into it, and hands off to a per-type method that fills and reveals its own controls
 * from currentFormOfPayment. Every lookup uses Single on a unique-name suffix, so the group
 * definition must hold exactly one control for each suffix it looks up.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Fenvato.Smartpoint.Enterprise.Extensions;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.TravelData;
using Fenvato.TravelData.Helpers;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group
{
    public class FormOfPaymentGroupViewModel : SelectableGroupViewModel<TypeOfPayment>
    {
        private const string ExpirationDateFormat = "MMyy";
        /// <summary>
        /// These types are offered on every host, in this order. Invoice and NonRefundable are
        /// appended after them only when isApollo is false.
        /// </summary>
        private static List<TypeOfPayment> supportedFormOfPayment = new List<TypeOfPayment>
        {
            TypeOfPayment.Unknown,
            TypeOfPayment.Cash,
            TypeOfPayment.CreditCard
        };

        private FormOfPayment currentFormOfPayment;

        public FormOfPaymentGroupViewModel(AccountActivityGroup group, FormOfPayment formOfPayment, bool isApollo) : base(group)
        {
            Items = new List<ComboboxItem<TypeOfPayment>>();
            foreach (var typeOfPayment in supportedFormOfPayment)
            {
                Items.Add(new ComboboxItem<TypeOfPayment>(typeOfPayment, this.GetDescription(typeOfPayment)));
            }

            if (!isApollo)
            {
                Items.Add(new ComboboxItem<TypeOfPayment>(TypeOfPayment.Invoice, this.GetDescription(TypeOfPayment.Invoice)));
                Items.Add(new ComboboxItem<TypeOfPayment>(TypeOfPayment.NonRefundable, this.GetDescription(TypeOfPayment.NonRefundable)));
            }

            // A null payment becomes Unknown so later reads of currentFormOfPayment have an
            // object. With Unknown, the group shows only the type selector.
            if (formOfPayment == null)
            {
                formOfPayment = new FormOfPayment { TypeOfPayment = TypeOfPayment.Unknown };
            }

            // This runs before currentFormOfPayment is assigned and relies only on the controls
            // built by the base constructor. It throws if the group has no expiration-date control
            // or has several.
            this.SetExpirationDateFormat();

            currentFormOfPayment = formOfPayment;

            PopulateGroupControls(currentFormOfPayment.TypeOfPayment);
        }

        private string GetDescription(TypeOfPayment typeOfPayment)
        {
            switch (typeOfPayment)
            {
                case TypeOfPayment.Cash:
                    return "CASH";
                case TypeOfPayment.CreditCard:
                    return "CREDIT CARD";
                case TypeOfPayment.Invoice:
                    return "INVOICE";
                case TypeOfPayment.NonRefundable:
                    return "NON REFUNDABLE";
                // The default covers Unknown and any other type value.
                default:
                    return "UNKNOWN";
            }
        }

        private void SetExpirationDateFormat()
        {
            if (this.controls != null)
            {
                var c = this.controls.Single(_ => _.UniqueName.EndsWith("FOPEXPIRATIONDATE", System.StringComparison.InvariantCultureIgnoreCase)) as CalendarViewModel;

                if (c != null)
                {
                    // Uses the same "MMyy" pattern that PopulateAsCreditCard uses to write the
                    // date, so the calendar reads and shows a two-digit month followed by a
                    // two-digit year.
                    c.displayPattern = ExpirationDateFormat;
                }
            }
        }

        protected override void SelectedTextChanged(string value)
        {
            return;
        }

        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases", Justification = "they are not required")]
        protected override sealed void PopulateGroupControls(TypeOfPayment selectedTypeOfPayment)
        {
            // Collapsing everything first hides fields left over from a previously chosen type.
            // The type selector stays visible so the choice can still be changed.
            foreach (var c in controls.Where(_ => !_.UniqueName.EndsWith("FOPTYPE", System.StringComparison.InvariantCultureIgnoreCase)))
            {
                c.Visibility = Visibility.Collapsed;
            }

            this.selectedValue = selectedTypeOfPayment;
            
            var type = controls.Single(_ => _.UniqueName.EndsWith("FOPTYPE", System.StringComparison.InvariantCultureIgnoreCase));

            if (currentFormOfPayment != null)
            {
                type.Description = this.GetDescription(this.selectedValue);
                type.Value = this.selectedValue.ToString();
            }

            // Cash and Unknown have no case here, so after the reset only the type selector stays
            // visible.
            switch (selectedTypeOfPayment)
            {
                case TypeOfPayment.CreditCard:
                    this.PopulateAsCreditCard();
                    break;
                case TypeOfPayment.NonRefundable:
                    this.PopulateAsNonRef();
                    break;
                case TypeOfPayment.Invoice:
                    this.PopulateAsInvoice();
                    break;
            }
        }

        private void PopulateAsCreditCard()
        {
            var unit = this.controls.Single(_ => _.UniqueName.EndsWith("CARDHOLDERNAME", System.StringComparison.InvariantCultureIgnoreCase));

            if (currentFormOfPayment != null)
            {
                unit.Value = currentFormOfPayment.CreditCardCardholder;
            }

            // Each revealed field shows only if its control definition's IsVisible allows it, so a
            // field hidden by configuration stays collapsed even for credit cards.
            unit.Visibility = unit.control.IsVisible ? Visibility.Visible : Visibility.Collapsed;

            var vendor = this.controls.Single(_ => _.UniqueName.EndsWith("FOPCARDVENDOR", System.StringComparison.InvariantCultureIgnoreCase));

            if (currentFormOfPayment != null)
            {
                vendor.Value = currentFormOfPayment.Issuer.ToCode();
            }

            vendor.Visibility = vendor.control.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            
            // The card number is turned into a SecureString and back into plain text before it is
            // assigned to the control's Value.
            var number = currentFormOfPayment.CreditCardNumber.ConvertToSecureString();

            var numberUnit = (this.controls.Single(_ => _.UniqueName.EndsWith("FOPCARDNUMBER", System.StringComparison.InvariantCultureIgnoreCase)));

            if (currentFormOfPayment != null)
            {
                numberUnit.Value = number.ConvertToUnSecureString();
            }

            numberUnit.Visibility = numberUnit.control.IsVisible ? Visibility.Visible : Visibility.Collapsed;

            var expirationDateUnit = (this.controls.Single(_ => _.UniqueName.EndsWith("FOPEXPIRATIONDATE", System.StringComparison.InvariantCultureIgnoreCase)));

            if (currentFormOfPayment != null)
            {
                // The expiration date is written with the "MMyy" pattern, giving four digits:
                // month then year.
                expirationDateUnit.Value = currentFormOfPayment.CreditCardExpirationDate.ToString(ExpirationDateFormat);
            }

            expirationDateUnit.Visibility = expirationDateUnit.control.IsVisible ? Visibility.Visible : Visibility.Collapsed;

            // The suffix starts with a dot, so it matches only names where a dot comes right
            // before FOPNONREFTEXT.
            var nonRefTextUnit = (this.controls.Single(_ => _.UniqueName.EndsWith(".FOPNONREFTEXT", System.StringComparison.InvariantCultureIgnoreCase)));

            if (currentFormOfPayment != null)
            {
                nonRefTextUnit.Value = currentFormOfPayment.FreeTextRemark;
            }

            nonRefTextUnit.Visibility = nonRefTextUnit.control.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void PopulateAsNonRef()
        {
            // Non-refundable reuses the invoice-number control but fills it with the payment's
            // free-text remark, not an invoice number.
            var unit = this.controls.Single(_ => _.UniqueName.EndsWith("FOPINVOICENUMBER", System.StringComparison.InvariantCultureIgnoreCase));

            if (currentFormOfPayment != null)
            {
                unit.Value = currentFormOfPayment.FreeTextRemark;
            }

            unit.Visibility = unit.control.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void PopulateAsInvoice()
        {
            // Invoice uses the same control as non-refundable, so either selection reveals that
            // one field.
            var unit = this.controls.Single(_ => _.UniqueName.EndsWith("FOPINVOICENUMBER", System.StringComparison.InvariantCultureIgnoreCase));

            if (currentFormOfPayment != null)
            {
                unit.Value = currentFormOfPayment.InvoiceNumber;
            }

            unit.Visibility = unit.control.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
