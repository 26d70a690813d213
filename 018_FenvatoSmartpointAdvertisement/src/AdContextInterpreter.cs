using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using Fenvato.Logging;
using Fenvato.Smartpoint.Advertisement.Properties;
using Fenvato.Smartpoint.Advertisement.Search;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;
using RequestTypeValue = Fenvato.TravelData.Advertisement.RequestTypeValue;
using Fenvato.Smartpoint.Helpers.Core;

namespace Fenvato.Smartpoint.Advertisement
{
    /// <summary>
    /// Context Interpreter does the work of determining certain context perameters
    /// for the upcoming searches, such as point of sale.
    /// </summary>
    public static class AdContextInterpreter
    {
        private static ILogger _logger = new TraceLogger(LoggerType.NLog);
        
        /// <summary>
        /// Should the ad controller overwrite the existing ad
        /// search criteria?
        /// </summary>
        /// <returns>Flag stating whether or not to overwrite existing serach criteria</returns>
        public static bool OverwriteSearchCriteria()
        {
            return true;
        }

        /// <summary>
        /// Checks whether the Activity is relevant for ads.  All activities are considered valid.
        /// </summary>
        /// <param name="activity">Activity to check for ad relevance</param>
        /// <returns>A boolean flag stating whether or not the activity deserves ads</returns>
        public static bool IsActivityAdRelevant(string activity)
        {
            return true;
        }

        /// <summary>
        /// Pulls the Request Type out of the search parameters
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static RequestTypeValue ResolveRequestType(AdSearchParameters parameters)
        {
            // Search is the fallback when the stored value can't be parsed; only a missing key
            // throws.
            RequestTypeValue type = RequestTypeValue.Search;
            if (!parameters.ContainsKey("RequestType"))
            {
                throw new ArgumentException("The Ad Search parameters do not contain a Request Type.");
            }

            // Parsing ignores case, so "search" and "Search" both map to the same value. An
            // unknown name is logged and falls back to Search rather than failing the request.
            try
            {
                var typeStringValue = parameters["RequestType"].Value;
                type = (RequestTypeValue)Enum.Parse(typeof(RequestTypeValue), typeStringValue, true);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return type;
        }

        /// <summary>
        /// Constructs the ad context parameters that pertain to the user and the terminal
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        public static List<AdSearchCriterion> GetAgentContext(HostUserSettings profile)
        {
            List<AdSearchCriterion> results = new List<AdSearchCriterion>();

            // Point-of-sale criteria go in first, so the user type is always the last entry in the
            // agent context.
            AddPointOfSaleBranchInfo(results, profile);

            // This adds a UserType criterion; PopulateContextDefaults adds another "T" after this
            // list, so the same name appears twice in its result.
            results.Add(QualifiedAdSearchCriteria.ConstructUserType("T")); // Default to Technology context for pnrAdController's being created 

            return results;
        }

        /// <summary>
        /// Extracts the ad size out of the ad search parameters
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string ResolveAdSize(AdSearchParameters parameters)
        {
            string result = null;
            if (parameters.ContainsKey("AdSize"))
            {
                result = parameters["AdSize"].Value;
            }
            return result;
        }

        /// <summary>
        /// The server doesn't process ads because it thinks ad requests are coming from forbidden
        /// addresses.  This forces the usage of the actual IP address of the client machine
        /// </summary>
        public static String HostIpAddress
        {
            get
            {
                String ipAddress = null;
                // Only the first IPv4 address is taken. IPv6 entries are skipped, and the result
                // is null if the host has no IPv4 address at all.
                foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList.AsParallel())
                {
                    if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ipAddress = address.ToString();
                        break;
                    }
                }
                return ipAddress;
            }
        }

        
        /// <summary>
        /// Adds data parameters that need to be reset before transmission
        /// </summary>
        /// <param name="searchParams">The list of ad searchParams</param>
        /// <returns>Search param list with pre transmission params added</returns>
        internal static AdSearchParameters AddPreTransmissionParameters(AdSearchParameters searchParams)
        {
            // One timestamp feeds all four date and time criteria, so they cannot disagree across
            // a second or day boundary.
            DateTime requestTime = DateTime.UtcNow;
            searchParams.AddCriterion(QualifiedAdSearchCriteria.ConstructDate(requestTime));
            searchParams.AddCriterion(QualifiedAdSearchCriteria.ConstructTime(requestTime));
            searchParams.AddCriterion(QualifiedAdSearchCriteria.ConstructSysDate(requestTime));
            searchParams.AddCriterion(QualifiedAdSearchCriteria.ConstructSysTime(requestTime));

            // The platform is set unless both MnaAcct and NatAcct are present. Having just one of
            // them still adds a platform.
            if (!searchParams.ContainsKey("MnaAcct") || !searchParams.ContainsKey("NatAcct"))
            {
                // A VendorType in the context selects "NG"; without one, "MG" is used.
                if (searchParams.ContainsKey("VendorType"))
                {
                    searchParams.AddCriterion(QualifiedAdSearchCriteria.ConstructPlatform("NG"));
                }
                else
                {
                    searchParams.AddCriterion(QualifiedAdSearchCriteria.ConstructPlatform("MG"));
                }
            }

            searchParams.AddCriterion(QualifiedAdSearchCriteria.ConstructPageUniqueAds("yes"));
            searchParams.AddCriterion(QualifiedAdSearchCriteria.ConstructPageMultiAds("yes"));
            // Each call adds a fresh cache-buster, which is why these parameters are re-added
            // right before every transmission.
            searchParams.AddCriterion(QualifiedAdSearchCriteria.ConstructCacheBuster());
            searchParams.AddCriterion(QualifiedAdSearchCriteria.ConstructOrgSystem("GALILEO"));
            searchParams.AddCriterion(QualifiedAdSearchCriteria.ConstructBillable("yes"));
            return searchParams;
        }

        /// <summary>
        /// Returns the adcriteria list promo adsearchparameter that defines PromoDate, PromoDay, and Promomonth
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns>List of promoadsearchcriteria</returns>
        public static IList<AdSearchCriterion> GetPromoContext(DateTime dateTime)
        {
            var promoCriteria = new List<AdSearchCriterion>();
            promoCriteria.Add(QualifiedAdSearchCriteria.ConstructPromoDate(dateTime));
            promoCriteria.Add(QualifiedAdSearchCriteria.ConstructPromoMonth(dateTime));
            promoCriteria.Add(QualifiedAdSearchCriteria.ConstructPromoDay(dateTime));
            return promoCriteria;
        }
        
        /// <summary>
        /// Updates the local ad context to contain agent and promotional information, pulling it from
        /// SmartPoint user preferences and the current system time.
        /// </summary>
        /// <param name="profile"></param>
        public static List<AdSearchCriterion> PopulateContextDefaults(HostUserSettings profile)
        {
            var contextDefaults = GetAgentContext(profile);

            contextDefaults.Add(QualifiedAdSearchCriteria.ConstructRequestType(RequestTypeValue.Search));

            // Screens at least 1024 pixels wide get style "AG2", narrower ones "AG1". AdFormats
            // applies the same threshold for the Teaser format.
            if (SystemParameters.PrimaryScreenWidth >= 1024)
            {
                contextDefaults.Add(QualifiedAdSearchCriteria.ConstructParamsStyles("AG2"));
            }
            else
            {
                contextDefaults.Add(QualifiedAdSearchCriteria.ConstructParamsStyles("AG1"));
            }

            contextDefaults.Add(QualifiedAdSearchCriteria.ConstructAdSize("180x150"));
            contextDefaults.Add(QualifiedAdSearchCriteria.ConstructUserType("T")); // Default to Technology context for pnrAdController's being created
            // Promo values use local time, while the pre-transmission date and time criteria use
            // UTC.
            contextDefaults.AddRange(GetPromoContext(DateTime.Now));
            return contextDefaults;
        }

        private static void AddPointOfSaleBranchInfo(IList<AdSearchCriterion> results, HostUserSettings branch)
        {
            // Without a profile no point-of-sale criteria are added, but callers still get the
            // user type.
            if (branch == null)
                return;

            if (branch.CurrentPcc != null)
            {
                // A PCC shorter than four characters gets a single leading zero, so "AB1" becomes
                // "0AB1". A two-character PCC becomes only three characters long.
                string tempPcc = (branch.CurrentPcc.Length < 4) ? "0" + branch.CurrentPcc : branch.CurrentPcc;
                ConditionallyAddToResultsList(results, tempPcc, QualifiedAdSearchCriteria.ConstructPosPcc);
            }
            if (branch.CurrentAgencyInformation != null)
            {
                string agencyAccountNumber = branch.CurrentAgencyInformation.AgencyAccountNumber;
                ConditionallyAddToResultsList(results, agencyAccountNumber, QualifiedAdSearchCriteria.ConstructPosIata);
            }
            // The GTID is read from the current terminal control, not from the profile passed in.
            // A missing GTID adds nothing.
            string gtid = CoreHelper.Instance.GetGtidInformation(UIHelper.Instance.CurrentTEControl)?.Gtid ?? "";
            if (!string.IsNullOrEmpty(gtid))
            {
                ConditionallyAddToResultsList(results, gtid, QualifiedAdSearchCriteria.ConstructPosLnIata);
            }
            // City, state and country are added only when the agency has an Address, even though
            // the city lookup uses the City property.
            if (branch.CurrentAgencyInformation != null)
            {
                if (branch.CurrentAgencyInformation.Address != null)
                {
                    // The first location matching the agency's city name wins. If there is no
                    // match, or the match has an empty code, the profile's LocalCity is used
                    // instead.
                    IataLocation location = (IataLocation.Search(branch.CurrentAgencyInformation.City, false)).FirstOrDefault();
                    string cityCode = "";

                    if (location != null)
                    {
                        cityCode = location.CityCode;
                    }
                    
                    if (string.IsNullOrEmpty(cityCode))
                    {
                        IataLocation localCity = branch.LocalCity;
                        if (localCity != null)
                        {
                            cityCode = localCity.CityCode;
                        }
                    }

                    // An empty city code is still added, because ConditionallyAddToResultsList
                    // filters out null but not "".
                    ConditionallyAddToResultsList(results, cityCode, QualifiedAdSearchCriteria.ConstructPosCity);
                    string state = branch.CurrentAgencyInformation.State;
                    ConditionallyAddToResultsList(
                        results, state, QualifiedAdSearchCriteria.ConstructPosStateProv);
                    string country = branch.CurrentAgencyInformation.IsoCountryCode;
                    ConditionallyAddToResultsList(
                        results, country, QualifiedAdSearchCriteria.ConstructPosCountry);
                }
            }
        }

        private static void ConditionallyAddToResultsList(IList<AdSearchCriterion> results, string criterionValue, Func<string, AdSearchCriterion> criterionDelegate)
        {
            // Any null argument skips the add without an error, as does a null result from the
            // delegate.
            if (results != null && criterionValue != null && criterionDelegate != null)
            {
                AdSearchCriterion result = criterionDelegate(criterionValue);
                if (result != null)
                {
                    results.Add(result);
                }
            }
        }

    }
}
