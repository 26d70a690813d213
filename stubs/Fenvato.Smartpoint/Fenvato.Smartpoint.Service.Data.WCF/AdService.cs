// Stand-in for the host's ad data service contracts (request, response, credentials).
using System.Collections.Generic;
using Fenvato.TravelData.Advertisement;

namespace Fenvato.Smartpoint.Service.Data.WCF
{
    public class AdServiceRequest
    {
        public List<object> Items { get; set; } = new List<object>();
    }

    public class AdServiceResponse
    {
        public AdInfo[] Items { get; set; }
    }

    public class SecurityCredentials
    {
    }
}
