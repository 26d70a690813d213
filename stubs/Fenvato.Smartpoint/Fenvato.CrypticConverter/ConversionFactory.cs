// Stand-in for the host's cryptic converter: a fare quote entry converted to the fare search of the booked
// air segments; a fare shop entry is not read here (no search).
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;
using Fenvato.TravelData.Search;
using FareQuoteDisplayPlugin = Fenvato.Smartpoint.Plugins.FareQuoteDisplay.Plugin;

namespace Fenvato.CrypticConverter
{
    public class ConversionFactory
    {
        protected ConversionFactory(string crypticLanguage)
        {
            CrypticLanguage = crypticLanguage;
        }

        public string CrypticLanguage { get; }

        public static ConversionFactory CreateFactory(string crypticLanguage) => new ConversionFactory(crypticLanguage);

        /// <summary>The search for the booking's air segments; null when the entry is no fare quote or nothing is booked.</summary>
        public LowCostFareSearch GetFareQuoteAirFareSearchCriteria(string entry, BookingFile bookingFile, out Collection<AirSegment> segments, Fenvato.TravelData.Factory.GalileoFactory factory, bool fromCalculator)
        {
            segments = new Collection<AirSegment>(bookingFile?.AirSegments ?? new System.Collections.Generic.List<AirSegment>());
            if (!FareQuoteDisplayPlugin.IsFareQuoteEntry(entry) || segments.Count == 0)
            {
                return null;
            }
            return new LowCostFareSearch { AirSegments = new Collection<AirSegment>(segments.ToList()), Passengers = new Collection<Person>(bookingFile.Passengers) };
        }

        /// <summary>The fare shopping search of a fare shop entry: the stand-in reads no entry, so there is none.</summary>
        public virtual LowCostFareSearch GetLowFareSearch(string command, BookingFile bookingFile, out Collection<AirSegment> airSegments)
        {
            airSegments = new Collection<AirSegment>();
            return null;
        }
    }

    /// <summary>The converter of the Galileo cryptic language.</summary>
    public class GalileoFactory : ConversionFactory
    {
        public GalileoFactory()
            : base("1G")
        {
        }
    }
}
