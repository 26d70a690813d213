// Stand-in for the Hotel Retail library's message bus ends.
namespace Fenvato.Core.Plugin.Domain
{
    public enum MessageBusHost
    {
        Server,
        Client
    }
}
