// Stand-in for the host's direct-connect (ACH) validation helper: the carriers the host books by direct connect
// (as the example or a test set them) and the match of a traveller's name in an SSR text.
using System;
using System.Collections.Generic;

namespace Fenvato.SharedServicesHelper.ValidationHelper
{
    public static class ACHValidationHelper
    {
        public static HashSet<string> DirectConnectCarriers { get; } = new HashSet<string>();

        public static bool IsDirectConnectCarrier(string carrierCode) => DirectConnectCarriers.Contains(carrierCode);

        /// <summary>True when the SSR text holds the traveller's LAST/FIRST name, spaces ignored.</summary>
        public static bool MatchTravelerNameInSsr(string ssrText, string name) =>
            ssrText.Replace(" ", string.Empty).IndexOf(name.Replace(" ", string.Empty), StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
