// Stand-in for the host's code conversions: how an infant of a passenger type code travels.
namespace Fenvato.TravelData
{
    public enum InfantSeatingType
    {
        NotApplicable,
        OwnSeat,
        OnLap
    }

    public static class EnumHelper
    {
        /// <summary>INS: infant with a seat; INF: infant on lap; any other code is no infant.</summary>
        public static InfantSeatingType ConvertToInfantSeatingType(string passengerTypeCode)
        {
            switch (passengerTypeCode)
            {
                case "INS":
                    return InfantSeatingType.OwnSeat;
                case "INF":
                    return InfantSeatingType.OnLap;
                default:
                    return InfantSeatingType.NotApplicable;
            }
        }
    }
}
