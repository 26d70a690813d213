// Stand-in for the host's air fare quote model.
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public class AirfareQuote
    {
        /// <summary>What the pricing could not do (no fare, no tax information…).</summary>
        public Collection<string> ErrorMessages { get; } = new Collection<string>();
    }
}
