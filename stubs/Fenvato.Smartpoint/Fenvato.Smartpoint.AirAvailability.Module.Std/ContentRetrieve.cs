// Stand-in for the host's standard air availability module: the search request, the availability search
// (the host's; the screen holds its results) and the line factory of the availability screen.
using Fenvato.Smartpoint.AirAvailability.Module.Std.ViewModels;
using Fenvato.Smartpoint.Plugins.AirAvailability.Models;
using Fenvato.Smartpoint.Plugins.AirAvailability.ViewModels;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.AirAvailability.Module.Std
{
    public class ContentRetrieve
    {
        public AirAvailabilitySearch Request { get; set; }

        /// <summary>The name of the module that builds the lines.</summary>
        public string Factory { get; set; }

        public virtual void Search()
        {
        }

        public virtual SpanAirSegmentViewModel GetSpanLine(AvailabilityScreenModel model, AvailabilityScreenViewModel viewModel) => new AvailabilityLineViewModel(model, viewModel);
    }
}
