// Stand-in for the host's fare search and fare filing responses.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fenvato.TravelData.Domain.Common;

namespace Fenvato.TravelData
{
    public class LowCostFareResponse
    {
        public string FactoryName { get; set; }
        public List<AirfareQuote> FareQuotes { get; set; } = new List<AirfareQuote>();
        public List<ResultMessage> ResponseMessages { get; set; } = new List<ResultMessage>();
        public List<HostToken> HostTokens { get; set; } = new List<HostToken>();

        public void AddHostToken(HostToken token) => HostTokens.Add(token);
    }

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
