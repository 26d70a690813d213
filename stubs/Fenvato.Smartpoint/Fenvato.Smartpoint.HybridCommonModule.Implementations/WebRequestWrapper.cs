// Stand-in for the host's hybrid (web) plug-in module: plain web requests, a relative path taken from its API base
// address (this machine); a failed request gives no response.
using System;
using System.Net;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.HybridCommonModule.Enums;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;

namespace Fenvato.Smartpoint.HybridCommonModule.Implementations
{
    public class WebRequestWrapper : IWebRequestWrapper
    {
        /// <summary>The hybrid services' API base address, against which a relative path is resolved.</summary>
        public static Uri ApiBaseAddress { get; set; } = new Uri("http://127.0.0.1/");

        public WebRequest Create(string url, HttpMethods method)
        {
            WebRequest request = WebRequest.Create(new Uri(ApiBaseAddress, url));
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
