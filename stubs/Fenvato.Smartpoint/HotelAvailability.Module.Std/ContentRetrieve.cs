// Stand-in for the host's standard hotel availability module: the search request, the searches (the host's;
// the screen holds their results) and the line factories of the hotel screens.
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Plugins.HotelAvailability.ViewModels;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;
using HotelAvailability.Module.Std.ViewModels;

namespace HotelAvailability.Module.Std
{
    public class ContentRetrieve
    {
        public HotelSearch Request { get; set; }

        public virtual void Search()
        {
        }

        public virtual void SearchHotelList()
        {
        }

        public virtual HotelAvailabilityLineBaseViewModel GetHotelLineSpan(HotelProperty hotelProperty, int lineNumber, string errorMessage, HotelSearch hotelSearch, int? insertAfter, SimpleViewModelBase parentViewModel)
            => new AvailabilityLineViewModel(hotelProperty, lineNumber, errorMessage, hotelSearch, insertAfter, parentViewModel);

        public virtual HotelIndexBaseViewModel GetIndexLineSpan(HotelProperty hotelProperty, int lineNumber, HotelSearch searchParameters, SimpleViewModelBase parentViewModel)
            => new HotelIndexLineViewModel(hotelProperty, lineNumber, searchParameters, parentViewModel);

        public virtual HotelRoomRatesLineBaseViewModel GetHotelRoomRateLineSpan(HotelRoom room, int lineNumber, HotelSearch hotelSearch, HotelProperty hotelProperty, int? insertAfter)
            => new HotelRoomRatesLineViewModel(lineNumber, room, hotelSearch, hotelProperty, insertAfter);
    }
}
