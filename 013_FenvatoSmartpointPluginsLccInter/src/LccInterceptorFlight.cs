/*
 * Holds the fields parsed from one availability segment line. Most values are stored as the text
 * taken from the line, while ConnectingFromFlight links a connection to the segment before it.
 */
using System;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
  public class LccInterceptorFlight
  {
    public LccInterceptorFlight()
    {
      // Starts empty so a flight that was never filled in has no null class list.
      this.BookingClasses = new string[0];
    }

    public string LineNumber { get; set; }
    public string OriginCode { get; set; }
    public string DestinationCode { get; set; }
    public LccInterceptorFlight ConnectingFromFlight { get; set; }
    public DateTime DepartureDate { get; set; }
    public string DepartureTime { get; set; }
    public string ArrivalTime { get; set; }
    public string CodeShareIndicator { get; set; }
    public string CarrierCode { get; set; }
    public string FlightNumber { get; set; }
    public string[] BookingClasses { get; set; }
    public string MoreBookingClasses { get; set; }
    public string EquipmentCode { get; set; }
    public string EndingCodes { get; set; }
  }
}
