// Stand-in for the Focalpoint Shopping plug-in's view models: a segment of an option line, the booking response
// screen and the more-flights screen.
using System.Windows.Documents;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Helpers;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels
{
    public class ShoppingSegmentViewModel : ViewModelBase
    {
        public ShoppingSegmentViewModel(ShoppingSegmentHelper segmentHelper)
        {
            Segment = segmentHelper.Segment;
        }

        public AirSegment Segment { get; set; }

        public string FareBasis { get; set; }

        public bool ShowEquipment { get; set; }

        public string PropertiesInformation { get; set; }

        public string InstantPurchaseIdentifier { get; set; }

        public bool EquipmentTypeCodeVisible { get; set; }

        public string Aircraft => Segment.EquipmentType?.Name ?? string.Empty;

        public string EndTime => Segment.EndDateTime.ToString("HHmm");

        public string FlyingTime => Segment.Duration.ToString(@"hh\:mm");

        public string Vendor => Segment.Carrier?.Name;

        public string OperatingCarrier => Segment.OperatedBy?.Code ?? Segment.OperatingFlightName;

        public bool ShowVendor { get; set; }

        public bool ShowOperatingCarrier { get; set; }

        public bool ShowOrigin { get; set; }

        public bool ShowDestination { get; set; }

        public bool ShowFlight { get; set; }
    }

    public class BookResponseScreenViewModel : ViewModelBase
    {
        private object storeFareSpan;

        private object sellSpan;

        public Span SellSpan
        {
            get { return (Span)sellSpan; }
            set { sellSpan = value; }
        }

        public Span StoreFareSpan
        {
            get { return (Span)storeFareSpan; }
            set { storeFareSpan = value; }
        }
    }

    public class MoreFlightsScreenViewModel : ViewModelBase
    {
        public MoreFlightsScreenViewModel(FlightShopOption shopOption, bool isUnbookedRequest, PositionedFlowDocument richTextArea, bool isSameDayFlights, bool twoFSInTEControl)
        {
            ShopOption = shopOption;
        }

        public FlightShopOption ShopOption { get; }
    }
}
