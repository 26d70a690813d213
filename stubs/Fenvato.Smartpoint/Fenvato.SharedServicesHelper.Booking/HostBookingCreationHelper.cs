// Stand-in for the host's booking-creation helper: builds the name entry of a traveller and sends an address entry
// to the current terminal.
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;

namespace Fenvato.SharedServicesHelper.Booking
{
    public static class HostBookingCreationHelper
    {
        /// <summary>"N.LAST/FIRSTPREFIX", or "N.P{n}@…" to change traveller n where the booking already holds one.</summary>
        public static string ValidateAndBuildTravelerScript(Person traveler, BookingFile bookingFile, int travelerNumber)
        {
            if (string.IsNullOrEmpty(traveler.LastName))
            {
                return string.Empty;
            }
            string change = bookingFile.Passengers.Count >= travelerNumber ? "P" + travelerNumber + "@" : string.Empty;
            return "N." + change + traveler.LastName + "/" + traveler.FirstName + traveler.Prefix;
        }

        public static void AddAddress(Address address, BookingFile bookingFile)
        {
            string entry = string.Format(bookingFile.CustomerAddress == null ? "W.{0}*{1}*{2}*{3}*P/{4}" : "W.@{0}*{1}*{2}*{3}*P/{4}",
                address.Name, address.Street, address.CityAndCountry, address.OptionalLine1, address.PostalCode);
            UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.SendTerminalCommand(entry);
        }
    }
}
