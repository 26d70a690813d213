/*
 * Holds one fare family for the UI, with its name, token, cabin and private-fare data. It raises
 * change notifications for the fields a view binds to. Setting SelectedFareQuote copies that
 * quote's total, currency and decimal places into the family, so those three always follow the
 * chosen quote. FamilyId is a fresh Guid per instance, which tells apart families that share a
 * name.
 */
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Enterprise.Models;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Models;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models
{
    public class FaresFamily : BasePropertyChangedModel
    {
        double totalAmount;
        string currency;
        bool isSelected;
        AirfareQuote selectedFareQuote;
        List<RulesModel> rules;
        List<string> details;
        bool showToolTip;

        /// <summary>
        /// Every instance gets a new FamilyId here, including those built through the longer
        /// constructor, because it chains to this one.
        /// </summary>
        public FaresFamily(string name, string title)
        {
            this.FamilyId = Guid.NewGuid();
            this.FamilyName = name;
            this.FamilyTitle = title;
        }

        public FaresFamily(string name,string title,TokenAry token,string accountProgramName, string cabin, bool isDefaultSelection, bool privateFareUsed, string privatefareAccCode, string flexibility) : this(name,title)
        {
            this.Token = token;
            // A null program name is stored as an empty string, so bindings and comparisons never
            // see null.
            this.AccountProgramNameFlightPass = accountProgramName != null ? accountProgramName : string.Empty;
            this.Cabin = cabin;
            this.IsDefaultSelection = isDefaultSelection;
            this.PrivateFareUsed = privateFareUsed;
            this.PrivateFareAccountCode = privatefareAccCode;
            this.Flexibility = flexibility;
            // Goes through the property setter, so a change notification for IsSelected is raised
            // during construction.
            this.IsSelected = false;
        }
        public Guid FamilyId { get; set; }
        public string FamilyName { get; set; }
        public string Cabin { get; set; }
        /// <summary>
        /// Cuts long names to their first 10 characters for compact display; for example, "Business
        /// Flex" (13 characters) becomes "Business F", while "Economy" is returned unchanged.
        /// </summary>
        public string TrimmedName { get { return FamilyName.Length > 10 ? FamilyName.Substring(0,10) : FamilyName; } }
        public bool IsSelected { get { return isSelected; } set { this.isSelected = value; this.OnPropertyChanged("IsSelected"); } }
        public string Currency { get { return currency; } set { this.currency = value; this.OnPropertyChanged("Currency"); } }
        public string CurrencyCode { get; set; }
        public string FamilyTitle { get; set; }
        public TokenAry Token { get; set; }
        public double TotalAmount { get { return totalAmount; } set { this.totalAmount = value; this.OnPropertyChanged("TotalAmount"); } }
        public int DecimalPlaces { get; set; }
        public string BookingCode { get; set; }
        public string AccountProgramNameFlightPass { get; set; }
        public List<MixedFamilyCombination> MixedFamilyCombinations { get; set; }
        public bool IsDefaultSelection { get; set; }
        public bool PrivateFareUsed { get; set; }
        public string PrivateFareAccountCode { get; set; }
        public string Flexibility { get; set; }

        public List<AirfareQuote> FareQuotes { get; set; }

        /// <summary>
        /// Order matters: the backing field is assigned first, so the Currency and DecimalPlaces
        /// lines below read the new quote.
        /// </summary>
        public AirfareQuote SelectedFareQuote { get { return this.selectedFareQuote; } set { 
                this.selectedFareQuote = value;
                // The total comes from the shopping service's calculation on the quote, not from a
                // field on the quote.
                this.TotalAmount = ShoppingOptionServices.Instance.GetTotatAmountFromFareQuote(value);
                this.Currency = this.selectedFareQuote != null ? this.selectedFareQuote.TotalFareCurrency : string.Empty;
                // With no quote, the currency becomes empty and the decimal places fall back to 2.
                this.DecimalPlaces = this.selectedFareQuote != null ? this.selectedFareQuote.TotalFareDecimalPlaces : 2;
                this.OnPropertyChanged("SelectedFareQuote"); } }
        public List<RulesModel> Rules { get { return this.rules; } set { this.rules = value; this.OnPropertyChanged("Rules"); } }
        public List<string> Details { get { return this.details; } set { this.details = value; this.OnPropertyChanged("Details"); } }
        /// <summary>
        /// The getter ignores the stored value and derives visibility from the price: it returns
        /// true only when TotalAmount is greater than zero.
        /// </summary>
        public bool ShowToolTip { get { return this.TotalAmount > 0; } set { this.showToolTip = value; this.OnPropertyChanged("ShowToolTip"); } }
    }
}
