/*
 * Converts the loader's string-keyed search criteria into the remote ad service's AdDataInfoType
 * and request, and maps vendor types to local activity and task names. ToServiceRequest passes the
 * parameters through AdContextInterpreter and then ToRemoteAdData. ToRemoteAdData copies each
 * known key into its matching field, parses yyyyMMdd dates and the promo month and day, and
 * translates TransType codes to the remote form. It then stamps client, host, tile and version
 * values. The two TransType methods are inverses over the same seven codes, and the
 * string-to-remote path turns their ArgumentException into an empty code.
 */
using System;
using Fenvato.Logging;
using Fenvato.Smartpoint.Advertisement.Search;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Service.Data.WCF;
using Fenvato.TravelData.Advertisement;
using DayOfWeekType = Fenvato.TravelData.Advertisement.DayOfWeekType;

namespace Fenvato.Smartpoint.Advertisement
{
    public class AdTranslator
    {
        /// <summary>
        /// Shared by the static methods; only the string TransType conversion logs through it.
        /// </summary>
        private static ILogger _logger = new TraceLogger(LoggerType.Smartpoint);

        /// <summary>
        /// Sent as the Client field of every remote ad data record.
        /// </summary>
        private const string _client = "SP";

        public static string PosPCC { get; set; }

        public static string PosIATA { get; set; }

        /// <summary>
        /// Checks air, then car, then hotel, taking the first match; a vendor type none of them
        /// recognise yields an empty string.
        /// </summary>
        public static string ToLocalActivityName(string vendorType)
        {
            string taskName = string.Empty;

            if (QualifiedAdSearchCriteria.IsAirActivity(vendorType))
            {
                taskName = "Air";
            }
            else if (QualifiedAdSearchCriteria.IsCarActivity(vendorType))
            {
                taskName = "Car";
            }
            else if (QualifiedAdSearchCriteria.IsHotelActivity(vendorType))
            {
                taskName = "Hotel";
            }

            return taskName;
        }

        /// <summary>
        /// Gets the appropriate task of the specified vendor type.
        /// </summary>
        /// <param name="vendorType">Type of the vendor.</param>
        /// <returns>Air Shop / Car Shop / Hotel Shop</returns>
        public static string ToLocalTaskName(string vendorType)
        {
            if (vendorType == null)
            {
                return string.Empty;
            }

            // A non-null but unrecognised vendor type gives " Shop" with a leading space, since
            // the activity name is empty.
            return ToLocalActivityName(vendorType) + " Shop";
        }

        /// <summary>
        /// Builds the service request for one transmission: the per-transmission criteria are added to
        /// the parameters, which are then sent as the request's last item.
        /// </summary>
        internal AdServiceRequest ToServiceRequest(AdSearchParameters searchParameters)
        {
            AdServiceRequest request = new AdServiceRequest();
            request.Items.Add(ToRemoteAdData(AdContextInterpreter.AddPreTransmissionParameters(searchParameters)));
            return request;
        }

        /// <summary>
        /// Returns null for null parameters; missing keys become empty strings rather than null,
        /// through FetchCriteriaAsString.
        /// </summary>
        internal static AdDataInfoType ToRemoteAdData(AdSearchParameters searchParameters)
        {
            AdDataInfoType adDataInfo = null;
            if (searchParameters != null)
            {
                adDataInfo = new AdDataInfoType();
                adDataInfo.Billable = FetchCriteriaAsString(searchParameters, "Billable");
                adDataInfo.ClassOfService = FetchCriteriaAsString(searchParameters, "ClassOfService");
                adDataInfo.DesCity = FetchCriteriaAsString(searchParameters, "DesCity");
                adDataInfo.MultiAds = FetchCriteriaAsString(searchParameters, "page.multiads");
                adDataInfo.NoInParty = FetchCriteriaAsString(searchParameters, "NoInParty");
                adDataInfo.OrgCity = FetchCriteriaAsString(searchParameters, "OrgCity");
                adDataInfo.OrgSystem = FetchCriteriaAsString(searchParameters, "OrgSystem");
                adDataInfo.ParamStyle = FetchCriteriaAsString(searchParameters, "params.styles");
                adDataInfo.Platform = FetchCriteriaAsString(searchParameters, "Platform");
                adDataInfo.PoSAreaCd = FetchCriteriaAsString(searchParameters, "PosAreaCd");
                adDataInfo.PosCity = FetchCriteriaAsString(searchParameters, "PosCity");
                adDataInfo.PosCountry = FetchCriteriaAsString(searchParameters, "PosCountry");
                adDataInfo.PosIATA = FetchCriteriaAsString(searchParameters, "PosIata");
                adDataInfo.PosLnIATA = FetchCriteriaAsString(searchParameters, "PosLnIata");
                adDataInfo.PosPCC = FetchCriteriaAsString(searchParameters, "PosPcc");
                adDataInfo.PosStateProv = FetchCriteriaAsString(searchParameters, "PosStateProv");
                adDataInfo.PosZip = FetchCriteriaAsString(searchParameters, "PosZip");
                adDataInfo.SysName = FetchCriteriaAsString(searchParameters, "SysName");
                adDataInfo.SysTime = FetchCriteriaAsString(searchParameters, "SysTime");
                adDataInfo.Time = FetchCriteriaAsString(searchParameters, "Time");
                adDataInfo.UniqueAds = FetchCriteriaAsString(searchParameters, "page.uniqueads");
                adDataInfo.Vendor = FetchCriteriaAsString(searchParameters, "Vendor");
                adDataInfo.VendorType = FetchCriteriaAsString(searchParameters, "VendorType");
                adDataInfo.ClickUrl = FetchCriteriaAsString(searchParameters, "ClickUrl");
                adDataInfo.BookUrl = FetchCriteriaAsString(searchParameters, "BookUrl");
                adDataInfo.CancelUrl = FetchCriteriaAsString(searchParameters, "CancelUrl");
                adDataInfo.BannerClickUrl = FetchCriteriaAsString(searchParameters, "BannerClickUrl");
                // UserType is fixed to Agency whatever the criteria hold.
                adDataInfo.UserType = UserType.Agency;
                adDataInfo.Airline = FetchCriteriaAsString(searchParameters, "Airline");
                adDataInfo.ChainCode = FetchCriteriaAsString(searchParameters, "ChainCode");
                adDataInfo.FlightNumber = FetchCriteriaAsString(searchParameters, "FlightNumber");
                adDataInfo.Country = FetchCriteriaAsString(searchParameters, "Country");
                adDataInfo.NatAcct = FetchCriteriaAsString(searchParameters, "NatAcct");
                adDataInfo.MnaAcct = FetchCriteriaAsString(searchParameters, "MnaAcct");
                adDataInfo.PropertyCode = FetchCriteriaAsString(searchParameters, "PropertyCode");
                adDataInfo.VehicleCode = FetchCriteriaAsString(searchParameters, "VehicleCode");
                adDataInfo.RAC = FetchCriteriaAsString(searchParameters, "Rac");
                adDataInfo.RateCategory = FetchCriteriaAsString(searchParameters, "Rc");

                // One out variable serves all four dates; each Specified flag comes from its own
                // parse, so a date field is assigned only when that key parsed.
                DateTime dateResult;
                adDataInfo.ReturnDateSpecified = TryFetchCriteriaAsDateTime(searchParameters, "Retcodropdate", out dateResult);
                if (adDataInfo.ReturnDateSpecified)
                {
                    adDataInfo.ReturnDate = dateResult;
                }
                adDataInfo.DepartureDateSpecified = TryFetchCriteriaAsDateTime(searchParameters, "Depcipickdate", out dateResult);
                if (adDataInfo.DepartureDateSpecified)
                {
                    adDataInfo.DepartureDate = dateResult;
                }
                adDataInfo.DateSpecified = TryFetchCriteriaAsDateTime(searchParameters, "DATE", out dateResult);
                if (adDataInfo.DateSpecified)
                {
                    adDataInfo.Date = dateResult;
                }
                adDataInfo.SysDateSpecified = TryFetchCriteriaAsDateTime(searchParameters, "SysDate", out dateResult);
                if (adDataInfo.SysDateSpecified)
                {
                    adDataInfo.SysDate = dateResult;
                }

                // A missing or empty TransType is sent as A; an unrecognised one is logged and
                // sent as an empty string.
                string localTransType = FetchCriteriaAsString(searchParameters, "TransType");
                adDataInfo.TransType = ToRemoteTransType(localTransType);

                adDataInfo = ConditionallyApplyPromoParameters(adDataInfo, searchParameters);

                // This replaces the SysName copied from the criteria above, so the host code is
                // what gets sent.
                adDataInfo.SysName = Fenvato.Smartpoint.Advertisement.Helper.AdHelper.GetHostCode();
                // A fresh GUID per call gives every record a distinct tile value.
                adDataInfo.Tile = Guid.NewGuid().ToString();
                adDataInfo.Client = _client;
                string[] smVersionParts = CoreHelper.SmartpoinBuildVersion.Split('.');
                adDataInfo.Version = string.Format("{0}0{1}", smVersionParts[0], smVersionParts[1]);
            }
            return adDataInfo;
        }

        /// <summary>
        /// Accepts only the exact, case-sensitive codes below; null, empty or any other string
        /// throws ArgumentException.
        /// </summary>
        internal static TransTypeValue ParseLocalTransType(string transType)
        {
            if (string.IsNullOrEmpty(transType))
            {
                throw new ArgumentException("The trans type should be defined.");
            }

            switch (transType)
            {
                case "A":
                    return TransTypeValue.Availability;
                case "DB":
                    return TransTypeValue.Dashboard;
                case "DT":
                    return TransTypeValue.Details;
                case "I":
                    return TransTypeValue.Interstitial;
                case "L":
                    return TransTypeValue.List;
                case "S":
                    return TransTypeValue.Sell;
                case "TE":
                    return TransTypeValue.Terminal;
                default:
                    throw new ArgumentException(string.Format("The trans type '{0}' was not recognized.", transType));
            }
        }

        /// <summary>
        /// Inverse of ParseLocalTransType, so a code survives the round trip, e.g. DT to Details
        /// and back to DT.
        /// </summary>
        internal static string ToRemoteTransType(TransTypeValue transType)
        {
            switch (transType)
            {
                case TransTypeValue.Availability:
                    return "A";
                case TransTypeValue.Dashboard:
                    return "DB";
                case TransTypeValue.Details:
                    return "DT";
                case TransTypeValue.Interstitial:
                    return "I";
                case TransTypeValue.List:
                    return "L";
                case TransTypeValue.Sell:
                    return "S";
                case TransTypeValue.Terminal:
                    return "TE";
                default:
                    // Reached only for a TransTypeValue outside the seven handled members.
                    throw new ArgumentException(string.Format("The trans type of '{0}' is not supported.", transType));
            }
        }

        private static string ToRemoteTransType(string localTransType)
        {
            // This Availability default is what null or empty input converts to.
            TransTypeValue transType = TransTypeValue.Availability;
            string remoteTransType = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(localTransType))
                {
                    transType = ParseLocalTransType(localTransType);
                }

                remoteTransType = ToRemoteTransType(transType);
            }
            catch (ArgumentException ex)
            {
                // Only ArgumentException from the two conversions is caught; the empty string then
                // goes out as the TransType.
                _logger.LogError(ex, ex.Message);
            }
            return remoteTransType;
        }

        /// <summary>
        /// Each promo field and its Specified flag are set only when its key is present, and
        /// PromoDate also needs a valid date; otherwise that field is left as it was.
        /// </summary>
        private static AdDataInfoType ConditionallyApplyPromoParameters(AdDataInfoType dataInfo,
                                                                        AdSearchParameters searchParams)
        {
            DateTime dateResult;
            if (searchParams.ContainsKey("PromoDate") && TryFetchCriteriaAsDateTime(searchParams, "PromoDate", out dateResult))
            {
                //// The Promo Date is used if the Simulation is using Logic Dates (Saved Dates)
                //// Since the Simulation may or may not use Logic dates, we must send as nillable
                dataInfo.PromoDateSpecified = true;
                dataInfo.PromoDate = dateResult;
            }

            if (searchParams.ContainsKey("PromoMonth"))
            {
                // PromoMonthSpecified is set even when the month text fails to parse.
                dataInfo.PromoMonth = FetchCriteriaAsMonth(searchParams);
                dataInfo.PromoMonthSpecified = true;
            }

            if (searchParams.ContainsKey("PromoDay"))
            {
                dataInfo.PromoDay = FetchCriteriaAsDayOfWeek(searchParams);
                dataInfo.PromoDaySpecified = true;
            }

            return dataInfo;
        }

        private static MonthType FetchCriteriaAsMonth(AdSearchParameters searchParameters)
        {
            // When parsing fails, Enum.TryParse resets the result to the enum's zero value, so
            // this Item01 default does not survive a failed parse.
            MonthType valueToReturn = MonthType.Item01;
            if (searchParameters.ContainsKey("PromoMonth"))
            {
                // The value is prefixed with Item to form a member name, e.g. 03 is looked up as
                // Item03, matched case-sensitively.
                Enum.TryParse("Item" + searchParameters["PromoMonth"].Value, out valueToReturn);
                return valueToReturn;
            }

            return valueToReturn;
        }

        private static DayOfWeekType FetchCriteriaAsDayOfWeek(AdSearchParameters searchParameters)
        {
            DayOfWeekType valueToReturn = DayOfWeekType.Mon;
            if (searchParameters.ContainsKey("PromoDay"))
            {
                // The day is upper-cased before parsing, which ignores case. A value with no
                // matching DayOfWeekType member falls back to Mon.
                Enum.TryParse(searchParameters["PromoDay"].Value.ToUpper(), true, out valueToReturn);
                return valueToReturn;
            }

            return valueToReturn;
        }

        /// <summary>
        /// Expects exactly 8 digits in yyyyMMdd form, e.g. "20240315" becomes 15 March 2024. Digits
        /// that are not a real date, such as month 13, make the method return false.
        /// </summary>
        private static bool TryFetchCriteriaAsDateTime(AdSearchParameters searchParameters, string key, out DateTime value)
        {
            // The out value must be assigned on every path; callers read it only after a true
            // return.
            value = DateTime.Now;
            if (searchParameters.ContainsKey(key))
            {
                string resultString = searchParameters[key].Value;
                int resultNumeric;
                // int.TryParse rejects eight-character text with separators, such as 2024-3-1,
                // before the substrings are parsed.
                if ((resultString.Length == 8) && (int.TryParse(resultString, out resultNumeric)))
                {
                    int year = int.Parse(resultString.Substring(0, 4));
                    int month = int.Parse(resultString.Substring(4, 2));
                    int day = int.Parse(resultString.Substring(6, 2));
                    // Checking the ranges first keeps the DateTime constructor from throwing; e.g.
                    // 20230229 fails because February 2023 has 28 days.
                    if (year < 1 || month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month))
                    {
                        return false;
                    }
                    DateTime resultDate = new DateTime(year, month, day);
                    value = resultDate;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A missing key gives an empty string, which the matching string field of the remote
        /// record then carries.
        /// </summary>
        private static string FetchCriteriaAsString(AdSearchParameters searchParameters, string key)
        {
            string valueToReturn = string.Empty;
            if (searchParameters.ContainsKey(key))
            {
                valueToReturn = searchParameters[key].Value;
            }
            return valueToReturn;
        }
    }
}
