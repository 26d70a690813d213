// Stand-in for the host's hotel segment and the details of car and air segments (rates, car type, coded data).
using System;
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public enum AirSegmentRequestStatus { Confirmed, Waitlisted, Requested }

    public enum CarRateType { Actual, Estimated }

    public enum DistanceUnit { Kilometers, Miles }

    public enum CarAvailabilityStatus { Available, OnRequest, Closed }

    public enum CarPickupLocation { Airport, City, OffAirport }

    public class HotelVendor : Vendor
    {
        public HotelVendor(string code) : base(code)
        {
        }
    }

    /// <summary>A car's type code (ACRISS), written as its code.</summary>
    public class CarType : Vendor
    {
        public CarType(string code) : base(code)
        {
        }

        public static implicit operator CarType(string code) => code == null ? null : new CarType(code);
    }

    public class Currency
    {
        public Currency(string code)
        {
            Code = code;
        }

        public string Code { get; set; }
    }

    /// <summary>A coded data item of a segment (code and its text).</summary>
    public class Keyword
    {
        internal Keyword()
        {
        }

        public string Code { get; internal set; }
        public string Description { get; internal set; }
    }

    public class CarRentalRate
    {
        public CarRateType RateType { get; set; }
        public Currency Currency { get; set; }
        public int IncludedMileagePerDay { get; set; }
        public double UnitRateAmount { get; set; }
        public double ExtraMileageRate { get; set; }
        public DistanceUnit IncludedMileagePerDayUnit { get; set; }
    }

    public class HotelSegment : Segment
    {
        public Guid Id { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string DataSource { get; set; }
        public string PickUpTime { get; set; }
        public string DropOffTime { get; set; }
        public ReadOnlyCollection<Keyword> OptionalData { get; set; }
        public Collection<BookingFileRemark> AssociateRemarks { get; set; }
        public string CancellationPolicy { get; set; }
        public string ConfirmationNumber { get; set; }
        public string MultiLevelRateCode { get; set; }
        public int NumberOfNights { get; set; }
        public int NumberOfPersons { get; set; }
        public int NumberOfRooms { get; set; }
        public IataLocation PropertyLocation { get; set; }
        public string PropertyName { get; set; }
        public string PropertyNumber { get; set; }
        public double RateAmount { get; set; }
        public string RateAmountCurrency { get; set; }
        public int RateAmountDecimalPlaces { get; set; }
        public string RateCode { get; set; }
        public bool RateIsEnteredByAgent { get; set; }
        public bool RateIsGuaranteed { get; set; }
        public string ServiceCode { get; set; }
        public string StatusCode { get; set; }
        public new HotelVendor Vendor { get; set; }
    }
}
