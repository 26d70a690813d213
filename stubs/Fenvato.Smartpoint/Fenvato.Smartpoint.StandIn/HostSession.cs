// Stand-in for the host's signed-on agent session: what the host knows of the agent and the agency. Empty
// until the host part (example or test) signs an agent on.
namespace Fenvato.Smartpoint.StandIn
{
    public static class HostSession
    {
        public static string AgentSignOn { get; set; }
        public static string Pcc { get; set; }
        public static string WorkflowId { get; set; }
        public static string Gtid { get; set; }
        public static string AgencyCountry { get; set; }
        public static string AgencyCity { get; set; }
        public static string AgencyState { get; set; }
        public static string WorkArea { get; set; }

        /// <summary>The host environment (dev, qa1, prod …) the desktop is connected to.</summary>
        public static string Environment { get; set; }

        /// <summary>Whether the terminal shows a priced itinerary or a fare shopping result.</summary>
        public static bool IsPricing { get; set; }
        public static bool IsFareShop { get; set; }

        internal static void Reset()
        {
            AgentSignOn = Pcc = WorkflowId = Gtid = AgencyCountry = AgencyCity = AgencyState = WorkArea = Environment = null;
            IsPricing = IsFareShop = false;
        }
    }
}
