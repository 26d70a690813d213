// Stand-in for the host's built-in fare shopping plug-in: its event for each shopping response received.
using System;
using System.Collections.ObjectModel;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.FocalpointShopping
{
    public class FocalpointShoppingEventArgs : EventArgs
    {
        public Collection<LowCostFareResponse> Response { get; set; }
    }

    public class Plugin
    {
        public static event EventHandler<FocalpointShoppingEventArgs> FocalpointShoppingReceivedResponse;
    }
}
