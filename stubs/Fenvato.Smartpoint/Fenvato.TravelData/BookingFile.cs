// Stand-in for the host's booking file (the current PNR): its entries, segments, passengers, fares and payment.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public enum ClientFileType
    {
        BarEntry,
        PAR
    }

    public class ClientFileAssociation
    {
        public ClientFileType FileType { get; set; }
        public string BusinessTitle { get; set; }
        public string AgencyTitle { get; set; }
    }

    public class BookingFile
    {
        public string RecordLocator { get; set; }

        /// <summary>The booking's entries by line number, as the host displays them.</summary>
        public Dictionary<int, string> Entries { get; } = new Dictionary<int, string>();
        public List<Segment> Segments { get; } = new List<Segment>();
        public List<Person> Passengers { get; } = new List<Person>();
        public List<ClientFileAssociation> ClientFileAssociations { get; } = new List<ClientFileAssociation>();
        public ReadOnlyCollection<AirFiledFareQuote> FiledFares { get; set; } = new ReadOnlyCollection<AirFiledFareQuote>(new List<AirFiledFareQuote>());
        public FormOfPayment FormOfPayment { get; set; }

        public bool IsPnrEmpty() => string.IsNullOrEmpty(RecordLocator) && Entries.Count == 0 && Segments.Count == 0 && Passengers.Count == 0;
    }

    public class Person
    {
        public int PassengerNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public override string ToString() => $"{LastName}/{FirstName}";
    }
}
