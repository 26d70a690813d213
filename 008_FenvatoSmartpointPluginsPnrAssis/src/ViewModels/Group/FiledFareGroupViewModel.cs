/*
 * Lets the user pick one filed fare quote from a list and copies the chosen quote into the group's
 * controls. The constructor first adds six hidden text boxes, then fills Items and selects the
 * first quote. Because the base SelectedValue setter calls PopulateGroupControls, the hidden boxes
 * must exist before that selection, or the tax lookups would find nothing. PopulateGroupControls
 * writes the fare number, carrier, passenger and segment lists, the construction and the totals,
 * then hands off to PopulateTaxesFrom, which gets its amounts from getAirFiledFareTaxes.
 */
using System;
using System.Linq;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.TravelData;
using ModelControl = Fenvato.Smartpoint.Enterprise.Model.Control;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group
{
    public class FiledFareGroupViewModel : SelectableGroupViewModel<AirFiledFareQuote>
    {
        /// <summary>
        /// These are suffixes for the hidden controls; CreateAdditionalVariables joins them to the
        /// group name with a dot, and PopulateTaxesFrom looks them up again as Dot plus the same
        /// suffix, so both sides must change together.
        /// </summary>
        private const string XTTAX = "XTTAX";
        private const string XPTAX = "XPTAX";
        private const string XQTAX = "XQTAX";
        private const string RCXGTAX = "RC/XGTAX";
        private const string VENDORLOCATOR = "VENDORLOCATOR";
        private const string BASEFARE = "BASEFARE";
        public FiledFareGroupViewModel(AccountActivityGroup group, System.Collections.ObjectModel.ReadOnlyCollection<AirFiledFareQuote> filedFares)
            : base(group)
        {
            CreateAdditionalVariables();

            Items = filedFares.Select(f => new ComboboxItem<AirFiledFareQuote>(f)).ToList();
            // With no quotes nothing is selected, and PopulateGroupControls is not called.
            if (Items.Any())
                SelectedValue = Items.First().Value;
        }

        /// <summary>
        /// Typed text is ignored; only a chosen list item changes the controls.
        /// </summary>
        protected override void SelectedTextChanged(string value)
        {
        }

        protected sealed override void PopulateGroupControls(AirFiledFareQuote fare)
        {
            // Null leaves every control with the values of the previous quote.
            if (fare == null)
                return;

            var f = GetChildByUniqueNameEnding(".FARENUM");
            f.Description = fare.Number.ToString(System.Globalization.CultureInfo.InvariantCulture);
            f.Value = f.Description;

            // Shows the plating carrier code, or the NOT_AVAILABLE resource text when there is no
            // plating carrier; the vendor locator further down uses the carrier name instead.
            GetChildByUniqueNameEnding(".CARRIER").Value = fare.PlatingCarrier == null ? Plugins.PnrAssist.PnrCreation.Properties.Resources.NOT_AVAILABLE : fare.PlatingCarrier.Code;

            var seg = GetChildByUniqueNameEnding(".PAXSEG");
            string paxSumIndexes = string.Empty;
            string segSumIndexes = string.Empty;

            // Passenger numbers are joined with dots, and the Any check is needed because
            // Aggregate without a seed throws on an empty sequence.
            if (fare.AdditionalPassengerInformation != null && fare.AdditionalPassengerInformation.Any())
                paxSumIndexes = fare.AdditionalPassengerInformation
                    .Select(p => p.Passenger.PassengerNumber.ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Aggregate((p, n) => p + "." + n);

            if (fare.SegmentNumbers.Any())
                segSumIndexes = fare.SegmentNumbers
                    .Select(p => p.ToString(System.Globalization.CultureInfo.InvariantCulture)).Aggregate((p, n) =>
                        p + "." + n);

            // For example, passengers 1 and 2 on segments 1, 2 and 3 give P1.2/S1.2.3, and with no
            // passengers the text is P/S1.2.3.
            seg.Value = "P" + paxSumIndexes + "/S" + segSumIndexes;

            // Construction, total and currency come only from the first entry of Fares; the total
            // is written with two decimals in the invariant culture, so 123.4 becomes 123.40.
            GetChildByUniqueNameEnding(".CONSTR").Value = fare.Fares[0].FareConstruction;
            GetChildByUniqueNameEnding(".TOTAL").Value = fare.Fares[0].TotalAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            GetChildByUniqueNameEnding(".CUR").Value = fare.Fares[0].TotalAmountCurrency;

            // Holds the same segment list as above without the passenger part, e.g. S1.2.3; when
            // the lookup gives null this step is skipped.
            var segmentsNumbers = GetChildByUniqueNameEnding(".SEG");
            // An empty SegmentNumbers list is skipped like a null one.
            if (segmentsNumbers != null && fare.SegmentNumbers != null && fare.SegmentNumbers.Any())
                segmentsNumbers.Value = "S" + fare.SegmentNumbers.Select(n => n.ToString(System.Globalization.CultureInfo.InvariantCulture)).Aggregate((prev, next) => prev + "." + next); 

            var paxs = GetChildByUniqueNameEnding(".PAX");
            // An empty AdditionalPassengerInformation list is skipped like a null one.
            if (paxs != null && fare.AdditionalPassengerInformation != null && fare.AdditionalPassengerInformation.Any())
            {
                paxs.Value = "P" + fare.AdditionalPassengerInformation.Select(p => p.Passenger.PassengerNumber.ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Aggregate((prev, next) => prev + "." + next); 
            }

            // Tax and vendor fields go last and are written into the hidden controls made in
            // CreateAdditionalVariables.
            PopulateTaxesFrom(fare);
        }

        /// <summary>
        /// Adds six invisible text boxes named as group name, dot and suffix; they show nothing but
        /// hold the tax, base fare and vendor values under those names.
        /// </summary>
        private void CreateAdditionalVariables()
        {
            TextBoxViewModel xttax = new TextBoxViewModel(new ModelControl() { UniqueName = group.UniqueName + "." + XTTAX, IsVisible = false });
            Controls.Add(xttax);

            TextBoxViewModel xptax = new TextBoxViewModel(new ModelControl() { UniqueName = group.UniqueName + "." + XPTAX, IsVisible = false });
            Controls.Add(xptax);

            TextBoxViewModel xqtax = new TextBoxViewModel(new ModelControl() { UniqueName = group.UniqueName + "." + XQTAX, IsVisible = false });
            Controls.Add(xqtax);

            TextBoxViewModel rcxgtax = new TextBoxViewModel(new ModelControl() { UniqueName = group.UniqueName + "." + RCXGTAX, IsVisible = false });
            Controls.Add(rcxgtax);

            TextBoxViewModel vendorlocator = new TextBoxViewModel(new ModelControl() { UniqueName = group.UniqueName + "." + VENDORLOCATOR, IsVisible = false });
            Controls.Add(vendorlocator);

            TextBoxViewModel basefare = new TextBoxViewModel(new ModelControl() { UniqueName = group.UniqueName + "." + BASEFARE, IsVisible = false });
            Controls.Add(basefare);
        }

        /// <summary>
        /// Fills the hidden controls from the first fare's tax breakdown, and each lookup is
        /// null-checked so a missing control is simply skipped. Amounts get two decimals in the
        /// current culture.
        /// </summary>
        private void PopulateTaxesFrom(AirFiledFareQuote fare)
        {
            AirFiledFareTaxes taxes = getAirFiledFareTaxes(fare.Fares.First());

            ControlViewModelBase baseFareControl = GetChildByUniqueNameEnding(Dot + BASEFARE);
            if (baseFareControl != null)
                baseFareControl.Value = taxes.BaseAmount.ToString("0.00");

            ControlViewModelBase xttaxControl = GetChildByUniqueNameEnding(Dot + XTTAX);
            if (xttaxControl != null)
                xttaxControl.Value = taxes.XTTAX.ToString("0.00");

            ControlViewModelBase xptaxControl = GetChildByUniqueNameEnding(Dot + XPTAX);
            if (xptaxControl != null)
                xptaxControl.Value = taxes.XPTAX.ToString("0.00");

            ControlViewModelBase xqtaxControl = GetChildByUniqueNameEnding(Dot + XQTAX);
            if (xqtaxControl != null)
                xqtaxControl.Value = taxes.XQTAX.ToString("0.00");

            ControlViewModelBase rcxgtaxControl = GetChildByUniqueNameEnding(Dot + RCXGTAX);
            if (rcxgtaxControl != null)
                rcxgtaxControl.Value = taxes.RCXGTAX.ToString("0.00");

            ControlViewModelBase vendorlocatorControl = GetChildByUniqueNameEnding(Dot + VENDORLOCATOR);
            // The vendor locator receives the plating carrier's name, or NOT_AVAILABLE when there
            // is none.
            if (vendorlocatorControl != null)
                vendorlocatorControl.Value = fare.PlatingCarrier == null ? Plugins.PnrAssist.PnrCreation.Properties.Resources.NOT_AVAILABLE : fare.PlatingCarrier.Name;
        }

        /// <summary>
        /// Builds the amounts from one filed fare, and with a null fare or a null Taxes list every
        /// amount stays 0. XTTAX takes the fare's whole TaxAmount, while XP, XQ, RC and XG are
        /// matched by code ignoring case, and only the first entry with a given code counts.
        /// </summary>
        private AirFiledFareTaxes getAirFiledFareTaxes(AirFiledFare filedFare)
        {
            AirFiledFareTaxes retVal = new AirFiledFareTaxes();

            if (filedFare != null && filedFare.Taxes != null)
            {
                retVal.BaseAmount = filedFare.BaseAmount;
                retVal.XTTAX = filedFare.TaxAmount;

                AirTax xp = filedFare.Taxes.FirstOrDefault(s => s.Code != null && s.Code.Equals("XP", StringComparison.OrdinalIgnoreCase));
                if (xp != null)
                    retVal.XPTAX = xp.Amount;

                AirTax xq = filedFare.Taxes.FirstOrDefault(s => s.Code != null && s.Code.Equals("XQ", StringComparison.OrdinalIgnoreCase));
                if (xq != null)
                    retVal.XQTAX = xq.Amount;

                // RC and XG are summed into one value, and a missing code adds 0: RC 5.00 with no
                // XG gives 5.00, while RC 5.00 with XG 2.50 gives 7.50.
                AirTax rc = filedFare.Taxes.FirstOrDefault(s => s.Code != null && s.Code.Equals("RC", StringComparison.OrdinalIgnoreCase));
                double RC = 0;
                if (rc != null)
                    RC = rc.Amount;

                AirTax xg = filedFare.Taxes.FirstOrDefault(s => s.Code != null && s.Code.Equals("XG", StringComparison.OrdinalIgnoreCase));
                double XG = 0;
                if (xg != null)
                    XG = xg.Amount;

                retVal.RCXGTAX = RC + XG;
            }

            return retVal;
        }
    }

    /// <summary>
    /// Holds the amounts that getAirFiledFareTaxes picks out; all start at 0, so absent codes read
    /// as zero.
    /// </summary>
    public class AirFiledFareTaxes
    {
        public AirFiledFareTaxes()
        {
            BaseAmount = 0;
            XTTAX = 0;
            XPTAX = 0;
            XQTAX = 0;
            RCXGTAX = 0;
        }

        public double BaseAmount { get; set; }
        public double XTTAX { get; set; }
        public double XPTAX { get; set; }
        public double XQTAX { get; set; }
        public double RCXGTAX { get; set; }
    }
}
