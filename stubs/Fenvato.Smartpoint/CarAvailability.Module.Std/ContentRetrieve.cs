// Stand-in for the host's standard car availability module: the search request, the search (the host's;
// the screen holds its results) and the line factories of the car screens.
using CarAvailability.Module.Std.ViewModels;
using Fenvato.Smartpoint.Plugins.CarAvailability.Models;
using Fenvato.Smartpoint.Plugins.CarAvailability.ViewModels;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace CarAvailability.Module.Std
{
    public class ContentRetrieve
    {
        public CarAvailabilitySearch Request { get; set; }

        /// <summary>The name of the module that builds the lines.</summary>
        public string Factory { get; set; }

        public virtual void Search()
        {
        }

        public virtual SpanCarSegmentViewModel GetSpanAvailLine(CarAvailabilityLineModel model) => new AvailabilityLineViewModel(model) { Factory = Factory };

        public virtual SpanCarIndexViewModel GetSpanIndexLine(CarVendorLocation location, int lineNumber, CarAvailabilitySearch carSearch, int? insertAfter)
            => new CarIndexLineViewModel(location, lineNumber, carSearch, insertAfter) { Factory = Factory };

        public virtual SpanSimilarNameViewModel GetSpanIndexLine(int lineNumber, Place place, CarAvailabilitySearch carSearch, int? insertAfter)
            => new SimilarNamesLineViewModel(lineNumber, place, carSearch, insertAfter) { Factory = Factory };
    }
}
