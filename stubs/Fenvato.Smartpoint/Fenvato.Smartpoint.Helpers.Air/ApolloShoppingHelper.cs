// Stand-in for the host's Apollo shopping helper: the fare filings of a booking file and the pricing entries
// that cancel them, sent to the host terminal.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;

namespace Fenvato.Smartpoint.Helpers.Air
{
    public class ApolloShoppingHelper
    {
        public static ApolloShoppingHelper Instance { get; } = new ApolloShoppingHelper();

        /// <summary>The filed fares that cover segments of the itinerary.</summary>
        public List<int> GetFiledFaresInConflict(BookingFile bookingFile, List<AirSegment> itinerary)
        {
            var numbers = itinerary.Select(s => s.SegmentNumber).ToList();
            return (bookingFile?.FiledFares ?? new List<AirFiledFareQuote>().AsReadOnly()).Where(f => f.SegmentNumbers.Any(numbers.Contains)).Select(f => f.Number).ToList();
        }

        /// <summary>
        /// The pricings to redo after a sell: the new one (key <paramref name="newIndicator"/>), each filed fare in
        /// conflict (key <paramref name="manualIndicator"/>|number) and each other filed fare (key and value: its number).
        /// </summary>
        public NameValueCollection GetOriginalPriceEntries(BookingFile bookingFile, GalileoFactory factory, List<int> inConflict, string newIndicator, string manualIndicator)
        {
            var entries = new NameValueCollection { { newIndicator, string.Empty } };
            foreach (AirFiledFareQuote fare in bookingFile.FiledFares)
            {
                if (inConflict.Contains(fare.Number))
                {
                    entries.Add(manualIndicator + "|" + fare.Number, fare.Number.ToString());
                }
                else
                {
                    entries.Add(fare.Number.ToString(), fare.Number.ToString());
                }
            }
            return entries;
        }

        /// <summary>The filed fares entered by hand (no plating carrier) and their segments.</summary>
        public Dictionary<AirFiledFareQuote, List<AirSegment>> GetManualFares(BookingFile bookingFile, GalileoFactory factory) =>
            bookingFile.FiledFares.Where(f => f.PlatingCarrier == null)
                .ToDictionary(f => f, f => bookingFile.AirSegments.Where(s => f.SegmentNumbers.Contains(s.SegmentNumber)).ToList());

        public bool CancelPricingRecords(GalileoFactory factory, List<int> numbers, out string error) => Send(factory, "XT" + string.Join("+", numbers), out error);

        public bool CancelFiledFares(GalileoFactory factory, List<int> numbers, out string error) => Send(factory, "XT" + string.Join("+", numbers), out error);

        private static bool Send(GalileoFactory factory, string entry, out string error)
        {
            var reply = factory.SendTerminalCommand(entry);
            error = reply.FirstOrDefault(line => line.Contains("ERR")) ?? string.Empty;
            return error.Length == 0;
        }
    }
}
