// Stand-in for the host's fare quote screen view models: the quote's lines and entry, whether the rules
// link shows, and the quote's metadata.
using System.Collections.Generic;
using Fenvato.TravelData.Domain.Air;

namespace Fenvato.Smartpoint.Plugins.FareQuoteDisplay.ViewModel
{
    public class FareQuoteScreenViewModel
    {
        public bool VisibilityRules { get; set; }

        public FareQuoteMetadataHelper FareQuoteMetadataHelper { get; set; } = new FareQuoteMetadataHelper();
    }

    public class FareQuoteBrandedFareScreenViewModel
    {
        public FareQuoteBrandedFareScreenViewModel(List<string> terminalLines, string terminalCommand)
        {
            TerminalLines = terminalLines;
            TerminalCommand = terminalCommand;
        }

        public List<string> TerminalLines { get; }

        public string TerminalCommand { get; }

        public FareQuoteScreenViewModel FareQuoteScreenViewModel { get; set; } = new FareQuoteScreenViewModel();

        public FareQuoteMetadataHelper FareQuoteMetadataHelper { get; set; } = new FareQuoteMetadataHelper();
    }

    public class FareQuoteMetadataHelper
    {
        public FareQuoteMetadata FareQuoteMetadata { get; set; }
    }
}
