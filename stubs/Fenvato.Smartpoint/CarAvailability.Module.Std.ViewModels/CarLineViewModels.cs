// Stand-in for the host's standard car lines: an offer's availability line, a vendor location's index line
// (whose vendor the agent picks to search that location again) and a similar-name line.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.CarAvailability.Models;
using Fenvato.Smartpoint.Plugins.CarAvailability.ViewModels;
using Fenvato.Smartpoint.Plugins.CarAvailability.Views;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace CarAvailability.Module.Std.ViewModels
{
    public class AvailabilityLineViewModel : SpanCarSegmentViewModel
    {
        public AvailabilityLineViewModel(CarAvailabilityLineModel model)
        {
            Model = model;
            Segment = model.Segment;
        }

        public CarAvailabilityLineModel Model { get; }
        public CarRentalSegment Segment { get; }
    }

    public class CarIndexLineViewModel : SpanCarIndexViewModel
    {
        public CarIndexLineViewModel(CarVendorLocation location, int lineNumber, CarAvailabilitySearch carSearch, int? insertAfter)
        {
            Location = location;
            LineNumber = lineNumber;
            CarSearch = carSearch;
            InsertAfter = insertAfter;
        }

        public CarVendorLocation Location { get; }
        public int LineNumber { get; }
        public CarAvailabilitySearch CarSearch { get; }
        public int? InsertAfter { get; }
        public string VendorCode => Location?.Vendor?.Code;
        public ICommand VendorCommand { get; set; }

        /// <summary>The host's availability of the search's specific locations.</summary>
        public Collection<CarAvailabilityResponse> RetrieveCarAvailability()
            => new Collection<CarAvailabilityResponse>(CarSearch.SpecificLocations.Select(l => new CarAvailabilityResponse { Location = l }).ToList());

        /// <summary>Shows the responses as a car index screen in the terminal.</summary>
        public void SetTerminalContentCarIndex(Collection<CarAvailabilityResponse> responses, CarAvailabilitySearch carSearch, int? insertAfter, PositionedFlowDocument flowDocument)
        {
            var screen = new CarIndexScreen();
            foreach (CarAvailabilityResponse response in responses)
            {
                screen.Inlines.Add(new Run(response.Location?.Vendor?.Code));
                screen.Inlines.Add(new LineBreak());
            }
            flowDocument.RichTextBox.Document.Blocks.Add(screen);
        }
    }

    public class SimilarNamesLineViewModel : SpanSimilarNameViewModel
    {
        public SimilarNamesLineViewModel(int lineNumber, Place place, CarAvailabilitySearch carSearch, int? insertAfter)
        {
            LineNumber = lineNumber;
            Place = place;
        }

        public int LineNumber { get; }
        public Place Place { get; }
    }
}
