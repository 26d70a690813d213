// Stand-in for the host's travel-code formats: passenger types as three-letter codes and fare filing errors as text.
using System.Text.RegularExpressions;

namespace Fenvato.TravelData
{
    public static class PassengerTypeExtensions
    {
        /// <summary>The three-letter code of a passenger type (ADT, CNN, INF).</summary>
        public static string ToSimpleFormat(this PassengerType type)
        {
            switch (type)
            {
                case PassengerType.CHD:
                case PassengerType.Child:
                case PassengerType.ChildPassengerType:
                    return "CNN";
                case PassengerType.INF:
                case PassengerType.Infant:
                case PassengerType.InfantPassengerType:
                    return "INF";
                default:
                    return "ADT";
            }
        }

        /// <summary>The code of a passenger type as a sell entry writes it.</summary>
        public static string ToSimplePassengerTypeFormat(this PassengerType type) => type.ToSimpleFormat();

        /// <summary>The specific code when there is one, otherwise the type's code.</summary>
        public static string ToCode(this PassengerType type, string specificPassengerTypeCode) =>
            string.IsNullOrEmpty(specificPassengerTypeCode) ? type.ToSimpleFormat() : specificPassengerTypeCode;

        /// <summary>The error's name as words in capitals (NoFareForPassengerType: NO FARE FOR PASSENGER TYPE).</summary>
        public static string ToDescription(this FareFilingCauseOfError error) =>
            Regex.Replace(error.ToString(), "(?<=[a-z])(?=[A-Z])", " ").ToUpperInvariant();
    }

    /// <summary>The host's translator of travel codes.</summary>
    public class TravelCodeTranslator
    {
        public bool IsChildOrInfantPassengerType(string passengerTypeCode) =>
            passengerTypeCode != null && (passengerTypeCode.StartsWith("C") || passengerTypeCode.StartsWith("I"));
    }

    /// <summary>The host's kinds of terminal connection, numbered as its GDS.</summary>
    public enum FenvatoConnectionType
    {
        Galileo = Gds.Galileo,
        Apollo = Gds.Apollo
    }
}
