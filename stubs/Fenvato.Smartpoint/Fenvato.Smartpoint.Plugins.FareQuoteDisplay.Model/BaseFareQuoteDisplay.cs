// Stand-in for the host's base of fare quote displays (a display for each kind of terminal).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.Plugins.FareQuoteDisplay.ViewModel;
using Fenvato.TravelData.Factory;

namespace Fenvato.Smartpoint.Plugins.FareQuoteDisplay.Model
{
    public abstract class BaseFareQuoteDisplay
    {
        public abstract void AddButtonsInBrandedFares(FareQuoteBrandedFareScreenViewModel viewModelBase);

        public abstract FareQuoteBrandedFareScreenViewModel GetFareQuoteBrandedFareScreenViewModel(List<string> terminalLines, string terminalCommand);

        public abstract ReadOnlyCollection<string> GetAllLinesFromResponse(SessionedCommunicationFactory factory, string terminalEntry);
    }
}
