// Stand-in for the host's booking assistant data of a segment: the rail supplier's station codes.
namespace Fenvato.Smartpoint.Enterprise.LocalModels
{
    public class SegmentAdditionalInfo
    {
        public string SegmentId { get; set; }
        public string OriginSupplierCode { get; set; }
        public string DestinationSupplierCode { get; set; }
    }
}
