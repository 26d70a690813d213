// Stand-in for the host's enterprise Apollo shopping helper: the pricing entries that file the fares of a
// booking file again, sent to the host terminal.
using System.Collections.Generic;
using System.Linq;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;

namespace Fenvato.Smartpoint.Enterprise.Helpers
{
    public class ApolloShoppingHelper
    {
        public static ApolloShoppingHelper Instance { get; } = new ApolloShoppingHelper();

        /// <summary>Files the hand-entered fare of the given number again, for its segments.</summary>
        public void FileManualFare(GalileoFactory factory, BookingFile bookingFile, Dictionary<AirFiledFareQuote, List<AirSegment>> manualFares, int filedFareNumber, ref string error)
        {
            AirFiledFareQuote fare = manualFares.Keys.FirstOrDefault(f => f.Number == filedFareNumber);
            if (fare != null)
            {
                error = string.Join(" ", factory.SendTerminalCommand("T:$B/S" + string.Join("+", manualFares[fare].Select(s => s.SegmentNumber))).Where(line => line.Contains("ERR")));
            }
        }

        /// <summary>Files the fare of the given filed fare number again, for its segments.</summary>
        public void FileNonConflictedFare(BookingFile bookingFile, GalileoFactory factory, string key, string filedFareNumber) =>
            factory.SendTerminalCommand("T:$B/S" + string.Join("+", bookingFile.FiledFares.Where(f => f.Number.ToString() == filedFareNumber).SelectMany(f => f.SegmentNumbers)));
    }
}
