// Stand-in for the host's Galileo booking file reader: a PNRBFRetrieve reply to a booking file (locator, names, air segments).
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Fenvato.TravelData.Factory.Galileo
{
    internal static class BookingFileRetrievalHelper
    {
        private static BookingFile ParseBookingFileResponse(XmlNode reply, bool withFiledFares)
        {
            XElement root = XElement.Parse(reply.OuterXml);
            string Value(XElement e, string name) => e.Element(name)?.Value?.Trim();
            int Number(XElement e, string name) => int.TryParse(Value(e, name), out int n) ? n : 0;
            return new BookingFile
            {
                RecordLocator = root.Descendants("RecLoc").FirstOrDefault()?.Value,
                OwningAgencyPcc = root.Descendants("OwningPCC").FirstOrDefault()?.Value,
                Passengers = root.Descendants("FNameInfo").Select(p => new Person
                {
                    PassengerNumber = Number(p, "PsgrNum"),
                    LastNameNumber = Number(p, "LNameNum"),
                    LastName = Value(p, "LName"),
                    FirstName = Value(p, "FName"),
                    FirstNameAndPrefix = Value(p, "FName")
                }).ToList(),
                Segments = root.Descendants("AirSeg").Select(a => (Segment)new AirSegment
                {
                    SegmentNumber = Number(a, "SegNum"),
                    Carrier = new Carrier { Code = Value(a, "AirV") },
                    FlightNumber = Number(a, "FltNum"),
                    BookingClass = Value(a, "BIC"),
                    Origin = new IataLocation(Value(a, "StartAirp"), LocationType.Airport),
                    Destination = new IataLocation(Value(a, "EndAirp"), LocationType.Airport),
                    SegmentStatusCode = Value(a, "Status"),
                    NumberOfSeats = Number(a, "NumPsgrs")
                }).ToList()
            };
        }
    }
}
