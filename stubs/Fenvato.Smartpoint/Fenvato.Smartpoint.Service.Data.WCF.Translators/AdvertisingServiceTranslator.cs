// Stand-in for the host's client of the remote ad service: it records each request and answers with the
// ads that the example or a test gave it (none otherwise).
using System.Collections.Generic;
using Fenvato.TravelData.Advertisement;

namespace Fenvato.Smartpoint.Service.Data.WCF.Translators
{
    public class AdvertisingServiceTranslator
    {
        public static List<AdInfo> Ads { get; } = new List<AdInfo>();

        public static List<AdServiceRequest> Requests { get; } = new List<AdServiceRequest>();

        public AdServiceResponse CallDataService(AdServiceRequest request, SecurityCredentials credentials)
        {
            lock (Requests)
            {
                Requests.Add(request);
                return new AdServiceResponse { Items = Ads.ToArray() };
            }
        }
    }
}
