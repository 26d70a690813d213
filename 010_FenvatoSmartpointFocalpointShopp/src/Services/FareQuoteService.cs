/*
 * Turns fare quote data into display text. Flexibility codes are read from the content-broker
 * extra data attached to a quote's fares, and GetFlexibilityDescription maps them to resource
 * strings. Class of service values are mapped to resource strings in the same way. The methods
 * keep no state, so the single instance that Instance creates lazily can be shared by all callers.
 */
using System.Linq;
using System.Text;
using Fenvato.TravelData;
using ContentBrokerModels = Fenvato.TravelData.ContentBroker.Models;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services
{
    using Module = Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties;

    /// <summary>
    /// Fare services utilities
    /// </summary>
    public class FareQuoteService
    {
        /// <summary>
        /// Lock object that guards only the first creation of the shared instance.
        /// </summary>
        private static readonly object padlock = new object();
        /// <summary>
        /// Marked volatile so that a thread on the unlocked fast path in Instance sees a fully
        /// constructed object once the reference is no longer null.
        /// </summary>
        private static volatile FareQuoteService instance;

        /// <summary>
        /// Gets the single instance.
        /// </summary>      
        /// <returns>FareQuoteService instance</returns>
        public static FareQuoteService Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check, under
                // the lock, stops two threads that both saw null from each creating an instance.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new FareQuoteService();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets the flexibility description.
        /// </summary>
        /// <param name="flexibility">The flexibility.</param>
        /// <returns></returns>
        public string GetFlexibilityDescription(string flexibility)
        {
            var result = string.Empty;
            // Codes arrive as single-digit strings. Both "0" and "1" give the non-flexible text.
            // Any other value, including null or "7", matches no case and returns the empty
            // string.
            switch (flexibility)
            {
                case "0":
                    result = Module.NonLocalizableResources.FAREFAMILY_NON_FLEX;
                    break;
                case "1":
                    result = Module.NonLocalizableResources.FAREFAMILY_NON_FLEX;
                    break;
                case "2":
                    result = Module.NonLocalizableResources.FAREFAMILY_SEMI_FLEX;
                    break;
                case "3":
                    result = Module.NonLocalizableResources.FAREFAMILY_FULL_FLEX;
                    break;
                case "4":
                    result = Module.NonLocalizableResources.FAREFAMILY_BUSINESS;
                    break;
                case "5":
                    result = Module.NonLocalizableResources.FAREFAMILY_FIRST;
                    break;
                case "6":
                    result = Module.NonLocalizableResources.FAREFAMILY_MIXED;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Gets the flexibility from fare quote.
        /// </summary>
        /// <param name="airFareQuote">The air fare quote.</param>
        /// <returns></returns>
        public string GetFlexibilityFromFareQuote(AirfareQuote airFareQuote)
        {
            // Only the first fare is read. Its ExtraDataContainer must be the content-broker
            // ExtraDataContainer type, because an explicit cast of any other type throws
            // InvalidCastException. An empty Fares collection gives the empty string.
            return airFareQuote.Fares.Any() ? ((ContentBrokerModels.ExtraDataContainer)airFareQuote.Fares.First().ExtraDataContainer).Flexibility : string.Empty;
        }

        /// <summary>
        /// Gets the minimum flexibility from fare quote.
        /// </summary>
        /// <param name="airFareQuote">The air fare quote.</param>
        /// <returns></returns>
        public string GetMinFlexibilityFromFareQuote(AirfareQuote airFareQuote)
        {
            // Takes the smallest code across all fares using the default string comparer. For
            // single-digit codes this is the lowest digit: fares with "3", "2" and "5" give "2".
            // Every fare must meet the same cast requirement as in GetFlexibilityFromFareQuote.
            return airFareQuote.Fares.Any() ? airFareQuote.Fares.Min(f => ((ContentBrokerModels.ExtraDataContainer)f.ExtraDataContainer).Flexibility) : string.Empty;
        }

        /// <summary>
        /// Gets the original flexibility from fare quote.
        /// </summary>
        /// <param name="airFareQuote">The air fare quote.</param>
        /// <returns></returns>
        public string GetOriginalFlexibilityFromFareQuote(AirfareQuote airFareQuote)
        {
            // Works like GetFlexibilityFromFareQuote, reading the first fare, but returns
            // OriginalFlexibility instead of Flexibility.
            return airFareQuote.Fares.Any() ? ((ContentBrokerModels.ExtraDataContainer)airFareQuote.Fares.First().ExtraDataContainer).OriginalFlexibility : string.Empty;
        }

        /// <summary>
        /// Gets the class of service description.
        /// </summary>
        /// <param name="classOfService">The class of service.</param>
        /// <returns></returns>
        public string GetClassOfServiceDescription(ClassOfService? classOfService)
        {
            // A null class of service gives the empty string before the switch runs.
            if (!classOfService.HasValue)
            {
                return string.Empty;
            }

            // Business and First each have their own text. Every other enum value maps to the
            // second-class text.
            switch (classOfService)
            {
                case ClassOfService.Business:
                    return Module.NonLocalizableResources.FAREFAMILYFLEXYBUSINESS_SUF;
                case ClassOfService.First:
                    return Module.NonLocalizableResources.FAREFAMILY_FIRST;
                default:
                    return Module.NonLocalizableResources.FAREFAMILY_SECOND;
            }
        }

        /// <summary>
        /// Gets the encoding text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public string GetEncondingText(string text)
        {
            // Encodes the text with Encoding.Default and then decodes those bytes as UTF-8. ASCII
            // text passes through unchanged. Other characters come back as whatever their
            // default-encoding bytes mean in UTF-8.
            var utfBytes = Encoding.Default.GetBytes(text);
            return Encoding.UTF8.GetString(utfBytes);
        }
    }
}
