// Stand-in for the host's terminal control: a plain object naming the terminal window an entry came from
// and the reservation system it is connected to.
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Common
{
    public class TEControl
    {
        public Gds Gds { get; set; }

        public ISmartTerminalWindow SmartTerminalWindow { get; set; }
    }
}
