/*
 * Wraps one air fare component and exposes its origin and destination codes, its fare basis and a
 * lazily built list of fare rule text lines for display. The RulesText getter calls GetRulesText,
 * which has three sources. Rules already stored on the component are reformatted by
 * ConvertRulesString. Otherwise the rules are fetched from the host connection's communication
 * factory or, when enabled, from the shared services factory. Shared-service results are flattened
 * into message lines, category headings from GetCategoryTitle and text chunks of up to 64
 * characters from SplitOn. Fetched lists start with the CoreHelper SOM marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint.CommonLibrary.Properties;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Properties;
using Fenvato.SmartPoint.SharedServices;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Models.Rail;
using Fenvato.TravelData.Domain.Air;
using Fenvato.TravelData.Domain.Common;
using Fenvato.TravelData.Factory;
using Fenvato.TravelData.Request;
using Fenvato.TravelData.Response;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models
{
    public class RulesModel
    {
        /// <summary>
        /// Source of every code, fare basis and rule this model exposes; set once in the
        /// constructor.
        /// </summary>
        private AirfareComponent fareComponent;

        /// <summary>
        /// Cached result of GetRulesText; null until RulesText is first read.
        /// </summary>
        private List<string> rulesText;

        public RulesModel(int index, AirfareComponent fareComponent)
        {
            this.Index = index;
            this.fareComponent = fareComponent;
            // A null, empty or whitespace-only fare basis such as "  " is replaced by the resource
            // text. A null fareComponent throws here when FareBasis is read.
            this.FareBasis = !string.IsNullOrWhiteSpace(fareComponent.FareBasis) ? fareComponent.FareBasis : Properties.NonLocalizableResources.RULES_BASIS_TEXT;
        }

        /// <summary>
        /// Position given by the creator; nothing in this class reads it.
        /// </summary>
        public int Index { get; set; }

        public string OriginCode
        {
            get
            {
                if (this.fareComponent == null)
                {
                    return string.Empty;
                }

                // Supplier-info locations yield their supplier code rather than the plain code.
                return this.GetIataLocationCode(this.fareComponent.StartLocation);
            }
        }

        public string DestinationCode
        {
            get
            {
                if (this.fareComponent == null)
                {
                    return string.Empty;
                }

                return this.GetIataLocationCode(this.fareComponent.EndLocation);
            }
        }

        public string FareBasis { get; set; }

        public List<string> RulesText
        {
            get
            {
                // An empty list counts as not loaded, so a source that returns no lines is queried
                // again on every read.
                if (this.rulesText == null || !this.rulesText.Any())
                {
                    this.rulesText = this.GetRulesText();
                }

                return this.rulesText;
            }
        }

        /// <summary>
        /// Checks the runtime type: an IATALocationWithSupplierInfo returns SupplierCode, and any
        /// other location returns Code. A null location fails the type test and then throws at
        /// Code.
        /// </summary>
        private string GetIataLocationCode(IataLocation iataLocation)
        {
            if (iataLocation is IATALocationWithSupplierInfo)
            {
                return ((IATALocationWithSupplierInfo)iataLocation).SupplierCode;
            }

            return iataLocation.Code;
        }

        private List<string> GetRulesText()
        {
            List<string> rulesText = new List<string>();

            // Rules stored on the component take precedence and need no fetch. Nulls are dropped
            // before Distinct, which removes exact duplicate strings and keeps the first
            // occurrence in order. Each remaining line is then reformatted.
            if (this.fareComponent.FareRules != null && this.fareComponent.FareRules.Any())
            {
                rulesText = this.fareComponent.FareRules.Where(line => line != null).Distinct().Select(line => this.ConvertRulesString(line)).ToList();
            }
            else
            {
                // The shared services path needs both settings switched on; either one off falls
                // back to the host connection.
                bool useDomainService = Settings.Default.UseSharedServices && Settings.Default.UseSharedServicesForFareShop;

                TEControl currentTEControl = UIHelper.Instance.CurrentTEControl;

                // The host connection is used when there is no fare info, no rule key, or shared
                // services are disabled.
                if (this.fareComponent.FareInfo == null || this.fareComponent.FareInfo.FareRuleKey == null || !useDomainService)
                {
                    rulesText = new List<string>(currentTEControl.Connection.CommunicationFactory.GetFareRules(this.fareComponent));
                    // The marker goes at index 0, ahead of the fetched lines.
                    rulesText.Insert(0, CoreHelper.Instance.SOM);
                }
                else if (this.fareComponent.FareInfo.FareRuleKey != null)
                {
                    try
                    {
                        // The connection's factory is cast to the concrete CommunicationFactory;
                        // if the cast fails, the exception is caught below like any other failure.
                        SharedServicesFactory factory = new SharedServicesFactory((CommunicationFactory)currentTEControl.Connection.CommunicationFactory, currentTEControl.Connection.HostUserSettings.GetAgencyRelatedTokenInfoParameters());

                        AirFareRulesRequest request = new AirFareRulesRequest(this.fareComponent.FareInfo.FareRuleKey);

                        AirFareRulesResponse response = factory.GetFareRules(request);

                        if (response != null)
                        {
                            if (response.ResponseMessages.Any())
                            {
                                // Each message becomes one line of the form "Type Code Value",
                                // with the type written through ToString.
                                rulesText.AddRange(response.ResponseMessages.Select(rule => $"{rule.Type.ToString()} {rule.Code} {rule.Value}"));
                            }

                            if (response.FareRules.Any())
                            {
                                // Only the first fare rule entry's long rules are read; any
                                // further entries are ignored.
                                foreach (LongRule rule in response.FareRules[0].LongRules)
                                {
                                    string categoryTitle = this.GetCategoryTitle(rule.Category);
                                    // Categories with no title get no heading, and their text
                                    // follows straight after the previous rule's text.
                                    if (categoryTitle != string.Empty)
                                    {
                                        rulesText.Add(categoryTitle);
                                    }

                                    // Long rule text is wrapped into pieces of at most 64
                                    // characters, breaking at non-word characters.
                                    rulesText.AddRange(this.SplitOn(rule.Value, 64));
                                }
                            }

                            // The marker is inserted only when a response arrived. A null response
                            // leaves the list empty, so the next RulesText read fetches again.
                            rulesText.Insert(0, CoreHelper.Instance.SOM);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and not rethrown. Lines added before the failure are
                        // returned without the leading marker.
                        Tracing.LogError(ex, $"ERROR Trying to get Fare Rules information: {ex.Message}");
                    }
                }
            }

            return rulesText;
        }

        /// <summary>
        /// Converts delimited string into a formatted string with new lines
        /// </summary>
        /// <param name="line">Delimited string</param>
        /// <returns>Formatted string</returns>
        private string ConvertRulesString(string line)
        {
            StringBuilder convertedLine = new StringBuilder();

            // Decoding happens before the split, so an encoded semicolon such as "&#59;" becomes a
            // segment separator.
            line = !string.IsNullOrEmpty(line) ? this.EscapeCharacters(line) : line;
            // A null line would throw here, but GetRulesText already removes nulls.
            string[] rule = line.Split(';');
            foreach (string str in rule)
            {
                // Trims the segment, turns "=" into ": " and uppercases it with the current
                // culture, so "Penalty=100" becomes "PENALTY: 100".
                convertedLine.Append(str.Trim().Replace("=", ": ").ToUpper());
                // A period is added only when the trimmed segment lacks one. An empty segment,
                // such as the one after a trailing ';', becomes a lone "." line: "A=1;" gives "A:
                // 1." and "." on separate lines.
                if (!str.Trim().EndsWith(@"."))
                {
                    convertedLine.Append(@".");
                }

                // Add a new line after each rule segment
                convertedLine.Append(Environment.NewLine);
            }

            return convertedLine.ToString();
        }

        /// <summary>
        /// Convert special characters to proper form for UI to display
        /// </summary>
        /// <param name="txt">String to be converted</param>
        /// <returns>String with converted Carriage Return line feed and other special characters</returns>
        private string EscapeCharacters(string txt)
        {
            return WebUtility.HtmlDecode(txt);
        }

        /// <summary>
        /// Maps a category number to its resource title. Numbers without a case, such as 20, 24, 30
        /// or anything above 35 except 90, return an empty string.
        /// </summary>
        private string GetCategoryTitle(int category)
        {
            string categoryTitle = string.Empty;

            switch (category)
            {
                case 0:
                    categoryTitle = NonLocalizableResources.RULE_0;
                    break;
                case 1:
                    categoryTitle = NonLocalizableResources.RULE_1;
                    break;
                case 2:
                    categoryTitle = NonLocalizableResources.RULE_2;
                    break;
                case 3:
                    categoryTitle = NonLocalizableResources.RULE_3;
                    break;
                case 4:
                    categoryTitle = NonLocalizableResources.RULE_4;
                    break;
                case 5:
                    categoryTitle = NonLocalizableResources.RULE_5;
                    break;
                case 6:
                    categoryTitle = NonLocalizableResources.RULE_6;
                    break;
                case 7:
                    categoryTitle = NonLocalizableResources.RULE_7;
                    break;
                case 8:
                    categoryTitle = NonLocalizableResources.RULE_8;
                    break;
                case 9:
                    categoryTitle = NonLocalizableResources.RULE_9;
                    break;
                case 10:
                    categoryTitle = NonLocalizableResources.RULE_10;
                    break;
                case 11:
                    categoryTitle = NonLocalizableResources.RULE_11;
                    break;
                case 12:
                    categoryTitle = NonLocalizableResources.RULE_12;
                    break;
                case 13:
                    categoryTitle = NonLocalizableResources.RULE_13;
                    break;
                case 14:
                    categoryTitle = NonLocalizableResources.RULE_14;
                    break;
                case 15:
                    categoryTitle = NonLocalizableResources.RULE_15;
                    break;
                case 16:
                    categoryTitle = NonLocalizableResources.RULE_16;
                    break;
                case 17:
                    categoryTitle = NonLocalizableResources.RULE_17;
                    break;
                case 18:
                    categoryTitle = NonLocalizableResources.RULE_18;
                    break;
                case 19:
                    categoryTitle = NonLocalizableResources.RULE_19;
                    break;
                case 21:
                    categoryTitle = NonLocalizableResources.RULE_21;
                    break;
                case 22:
                    categoryTitle = NonLocalizableResources.RULE_22;
                    break;
                case 23:
                    categoryTitle = NonLocalizableResources.RULE_23;
                    break;
                case 25:
                    categoryTitle = NonLocalizableResources.RULE_25;
                    break;
                case 26:
                    categoryTitle = NonLocalizableResources.RULE_26;
                    break;
                case 27:
                    categoryTitle = NonLocalizableResources.RULE_27;
                    break;
                case 28:
                    categoryTitle = NonLocalizableResources.RULE_28;
                    break;
                case 29:
                    categoryTitle = NonLocalizableResources.RULE_29;
                    break;
                case 31:
                    categoryTitle = NonLocalizableResources.RULE_31;
                    break;
                case 32:
                    categoryTitle = NonLocalizableResources.RULE_32;
                    break;
                case 33:
                    categoryTitle = NonLocalizableResources.RULE_33;
                    break;
                case 34:
                    categoryTitle = NonLocalizableResources.RULE_34;
                    break;
                case 35:
                    categoryTitle = NonLocalizableResources.RULE_35;
                    break;
                case 90:
                    categoryTitle = NonLocalizableResources.RULE_90;
                    break;
            }

            // Found titles are prefixed with the number, so category 16 becomes "16. " followed by
            // the title. Blank titles are returned unprefixed, which the caller treats as no
            // heading.
            return string.IsNullOrWhiteSpace(categoryTitle) ? categoryTitle : $"{category}. {categoryTitle}";
        }

        private List<string> SplitOn(string textToSplit, int maxCharacters)
        {
            List<string> items = new List<string>();
            if (!string.IsNullOrEmpty(textToSplit))
            {
                // With a limit of 64 the pattern is "(?<Line>.{1,64})(?:\W|$)". It greedily takes
                // up to 64 characters, then backtracks until the next character is a non-word
                // character or the end of a line. That break character is consumed and not kept.
                // With a limit of 5, "AAA BBB" gives "AAA" and "BBB".
                string pattern = string.Format(@"(?<{0}>.{{1,{1}}})(?:\W|$)", "Line", maxCharacters);
                // Multiline lets $ match before each newline, and '.' never matches a newline, so
                // every input line is wrapped on its own. ExplicitCapture keeps only the named
                // group.
                MatchCollection matches = Regex.Matches(textToSplit, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);
                if (matches != null && matches.Count > 0)
                {
                    foreach (Match match in matches)
                        items.Add(match.Groups["Line"].Value);
                }
            }

            return items;
        }
    }
}
