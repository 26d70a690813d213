// Stand-in for the host's signed-on agent session (beside the connection's PCC and agency settings). Empty
// until the host part (example or test) signs an agent on; the agent's answer to the message boxes that follow.
using System.Windows;

namespace Fenvato.Smartpoint.StandIn
{
    public static class HostSession
    {
        public static string AgentSignOn { get; set; }
        public static string WorkflowId { get; set; }
        public static string Gtid { get; set; }
        public static string WorkArea { get; set; }

        /// <summary>The host environment (dev, qa1, prod …) the desktop is connected to.</summary>
        public static string Environment { get; set; }

        /// <summary>Whether the terminal shows a priced itinerary or a fare shopping result.</summary>
        public static bool IsPricing { get; set; }
        public static bool IsFareShop { get; set; }

        /// <summary>The agent's answer to the message boxes that follow (none until the agent gives one).</summary>
        public static MessageBoxResult MessageBoxAnswer { get; set; }

        internal static void Reset()
        {
            AgentSignOn = WorkflowId = Gtid = WorkArea = Environment = null;
            IsPricing = IsFareShop = false;
            MessageBoxAnswer = MessageBoxResult.None;
        }
    }
}
