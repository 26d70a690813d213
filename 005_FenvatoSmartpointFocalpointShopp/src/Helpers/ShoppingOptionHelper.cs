namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Documents;

    using Fenvato.PolicyGateway.Models.Highlighting;
    using Fenvato.Smartpoint.CommonLibrary.Shopping;
    using Fenvato.Smartpoint.Common;
    using Fenvato.Smartpoint.Enterprise.Highlighting.Properties;
    using Fenvato.Smartpoint.FocalpointShopping.Module.SharedServices;
    using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Properties;
    using Fenvato.Smartpoint.Helpers;
    using Fenvato.Smartpoint.Helpers.Core;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.Smartpoint.Plugins.FocalpointShopping.Helpers;
    using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;
    using Fenvato.Smartpoint.Plugins.FocalpointShopping.Views;
    using Fenvato.TravelData;
    using Fenvato.TravelData.Factory;
    using Fenvato.TravelData.Helpers;
    using Fenvato.TravelData.Search;
    using NonLocalizableResources = Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Properties.NonLocalizableResources;

    /// <summary>
    /// Static helper for globally on shopping options UImanipulation
    /// </summary>
    public class ShoppingOptionHelper
    {
        /// <summary>
        /// The singleton instance
        /// </summary>
        private static volatile ShoppingOptionHelper instance;

        /// <summary>
        /// Sync object to control singleton
        /// </summary>
        private static readonly object padlock = new object();

        /// <summary>
        /// Gets a static instance of this helper class.
        /// </summary>
        /// <value>For the singleton.</value>
        public static ShoppingOptionHelper Instance
        {
            get
            {
                // Double-checked locking with a volatile field, so only one instance is created
                // even when first accessed from several threads.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new ShoppingOptionHelper();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets the passengers from original request - separate from quoted fare, so they can be used to fare quote different sets of passengers, if needed
        /// </summary>
        /// <param name="shopOption">shop option object</param>
        /// <returns>Collection of passengers</returns>
        public Collection<Person> GetPassengersFromOriginalRequest(FlightShopOption shopOption)
        {
            var origPax = new Collection<Person>();
            var passengerNumber = 1;

            // The cast requires the original search to be an AirfareSearchCriteria. Passengers are
            // cloned so that later edits do not reach the search.
            foreach (var pax in ((AirfareSearchCriteria)shopOption.OriginalSearchParameters).Passengers)
            {
                var paxToFareQouteWith = pax.Clone() as Person;

                if (paxToFareQouteWith != null)
                {                    
                    paxToFareQouteWith.LastNameNumber = passengerNumber;
                    paxToFareQouteWith.PassengerNumber = passengerNumber;
                    
                    origPax.Add(paxToFareQouteWith);
                }

                // The number advances even when a clone is skipped, so numbers follow the original
                // positions. If the second clone fails, the output holds 1 and 3.
                passengerNumber++;
            }

            return origPax;
        }

        /// <summary>
        /// Gets the subset of pax from the original request that correspond to the currently quoted fare
        /// </summary>
        /// <param name="quotedFare">The quoted fare object (with spec PTC).</param>
        /// <param name="paxFromOriginalRequest">The pax from original request.</param>
        /// <returns>Collection of passengers</returns>
        public Collection<Person> GetCorrespondingPassengers(Airfare quotedFare, ref Collection<Person> paxFromOriginalRequest)
        {
            var correspondingPassengers = new Collection<Person>();
            
            for (int i = 0; i < paxFromOriginalRequest.Count; i++)
            {
                var passenger = paxFromOriginalRequest[i];
                var passengerType = passenger.PassengerType;

                // Derive the passenger type from the specific passenger type code when it is not set, to match the quoted fares pricing
                if (passengerType == PassengerType.Undefined || passengerType == PassengerType.None)
                {
                    // Only these four codes are mapped. Any other code leaves the type Undefined
                    // or None, so such a passenger can then match only on its specific type code.
                    switch (passenger.SpecificPassengerTypeCode)
                    {
                        case "AD":
                        case "ADT":
                            passengerType = PassengerType.Adult;
                            break;
                        case "CNN":
                            passengerType = PassengerType.Child;
                            break;
                        case "INF":
                            passengerType = PassengerType.Infant;
                            break;
                    }
                }

                // A passenger matches either on the resolved passenger type, which is ignored when
                // the fare's type is Undefined, or on an exact specific type code. A fare with
                // type Undefined and code "ADT" still claims an "ADT" passenger through the second
                // test.
                if ((quotedFare.PassengerType != PassengerType.Undefined && quotedFare.PassengerType == passengerType)
                   || quotedFare.SpecificPassengerTypeCode == passenger.SpecificPassengerTypeCode)
                {
                    correspondingPassengers.Add(passenger);
                    // Matched passengers are removed from the caller's list, so each later fare in
                    // the same loop can only claim passengers no earlier fare has taken, and no
                    // passenger is filed twice.
                    paxFromOriginalRequest.Remove(passenger);
                    // Stepping the index back keeps the scan on the element that moved into slot i
                    // after the removal; without it the passenger right after each match would be
                    // skipped.
                    i--; // to compensate for the operation of removing pax from paxFromOriginalRequest (which reduces its counter by one)
                }
            }

            return correspondingPassengers;
        }

        /// <summary>
        /// Stores the fare.
        /// </summary>
        /// <param name="shopOption">Flight ShopOption which is to be stored.</param>
        /// <param name="soldSegments">The sold segments.</param>
        /// <param name="host">Host being used</param>
        /// <returns>returns filedFareSpan</returns>
        public Span StoreFare(FlightShopOption shopOption, Collection<AirSegment> soldSegments, TravelData.Gds host)
        {
            var filedFareSpan = new Span();

            SessionedCommunicationFactory commFactory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
            BookingFile bookingFile = Plugins.FocalpointShopping.Helpers.Common.GetCurrentBookingFile(commFactory);

            // Stays empty when nothing is sold yet. The filing is then sent with no segment list.
            var segmentNumbers = new Collection<int>();

            // check if a segment in the shopping option is already in the PNR - to avoid fare filing errors
            if (soldSegments != null && soldSegments.Any())
            {
                foreach (var segment in soldSegments)
                {
                    if (host == TravelData.Gds.Amadeus)
                    {
                        // On Amadeus the segment number is read from the booking file by matching
                        // the text form of the segment. Each sold segment must be present there or
                        // First throws.
                        var segmentNumber = bookingFile.AirSegments.First(s => s.ToString() == segment.ToString()).SegmentNumber;
                        segmentNumbers.Add(segmentNumber);
                    }
                    else
                    {
                        // On other hosts the sold segment's own number is used as it stands.
                        segmentNumbers.Add(segment.SegmentNumber);
                    }
                }
            }

            // check if a fare filing error request needs to be displayed (e.g. two adt fares quoted and A35 included) - then initiate three fare filings.
            var displayMultipleFareFileMessage = this.CheckForSeparateFiledFaresRequirement(shopOption);
            // Nullable so that it can take the prompt's answer. It stays false, giving the
            // combined filing, unless the prompt is shown and answered Yes.
            bool? shouldSplit = false;

            // The prompt appears only when separate filings are required and the setting asks for
            // it. Otherwise one combined filing is always made.
            if (displayMultipleFareFileMessage && SettingsHelper.ShowPromptForMultiPtcFareFiling)
            {
                shouldSplit = UI.ConfirmMultipleFareFiling();
            }

            // default fare filing approach - where each priced ptc is filed separately (file fare /pricings)
            if (shouldSplit == true)
            {
                // get the collection of pax from original request, to have correct lists of pax for filing a fare quote on
                var paxFromOriginalRequest = this.GetPassengersFromOriginalRequest(shopOption);
            
                foreach (var fare in shopOption.FareQuote.Fares)
                {
                    // get from the pax collecion those that apply to the current fare quote and remove the from the array for future searches
                    var currentPax = this.GetCorrespondingPassengers(fare, ref paxFromOriginalRequest);

                    if (currentPax != null && currentPax.Count > 0)
                    {
                        // The original search is cloned so that clearing passengers and changing
                        // private-fare flags never alter the shop option's own search parameters.
                        var fareSearch = shopOption.OriginalSearchParameters.Clone() as LowCostFareSearch;

                        if (fareSearch != null)
                        {
                            fareSearch.Passengers.Clear();

                            // A public fare turns off both private fare sources so the filing
                            // prices the same public fare. A private fare is pointed at the user's
                            // private fares PCC.
                            if (!fare.PrivateFareQuoted)
                            {
                                fareSearch.IncludeAgencyPrivateFares = false;
                                fareSearch.IncludeAirlinePrivateFares = false;
                            }
                            else
                            {
                                fareSearch.PrivateFarePcc = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.PrivateFaresPcc;
                            }

                            // unclear exactly how ptc will be in the sell message when making various mixed booking scenarios or sold as, e.g. senior pax
                            foreach (var passenger in currentPax)
                            {
                                
                                // Children and infants are flagged to go with an accompanying
                                // adult, because within this split filing the adults are filed
                                // separately.
                                if (UI.IsChildOrInfantPassengerType(passenger))
                                {
                                    passenger.AddAccompanyingAdult = true;
                                }

                                if (passenger.SpecificPassengerTypeCode == null)
                                {
                                    // using PreSell extension to convert from Sell to PreSell format
                                    passenger.SpecificPassengerTypeCode = passenger.PassengerType.ToSimplePassengerTypeFormat();
                                }
                                else if (fare.PrivateFareQuoted)
                                {
                                    // we need to have /ptc to match the filed fare
                                    passenger.OnlyPriceThisPassengerTypeCode = true;
                                }

                                fareSearch.Passengers.Add(passenger);
                            }
                        }

                        // Get filed fare response from CommunicationFactory
                        var bookingFileResponse = commFactory.FileFare(segmentNumbers, fareSearch);

                        // A failure reporting that all segments must be ticketed together leads to
                        // one retry without segment numbers, and the retry's response is the one
                        // shown. The second operand limits the retry to that error.
                        if ((!bookingFileResponse.Successful || !bookingFileResponse.FareFilingSucceeded) && 
                            ((!bookingFileResponse.Successful || !bookingFileResponse.FareFilingSucceeded) && 
                             (bookingFileResponse.ErrorMessages != null && bookingFileResponse.ErrorMessages.Any() && bookingFileResponse.ErrorMessages.Contains("ALL SEGMENTS MUST BE TICKETED TOGETHER"))))
                        {
                            bookingFileResponse = commFactory.FileFare(fareSearch);
                        }

                        // Fare is filed, process the response
                        ProcessFiledFareResponse(bookingFileResponse, ref filedFareSpan);
                    }
                    else
                    {
                        // When a fare matches no remaining passenger, an error is written to the
                        // output instead of a filing, and the loop goes on with the next fare.
                        AddMultiPtcFilingError(ref filedFareSpan);
                    }
                }
            }
            else
            {
                // Fare filing approach, in which all priced ptcs are filed without separating by lastname number (file fare /tl)
                
                // get the collection of pax from original request, to have correct lists of pax for filing a fare quote on
                var paxOriginalRequest = this.GetPassengersFromOriginalRequest(shopOption);

                // construct a new search object that matches all fare passenger types
                var fareSearch = (LowCostFareSearch)shopOption.OriginalSearchParameters.Clone();
                fareSearch.Passengers.Clear();
                
                foreach (var fare in shopOption.FareQuote.Fares)
                {
                    // The private-fare flags are set again for each fare, so only the last fare's
                    // public or private state is kept when the loop ends.
                    if (!fare.PrivateFareQuoted)
                    {
                        fareSearch.IncludeAgencyPrivateFares = false;
                        fareSearch.IncludeAirlinePrivateFares = false;
                    }
                    else
                    {
                        fareSearch.PrivateFarePcc = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.PrivateFaresPcc;
                    }

                    // get from the pax collecion those that apply to the current fare quote and remove the from the array for future searches
                    var currentPax = this.GetCorrespondingPassengers(fare, ref paxOriginalRequest);

                    // unclear exactly how ptc will be in the sell message when making various mixed booking scenarios or sold as, e.g. senior pax
                    foreach (var passenger in currentPax)
                    {
                        if (UI.IsChildOrInfantPassengerType(passenger))
                        {
                            passenger.AddAccompanyingAdult = true;
                        }

                        if (passenger.SpecificPassengerTypeCode == null)
                        {
                            // using PreSell extension to convert from Sell to PreSell format
                            passenger.SpecificPassengerTypeCode = passenger.PassengerType.ToSimplePassengerTypeFormat();
                        }

                        fareSearch.Passengers.Add(passenger);
                    }
                }

                // The PCC is set afterwards without any condition, so it is present even when
                // every fare is public.
                fareSearch.PrivateFarePcc = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.PrivateFaresPcc;

                // Get filed fare response from CommunicationFactory
                var bookingFileResponse = commFactory.FileFare(segmentNumbers, fareSearch);

                // The same single retry without segment numbers as in the split path.
                if ((!bookingFileResponse.Successful || !bookingFileResponse.FareFilingSucceeded) &&
                            ((!bookingFileResponse.Successful || !bookingFileResponse.FareFilingSucceeded) &&
                             (bookingFileResponse.ErrorMessages != null && bookingFileResponse.ErrorMessages.Any() && bookingFileResponse.ErrorMessages.Contains("ALL SEGMENTS MUST BE TICKETED TOGETHER"))))
                {
                    bookingFileResponse = commFactory.FileFare(fareSearch);
                }

                ProcessFiledFareResponse(bookingFileResponse, ref filedFareSpan);
            }


            return filedFareSpan;
        }

        /// <summary>
        /// Checks for separate filed fares requirement.
        /// </summary>
        /// <param name="shopOption">shop option object</param>
        /// <returns>whether or not to use separate fare filings</returns>
        public bool CheckForSeparateFiledFaresRequirement(FlightShopOption shopOption)
        {
            bool requiresSeparateFiledFares = false;

            // A single fare never needs splitting. With two or more fares, any fare quoted under
            // category 35 requires separate filings.
            if (shopOption.FareQuote.Fares.Count > 1)
            {
                // check if any adult fares need to be produced, since these will have special pricing on the ticket and an accompanied by helping PTC
                foreach (var fare in shopOption.FareQuote.Fares)
                {
                    if (fare.Category35FareQuoted)
                    {
                        requiresSeparateFiledFares = true;
                        break;
                    }
                }
            }

            return requiresSeparateFiledFares;
        }

        /// <summary>
        /// Display more flight.
        /// </summary>
        /// <param name="shopOption">Collection of stored fares which are to be displayed.</param>
        /// <param name="imagesFolderPath">The images folder path.</param>
        /// <param name="isUnbookedRequest">tells us it's user's booked shopping in progress, please prevent UI actions involved in unbooked</param>
        /// <param name="isSameDayFlights">sameday to be pulled from config and passed to view layer</param>
        /// <param name="twoFSInTEControl">tells us that the UI is in the original window (true) or second window (false)</param> 
        /// <param name="isPolicyIntegrationEnabled">tells us if policy integration is enabled.</param>
        public void ShowMoreFlights(FlightShopOption shopOption, string imagesFolderPath, bool isUnbookedRequest, bool isSameDayFlights, bool twoFSInTEControl, bool isPolicyIntegrationEnabled)
        {
            var richTextArea = new PositionedFlowDocument(UIHelper.Instance.CurrentTEControl.TerminalRTB);
            var moreFlightsScreenView = new MoreFlightsScreenView();
            // imagesFolderPath and isPolicyIntegrationEnabled are not passed on to the view model.
            var moreFlightsViewModel = new MoreFlightsScreenViewModel(shopOption, isUnbookedRequest, richTextArea, isSameDayFlights, twoFSInTEControl);

            moreFlightsScreenView.DataContext = moreFlightsViewModel;
            UIHelper.Instance.SetTerminalContent(UIHelper.Instance.CurrentTEControl, moreFlightsScreenView, true);
        }

        /// <summary>
        /// Returns the sold segments by pricing on each itinerary.
        /// </summary>
        /// <param name="shopOption">shop option object</param>
        /// <param name="itineraryIndex">index of the itinerary option</param>
        /// <param name="segmentsInPnr">segments already in the PNR</param>
        /// <returns>Collection of segments in the PNR that match the itinerary</returns>
        public Collection<AirSegment> GetSoldSegments(FlightShopOption shopOption, int itineraryIndex, List<AirSegment> segmentsInPnr)
        {
            var soldSegments = new Collection<AirSegment>();

            // check if a segment in the shopping option is already in the PNR - to avoid fare filing errors
            foreach (var s in shopOption.GetItineraryOptions[itineraryIndex]
                                              .SelectMany(flightGroup => flightGroup, (flightGroup, soldSeg) => new { flightGroup, soldSeg })
                                              .SelectMany(a => segmentsInPnr, (a, segmentInPnr) => new { a, segmentInPnr })
                                              .Where(a => IsSameSegment(a.a.soldSeg, a.segmentInPnr))
                                              .Select(a => a.segmentInPnr))
            {                
                soldSegments.Add(s);
            }

            return soldSegments;
        }

        /// <summary>
        /// method to check if two segments are the same
        /// </summary>
        /// <param name="currentSegment">current segment</param>
        /// <param name="newSegment">new segment to be tested</param>
        /// <returns>true or false</returns>
        private bool IsSameSegment(AirSegment currentSegment, AirSegment newSegment)
        {
            // Segments count as the same when flight number and booking class match and they start
            // on the same calendar day. Carrier, route and time of day are not compared.
            if (currentSegment.FlightNumber == newSegment.FlightNumber && 
                currentSegment.BookingClass.Equals(newSegment.BookingClass) && 
                currentSegment.StartDateTime.Day == newSegment.StartDateTime.Day && 
                currentSegment.StartDateTime.Month == newSegment.StartDateTime.Month &&
                currentSegment.StartDateTime.Year == newSegment.StartDateTime.Year)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the header string for the options, taking into considerations cases such as account code usage
        /// </summary>
        /// <param name="shopOption">shop option object</param>
        /// <param name="segments">segments in this option</param>
        /// <param name="isBestBuyDisplay">is this best buy</param>
        /// <param name="optionHeadingTooltip">tooltip for the account code section</param>
        /// <returns>formatted string for heading</returns>
        public string GetOptionHeading(FlightShopOption shopOption, Collection<ShoppingSegmentHelper> segments, bool isBestBuyDisplay, out string optionHeadingTooltip)
        {
            // The 12 spaces pad the heading to the width of "BOOKED ITIN " so both kinds of
            // heading line up.
            var heading = new string(' ', 12);

            if (isBestBuyDisplay)
            {
                heading = "BOOKED ITIN ";
            }
            
            // private fare / account code section
            heading += GetAccountCodeHeaderSection(shopOption, segments, out optionHeadingTooltip);

            return heading;
        }

        /// <summary>
        /// Method to apply the policy icon for each flight segment.
        /// </summary>
        /// <param name="segmentList">List of flight segments.</param>
        /// <param name="currentPoliciesAppliedPerSegment">Policies applied to each segment.</param>
        /// <param name="currentRisksRelatedPerSegment">Policies registered as violations for each segment.</param>
        /// <param name="imagesFolderPath">The image folder path subfolder attached in the application.</param>
        /// <param name="isPolicyIntegrationEnabled">value indicating if the policy integration is enabled.</param>
        /// <param name="isBestBuyDisplay">value indicating if the option is the lowest fare one or not.</param>
        public void SetPoliciesInSegments(
            Collection<ShoppingSegmentHelper> segmentList,
            Dictionary<string, Dictionary<string, HighlightingRankingRuleModel>> currentPoliciesAppliedPerSegment,
            Dictionary<string, List<HighlightingWarningRuleModel>> currentRisksRelatedPerSegment,
            string imagesFolderPath,
            bool isPolicyIntegrationEnabled,
            bool isBestBuyDisplay)
        {
            // The loop walks a copy, because each entry of segmentList is replaced inside it.
            foreach (var segment in new List<ShoppingSegmentHelper>(segmentList))
            {
                var segmentIndex = segmentList.IndexOf(segment);
                // The solution index is one-based, so the first segment gets 1.
                var solutionIndex = segmentIndex + 1;
                var segmentKey = segment.Segment.ToString();
                var currentPolicyList = new Dictionary<string, HighlightingRankingRuleModel>();
                var currentRiskList = new List<HighlightingWarningRuleModel>();

                // get policies in the segment
                if (currentPoliciesAppliedPerSegment.ContainsKey(segmentKey))
                {
                    // A segment with no entry in a dictionary keeps an empty policy or risk list,
                    // so every segment is replaced even when it has no policies.
                    currentPolicyList = currentPoliciesAppliedPerSegment[segmentKey];
                }

                if (currentRisksRelatedPerSegment.ContainsKey(segmentKey))
                {
                    currentRiskList = currentRisksRelatedPerSegment[segmentKey];
                }

                segmentList[segmentIndex] = new PolicyShoppingSegmentHelper(segment.Segment, solutionIndex, isBestBuyDisplay, currentPolicyList, currentRiskList, isPolicyIntegrationEnabled);
            }
        }

        /// <summary>
        /// Method to get the account code header/title/heading string
        /// Also used to tooltip, if more than one exists or either
        /// </summary>
        /// <param name="shopOption">shopping option instance</param>
        /// <param name="segmentList">Flight segment list</param>
        /// <param name="optionHeadingTooltip">string holding tooltip text, optionally</param>
        /// <returns>STring with segment formatting</returns>
        private string GetAccountCodeHeaderSection(FlightShopOption shopOption, Collection<ShoppingSegmentHelper> segmentList, out string optionHeadingTooltip)
        {
            optionHeadingTooltip = string.Empty;

            // 21 spaces fill the width of "*PRIVATE FARE: MIXED*" when no private fare applies,
            // keeping the columns aligned.
            var privateFareHeading = new string(' ', 21);

            if (shopOption.FareQuote != null)
            {
                if (shopOption.FareQuote.Fares.Any(f => f.PrivateFareQuoted))
                {
                    var segments = segmentList.Select(p => p.Segment).ToList();

                    // Only the first fare's components are grouped by account code, and an empty
                    // code is shown as the agency name. Each group lists the segments whose fare
                    // basis matches and whose origin or destination matches a component, for
                    // example "S1.2 Account Code – ABC".
                    var agencyCodeComponentGroups = shopOption.FareQuote.Fares.First().FareComponents
                        .Where(f => f.PrivateFareQuoted)
                        .GroupBy(f => f.AccountCode)
                        .Select(g => new
                        {
                            g,
                            segmentsPos = segments.Where(s => g.Any(o => (o.StartLocation.Code.Equals(s.Origin.Code) || o.EndLocation.Code.Equals(s.Destination.Code)) && o.FareBasis.Equals(s.FareBasis))).Select(s => s.SegmentNumber)
                        })
                        .Select(a => new { a, accountCode = string.IsNullOrEmpty(a.g.Key) ? Settings.Default.AgencyName : a.g.Key })
                        .Select(a => new { a, segmentAffected = string.Format("S{0} Account Code – {1}", string.Join(".", a.a.segmentsPos), a.accountCode) })
                        .Select(a => new Tuple<string, string>(a.a.accountCode, a.segmentAffected)).ToList();
            
                    if (agencyCodeComponentGroups.Any())
                    {
                        // Two or more distinct account codes give the MIXED heading and put one
                        // line per code in the tooltip. A single code is shown in the heading
                        // itself.
                        if (agencyCodeComponentGroups.Count > 1)
                        {
                            privateFareHeading = "*PRIVATE FARE: MIXED*";
                            optionHeadingTooltip = string.Join("\n", agencyCodeComponentGroups.Select(a => a.Item2));
                        }
                        else
                        {
                            privateFareHeading = string.Format("*PRIVATE FARE: {0}*  ", agencyCodeComponentGroups.Select(a => a.Item1).First());
                        }
                    }
                    else
                    {
                        // A private fare with no private component on the first fare still gets a
                        // heading, using the agency name.
                        privateFareHeading = string.Format("*PRIVATE FARE: {0}*  ", Settings.Default.AgencyName);
                    }
                }
            }

            return privateFareHeading;
        }

        /// <summary>
        /// Processes the response message from BookingFileResponse
        /// </summary>
        /// <param name="bookingFileResponse">Response object of filed fare</param>
        /// <param name="filedFareSpan">Span which was passed by reference</param>
        private static void ProcessFiledFareResponse(BookingFileResponse bookingFileResponse, ref Span filedFareSpan)
        {
            // Information messages are always shown in upper case, whether the filing succeeded or
            // failed.
            foreach (var infoMessage in bookingFileResponse.InformationMessages)
            {
                filedFareSpan.Inlines.Add(infoMessage.ToUpper(CultureInfo.InvariantCulture));
                filedFareSpan.Inlines.Add(new LineBreak());
            }

            if (bookingFileResponse.FareFilingSucceeded)
            {
                // Fare filing success
                if (bookingFileResponse.BookingFile.FiledFares.Count > 0)
                {
                    // Only the last filed fare in the booking file is displayed, on the basis that
                    // it is the one just filed.
                    var filedFareQuote = bookingFileResponse.BookingFile.FiledFares[bookingFileResponse.BookingFile.FiledFares.Count - 1];
                    var fareList = new Collection<AirFiledFareQuote> { filedFareQuote }.ToList().AsReadOnly();
                    var arg = new Dictionary<string, object> { { "FiledFares", fareList } };
                    var result = CoreHelper.Instance.InvokePluginCommand("GetFiledFareDisplay", arg);

                    // If the plugin command returns null, nothing is shown for the successful
                    // filing apart from the information messages above.
                    if (result != null)
                    {
                        var span = result["Span"] as Span;
                        filedFareSpan.Inlines.Add(span);
                    }
                }
            }
            else
            {
                // Fare filing got errors
                if (bookingFileResponse.FareFilingErrors != null)
                {
                    foreach (var err in bookingFileResponse.FareFilingErrors)
                    {
                        filedFareSpan.Inlines.Add(NonLocalizableResources.UNABLE_TO_FILE + err.ToDescription());
                        filedFareSpan.Inlines.Add(new LineBreak());
                    }
                }

                // if error messages occurred (not covered by fare filing errors), add them
                if (bookingFileResponse.ErrorMessages != null)
                {
                    foreach (var infoMessage in bookingFileResponse.ErrorMessages)
                    {
                        filedFareSpan.Inlines.Add(infoMessage);
                        filedFareSpan.Inlines.Add(new LineBreak());

                        // A duplicate name and segment error gets an extra hint to cancel the
                        // existing filed fare.
                        if (infoMessage.Equals("DUPLICATE NAME/SEGMENT COMBINATION", StringComparison.OrdinalIgnoreCase))
                        {
                            filedFareSpan.Inlines.Add(NonLocalizableResources.CANCEL_EXISTING_FARE);
                            filedFareSpan.Inlines.Add(new LineBreak());
                        }
                    }
                }
            }        
        }

        /// <summary>
        /// Confirm to a user, if we should split a fare filing into: adult fares / accompained by helping child/infant
        /// </summary>
        /// <returns>Bool, whether or not to split</returns>
        private static bool ConfirmMultipleFareFiling()
        {
            string message = SharedServices.Properties.Resources.PROMPT_FOR_MULTI_PTC_FARE_FILING_1
                             + Environment.NewLine
                             + Environment.NewLine 
                             + SharedServices.Properties.Resources.PROMPT_FOR_MULTI_PTC_FARE_FILING_2;

            // Only an explicit Yes counts as agreement. Any other answer gives false.
            return UIHelper.Instance.ShowMessageBox(message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Adds error msg to the filed fare span on a filing error occurence
        /// </summary>
        /// <param name="filedFareSpan">Span which was passed by reference</param>
        private static void AddMultiPtcFilingError(ref Span filedFareSpan)
        {
            filedFareSpan.Inlines.Add(SharedServices.Properties.NonLocalizableResources.UNABLE_TO_FILE + SharedServices.Properties.NonLocalizableResources.CANNOT_MATCH_PTC);
            filedFareSpan.Inlines.Add(new LineBreak());
            filedFareSpan.Inlines.Add(SharedServices.Properties.NonLocalizableResources.QUOTE_PTC);
            filedFareSpan.Inlines.Add(new LineBreak());
            filedFareSpan.Inlines.Add(new LineBreak());            
        }
    }
}
