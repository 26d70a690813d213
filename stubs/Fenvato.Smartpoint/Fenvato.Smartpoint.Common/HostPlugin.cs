// Stand-in for the host's plug-in base class and its plug-in contract.
namespace Fenvato.Smartpoint.Common
{
    public interface IPlugin
    {
        string Name { get; set; }
        string Version { get; set; }
    }

    public class HostPlugin : IPlugin
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public virtual void Execute()
        {
        }
    }
}
