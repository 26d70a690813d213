/*
 * Fetches policy and risk highlighting rules for a low fare search from the policy gateway.
 * GetPolicyRules builds a one-leg itinerary from the search and adds the GDS of the current
 * terminal connection and the identifiers from the booking file. It then calls
 * PolicyGateway.GetAirPolicies with the configured provider code and traces whether ranking rules
 * and warning rules came back. Exceptions raised inside the request are traced, not rethrown, and
 * the method still returns a model.
 */
using System;
using System.Linq;
using Fenvato.PolicyGateway;
using Fenvato.PolicyGateway.Models;
using Fenvato.Smartpoint.Enterprise.Highlighting.Helpers;
using Fenvato.Smartpoint.Helpers;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;
using Fenvato.Smartpoint.Helpers.UI;
using TDCommon = Fenvato.TravelData.Domain.Common;
using HighlightingResources = Fenvato.Smartpoint.Enterprise.Highlighting.Properties;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties;
using Fenvato.PolicyGateway.Models.Highlighting;
using System.Collections.Generic;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services
{
    /// <summary>
    /// Policy gateway services utilities
    /// </summary>
    public class PolicyService
    {
        private static readonly object padlock = new object();
        private static volatile PolicyService instance;

        /// <summary>
        /// Gets the single instance.
        /// </summary>      
        /// <returns>PolicyService instance</returns>
        public static PolicyService Instance
        {
            get
            {
                // Once the instance exists, this check lets callers skip the lock entirely.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new PolicyService();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Get response model from policy gateway service
        /// </summary>
        /// <param name="request">Request parameters for a low fare search</param>
        /// <returns>PolicyResponseModel containing airPolicies and airRestrictions collections</returns>
        public PolicyResponseModel GetPolicyRules(LowCostFareSearch request)
        {
            // The start trace fills TRACING_HEADER with the agency name and the INFO_GET_POLICIES
            // text, which carries the module name.
            Tracing.LogInformation(
                string.Format(NonLocalizableResources.TRACING_HEADER, HighlightingResources.Settings.Default.AgencyName,
                string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_GET_POLICIES, NonLocalizableResources.MODULE)));

            // This empty model is what gets returned if anything throws before the gateway call
            // completes.
            PolicyResponseModel response = new PolicyResponseModel();
            try
            {
                // Only the first routing leg's origin and departure date are used, while the
                // destination comes from request.GetDestination(). An empty Routing makes First()
                // throw, and the catch turns that into a trace and the empty model.
                var itinerary = new RoutingModel()
                {
                    OriginCode = request.Routing.First().Origin.Code,
                    DestinationCode = request.GetDestination(),
                    DepartureDate = request.Routing.First().DepartureDate
                };

                // This can be null, in which case the business and personal identifiers below fall
                // back to empty strings.
                var bookingFileInfo = BookingFileHelper.Instance.GetClientFileFromBookingFile();

                // BookingDate is the local machine time at the moment of the call, and the GDS
                // code comes from the current terminal control's connection.
                var policyRequestData = new PolicyRequestModel()
                {
                    GdsCode = UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds,
                    Itinerary = new System.Collections.Generic.List<RoutingModel>() { itinerary },
                    BookingDate = DateTime.Now,
                    BARIdentifier = bookingFileInfo != null ? bookingFileInfo.BusinessTitle : string.Empty,
                    PARIdentifier = bookingFileInfo != null ? bookingFileInfo.PersonalTitle : string.Empty
                };

                // After this assignment the gateway's model is returned even if a later trace step
                // throws, because the catch does not reset response.
                response = PolicyGateway.PolicyGateway.Instance.GetAirPolicies(policyRequestData, HighlightingResources.Settings.Default.ProviderCode);

                // Ranking rules and warning rules sit in the same collection. They are told apart
                // with OfType, and each kind is traced separately.
                if (response.HighlightingRulesCollection.OfType<HighlightingRankingRuleModel>().Any())
                {
                    // The header is formatted first, with INFO_POLICIES_FOUND inserted as an
                    // argument. The combined text is then used as a format string itself, so its
                    // placeholders receive the origin and destination codes.
                    Tracing.LogInformation(
                       string.Format(
                       string.Format(NonLocalizableResources.TRACING_HEADER, HighlightingResources.Settings.Default.AgencyName,
                         Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_POLICIES_FOUND),
                         policyRequestData.Itinerary.First().OriginCode,
                         policyRequestData.Itinerary.First().DestinationCode));
                }
                else
                {
                    Tracing.LogInformation(
                       string.Format(NonLocalizableResources.TRACING_HEADER, HighlightingResources.Settings.Default.AgencyName,
                       Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_NO_POLICIES));
                }

                if (response.HighlightingRulesCollection.OfType<HighlightingWarningRuleModel>().Any())
                {
                    // Here the order is reversed: the risk text is filled with origin and
                    // destination first, then wrapped in the header.
                    var risksMessage = string.Format(
                            Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_RISKS_FOUND,
                            policyRequestData.Itinerary.First().OriginCode,
                            policyRequestData.Itinerary.First().DestinationCode);

                    Tracing.LogInformation(
                       string.Format(NonLocalizableResources.TRACING_HEADER, HighlightingResources.Settings.Default.AgencyName,
                       risksMessage));
                }
                else
                {
                    Tracing.LogInformation(
                       string.Format(NonLocalizableResources.TRACING_HEADER, HighlightingResources.Settings.Default.AgencyName,
                       Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_NO_RISKS));
                }
                
            }
            catch (Exception ex)
            {
                string failureMessage = string.Format(
                    NonLocalizableResources.TRACING_HEADER, HighlightingResources.Settings.Default.AgencyName,
                    Fenvato.PolicyGateway.Properties.NonLocalizableResources.ERROR_GET_POLICIES_FAIL);

                // The exception is logged with the failure header and not rethrown, so the caller
                // cannot tell a failure from a result with no rules except through the trace.
                Tracing.LogError(ex, failureMessage);
            }

            // This is either the empty model created above or the gateway's result.
            return response;
        }
    }
}
