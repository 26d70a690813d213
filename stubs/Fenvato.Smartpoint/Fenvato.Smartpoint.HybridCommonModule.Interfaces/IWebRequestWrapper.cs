// Stand-in for the host's hybrid (web) plug-in module: web requests to the hybrid services.
using System.Net;
using Fenvato.Smartpoint.HybridCommonModule.Enums;

namespace Fenvato.Smartpoint.HybridCommonModule.Interfaces
{
    public interface IWebRequestWrapper
    {
        WebRequest Create(string url, HttpMethods method);

        HttpWebResponse GetResponse(WebRequest request, string browserId);
    }
}
