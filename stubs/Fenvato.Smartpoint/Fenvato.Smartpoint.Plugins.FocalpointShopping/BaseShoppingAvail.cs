// Stand-in for the Focalpoint Shopping plug-in's module base: the shopping screen sets Request, calls Search()
// and then asks the module for each option's line, the header, footer and style, and for booking.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Documents;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;
using Fenvato.TravelData;
using Fenvato.TravelData.Domain.Common;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.Plugins.FocalpointShopping
{
    public class BaseShoppingAvail
    {
        public LowCostFareSearch Request { get; set; }

        public LowCostFareResponse Response { get; set; }

        /// <summary>The data factory that answered the search.</summary>
        public string Factory { get; set; }

        /// <summary>The module's own ordering of the options by a criterion ("PRICE", "JOURNEY TIME"); the screen uses it when set.</summary>
        public Func<Collection<FlightShopOption>, string, Collection<FlightShopOption>> SortingFunction { get; set; }

        public virtual void Search()
        {
        }

        public virtual ShoppingOptionViewModelBase GetSpanLine(FlightShopOption shopOption, bool isUnbookedRequest, bool isMoreDisplay, bool isBestBuyDisplay, int itineraryIndex, int lineNumber, bool isSameDayFlights, bool twoFSInTEControl) => null;

        public virtual bool DoIGetLine(FlightShopOption shopOption, int lineNumber, string factory) => true;

        public virtual void RenderHeader(ref Span header)
        {
        }

        public virtual void RenderFooter(ref Span footer)
        {
        }

        public virtual ResourceDictionary GetStyle() => null;

        public virtual void AddActions(ShoppingOptionViewModelBase viewModelBase)
        {
        }

        public virtual void AddAdditionalContent(ShoppingOptionViewModelBase viewModelBase)
        {
        }

        public virtual void AddButtonsInBrandedFares(ShoppingOptionViewModelBase viewModelBase)
        {
        }

        public virtual void DoIBook(Collection<AirSegment> collection, AirfareQuote airfareQuoteData, AirfareSearchCriteria airfareSearchCriteria, Collection<AirSegment> existingItineraryData, string factoryNameData, Amount fareAmountData)
        {
        }

        public virtual void DoIRebook(Collection<AirSegment> collection, AirfareQuote airfareQuoteData, AirfareSearchCriteria airfareSearchCriteria, Collection<AirSegment> existingItineraryData, bool isBestBuyOptionData, Collection<FlightGroupCollection> itineraryOptionsData, string factoryNameData, int itiniraryIndexData, Amount fareAmountData, bool isForceFareData)
        {
        }

        public virtual void DoIRebook(Collection<AirSegment> collection, AirfareQuote airfareQuoteData, AirfareSearchCriteria airfareSearchCriteria, Collection<AirSegment> existingItineraryData, bool isBestBuyOptionData, Collection<FlightGroupCollection> itineraryOptionsData, string factoryNameData, int itiniraryIndexData, Amount fareAmountData, bool isForceFareData, ReadOnlyCollection<HostToken> hostTokens)
        {
        }
    }
}
