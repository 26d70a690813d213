using System.Collections.Generic;
using System.Linq;
using Fenvato.TravelData;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Represents a sequence of flight segments, including segment numbers and airport codes.
    /// </summary>
    /// <remarks>AirLeg groups together related AirSegment objects, providing access to the sequence of flights
    /// and the origin and destination airports of the leg.</remarks>
    public class AirLeg
    {
        public AirLeg()
        {
            AirSegmentLegs = new List<AirSegment>();
        }

        public AirLeg(AirSegment segment)
        {
            AirSegmentLegs = new List<AirSegment> { segment };
        }

        /// <summary>
        /// Gets or sets the collection of air segments that make up the leg.
        /// </summary>
        public List<AirSegment> AirSegmentLegs { get; set; }

        /// <summary>
        /// Builds a new list on every read, in leg order, so changing it does not alter the leg.
        /// </summary>
        public List<int> SegmentsNumbers
        {
            get
            {
                var listOfSegNum = new List<int>();

                AirSegmentLegs.ForEach(a => listOfSegNum.Add(a.SegmentNumber));

                return listOfSegNum;
            }
        }

        public int SegmentCount => AirSegmentLegs.Count;

        /// <summary>
        /// An empty leg yields empty strings instead of throwing.
        /// </summary>
        public string Origin => SegmentCount > 0 ? AirSegmentLegs.First().Origin.Code : string.Empty;

        /// <summary>
        /// The destination is taken from the last segment, assuming the segments are in travel
        /// order.
        /// </summary>
        public string Destination => SegmentCount > 0 ? AirSegmentLegs.Last().Destination.Code : string.Empty;
    }
}
