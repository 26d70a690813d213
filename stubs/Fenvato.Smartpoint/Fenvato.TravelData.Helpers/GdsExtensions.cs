// Stand-in for the host's reservation system helpers: the two-character code of each system.
namespace Fenvato.TravelData.Helpers
{
    public static class GdsExtensions
    {
        public static string ToCode(this Gds gds)
        {
            switch (gds)
            {
                case Gds.Galileo: return "1G";
                case Gds.Apollo: return "1V";
                case Gds.Worldspan: return "1P";
                case Gds.Sabre: return "1S";
                default: return "1A";
            }
        }
    }
}
