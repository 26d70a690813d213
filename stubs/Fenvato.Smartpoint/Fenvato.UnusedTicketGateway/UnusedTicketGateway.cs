// Stand-in for the host's unused-tickets gateway (a remote service): it keeps the unused tickets it loaded.
using System.Collections.Generic;

namespace Fenvato.UnusedTicketGateway
{
    public class UnusedTicketGateway
    {
        public static UnusedTicketGateway Instance { get; internal set; } = new UnusedTicketGateway();

        public List<object> UnusedTickets { get; } = new List<object>();

        public void CleanUtt() => UnusedTickets.Clear();
    }
}
