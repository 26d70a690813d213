// Stand-in for the host's shared-services cache: the manual SSRs sent in this session, kept beside the booking file's.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.TravelData;

namespace Fenvato.SharedServicesHelper.Cache
{
    public static class ServiceCacheHelper
    {
        public static BookingFile CachedBookingFile { get; } = new BookingFile();

        public static bool CheckForDuplicateManualSsrInCache(BookingFileManualSsr ssr) =>
            CachedBookingFile.ManualSsrs.Any(cached => cached.Code == ssr.Code && cached.Text == ssr.Text);

        public static void SyncManualSsrToCache(List<BookingFileManualSsr> ssrs) =>
            CachedBookingFile.ManualSsrs = SyncCacheSSRsWithBookingFileSSRs(CachedBookingFile.ManualSsrs, new ReadOnlyCollection<BookingFileManualSsr>(ssrs));

        /// <summary>The booking file's SSRs followed by the cached ones it does not hold yet.</summary>
        public static ReadOnlyCollection<BookingFileManualSsr> SyncCacheSSRsWithBookingFileSSRs(ReadOnlyCollection<BookingFileManualSsr> bookingFileSsrs, ReadOnlyCollection<BookingFileManualSsr> cachedSsrs) =>
            bookingFileSsrs.Concat(cachedSsrs.Where(c => !bookingFileSsrs.Any(b => b.Code == c.Code && b.Text == c.Text))).ToList().AsReadOnly();
    }
}
