// Stand-in for the host's Galileo communication factory: further pages of a client file list, as the host
// system returns them (the pages the example or a test supplied, in order; then none).
using System.Collections.Generic;
using Fenvato.TravelData;

namespace Fenvato.TravelData.Factory
{
    public class GalileoFactory : SessionedCommunicationFactory
    {
        public Queue<List<string>> MoreClientFilePages { get; } = new Queue<List<string>>();

        public ClientFileListResponse ListMoreClientFiles() => new ClientFileListResponse
        {
            ClientFileNames = (MoreClientFilePages.Count > 0 ? MoreClientFilePages.Dequeue() : new List<string>()).AsReadOnly()
        };
    }
}
