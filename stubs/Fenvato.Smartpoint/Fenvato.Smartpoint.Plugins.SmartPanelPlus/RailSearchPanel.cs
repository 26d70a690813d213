// Stand-in for the host's SmartPanel Plus rail search panel (a plug-in of the host): the agent's rail search
// sends the rail entry to the host, and the panel keeps the search's details for the shopping modules.
using System.Collections.Generic;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData.ContentBroker.Models;

namespace Fenvato.Smartpoint.Plugins.SmartPanelPlus
{
    public class RailSearchPanel : HostPlugin
    {
        public OperationModel LastSearchDetails { get; private set; }

        /// <summary>The agent's rail search from the panel.</summary>
        public void Search(string railEntry, OperationModel details)
        {
            LastSearchDetails = details;
            CommandHelper.Instance.RailSearchCommand = railEntry;
            StandInHost.Enter(railEntry);
        }

        [PluginInvokedMethod(Command = "SMARTPANELPLUS_RAIL_GETLASTSEARCHDETAILS")]
        public Dictionary<string, object> GetLastSearchDetails(IPlugin sender, Dictionary<string, object> parameters) =>
            new Dictionary<string, object> { { "SEARCHDETAILS", LastSearchDetails } };
    }
}
