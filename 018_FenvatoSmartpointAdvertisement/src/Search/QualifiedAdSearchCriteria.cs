/*
 * Supplies the names and fixed values of ad search criteria, and builds AdSearchCriterion objects
 * from raw strings, dates and enum values for callers to add to AdSearchParameters. Most string
 * factories go through ConditionallyCreateCriterion, which returns null for a null or empty value,
 * and AdSearchParameters.AddCriterion skips null, so absent inputs simply drop out of the request.
 * Date and time factories always produce a criterion, with values formatted as zero-padded digit
 * strings. IsDirective tells AdSearchParameters.GetQueryString which criteria keep their case, and
 * the names DATE, SysTime, Time and no.cache match the entries that AdSearchParameters.CacheKey
 * leaves out.
 */
using System;
using System.Text;
using Fenvato.TravelData.Advertisement;

namespace Fenvato.Smartpoint.Advertisement.Search
{
    /// <summary>
    /// String constants for qualified AdSearch Criteria.
    /// </summary>
    public static class QualifiedAdSearchCriteria
    {
        #region Constants

        /// <summary>
        /// The criterion names below are the keys under which AdSearchParameters stores each
        /// criterion and the names written into its query string, so changing one changes both the
        /// lookup key and the outgoing parameter; GetQueryString uppercases every name and value
        /// except the four directives matched by IsDirective.
        /// </summary>
        public const string AdSize = "AdSize";
        public const string AdSizeLandling = "336x280";
        public const string AdSizeTeaser = "180x150";
        public const string Airline = "Airline";
        public const string AirPrefix = "A";
        /// <summary>
        /// Prefix for an HTTP Basic authorization header value; the trailing space separates the
        /// scheme from the credentials that follow it.
        /// </summary>
        public const string Authorization = "Basic ";
        public const string BannerClickUrl = "BannerClickUrl";
        public const string Billable = "Billable";
        public const string BookUrl = "BookUrl";
        public const string Bookvendortypeflag = "BookVendorTypeFlag";
        public const string CabinClass_Business = "Business";
        public const string CabinClass_Economy = "Economy";
        public const string CabinClass_First = "First";
        /// <summary>
        /// Key of the per-request random criterion from ConstructCacheBuster; it is one of the four
        /// names AdSearchParameters.CacheKey skips, together with Date, SysTime and Time below, so
        /// a fresh value on every call does not change the cache key.
        /// </summary>
        public const string CacheBuster = "no.cache";
        public const string CancelUrl = "CancelUrl";
        public const string CAR_SEARCH_DROPTIME = "CarDropTime";
        public const string CAR_SEARCH_PICKUPTIME = "CarPickupTime";
        /// <summary>
        /// CarPrefix, HotelPrefix, AirPrefix and RailPrefix are the single letters
        /// ResolveVendorType returns; HotelExistsPrefix and RailPrefix share the letter R, and
        /// ResolveVendorType reports R through RailPrefix.
        /// </summary>
        public const string CarPrefix = "C";
        public const string HotelExistsPrefix = "R";
        public const string ChainCode = "ChainCode";
        public const string ClassOfService = "ClassOfService";
        public const string ClickUrl = "ClickUrl";
        public const string ColonDivider = ":";
        public const string Country = "Country";
        public const string CriterionValue_AgentUserType = "T";
        public const string CriterionValue_Air = "A";
        public const string CriterionValue_CabinClass_Business = "B";
        public const string CriterionValue_CabinClass_Economy = "E";
        public const string CriterionValue_CabinClass_First = "F";
        public const string CriterionValue_Car = "C";
        public const string CriterionValue_HotelExists = "R";
        public const string CriterionValue_Galileo = "GALILEO";
        public const string CriterionValue_Hotel = "H";
        public const string CriterionValue_TransType_Availability = "A";
        public const string CriterionValue_TransType_Dashboard = "DB";
        public const string CriterionValue_TransType_Details = "DT";
        public const string CriterionValue_TransType_Interstitial = "I";
        public const string CriterionValue_TransType_List = "L";
        public const string CriterionValue_TransType_Sell = "S";
        public const string CriterionValue_TransType_Terminal = "TE";
        public const string Date = "DATE";
        public const string Depcipickdate = "Depcipickdate";
        public const string DesCity = "DesCity";
        public const string FlightNumber = "FlightNumber";
        public const string HotelPrefix = "H";
        public const string Id = "Id";
        public const string NatAcct = "NatAcct";
        public const string MnaAcct = "MnaAcct";
        public const string NumberInParty = "NoInParty";
        public const string OrgCity = "OrgCity";
        public const string OrgSystem = "OrgSystem";
        public const string PageMultiAds = "page.multiads";
        public const string PageUniqueAds = "page.uniqueads";
        public const string ParamsStyles = "params.styles";
        public const string ParamsStyles_InterstitialDouble = "AG2";
        public const string ParamsStyles_InterstitialSingle = "AG1";
        public const string Platform = "Platform";
        public const string PlatformOther = "NG";
        public const string PlatformSignOn = "MG";
        public const string PosAreaCode = "PosAreaCd";
        public const string PosCity = "PosCity";
        public const string PosCountry = "PosCountry";
        public const string PosIata = "PosIata";
        public const string PosLnIata = "PosLnIata";
        public const string PosPcc = "PosPcc";
        public const string PosPostalCode = "PosZip";
        public const string PosStateProv = "PosStateProv";
        public const string PreferenceSeparator = ",";
        public const string PrefixCharacter = ":";
        public const string PromoDate = "PromoDate";
        public const string PromoDay = "PromoDay";
        public const string PromoMonth = "PromoMonth";
        public const string PropertyCode = "PropertyCode";
        public const string RailPrefix = "R";
        public const string RequestType = "RequestType";
        public const string Retcodropdate = "Retcodropdate";
        public const string SearchParamNo = "no";
        public const string SearchParamYes = "yes";
        public const string Site = "Site";
        public const string StringFormatDate = "yyyyMMdd";
        /// <summary>
        /// Pattern used by ConstructDropTime and ConstructPickupTime, giving 24-hour hours and
        /// minutes as four digits, such as 1430 for half past two in the afternoon.
        /// </summary>
        public const string StringFormatTime = "HHmm";
        public const string SysDate = "SysDate";
        public const string SysName = "SysName";
        public const string SysTime = "SysTime";
        public const string Time = "Time";
        public const string TransType = "TransType";
        public const string UserType = "UserType";
        public const string VehicleCode = "VehicleCode";
        public const string Vendor = "Vendor";
        public const string VendorType = "VendorType";
        /// <summary>
        /// ResolveVendorType tests this prefix last, after A, C, H and R.
        /// </summary>
        public const string AirPrefixAHBO = "I";
        public const string RAC = "Rac";
        public const string RC = "Rc";

        #endregion

        #region Factory Methods - CreateXyzz

        /// <summary>
        /// Returns null when value is null or empty, like every factory that goes through
        /// ConditionallyCreateCriterion.
        /// </summary>
        public static AdSearchCriterion ConstructAdSize(string value)
        {
            return ConditionallyCreateCriterion(AdSize, value);
        }

        /// <summary>
        /// Uses the enum member's name with every occurrence of Graphic_ removed, so the size
        /// string sent depends on how AdFormat members are named; renaming a member changes the
        /// outgoing value.
        /// </summary>
        public static AdSearchCriterion ConstructAdSize(AdFormat value)
        {
            return ConditionallyCreateCriterion(AdSize, value.ToString().Replace("Graphic_", String.Empty));
        }

        public static AdSearchCriterion ConstructAirline(string value)
        {
            return ConditionallyCreateCriterion(Airline, value);
        }

        public static AdSearchCriterion ConstructBannerClickUrl(string value)
        {
            return ConditionallyCreateCriterion(BannerClickUrl, value);
        }

        public static AdSearchCriterion ConstructBillable(string value)
        {
            return ConditionallyCreateCriterion(Billable, value);
        }

        public static AdSearchCriterion ConstructBookUrl(string value)
        {
            return ConditionallyCreateCriterion(BookUrl, value);
        }

        /// <summary>
        /// Unlike most string factories, this one always returns a criterion, even when value is
        /// null or empty.
        /// </summary>
        public static AdSearchCriterion ConstructBookVendorType(string value)
        {
            return new AdSearchCriterion(Bookvendortypeflag, value);
        }

        /// <summary>
        /// A new GUID string on each call makes every request's query string distinct, while
        /// CacheKey ignores this name so otherwise equal searches still share one key.
        /// </summary>
        public static AdSearchCriterion ConstructCacheBuster()
        {
            return new AdSearchCriterion(CacheBuster, Guid.NewGuid().ToString());
        }

        public static AdSearchCriterion ConstructCancelUrl(string value)
        {
            return ConditionallyCreateCriterion(CancelUrl, value);
        }

        public static AdSearchCriterion ConstructChainCode(string value)
        {
            return ConditionallyCreateCriterion(ChainCode, value);
        }

        public static AdSearchCriterion ConstructClassOfService(string value)
        {
            return ConditionallyCreateCriterion(ClassOfService, value);
        }

        public static AdSearchCriterion ConstructClickUrl(string value)
        {
            return ConditionallyCreateCriterion(ClickUrl, value);
        }

        /// <summary>
        /// Date factories always return a criterion; FormatDate writes the year as is and pads
        /// month and day to two digits, so month 3 and day 5 follow the year as 0305.
        /// </summary>
        public static AdSearchCriterion ConstructDate(DateTime value)
        {
            return new AdSearchCriterion(Date, FormatDate(value));
        }

        public static AdSearchCriterion ConstructDepartureDate(DateTime value)
        {
            return new AdSearchCriterion(Depcipickdate, FormatDate(value));
        }

        public static AdSearchCriterion ConstructDesCity(string value)
        {
            return ConditionallyCreateCriterion(DesCity, value);
        }

        /// <summary>
        /// The HHmm pattern gives two-digit 24-hour hours and minutes with no separator; five past
        /// nine in the evening gives 2105.
        /// </summary>
        public static AdSearchCriterion ConstructDropTime(DateTime value)
        {
            return new AdSearchCriterion(CAR_SEARCH_DROPTIME, value.ToString(StringFormatTime));
        }

        public static AdSearchCriterion ConstructNumberInParty(string value)
        {
            return ConditionallyCreateCriterion(NumberInParty, value);
        }

        public static AdSearchCriterion ConstructOrgCity(string value)
        {
            return ConditionallyCreateCriterion(OrgCity, value);
        }

        public static AdSearchCriterion ConstructOrgSystem(string value)
        {
            return ConditionallyCreateCriterion(OrgSystem, value);
        }

        public static AdSearchCriterion ConstructPageMultiAds(string value)
        {
            return ConditionallyCreateCriterion(PageMultiAds, value);
        }

        public static AdSearchCriterion ConstructPageUniqueAds(string value)
        {
            return ConditionallyCreateCriterion(PageUniqueAds, value);
        }

        public static AdSearchCriterion ConstructParamsStyles(string value)
        {
            return ConditionallyCreateCriterion(ParamsStyles, value);
        }

        public static AdSearchCriterion ConstructPickupTime(DateTime value)
        {
            return new AdSearchCriterion(CAR_SEARCH_PICKUPTIME, value.ToString(StringFormatTime));
        }

        public static AdSearchCriterion ConstructPlatform(string value)
        {
            return ConditionallyCreateCriterion(Platform, value);
        }

        public static AdSearchCriterion ConstructPosAreaCode(string value)
        {
            return ConditionallyCreateCriterion(PosAreaCode, value);
        }

        public static AdSearchCriterion ConstructPosCity(string value)
        {
            return ConditionallyCreateCriterion(PosCity, value);
        }

        public static AdSearchCriterion ConstructPosCountry(string value)
        {
            return ConditionallyCreateCriterion(PosCountry, value);
        }

        public static AdSearchCriterion ConstructPosIata(string value)
        {
            return ConditionallyCreateCriterion(PosIata, value);
        }

        public static AdSearchCriterion ConstructPosLnIata(string value)
        {
            return ConditionallyCreateCriterion(PosLnIata, value);
        }

        public static AdSearchCriterion ConstructPosPcc(string value)
        {
            return ConditionallyCreateCriterion(PosPcc, value);
        }

        public static AdSearchCriterion ConstructPosPostalCode(string value)
        {
            return ConditionallyCreateCriterion(PosPostalCode, value);
        }

        public static AdSearchCriterion ConstructPosStateProv(string value)
        {
            return ConditionallyCreateCriterion(PosStateProv, value);
        }

        public static AdSearchCriterion ConstructPromoDate(DateTime dateTime)
        {
            return new AdSearchCriterion(PromoDate, FormatDate(dateTime));
        }

        /// <summary>
        /// DayOfWeek member names are English and all longer than three letters, so the value is
        /// always the first three, such as Wed for Wednesday; enum names do not vary with culture.
        /// </summary>
        public static AdSearchCriterion ConstructPromoDay(DateTime dateTime)
        {
            string day = dateTime.DayOfWeek.ToString();
            if (day.Length > 3)
            {
                day = day.Substring(0, 3);
            }
            return new AdSearchCriterion(PromoDay, day);
        }

        /// <summary>
        /// Only the month number, padded to two digits: month 7 gives 07.
        /// </summary>
        public static AdSearchCriterion ConstructPromoMonth(DateTime dateTime)
        {
            string month = FormatDateSegment(dateTime.Month);
            return new AdSearchCriterion(PromoMonth, month);
        }

        public static AdSearchCriterion ConstructPropertyCode(string value)
        {
            return ConditionallyCreateCriterion(PropertyCode, value);
        }

        /// <summary>
        /// Uses the enum member name as the value; AdSearchParameters.IsValid only passes when a
        /// RequestType criterion is present, so a request needs this factory's result added before
        /// sending.
        /// </summary>
        public static AdSearchCriterion ConstructRequestType(RequestTypeValue value)
        {
            return new AdSearchCriterion(RequestType, value.ToString());
        }

        public static AdSearchCriterion ConstructReturnDate(DateTime value)
        {
            return new AdSearchCriterion(Retcodropdate, FormatDate(value));
        }

        public static AdSearchCriterion ConstructSite(string value)
        {
            return ConditionallyCreateCriterion(Site, value);
        }

        public static AdSearchCriterion ConstructSysDate(DateTime value)
        {
            return new AdSearchCriterion(SysDate, FormatDate(value));
        }

        /// <summary>
        /// Always returns a criterion; a null or empty value is passed on as null instead of making
        /// the factory return null as ConditionallyCreateCriterion would.
        /// </summary>
        public static AdSearchCriterion ConstructSysName(string value)
        {
            String sysName = null;
            if (IsValueValid(value))
            {
                sysName = value;
            }

            return new AdSearchCriterion(SysName, sysName);
        }

        /// <summary>
        /// SysTime and Time use FormatTime, giving the same four-digit hour-minute form as the car
        /// time factories, e.g. hour 9 and minute 5 give 0905; both names are excluded from
        /// CacheKey.
        /// </summary>
        public static AdSearchCriterion ConstructSysTime(DateTime value)
        {
            return new AdSearchCriterion(SysTime, FormatTime(value));
        }

        public static AdSearchCriterion ConstructTime(DateTime value)
        {
            return new AdSearchCriterion(Time, FormatTime(value));
        }

        /// <summary>
        /// The value comes from AdTranslator.ToRemoteTransType rather than the enum name, and is
        /// passed to the criterion without the null-or-empty filter.
        /// </summary>
        public static AdSearchCriterion ConstructTransType(TransTypeValue value)
        {
            string transType = AdTranslator.ToRemoteTransType(value);
            return new AdSearchCriterion(TransType, transType);
        }

        public static AdSearchCriterion ConstructUserType(string value)
        {
            return ConditionallyCreateCriterion(UserType, value);
        }

        public static AdSearchCriterion ConstructVehicleCode(string value)
        {
            return ConditionallyCreateCriterion(VehicleCode, value);
        }

        public static AdSearchCriterion ConstructVendor(string value)
        {
            return ConditionallyCreateCriterion(Vendor, value);
        }

        /// <summary>
        /// The activity name is reduced to a single prefix letter first: Hotel gives H, Air gives
        /// A; a name matching no prefix resolves to an empty string, so the factory returns null.
        /// </summary>
        public static AdSearchCriterion ConstructVendorType(string value)
        {
            value = ResolveVendorType(value);
            return ConditionallyCreateCriterion(VendorType, value);
        }

        #endregion

        #region Airline/Car/Hotel Helper Methods

        /// <summary>
        /// Whole-string, case-insensitive comparison rather than a prefix test: a or A matches, Air
        /// does not; ResolveVendorType uses prefix matching instead.
        /// </summary>
        public static bool IsAirActivity(string activityName)
        {
            return AirPrefix.Equals(activityName, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsCarActivity(string activityName)
        {
            return CarPrefix.Equals(activityName, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Exact, case-sensitive match on four names; these directives are written to the query
        /// string in their original case while every other criterion is uppercased. A null
        /// criterion throws when its Name is read.
        /// </summary>
        public static bool IsDirective(AdSearchCriterion criterion)
        {
            string criterionName = criterion.Name;
            return (ParamsStyles.Equals(criterionName) ||
                    PageMultiAds.Equals(criterionName) ||
                    PageUniqueAds.Equals(criterionName) ||
                    AdSize.Equals(criterionName));
        }

        public static bool IsHotelActivity(string activityName)
        {
            return HotelPrefix.Equals(activityName, StringComparison.InvariantCultureIgnoreCase);
        }

        public static string ResolveVendorType(string activityName)
        {
            string vendorType = string.Empty;

            if (!string.IsNullOrEmpty(activityName))
            {
                if (activityName.StartsWith(AirPrefix))
                {
                    vendorType = AirPrefix;
                }
                else if (activityName.StartsWith(CarPrefix))
                {
                    vendorType = CarPrefix;
                }
                else if (activityName.StartsWith(HotelPrefix))
                {
                    vendorType = HotelPrefix;
                }
                else if (activityName.StartsWith(RailPrefix))
                {
                    vendorType = RailPrefix;
                }
                else if (activityName.StartsWith(AirPrefixAHBO))
                {
                    vendorType = AirPrefixAHBO;
                }
            }

            return vendorType;
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Central null filter: a criterion is built only when both name and value are non-empty,
        /// otherwise null is returned and AdSearchParameters.AddCriterion ignores it.
        /// </summary>
        private static AdSearchCriterion ConditionallyCreateCriterion(string name, string value)
        {
            AdSearchCriterion criterion = null;
            if ((!string.IsNullOrEmpty(name)) && (IsValueValid(value)))
            {
                criterion = new AdSearchCriterion(name, value);
            }
            return criterion;
        }

        /// <summary>
        /// The year is appended without padding, so years before 1000 give fewer than eight digits;
        /// month and day go through FormatDateSegment.
        /// </summary>
        private static string FormatDate(DateTime dateTime)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(dateTime.Year.ToString());
            stringBuilder.Append(FormatDateSegment(dateTime.Month));
            stringBuilder.Append(FormatDateSegment(dateTime.Day));

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Left-pads one-digit numbers with a zero: 4 gives 04, 11 stays 11; numbers of three or
        /// more digits pass through unchanged.
        /// </summary>
        private static string FormatDateSegment(int segment)
        {
            string dateString = segment.ToString();
            if (dateString.Length == 1)
            {
                dateString = "0" + dateString;
            }
            return dateString;
        }

        /// <summary>
        /// Hours and minutes, each padded to two digits, with no separator: hour 14 and minute 7
        /// give 1407.
        /// </summary>
        private static string FormatTime(DateTime dateTime)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(FormatDateSegment(dateTime.Hour));
            stringBuilder.Append(FormatDateSegment(dateTime.Minute));

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Only checks for null or empty; a whitespace-only string such as a single space counts as
        /// valid.
        /// </summary>
        private static bool IsValueValid(string value)
        {
            bool isValid = false;
            isValid = !String.IsNullOrEmpty(value);
            return isValid;
        }

        #endregion

    }
}
