// Stand-in for the host's standard hotel lines: a property's availability line, its index line and a room's rate line.
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Plugins.HotelAvailability.ViewModels;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace HotelAvailability.Module.Std.ViewModels
{
    public class AvailabilityLineViewModel : HotelAvailabilityLineBaseViewModel
    {
        public AvailabilityLineViewModel(HotelProperty hotelProperty, int lineNumber, string errorMessage, HotelSearch searchParameters, int? insertAfter, SimpleViewModelBase parentViewModel)
        {
            HotelProperty = hotelProperty;
            LineNumber = lineNumber;
            ErrorMessage = errorMessage;
            SearchParameters = searchParameters;
        }

        public string ErrorMessage { get; }
    }

    public class HotelIndexLineViewModel : HotelIndexBaseViewModel
    {
        public HotelIndexLineViewModel(HotelProperty hotelProperty, int lineNumber, HotelSearch searchParameters, SimpleViewModelBase parentViewModel)
        {
            HotelProperty = hotelProperty;
            LineNumber = lineNumber;
            SearchParameters = searchParameters;
        }
    }

    public class HotelRoomRatesLineViewModel : HotelRoomRatesLineBaseViewModel
    {
        public HotelRoomRatesLineViewModel(int lineNumber, HotelRoom room, HotelSearch searchParameters, HotelProperty hotelProperty, int? insertAfter)
        {
            LineNumber = lineNumber;
            Room = room;
            SearchParameters = searchParameters;
            HotelProperty = hotelProperty;
            InsertAfter = insertAfter;
        }

        public HotelRoom Room { get; }
        public int? InsertAfter { get; }

        public HotelRules GetHotelRules() => new HotelRules { Property = HotelProperty, Room = Room };
    }
}
