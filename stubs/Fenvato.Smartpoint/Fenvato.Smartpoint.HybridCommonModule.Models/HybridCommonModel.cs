// Stand-in for the host's hybrid (web) plug-in module: the parameters a hybrid plug-in opens its web page with.
namespace Fenvato.Smartpoint.HybridCommonModule.Models
{
    public class HybridCommonModel
    {
        public string Pcc { get; set; }
        public string Gds { get; set; }
        public string SpVersion { get; set; }
        public string SearchSource { get; set; }
        public string WorkflowId { get; set; }
        public bool FullScreen { get; set; }
        public string RouteOption { get; set; }
        public string Gtid { get; set; }
        public string Pnr { get; set; }
        public string DesktopSessionId { get; set; }
        public string AgencyCountry { get; set; }
        public string AgencyCity { get; set; }
        public string AgencyState { get; set; }
        public string AgentSignOn { get; set; }
        public string CurrentWorkArea { get; set; }
        public string PluginVersion { get; set; }
        public string CompanionPath { get; set; }
        public string app { get; set; }
        public bool CloseWindow { get; set; }
        public bool IsFullScreenParamPresent { get; set; }
    }
}
