using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Web;
using Fenvato.Smartpoint.HybridCommonModule.Models;
using Fenvato.TravelData.Search;
using Newtonsoft.Json;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models
{
    /// <summary>
    /// Settings
    /// </summary>
    public class NdcParameters : HybridCommonModel
    {
        /// <summary>
        /// Constructor
        ///
        /// </summary>
        public NdcParameters()
        {
        }

        /// <summary>
        /// Constructor
        ///
        /// </summary>
        /// <param name="url">The url. Plugin redirect path along with parameters encoded as querystrings</param>
        public NdcParameters(string url)
        {
            // Throws UriFormatException if url is not an absolute URI.
            Uri uri = new Uri(url);
            NameValueCollection queryCollection = HttpUtility.ParseQueryString(uri.Query);

            // Populate the local properties based on query string passed in path
            foreach (string p in queryCollection)
            {
                if (p != null)
                {
                    // Maps camelCase query keys to PascalCase properties, for example
                    // "closeWindow" becomes "CloseWindow". An empty key would throw here.
                    string propName = char.ToUpperInvariant(p[0]) + p.Substring(1); // only capitalize the first letter, as the property is in camelCase

                    PropertyInfo prop = this.GetType().GetProperty(propName, BindingFlags.Public | BindingFlags.Instance);
                    // SearchPanelCollection is excluded because it is built from search data, not
                    // from the query string.
                    if (prop != null && prop.CanWrite && prop.PropertyType != typeof(NdcSearchPanel))
                    {
                        if (prop.PropertyType == typeof(bool))
                        {
                            // Reads the value back under the capitalized name. Query lookup
                            // ignores case, so this still finds the original key. A value that is
                            // not "true" or "false" throws FormatException.
                            prop.SetValue(this, bool.Parse(queryCollection[propName]), null);
                        }
                        else
                        {
                            prop.SetValue(this, queryCollection[propName], null);
                        }
                    }
                }
            }

            // some plugins are requiring the 'Fullscreen' querystring value for dialogues
            IsFullScreenParamPresent = uri.Query.ToLower().Contains("fullscreen");
        }

        /// <summary>
        /// Get flag to close the NDC browser window
        /// </summary>
        public bool CloseNDCWindow
        {
            get
            {
                return CloseWindow;
            }
        }

        /// <summary>
        /// Gets or sets the search panel collection (origin and destination pairs with optional modifiers) that will be serialized in JSON format and passed to NDC search.
        /// </summary>
        public NdcSearchPanel SearchPanelCollection { get; set; }

        /// <summary>
        /// Clears the search panel info.
        /// </summary>
        public void ClearSearchPanelInfo()
        {
            SearchPanelCollection = new NdcSearchPanel();
        }

        /// <summary>
        /// Populates the search panel collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list">The list.</param>
        public void PopulateSearchPanelCollection<T>(List<T> list)
        {
            SearchPanelCollection = new NdcSearchPanel();
            Dictionary<string, OnD> ondDictionary = new Dictionary<string, OnD>();

            int i = 0;
            foreach (T item in list)
            {
                DateTime tempDate;
                if (typeof(T).GetProperty("DepartureDate") == null)
                {
                    // Items without DepartureDate must have StartDateTime. Otherwise GetProperty
                    // returns null and this throws.
                    tempDate = DateTime.Parse(typeof(T).GetProperty("StartDateTime").GetValue(item, null).ToString());
                }
                else
                {
                    tempDate = DateTime.Parse(typeof(T).GetProperty("DepartureDate").GetValue(item, null).ToString());
                }

                OnD ondValue = new OnD
                {
                    Fields = new Fields
                    {
                        From = item.GetType().GetProperty("Origin").GetValue(item, null).ToString(),
                        To = typeof(T).GetProperty("Destination").GetValue(item, null).ToString(),
                        Date = tempDate.ToString("ddMMM", System.Globalization.CultureInfo.InvariantCulture)
                    }
                };

                // Keys are the zero-based position as a string ("0", "1", ...), which keeps the
                // search legs in list order.
                ondDictionary.Add(i.ToString(), ondValue);
                i++;
            }

            SearchPanelCollection.OnDs = ondDictionary;

            // This runs after OnDs is set and only adds a carrier. The cast succeeds only when T
            // is AirAvailabilitySearch, so for other item types modifiers stays null.
            PopulateModifier(list);
        }

        /// <summary>
        /// Populates modifier data from search data, but only for AirAvailabilitySearch types;
        /// the carrier is taken from the specific airline of the first search, and
        /// SearchPanelCollection.modifiers is only created when such a carrier is present
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list">The list.</param>
        private void PopulateModifier<T>(List<T> list)
        {
            if (list == null || list.Count == 0) return;
            var airAvailabilitySearches = list as List<AirAvailabilitySearch>;
            if (airAvailabilitySearches == null || airAvailabilitySearches.Count == 0) return;
            AirAvailabilitySearch aaSearch = airAvailabilitySearches[0];
            if (aaSearch == null || aaSearch.SpecificAirline == null) return;
            string airlineCode = aaSearch.SpecificAirline.Code;
            if (string.IsNullOrEmpty(airlineCode)) return;
            if (SearchPanelCollection.modifiers == null)
            {
                SearchPanelCollection.modifiers = new Modifiers();
            }
            SearchPanelCollection.modifiers.Carrier = airlineCode;
        }

        /// <summary>
        /// Gets the search panel info.
        /// </summary>
        /// <returns></returns>
        public string GetSearchPanelInfo()
        {
            return JsonConvert.SerializeObject(SearchPanelCollection, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
        }

        /// <summary>
        /// Gets or sets the Token. This token would be used to retrieve the TA Session Token.
        /// </summary>
        public string Token { get; set; }

    }

    public class Fields
    {
        [JsonProperty("from")]
        public string From { get; set; }

        [JsonProperty("to")]
        public string To { get; set; }

        [JsonProperty("date")]
        public string Date { get; set; }
    }

    public class Modifiers
    {
        [JsonProperty("carrier")]
        public string Carrier { get; set; }
    }

    public class OnD
    {
        [JsonProperty("fields")]
        public Fields Fields { get; set; }
    }

    /// <summary>
    /// The JSON shape is {"OnDs":{"0":{"fields":{"from","to","date"}}},"modifiers":{"carrier"}}.
    /// </summary>
    public class NdcSearchPanel
    {
        [JsonProperty("OnDs")]
        public Dictionary<string, OnD> OnDs { get; set; }
        [JsonProperty("modifiers")]
        public Modifiers modifiers { get; set; }
    }

}
