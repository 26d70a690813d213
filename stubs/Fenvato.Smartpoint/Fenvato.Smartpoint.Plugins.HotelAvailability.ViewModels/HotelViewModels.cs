// Stand-in for the host hotel availability plug-in's line view models and its rate rules screen.
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.Plugins.HotelAvailability.ViewModels
{
    public class HotelLineBaseViewModel : SimpleViewModelBase
    {
        public HotelProperty HotelProperty { get; protected set; }
        public int LineNumber { get; protected set; }
        public HotelSearch SearchParameters { get; protected set; }
    }

    public class HotelAvailabilityLineBaseViewModel : HotelLineBaseViewModel
    {
    }

    public class HotelIndexBaseViewModel : HotelLineBaseViewModel
    {
    }

    public class HotelRoomRatesLineBaseViewModel : HotelLineBaseViewModel
    {
    }

    public class HotelRateRulesScreenViewModel : SimpleViewModelBase
    {
        public HotelRateRulesScreenViewModel(HotelSearch searchParameters, HotelRoom room, PositionedFlowDocument previousScreen, int? insertAfter, HotelRules rules)
        {
            SearchParameters = searchParameters;
            Room = room;
            PreviousScreen = previousScreen;
            InsertAfter = insertAfter;
            HotelRules = rules;
        }

        public HotelSearch SearchParameters { get; }
        public HotelRoom Room { get; }
        public PositionedFlowDocument PreviousScreen { get; }
        public int? InsertAfter { get; }
        public HotelRules HotelRules { get; }
    }
}
