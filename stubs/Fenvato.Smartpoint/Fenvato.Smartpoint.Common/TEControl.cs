// Stand-in for the host's terminal control: a plain object naming the terminal window an entry came from.
namespace Fenvato.Smartpoint.Common
{
    public class TEControl
    {
        public HostConnection Connection { get; set; } = new HostConnection();
    }
}
