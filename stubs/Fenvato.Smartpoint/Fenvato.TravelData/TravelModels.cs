// Stand-in for the host's small travel models: carriers, vendors, class of service, car segments.
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Fenvato.TravelData
{
    public enum ClassOfService
    {
        Unknown,
        Economy,
        PremiumEconomy,
        Business,
        First
    }

    /// <summary>An airline: the vendor of air segments.</summary>
    public class Carrier : AirVendor
    {
    }

    public class CarRentalVendor : Vendor
    {
        public CarRentalVendor()
        {
        }

        public CarRentalVendor(string code) : base(code)
        {
        }
    }

    public class HotelChain
    {
        public string Code { get; set; }
    }

    public class CarRentalSegment : Segment
    {
        public CarRentalSegment()
        {
        }

        public CarRentalSegment(BookingFile bookingFile)
        {
            BookingFile = bookingFile;
        }

        public BookingFile BookingFile { get; }
        public IataLocation Location { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public new CarRentalVendor Vendor { get; set; }
        public IataLocation DropLocation { get; set; }
        public CarType CarType { get; set; }
        public Guid Id { get; set; }
        public string DataSource { get; set; }
        public string PickUpTime { get; set; }
        public string DropOffTime { get; set; }
        public ReadOnlyCollection<Keyword> OptionalData { get; set; }
        public ReadOnlyCollection<Keyword> Keywords { get; set; }
        public IataLocation ActualPickUpLocation { get; set; }
        public double ApproximateTotalAmount { get; set; }
        public double BaseRateAmount { get; set; }
        public bool AdditionalChargesApplies { get; set; }
        public string Address { get; set; }
        public string AddressConfirmation { get; set; }
        public Collection<BookingFileRemark> AssociateRemarks { get; set; }
        public CarAvailabilityStatus AvailabilityStatus { get; set; }
        public string BookingSource { get; set; }
        public AirVendor ArrivalAirVendor { get; set; }
        public int ArrivalFlightNumber { get; set; }
        public string CarTypeDescription { get; set; }
        public string ConfirmationNumber { get; set; }
        public string DriversLicenseNumber { get; set; }
        public double DropCharge { get; set; }
        public CarPickupLocation LocationCategory { get; set; }
        public int LocationNumber { get; set; }
        public string OffLocation { get; set; }
        public string PrePaymentInformation { get; set; }
        public string PromotionalCode { get; set; }
        public string RateCategoryDescription { get; set; }
        public string RateCode { get; set; }
        public string RateDescription { get; set; }
        public CarRentalRate RateGuaranteed { get; set; }
        public bool RateIsGuaranteed { get; set; }
        public CarRentalRate RateTotal { get; set; }
        public int SegmentNumberOfCars { get; set; }
        public string SegmentStatus { get; set; }
        public string ShuttleLocationCode { get; set; }
        public string TourNumber { get; set; }
        public string VendorTypeIndicator { get; set; }

        public override string ToString() => $"{Vendor?.Code} {Location?.Code} {CarType}";
    }

    public static class StringExtensions
    {
        /// <summary>Case-insensitive comparison that accepts null.</summary>
        public static bool IsEqual(this string value, string other) => string.Equals(value, other, StringComparison.OrdinalIgnoreCase);

        public static string ToStringWithLineBreaks(this IEnumerable<string> lines) => string.Join(Environment.NewLine, lines);
    }
}
