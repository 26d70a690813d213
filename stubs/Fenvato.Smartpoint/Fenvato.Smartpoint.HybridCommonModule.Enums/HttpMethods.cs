// Stand-in for the host's hybrid (web) plug-in module: the HTTP methods of its web requests.
namespace Fenvato.Smartpoint.HybridCommonModule.Enums
{
    public enum HttpMethods
    {
        Get,
        Post,
    }
}
