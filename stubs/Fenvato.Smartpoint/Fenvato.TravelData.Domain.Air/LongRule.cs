// Stand-in for the host's fare rule text of one category.
namespace Fenvato.TravelData.Domain.Air
{
    public class LongRule
    {
        public int Category { get; set; }
        public string Value { get; set; }
    }
}
