// Stand-in for the host's booking-class group of an air availability line and the delegate that picks a
// group's classes.
using System.Collections.ObjectModel;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.AirAvailability.Module.Std.Helpers
{
    public static class DisplayFormat
    {
        public delegate Collection<AirBookingClass> ProcessBookingClassGroup(int groupMax, int groupNumber, ReadOnlyCollection<AirBookingClass> bookingClassAvailability);
    }

    public class BookingClassGroup
    {
        public BookingClassGroup(int groupMax, bool isJourneyTimeRequested, int numberCalculateBookingClassGroup,
            DisplayFormat.ProcessBookingClassGroup bookingClassGroup, ReadOnlyCollection<AirBookingClass> bookingClassAvailability)
        {
            MaximumNumberOfBookingClasses = groupMax;
            IsJourneyTimeRequested = isJourneyTimeRequested;
            LineNumber = numberCalculateBookingClassGroup;
            BookingClasses = bookingClassGroup(groupMax, numberCalculateBookingClassGroup, bookingClassAvailability);
        }

        public BookingClassGroup(int groupMax, bool isJourneyTimeRequested, int numberCalculateBookingClassGroup,
            DisplayFormat.ProcessBookingClassGroup bookingClassGroup, ReadOnlyCollection<AirBookingClass> bookingClassAvailability,
            bool carrierIsBrandable, bool isSponsoredFlight)
            : this(groupMax, isJourneyTimeRequested, numberCalculateBookingClassGroup, bookingClassGroup, bookingClassAvailability)
        {
            CarrierIsBrandable = carrierIsBrandable;
            IsSponsoredFlight = isSponsoredFlight;
        }

        public Collection<AirBookingClass> BookingClasses { get; }
        public int MaximumNumberOfBookingClasses { get; }
        public int LineNumber { get; }
        public bool IsJourneyTimeRequested { get; }
        public bool CarrierIsBrandable { get; }
        public bool IsSponsoredFlight { get; }
        public string LineIndent { get; set; } = string.Empty;
        public string NumberPadChars { get; set; } = string.Empty;
    }
}
