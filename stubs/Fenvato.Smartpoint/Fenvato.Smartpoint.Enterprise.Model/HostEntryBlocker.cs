// Stand-in for the host's entry-blocking rule model.
namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class HostEntryBlocker
    {
        public string Command { get; set; }
        public string Id { get; set; }
        public string Pattern { get; set; }
        public string Tenant { get; set; }
        public string ReplicationServiceId { get; set; }
        public string Message { get; set; }
    }
}
