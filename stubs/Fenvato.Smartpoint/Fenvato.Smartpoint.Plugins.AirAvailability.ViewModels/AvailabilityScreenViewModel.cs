// Stand-in for the host air availability plug-in's screen and line view models.
using System.Collections.ObjectModel;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.Plugins.AirAvailability.ViewModels
{
    public class AvailabilityScreenViewModel : SimpleViewModelBase
    {
        public AirAvailabilitySearch SearchParameters { get; set; }
        public string NeutralOrCarrierSpecifierBoundText { get; set; }
        public bool VisibleNeutralOrCarrierSpecifier { get; set; }
        public ObservableCollection<SpanAirSegmentViewModel> SponsoredAvailLines { get; } = new ObservableCollection<SpanAirSegmentViewModel>();
    }

    public class SpanAirSegmentViewModel : SimpleViewModelBase
    {
        public AirSegment Segment { get; set; }
        public SpanAirSegmentViewModel ConnectingFromLine { get; set; }
        public SpanAirSegmentViewModel ConnectingToLine { get; set; }

        public virtual Collection<SpanAirSegmentViewModel> GetLineGroup() => new Collection<SpanAirSegmentViewModel> { this };
    }
}
