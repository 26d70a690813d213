/*
 * Turns an entity into display text: an empty string for null, strings as they are, a filed fare's
 * number, a segment's description, and otherwise ToString.
 */
using System.Globalization;
using Fenvato.PnrBuilderLibrary;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers
{
    public class FormatterHelper
    {
        public static string GetDisplayFormat(object entity)
        {
            if (entity == null)
            {
                return string.Empty;
            }
            if (entity is string)
            {
                return (string)entity as string;
            }
            if (entity is AirFiledFareQuote)
            {
                var filedFare = entity as AirFiledFareQuote;
                if (filedFare != null)
                {
                    // The invariant culture keeps the number's text the same whatever the user's
                    // regional settings are.
                    return filedFare.Number.ToString(CultureInfo.InvariantCulture);
                }
            }

            if (entity is Segment)
            {
                return ((entity as Segment)).GetSegmentDescription();
            }

            // This fallback covers every type not matched above.
            return entity.ToString();
        }
    }
}
