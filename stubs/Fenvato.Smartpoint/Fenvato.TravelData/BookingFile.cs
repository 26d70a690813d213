// Stand-in for the host's booking file (PNR) model: what the host read from the GDS, filled by the example or a test.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public enum PassengerType { Unknown, Adult, Child, Infant, Other }

    public enum LocationType { Airport, City }

    public enum AirSegmentRequestStatus { Confirmed, Waitlisted, Requested }

    public enum CarRateType { Actual, Estimated }

    public enum DistanceUnit { Kilometers, Miles }

    public enum CarAvailabilityStatus { Available, OnRequest, Closed }

    public enum CarPickupLocation { Airport, City, OffAirport }

    public class IataLocation
    {
        public IataLocation()
        {
        }

        public IataLocation(string code, LocationType type)
        {
            Code = code;
            CityCode = type == LocationType.City ? code : null;
            Type = type;
        }

        public string Code { get; set; }
        public LocationType Type { get; set; }
        public string Name { get; set; }
        public string CityCode { get; set; }
        public string CityName { get; set; }
        public string CountryCode { get; set; }

        public override string ToString() => Code;
    }

    public class Vendor
    {
        public Vendor()
        {
        }

        public Vendor(string code)
        {
            Code = code;
        }

        public string Code { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }

        public override string ToString() => Code;
    }

    public class AirVendor : Vendor
    {
        public AirVendor(string code) : base(code) { }
    }

    public class CarRentalVendor : Vendor
    {
        public CarRentalVendor(string code) : base(code) { }
    }

    public class HotelVendor : Vendor
    {
        public HotelVendor(string code) : base(code) { }
    }

    public class CarType : Vendor
    {
        public CarType(string code) : base(code) { }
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

    public class Person
    {
        public Person()
        {
        }

        public Person(PassengerType passengerType)
        {
            PassengerType = passengerType;
        }

        public int PassengerNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FirstNameAndPrefix { get; set; }
        public string NameRemark { get; set; }
        public int FirstNameNumber { get; set; }
        public int LastNameNumber { get; set; }
        public int NumberOfPassengers { get; set; } = 1;
        public PassengerType PassengerType { get; set; }
        public string SpecificPassengerTypeCode { get; set; }

        public override string ToString() => $"{LastName}/{FirstNameAndPrefix ?? FirstName}";
    }

    public class Segment
    {
        public Guid Id { get; set; }
        public int SegmentNumber { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string DataSource { get; set; }
        public string PickUpTime { get; set; }
        public string DropOffTime { get; set; }
        public ReadOnlyCollection<Keyword> OptionalData { get; set; }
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

    public class CarRentalSegment : Segment
    {
        public CarRentalSegment(BookingFile bookingFile)
        {
            BookingFile = bookingFile;
        }

        public BookingFile BookingFile { get; }
        public IataLocation ActualPickUpLocation { get; set; }
        public IataLocation DropLocation { get; set; }
        public IataLocation Location { get; set; }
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
        public CarType CarType { get; set; }
        public string CarTypeDescription { get; set; }
        public string ConfirmationNumber { get; set; }
        public string DriversLicenseNumber { get; set; }
        public double DropCharge { get; set; }
        public ReadOnlyCollection<Keyword> Keywords { get; set; }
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
        public CarRentalVendor Vendor { get; set; }
        public string VendorTypeIndicator { get; set; }
    }

    public class HotelSegment : Segment
    {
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
        public HotelVendor Vendor { get; set; }
    }

    public class BookingFileRemark
    {
        public BookingFileRemark()
        {
        }

        public BookingFileRemark(string category, string text)
        {
            Category = category;
            Text = text;
        }

        public int Number { get; set; }
        public string Category { get; set; }
        public string Text { get; set; }
    }

    public class EmailAddress
    {
        public string Address { get; set; }
    }

    public class BookingFilePhone
    {
        public string PhoneNumber { get; set; }
    }

    public class TicketIssue
    {
        public bool TicketHaveBeenIssued { get; set; }
        public string Text { get; set; }
    }

    public class AirFiledFare
    {
        public double BaseAmount { get; set; }
        public string BaseAmountCurrency { get; set; }
        public double EquivalentAmount { get; set; }
        public string EquivalentAmountCurrency { get; set; }
        public double TotalAmount { get; set; }
        public string TotalAmountCurrency { get; set; }
        public double TaxAmount { get; set; }
        public DateTime TrueLastDateToTicket { get; set; }
        public string FareConstruction { get; set; }
        public PassengerType PassengerType { get; set; }
        public string SpecificPassengerTypeCode { get; set; }
        public ReadOnlyCollection<Person> Passengers { get; set; } = new ReadOnlyCollection<Person>(new List<Person>());
    }

    public class AirFiledFareQuote
    {
        public int Number { get; set; }
        public Vendor PlatingCarrier { get; set; }
        public double? CommissionPercentage { get; set; }
        public string EndorsementLine1 { get; set; }
        public string EndorsementLine2 { get; set; }
        public string EndorsementLine3 { get; set; }
        public bool FareIsInvalid { get; set; }
        public ReadOnlyCollection<AirFiledFare> Fares { get; set; } = new ReadOnlyCollection<AirFiledFare>(new List<AirFiledFare>());
    }

    public class BookingFile
    {
        private static ReadOnlyCollection<T> None<T>() => new ReadOnlyCollection<T>(new List<T>());

        public string RecordLocator { get; set; }
        public bool IsEmpty { get; set; }
        public bool BookingFileContainsNoData { get; set; }
        public bool FareDataExistsInd { get; set; }
        public bool PnrbfTicketExists { get; set; }
        public string OwningAgencyPcc { get; set; }
        public string CreatorSignOn { get; set; }
        public string FormOfPayment { get; set; }
        public TicketIssue TicketIssue { get; set; }
        public ReadOnlyCollection<Person> Passengers { get; set; } = None<Person>();
        public ReadOnlyCollection<AirSegment> AirSegments { get; set; } = None<AirSegment>();
        public ReadOnlyCollection<HotelSegment> HotelSegments { get; set; } = None<HotelSegment>();
        public ReadOnlyCollection<CarRentalSegment> CarRentalSegments { get; set; } = None<CarRentalSegment>();
        public ReadOnlyCollection<Segment> Segments { get; set; } = None<Segment>();
        public ReadOnlyCollection<AirFiledFareQuote> FiledFares { get; set; } = None<AirFiledFareQuote>();
        public ReadOnlyCollection<BookingFileRemark> Remarks { get; set; } = None<BookingFileRemark>();
        public ReadOnlyCollection<BookingFileRemark> InvoiceRemarks { get; set; } = None<BookingFileRemark>();
        public ReadOnlyCollection<BookingFileRemark> ItineraryRemarks { get; set; } = None<BookingFileRemark>();
        public ReadOnlyCollection<BookingFilePhone> PhoneNumbers { get; set; } = None<BookingFilePhone>();
        public ReadOnlyCollection<EmailAddress> EmailAddresses { get; set; } = None<EmailAddress>();
        public ReadOnlyCollection<string> ManualSsrs { get; set; } = None<string>();
    }
}
