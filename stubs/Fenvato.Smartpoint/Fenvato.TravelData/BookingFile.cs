// Stand-in for the host's booking file (PNR) model and its elements, holding what the example or a test put in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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

        public bool IsVendorLocatorDataExists => VendorLocators != null && VendorLocators.Any();

        public bool IsDividedBookingsExist { get; set; }

        public List<BookingFileRemark> Remarks { get; set; } = new List<BookingFileRemark>();

        public List<BookingFileRemark> InvoiceRemarks { get; set; } = new List<BookingFileRemark>();

        /// <summary>The booking's entries by line number, as the host displays them.</summary>
        public Dictionary<int, string> Entries { get; } = new Dictionary<int, string>();

        public List<ClientFileAssociation> ClientFileAssociations { get; } = new List<ClientFileAssociation>();

        public ReadOnlyCollection<AirFiledFareQuote> FiledFares { get; set; } = new ReadOnlyCollection<AirFiledFareQuote>(new List<AirFiledFareQuote>());

        public FormOfPayment FormOfPayment { get; set; }

        public bool IsPnrEmpty() => string.IsNullOrEmpty(RecordLocator) && Entries.Count == 0 && Segments.Count == 0 && Passengers.Count == 0;

        public List<Segment> Segments { get; set; } = new List<Segment>();

        public List<AirSegment> AirSegments => Segments.OfType<AirSegment>().ToList();

        public List<Person> Passengers { get; set; } = new List<Person>();

        public List<Person> PassengerList => Passengers;

        public Address CustomerAddress { get; set; }

        public Address DeliveryAddress { get; set; }

        public List<BookingFileEmail> EmailAddresses { get; set; } = new List<BookingFileEmail>();

        public ReadOnlyCollection<BookingFilePhone> PhoneNumbers { get; set; }

        public List<VendorLocator> VendorLocators { get; set; } = new List<VendorLocator>();

        public ReadOnlyCollection<BookingFileManualSsr> ManualSsrs { get; set; } = new List<BookingFileManualSsr>().AsReadOnly();

        public bool IsEmpty => IsPnrEmpty();
        public bool FareDataExistsInd { get; set; }
        public bool PnrbfTicketExists { get; set; }
        public string OwningAgencyPcc { get; set; }
        public string CreatorSignOn { get; set; }
        public TicketIssue TicketIssue { get; set; }
        public List<BookingFileRemark> ItineraryRemarks { get; set; } = new List<BookingFileRemark>();
        public ReadOnlyCollection<HotelSegment> HotelSegments => Segments.OfType<HotelSegment>().ToList().AsReadOnly();
        public ReadOnlyCollection<CarRentalSegment> CarRentalSegments => Segments.OfType<CarRentalSegment>().ToList().AsReadOnly();
        public string CurrentAgencyPcc { get; set; }

        /// <summary>Retrieved from a queue.</summary>
        public bool IsFromQueue { get; set; }

    }

    public class Person
    {
        public int PassengerNumber { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Prefix { get; set; }
        public int FirstNameNumber { get; set; }
        public int LastNameNumber { get; set; }
        public PassengerType PassengerType { get; set; }
        public string NameRemark { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public GenderType? Gender { get; set; }
        public string PassportNumber { get; set; }
        public string Nationality { get; set; }
        public DateTime? PassportExpiryDate { get; set; }
        public string PassportIssuingCountry { get; set; }
        public string SpecificPassengerTypeCode { get; set; }
        public int? Age { get; set; }
        public bool AddAccompanyingAdult { get; set; }
        public bool OnlyPriceThisPassengerTypeCode { get; set; }

        public object Clone() => MemberwiseClone();

        public Person()
        {
        }

        public Person(PassengerType passengerType)
        {
            PassengerType = passengerType;
        }

        public string FirstNameAndPrefix { get; set; }
        public int NumberOfPassengers { get; set; } = 1;

        public override string ToString() => $"{LastName}/{FirstName}";
    }

    public enum PassengerType
    {
        NA,
        ADT,
        CHD,
        INF,
        Undefined,
        None,
        Unknown,
        Adult,
        Child,
        Infant,
        AdultPassengerType,
        ChildPassengerType,
        InfantPassengerType,
        Other
    }

    public enum GenderType
    {
        U,
        M,
        F
    }

    public class Address
    {
        public string Name { get; set; }
        public string Street { get; set; }
        public string CityAndCountry { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string OptionalLine1 { get; set; }
        public string OptionalLine2 { get; set; }
    }

    public class BookingFileEmail
    {
        public int Number { get; set; }
        public string Address { get; set; }
        public bool IsToAddress { get; set; }
    }

    public class BookingFilePhone
    {
        public string TypeCode { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class VendorLocator
    {
        public Vendor Vendor { get; set; }

        public string RecordLocator { get; set; }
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

    public class TicketIssue
    {
        public bool TicketHaveBeenIssued { get; set; }
        public string Text { get; set; }
    }

    public class BookingFileManualSsr
    {
        public string Code { get; set; }
        public string Text { get; set; }
    }
}
