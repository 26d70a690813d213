/*
 * Helpers that find the fare quote views held in a FlowDocument, test a fare quote's metadata for
 * one provider code and segment status pair, and price a cryptic fare quote entry through the
 * current terminal connection. Both view getters look only at the document's first block, and only
 * when that block is a Paragraph. The two IsTASFareQuote overloads read the same metadata property
 * path and apply the same test. GetLowestItineraryFare turns the entry into search criteria,
 * clones the segments, sets the private fare PCC and asks the Galileo factory for either a best
 * price or an itinerary-based quote.
 */
namespace Fenvato.Smartpoint.Plugins.FareQuoteDisplayDocumentOptions
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Documents;

    using Fenvato.CrypticConverter;
    using Fenvato.Smartpoint.Controls.Helpers;
    using Fenvato.Smartpoint.Enterprise.Helpers;
    using Fenvato.Smartpoint.Helpers;
    using Fenvato.Smartpoint.Helpers.PNR;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.Smartpoint.Plugins.FareQuoteDisplay;
    using Fenvato.Smartpoint.Plugins.FareQuoteDisplay.ViewModel;
    using Fenvato.TravelData;
    using Fenvato.TravelData.Domain.Air;
    using Fenvato.TravelData.Factory;
    using Fenvato.TravelData.Search;
    using GalileoFactory = Fenvato.TravelData.Factory.GalileoFactory;

    internal class FareQuoteDisplayHelper
    {
        #region Methods

        /// <summary>
        /// Returns null when the document, its blocks or its first block is missing, when that
        /// block is not a Paragraph, or when no inline matches. GetType is compared exactly, so a
        /// subclass of the view is not found.
        /// </summary>
        internal static FareQuoteBrandedFareScreenView GetFareQuoteBrandedFareScreen(FlowDocument document)
        {
            FareQuoteBrandedFareScreenView brandedFareScreenView = null;
            if (document != null)
            {
                if (document.Blocks != null)
                {
                    if (document.Blocks.FirstBlock != null)
                    {
                        Paragraph para = document.Blocks.FirstBlock as Paragraph;
                        if (para != null)
                        {
                            brandedFareScreenView = para.Inlines.Where(inline => inline.GetType() == typeof(FareQuoteBrandedFareScreenView)).ToList().Cast<FareQuoteBrandedFareScreenView>().FirstOrDefault();
                        }
                    }
                }
            }

            return brandedFareScreenView;
        }

        /// <summary>
        /// Same first-paragraph lookup as the branded screen getter, matching FareQuoteScreenView
        /// exactly instead.
        /// </summary>
        internal static FareQuoteScreenView GetFareQuoteScreen(FlowDocument document)
        {
            FareQuoteScreenView fareQuoteScreenView = null;
            if (document != null)
            {
                if (document.Blocks != null)
                {
                    if (document.Blocks.FirstBlock != null)
                    {
                        Paragraph para = document.Blocks.FirstBlock as Paragraph;
                        if (para != null)
                        {
                            fareQuoteScreenView = para.Inlines.Where(inline => inline.GetType() == typeof(FareQuoteScreenView)).ToList().Cast<FareQuoteScreenView>().FirstOrDefault();
                        }
                    }
                }
            }

            return fareQuoteScreenView;
        }

        /// <summary>
        /// True only when the provider code is "ACH" and at least one air segment has status "ZK".
        /// An InvalidCastException while reading the metadata is logged and gives false; other
        /// exceptions are not caught here.
        /// </summary>
        internal static bool IsTASFareQuote(FareQuoteBrandedFareScreenViewModel currentFareQuoteBrandedFareScreenViewModel)
        {
            FareQuoteMetadata fq = null;
            bool isTasFareQuote = false;

            try
            {
                fq = currentFareQuoteBrandedFareScreenViewModel.GetPropertyValue<FareQuoteMetadata>("FareQuoteMetadataHelper.FareQuoteMetadata");
            }
            catch (InvalidCastException ex)
            {
                Tracing.LogError(ex, "FareQuoteDisplayHelper.IsTASFareQuote: unable to retrieve FareQuoteMetadata.");
            }

            if (fq != null)
            {
                isTasFareQuote = fq.ProviderCode.Equals("ACH", StringComparison.InvariantCulture) && fq.AirSegments.Any(a => a.SegmentStatusCode.Equals("ZK", StringComparison.InvariantCulture));
            }

            return isTasFareQuote;
        }

        /// <summary>
        /// Both out parameters are set on every return path. If no search criteria can be built,
        /// the search object and the returned fare are null and the segment list is empty. The fare
        /// is also null when the connection's factory is not a GalileoFactory.
        /// </summary>
        internal static AirfareQuote GetLowestItineraryFare(string quoteEntry, out LowCostFareSearch searchObject, out List<AirSegment> segments)
        {
            AirfareQuote fareQuote = null;
            // The 'as' cast leaves gf null for other factory types; the criteria are still built,
            // but no pricing call is made.
            GalileoFactory gf = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory as GalileoFactory;
            var teControl = UIHelper.Instance.CurrentTEControl;
            ConversionFactory converter = ConversionFactory.CreateFactory(UIHelper.Instance.GetPrimaryCrypticLanguage(teControl));
            Collection<AirSegment> originalSegmentCollection;
            Collection<AirSegment> segmentSearchCollection = new Collection<AirSegment>();
            LowCostFareSearch gfSearch = converter.GetFareQuoteAirFareSearchCriteria(quoteEntry, PnrHelper.Instance.RetrieveCurrentBookingFileInfo(), out originalSegmentCollection, gf, false);

            if (gfSearch != null)
            {
                foreach (AirSegment segment in originalSegmentCollection)
                {
                    // Pricing runs on clones, so originalSegmentCollection is not passed to the
                    // factory; the segments handed back to the caller are these same clones.
                    segmentSearchCollection.Add(segment.Clone() as AirSegment);
                }

                // The first entry of the private fares list wins. When the list is empty,
                // FirstOrDefault gives null and the current PCC is used instead.
                string privateFarePcc = teControl.Connection.HostUserSettings.PrivateFaresPccList.FirstOrDefault();

                gfSearch.PrivateFarePcc = string.IsNullOrEmpty(privateFarePcc) ? teControl.Connection.HostUserSettings.CurrentPcc : privateFarePcc;

                // Anchored at the start of the entry: "FQBB..." or "$BB..." asks for the best
                // price, while a plain "FQ..." gets a quote for the booked itinerary.
                bool requestBestPriceQuote = Regex.IsMatch(quoteEntry, @"^((FQBB)|(\$BB))");
                if (gf != null)
                {
                    if (requestBestPriceQuote)
                    {
                        fareQuote = gf.GetBestPriceForBookedItinerary(gfSearch, segmentSearchCollection, gfSearch.PreferredClassOfService);
                    }
                    else
                    {
                        fareQuote = gf.GetFareQuoteBasedOnItinerary(gfSearch, segmentSearchCollection, gfSearch.PreferredClassOfService);
                    }
                }
            }

            segments = new List<AirSegment>();
            foreach (AirSegment segment in segmentSearchCollection)
            {
                segments.Add(segment);
            }

            searchObject = gfSearch;

            return fareQuote;
        }

        /// <summary>
        /// Same "ACH" and "ZK" test and the same error handling as the branded screen overload
        /// above.
        /// </summary>
        internal static bool IsTASFareQuote(FareQuoteScreenViewModel currentFareQuoteScreenViewModel)
        {
            FareQuoteMetadata fq = null;
            bool isTasFareQuote = false;

            try
            {
                fq = currentFareQuoteScreenViewModel.GetPropertyValue<FareQuoteMetadata>("FareQuoteMetadataHelper.FareQuoteMetadata");
            }
            catch (InvalidCastException ex)
            {
                Tracing.LogError(ex, "FareQuoteDisplayHelper.IsTASFareQuote: unable to retrieve FareQuoteMetadata.");
            }

            if (fq != null)
            {
                isTasFareQuote = fq.ProviderCode.Equals("ACH", StringComparison.InvariantCulture) && fq.AirSegments.Any(a => a.SegmentStatusCode.Equals("ZK", StringComparison.InvariantCulture));
            }

            return isTasFareQuote;
        }
        #endregion
    }
}
