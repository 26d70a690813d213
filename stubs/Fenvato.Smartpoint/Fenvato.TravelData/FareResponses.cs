// Stand-in for the host's fare filing response.
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public class BookingFileResponse
    {
        public bool Successful { get; set; }
        public bool FareFilingSucceeded { get; set; }
        public BookingFile BookingFile { get; set; }
        public Collection<string> InformationMessages { get; set; } = new Collection<string>();
        public Collection<string> ErrorMessages { get; set; } = new Collection<string>();
        public Collection<FareFilingCauseOfError> FareFilingErrors { get; set; } = new Collection<FareFilingCauseOfError>();
    }

    public enum FareFilingCauseOfError
    {
        Unknown,
        NoFareForPassengerType,
        SegmentsNotFound
    }
}
