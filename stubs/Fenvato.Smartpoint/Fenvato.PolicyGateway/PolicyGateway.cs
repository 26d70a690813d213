// Stand-in for the Policy Gateway, a remote service that answers a policy request with the travel-policy
// rules, risk warnings and messages that apply. Here it answers with the response that the example or a
// test gave it, filtered by nothing.
using Fenvato.PolicyGateway.Models;

namespace Fenvato.PolicyGateway
{
    public class PolicyGateway
    {
        public static PolicyGateway Instance { get; internal set; } = new PolicyGateway();

        /// <summary>What the gateway answers (an empty response when nothing was given).</summary>
        public PolicyResponseModel Response { get; set; }

        public PolicyResponseModel GetAirPolicies(PolicyRequestModel request, string providerCode) => Response ?? new PolicyResponseModel();

        public PolicyResponseModel GetHotelPolicies(PolicyRequestModel request, string providerCode) => Response ?? new PolicyResponseModel();

        public PolicyResponseModel GetCarPolicies(PolicyRequestModel request, string providerCode) => Response ?? new PolicyResponseModel();
    }
}
