// Stand-in for the host's hybrid (web) plug-in module: plain web requests; a failed request gives no response.
using System.Net;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.HybridCommonModule.Enums;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;

namespace Fenvato.Smartpoint.HybridCommonModule.Implementations
{
    public class WebRequestWrapper : IWebRequestWrapper
    {
        public WebRequest Create(string url, HttpMethods method)
        {
            WebRequest request = WebRequest.Create(url);
            request.Method = method.ToString().ToUpperInvariant();
            return request;
        }

        public HttpWebResponse GetResponse(WebRequest request, string browserId)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException error)
            {
                Tracing.LogError(error, $"{browserId}: request to {request.RequestUri} failed");
                return null;
            }
        }
    }
}
