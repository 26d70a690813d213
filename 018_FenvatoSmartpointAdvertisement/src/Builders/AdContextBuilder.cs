/*
 * Turns a travel request or booked segment into ad search criteria and pushes them to the ad
 * controller chosen for the current connection. UpdateAdContextForSearchViewModel is the entry
 * point. It resets the controller, picks a Build overload by the request's runtime type, and sends
 * that overload's criteria with shouldDispatch false. It then sends a transaction-type criterion
 * with shouldDispatch true and the teaser callback. The air overloads share the private static
 * helpers for cities, dates and vendor types, while the hotel and car overloads build their
 * criteria inline. Every Build overload returns a new list and throws ArgumentNullException for a
 * null request.
 */
namespace Fenvato.Smartpoint.Advertisement.Builders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CrypticConverter;
    using global::Fenvato.Smartpoint.Advertisement.Search;
    using global::Fenvato.Smartpoint.Common;
    using global::Fenvato.Smartpoint.Helpers.UI;
    using global::Fenvato.TravelData;
    using global::Fenvato.TravelData.Search;

    internal class AdContextBuilder
    {
        /// <summary>
        /// Replaced with a new list on each call that gets past the landing-page check. The early
        /// return leaves the previous list in place.
        /// </summary>
        internal List<AdSearchCriterion> AdsSearchContext;
        /// <summary>
        /// Dictionary keys read only in the hotel branch. Their values are sent under the criterion
        /// names "Rac" and "Rc", which have different casing from these keys.
        /// </summary>
        private const string CityCode = "CityCode";
        private const string RAC = "RAC";
        private const string RC = "RC";
        /// <summary>
        /// Fixed for the builder's lifetime.
        /// </summary>
        private readonly IAdController _adController;

        public AdContextBuilder()
        {
            // The controller comes from the host settings of the connection that is current when
            // the builder is created. A builder made before a connection change keeps the earlier
            // controller.
            this._adController = AdControllerFactory.GetController(UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings);
        }

        public virtual void UpdateAdContextForSearchViewModel(object crypticRequest, object inboundCrypticRequest, Dictionary<string, object> adsSearchParameter)
        {
            // True only when the key is present and its value unboxes to true. A present value
            // that is not a bool throws InvalidCastException.
            var isHotelSegmentExists = adsSearchParameter.Any(x => x.Key == "IsHotelSegmentExists") && (bool)adsSearchParameter["IsHotelSegmentExists"];
            // Works as a one-shot skip. The flag is cleared and nothing is built or sent, so the
            // next call runs normally.
            if (_adController.IsLandingPageAvailability == true)
            {
                _adController.IsLandingPageAvailability = false;
                return;
            }
            // Availability is the default. Only the CarRentalSegment and AirSegment branches
            // switch it to Sell, and it is sent last, after whichever branch ran.
            var transType = QualifiedAdSearchCriteria.ConstructTransType(TransTypeValue.Availability);
            var agencyInformation = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentAgencyInformation;
            var hotelBookerOptimizationIndicator = agencyInformation.AAAandAATInformation.HotelBookerOptimizationIndicator;
            AdsSearchContext = new List<AdSearchCriterion>();
            // Account criteria are added only when the indicator is "P" in any case. They go first
            // in the list, ahead of the type-specific criteria.
            if (agencyInformation.AAAandAATInformation.GraphicalAdsInd.Equals("P", StringComparison.InvariantCultureIgnoreCase))
            {
                AdsSearchContext.Add(new AdSearchCriterion("NatAcct", agencyInformation.AAAandAATInformation.NALAccCode));
                AdsSearchContext.Add(new AdSearchCriterion("MnaAcct", agencyInformation.AAAandAATInformation.MulNATAccCode));
                AdsSearchContext.Add(new AdSearchCriterion("Platform", "VG"));
            }

            _adController.CurrentHost = UIHelper.Instance.GetPrimaryCrypticLanguage(UIHelper.Instance.CurrentTEControl);
            // The reset runs after the account criteria are built but before anything is sent. If
            // the request matches no branch below, those account criteria are never sent and only
            // the transaction type reaches the controller.
            _adController.ResetContext();

            if (crypticRequest is AirAvailabilityCrypticRequest request)
            {
                // A null inbound request casts to null and yields no return date. A non-null
                // inbound of another type throws InvalidCastException. The same holds for the
                // AirSegment and AirAvailabilitySearch casts below.
                AdsSearchContext.AddRange(this.Build(request, (AirAvailabilityCrypticRequest)inboundCrypticRequest, hotelBookerOptimizationIndicator, isHotelSegmentExists));
                _adController.UpdateContext(AdsSearchContext, false);
            }
            else if (crypticRequest is HotelSearch hotelSearch)
            {
                // Hotel city, Rac and Rc come from the parameter dictionary, not from the
                // HotelSearch. A missing key gives null, and that criterion is skipped. The one
                // city code serves as both origin and destination.
                var cityCode = adsSearchParameter.Any(x => x.Key == CityCode) ? adsSearchParameter[CityCode].ToString() : null;
                var rac = adsSearchParameter.Any(x => x.Key == RAC) ? adsSearchParameter[RAC].ToString() : null;
                var rc = adsSearchParameter.Any(x => x.Key == RC) ? adsSearchParameter[RC].ToString() : null;
                if (!string.IsNullOrEmpty(cityCode))
                {
                    AdsSearchContext.Add(QualifiedAdSearchCriteria.ConstructOrgCity(cityCode));
                    AdsSearchContext.Add(QualifiedAdSearchCriteria.ConstructDesCity(cityCode));
                }

                if (!string.IsNullOrEmpty(rac))
                {
                    AdsSearchContext.Add(new AdSearchCriterion("Rac", rac));
                }

                if (!string.IsNullOrEmpty(rc))
                {
                    AdsSearchContext.Add(new AdSearchCriterion("Rc", rc));
                }

                // Check-in, chain and vendor-type criteria are appended after the dictionary-based
                // ones.
                AdsSearchContext.AddRange(this.Build(hotelSearch));
                _adController.UpdateContext(AdsSearchContext, false);
            }
            else if (crypticRequest is CarAvailabilitySearch carSearch)
            {
                AdsSearchContext.AddRange(this.Build(carSearch, isHotelSegmentExists, hotelBookerOptimizationIndicator));
                _adController.UpdateContext(AdsSearchContext, false);
            }
            else if (crypticRequest is CarRentalSegment carSegment)
            {
                AdsSearchContext.AddRange(this.Build(carSegment, isHotelSegmentExists, hotelBookerOptimizationIndicator));
                _adController.UpdateContext(AdsSearchContext, false);
                // Setting this after UpdateContext is enough, because the transaction type is only
                // sent in the final call.
                transType = QualifiedAdSearchCriteria.ConstructTransType(TransTypeValue.Sell);
            }
            else if (crypticRequest is AirSegment airSegment)
            {
                AdsSearchContext.AddRange(this.Build(airSegment, (AirSegment)inboundCrypticRequest, isHotelSegmentExists, hotelBookerOptimizationIndicator));
                _adController.UpdateContext(AdsSearchContext, false);
                transType = QualifiedAdSearchCriteria.ConstructTransType(TransTypeValue.Sell);
            }
            else if (crypticRequest is AirAvailabilitySearch airSearch)
            {
                AdsSearchContext.AddRange(this.Build(airSearch, (AirAvailabilitySearch)inboundCrypticRequest, isHotelSegmentExists, hotelBookerOptimizationIndicator));
                _adController.UpdateContext(AdsSearchContext, false);
            }

            // Blocking is reset before the final update. That update is the only call here that
            // dispatches, and it passes AdViewLoader.HandleTeaserAds as the callback.
            _adController.ResetBlocking();
            _adController.UpdateContext(transType, true, AdViewLoader.HandleTeaserAds);
        }

        internal virtual IEnumerable<AdSearchCriterion> Build(AirAvailabilityCrypticRequest crypticRequest, AirAvailabilityCrypticRequest inboundRequest, string  hotelBookerOptimizationIndicator, bool isHotelSegmentExists)
        {
            if (crypticRequest == null)
            {
                throw new ArgumentNullException("crypticRequest");
            }

            var queryParameters = new List<AdSearchCriterion>();
            // Only the inner SearchRequest objects go on. A missing inbound request becomes a null
            // inbound search.
            BuidAdSearchCriteriaForAir(crypticRequest.SearchRequest, inboundRequest?.SearchRequest, isHotelSegmentExists, hotelBookerOptimizationIndicator, queryParameters);
            return queryParameters;
        }

        internal virtual IEnumerable<AdSearchCriterion> Build(HotelSearch crypticRequest)
        {
            if (crypticRequest == null)
            {
                throw new ArgumentNullException("crypticRequest");
            }

            var queryParameters = new List<AdSearchCriterion>();
            // Promo context and departure date both come from check-in. Check-in is also sent as a
            // return date, and check-out adds a second return date when it is not earlier. For
            // example, check-in on the 10th and check-out on the 12th give ReturnDate(10th) then
            // ReturnDate(12th).
            queryParameters.AddRange(AdContextInterpreter.GetPromoContext(crypticRequest.CheckInDate));
            queryParameters.Add(QualifiedAdSearchCriteria.ConstructDepartureDate(crypticRequest.CheckInDate));
            queryParameters.Add(QualifiedAdSearchCriteria.ConstructReturnDate(crypticRequest.CheckInDate));
            if (crypticRequest.CheckOutDate >= crypticRequest.CheckInDate)
            {
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructReturnDate(crypticRequest.CheckOutDate));
            }

            // Only the first chain is used. The null check skips a null first element.
            if (crypticRequest.Chains.Count > 0)
            {
                var vendor = crypticRequest.Chains.FirstOrDefault();
                if (vendor != null)
                {
                    queryParameters.Add(QualifiedAdSearchCriteria.ConstructChainCode(vendor.Code));
                }
            }
            // Hotels use "H" for both the booking vendor type and the vendor type.
            queryParameters.Add(QualifiedAdSearchCriteria.ConstructBookVendorType("H"));
            queryParameters.Add(QualifiedAdSearchCriteria.ConstructVendorType("H"));
            return queryParameters;
        }

        internal virtual IEnumerable<AdSearchCriterion> Build(CarAvailabilitySearch crypticRequest, bool isHotelSegmentExists, string hotelBookerOptimizationIndicator)
        {
            if (crypticRequest == null)
            {
                throw new ArgumentNullException("crypticRequest");
            }

            var queryParameters = new List<AdSearchCriterion>();
            // A null Location or an empty city code adds no city criteria. Otherwise the pickup
            // city is both origin and destination.
            var cityCode = crypticRequest.Location?.CityCode;
            if (!string.IsNullOrEmpty(cityCode))
            {
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructOrgCity(cityCode));
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructDesCity(cityCode));
            }

            // Pickup drives promo, departure, the first return date and the pickup time. For
            // example, pickup on the 3rd at 09:00 and drop-off on the 6th at 17:00 also add
            // ReturnDate(6th) and DropTime from the 6th at 17:00. A drop-off before the pickup
            // adds neither.
            queryParameters.AddRange(AdContextInterpreter.GetPromoContext(crypticRequest.PickupDateTime));
            queryParameters.Add(QualifiedAdSearchCriteria.ConstructDepartureDate(crypticRequest.PickupDateTime));
            queryParameters.Add(QualifiedAdSearchCriteria.ConstructReturnDate(crypticRequest.PickupDateTime));
            queryParameters.Add(QualifiedAdSearchCriteria.ConstructPickupTime(crypticRequest.PickupDateTime));
            if (crypticRequest.DropOffDateTime >= crypticRequest.PickupDateTime)
            {
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructReturnDate(crypticRequest.DropOffDateTime));
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructDropTime(crypticRequest.DropOffDateTime));
            }

            // Only the first rental vendor's code is sent, and it is sent as the vehicle code.
            if (crypticRequest.CarRentalVendors.Count > 0)
            {
                var vendor = crypticRequest.CarRentalVendors.FirstOrDefault();
                if (vendor != null)
                {
                    queryParameters.Add(QualifiedAdSearchCriteria.ConstructVehicleCode(vendor.Code));
                }
            }

            queryParameters.Add(QualifiedAdSearchCriteria.ConstructBookVendorType("C"));
            // The vendor type is "R" when the indicator matches "Y" or a hotel segment exists, and
            // "C" otherwise. For example, indicator "N" with a hotel segment gives "R".
            if (hotelBookerOptimizationIndicator.IsEqual("Y"))
            {
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructVendorType("R"));
            }
            else
            {
                queryParameters.Add(isHotelSegmentExists ? QualifiedAdSearchCriteria.ConstructVendorType("R") : QualifiedAdSearchCriteria.ConstructVendorType("C"));
            }

            return queryParameters;
        }

        internal virtual IEnumerable<AdSearchCriterion> Build(CarRentalSegment crypticRequest, bool isHotelSegmentExists, string hotelBookerOptimizationIndicator)
        {
            if (crypticRequest == null)
            {
                throw new ArgumentNullException("crypticRequest");
            }

            var queryParameters = new List<AdSearchCriterion>();
            var cityCode = crypticRequest.Location?.CityCode;
            if (!string.IsNullOrEmpty(cityCode))
            {
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructOrgCity(cityCode));
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructDesCity(cityCode));
            }

            queryParameters.AddRange(AdContextInterpreter.GetPromoContext(crypticRequest.StartDateTime));
            queryParameters.Add(QualifiedAdSearchCriteria.ConstructDepartureDate(crypticRequest.StartDateTime));
            // Unlike the search overload, the end date is always sent as the return date. The
            // block below adds a second end-date criterion and the drop time when end is on or after start.
            queryParameters.Add(QualifiedAdSearchCriteria.ConstructReturnDate(crypticRequest.EndDateTime));
            queryParameters.Add(QualifiedAdSearchCriteria.ConstructPickupTime(crypticRequest.StartDateTime));
            if (crypticRequest.EndDateTime >= crypticRequest.StartDateTime)
            {
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructReturnDate(crypticRequest.EndDateTime));
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructDropTime(crypticRequest.EndDateTime));
            }

            // A segment carries a single vendor, so no list lookup is needed.
            if (crypticRequest.Vendor != null)
            {
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructVehicleCode(crypticRequest.Vendor.Code));
            }

            queryParameters.Add(QualifiedAdSearchCriteria.ConstructBookVendorType("C"));
            // Same vendor-type rule as the car search overload.
            if (hotelBookerOptimizationIndicator.IsEqual("Y"))
            {
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructVendorType("R"));
            }
            else
            {
                queryParameters.Add(isHotelSegmentExists ? QualifiedAdSearchCriteria.ConstructVendorType("R") : QualifiedAdSearchCriteria.ConstructVendorType("C"));
            }

            return queryParameters;
        }

        internal virtual IEnumerable<AdSearchCriterion> Build(AirSegment airSegment, AirSegment airSegmentInbound, bool isHotelSegmentExists, string hotelBookerOptimizationIndicator)
        {
            if (airSegment == null)
            {
                throw new ArgumentNullException("airSegment");
            }

            var queryParameters = new List<AdSearchCriterion>();
            ConstructCity(airSegment.Origin, airSegment.Destination, queryParameters);
            // The segment's EndDateTime is used as its departure date. A missing inbound segment
            // becomes DateTime.MinValue, which the helper treats as no return.
            ConstructDepartureDate(airSegment.EndDateTime, airSegmentInbound?.EndDateTime ?? DateTime.MinValue, queryParameters);

            // Unknown is left out. Any other class is sent as its enum member name.
            if (airSegment.ClassOfService != ClassOfService.Unknown)
            {
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructClassOfService(airSegment.ClassOfService.ToString()));
            }

            if (airSegment.Carrier != null)
            {
                var airlineString = airSegment.Carrier.Code;
                queryParameters.Add(QualifiedAdSearchCriteria.ConstructAirline(airlineString));
            }

            // Adds the booking and vendor types using the air rule shared with the availability
            // search path.
            ConstructVendorTypeForAir(isHotelSegmentExists, hotelBookerOptimizationIndicator, queryParameters);

            return queryParameters;
        }

        internal virtual IEnumerable<AdSearchCriterion> Build(AirAvailabilitySearch airSearch, AirAvailabilitySearch airSearchInbound, bool isHotelSegmentExists, string hotelBookerOptimizationIndicator)
        {
            if (airSearch == null)
            {
                throw new ArgumentNullException("airSearch");
            }

            var queryParameters = new List<AdSearchCriterion>();
            // The same helper serves the cryptic-request overload, so both air search paths
            // produce the same criteria.
            BuidAdSearchCriteriaForAir(airSearch, airSearchInbound, isHotelSegmentExists, hotelBookerOptimizationIndicator, queryParameters);
            return queryParameters;
        }

        private static void BuidAdSearchCriteriaForAir(AirAvailabilitySearch airSearch, AirAvailabilitySearch airSearchInbound, bool isHotelSegmentExists, string hotelBookerOptimizationIndicator, List<AdSearchCriterion> adSearchCriteria)
        {
            ConstructCity(airSearch.Origin, airSearch.Destination, adSearchCriteria);
            // The inbound departure date becomes the return date. A missing inbound search becomes
            // MinValue.
            ConstructDepartureDate(airSearch.DepartureDate, airSearchInbound?.DepartureDate ?? DateTime.MinValue, adSearchCriteria);

            if (airSearch.ClassOfService != ClassOfService.Unknown)
            {
                adSearchCriteria.Add(QualifiedAdSearchCriteria.ConstructClassOfService(airSearch.ClassOfService.ToString()));
            }

            if (airSearch.CarrierSearchItems.Count > 0)
            {
                // Only the first carrier of the first search item is sent. If that item has no
                // carriers, First throws InvalidOperationException.
                var carrierString = airSearch.CarrierSearchItems.First().Carriers.First().Code;
                adSearchCriteria.Add(QualifiedAdSearchCriteria.ConstructAirline(carrierString));
            }

            ConstructVendorTypeForAir(isHotelSegmentExists, hotelBookerOptimizationIndicator, adSearchCriteria);
        }

        /// <summary>
        /// DateTime.MinValue means no date. With no outbound date, nothing is added, not even a
        /// known return. For example, outbound 5th and inbound 9th give promo(5th), Departure(5th),
        /// Return(9th), while outbound 5th alone gives promo(5th), Departure(5th), Departure(5th).
        /// </summary>
        private static void ConstructDepartureDate(DateTime departureDate, DateTime inboundDepartureDate, List<AdSearchCriterion> adSearchCriteria)
        {
            if (departureDate != DateTime.MinValue)
            {
                adSearchCriteria.AddRange(AdContextInterpreter.GetPromoContext(departureDate));
                adSearchCriteria.Add(QualifiedAdSearchCriteria.ConstructDepartureDate(departureDate));
                if (inboundDepartureDate != DateTime.MinValue)
                {
                    adSearchCriteria.Add(QualifiedAdSearchCriteria.ConstructReturnDate(inboundDepartureDate));
                }
                else
                {
                    // With no inbound date, the departure date is added a second time instead of a
                    // return date.
                    adSearchCriteria.Add(QualifiedAdSearchCriteria.ConstructDepartureDate(departureDate));
                }
            }
        }

        private static void ConstructCity(IataLocation origin, IataLocation destination, List<AdSearchCriterion> adSearchCriteria)
        {
            // ?? falls back to CityCode only when Code is null. An empty Code yields an empty
            // result, and the criterion is skipped without trying CityCode. Origin and destination
            // are handled independently.
            var cityCode = origin?.Code ?? origin?.CityCode;
            if (!string.IsNullOrEmpty(cityCode))
            {
                adSearchCriteria.Add(QualifiedAdSearchCriteria.ConstructOrgCity(cityCode));
            }

            cityCode = destination?.Code ?? destination?.CityCode;
            if (!string.IsNullOrEmpty(cityCode))
            {
                adSearchCriteria.Add(QualifiedAdSearchCriteria.ConstructDesCity(cityCode));
            }
        }

        private static void ConstructVendorTypeForAir(bool isHotelSegmentExists, string hotelBookerOptimizationIndicator, List<AdSearchCriterion> adSearchCriteria)
        {
            // Air always books as "A". The vendor type is "I" when the indicator matches "Y" or a
            // hotel segment exists, and "A" otherwise.
            adSearchCriteria.Add(QualifiedAdSearchCriteria.ConstructBookVendorType("A"));
            if (hotelBookerOptimizationIndicator.IsEqual("Y"))
            {
                adSearchCriteria.Add(QualifiedAdSearchCriteria.ConstructVendorType("I"));
            }
            else
            {
                adSearchCriteria.Add(isHotelSegmentExists ? QualifiedAdSearchCriteria.ConstructVendorType("I") : QualifiedAdSearchCriteria.ConstructVendorType("A"));
            }
        }
    }
}
