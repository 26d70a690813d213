// Stand-in for the host's booking file model: what the booking viewer shows of the current booking.
using System.Collections.Generic;
using System.Linq;

namespace Fenvato.TravelData
{
    public class BookingFile
    {
        public string RecordLocator { get; set; }

        public bool BookingFileContainsNoData { get; set; }

        public bool HasBeenEndTransacted { get; set; }

        /// <summary>The lines of the booking's header (banners shown above the itinerary).</summary>
        public List<string> HeaderLines { get; set; }

        public List<Segment> Segments { get; set; } = new List<Segment>();

        public IEnumerable<AirSegment> AirSegments => Segments.OfType<AirSegment>();

        public List<VendorLocator> VendorLocators { get; set; } = new List<VendorLocator>();

        public bool IsVendorLocatorDataExists => VendorLocators != null && VendorLocators.Any();

        public bool IsDividedBookingsExist { get; set; }

        public List<Remark> Remarks { get; set; } = new List<Remark>();

        public List<Remark> InvoiceRemarks { get; set; } = new List<Remark>();
    }

    public class VendorLocator
    {
        public Vendor Vendor { get; set; }

        public string RecordLocator { get; set; }
    }

    public class Remark
    {
        public int Number { get; set; }

        public string Text { get; set; }
    }
}
