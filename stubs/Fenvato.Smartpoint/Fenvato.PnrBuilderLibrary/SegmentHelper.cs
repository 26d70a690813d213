// Stand-in for the host's PNR builder segment helper: the segments of the current booking file by kind.
using System.Collections.Generic;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;

namespace Fenvato.PnrBuilderLibrary
{
    public static class SegmentHelper
    {
        public static IEnumerable<Segment> AirSegments => PnrAssistHost.BookingFileService.AirSegments;
        public static IEnumerable<Segment> HotelSegments => PnrAssistHost.BookingFileService.HotelSegments;
        public static IEnumerable<Segment> CarSegments => PnrAssistHost.BookingFileService.CarSegments;
        public static IEnumerable<Segment> TurSegments => PnrAssistHost.BookingFileService.TurSegments;
        public static IEnumerable<Segment> SurSegments => PnrAssistHost.BookingFileService.SurSegments;
    }
}
