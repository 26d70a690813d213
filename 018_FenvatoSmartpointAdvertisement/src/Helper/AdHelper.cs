namespace Fenvato.Smartpoint.Advertisement.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using Fenvato.Smartpoint.Advertisement.Search;
    using Fenvato.Smartpoint.Advertisement.ViewModels;
    using Fenvato.Smartpoint.Common;
    using Fenvato.Smartpoint.Helpers.Core;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.Smartpoint.Advertisement.Properties;

    /// <summary>
    /// AdHelper Class for Advertisement Module
    /// </summary>
    internal static class AdHelper
    {
        /// <summary>
        /// Holds the current Host Primary Cryptic Language
        /// </summary>
        private static string _currentHost;

        /// <summary>
        /// Proccess the fields received and send the corresponding SS.
        /// </summary>
        /// <param name="additionalFields">The received Ad Booking Data.</param>
        /// <param name="activityName">The activity to be processed. e.g Air, Car, Hotel etc</param>
        public static void ProccessAdBookingData(AdditionalFieldsViewModel additionalFields, string activityName)
        {
            // The request builders read _currentHost, so it must be set before the switch.
            _currentHost = UIHelper.Instance.GetPrimaryCrypticLanguage(UIHelper.Instance.CurrentTEControl);
            string ssRequest = string.Empty;

            // Any other activity name leaves the request empty, and nothing is sent.
            switch (activityName)
            {
                case "Air":
                    ssRequest = ValidateAndProccessAirRequest(additionalFields);
                    break;
                case "Hotel":
                    ssRequest = ValidateAndProccessHotelRequest(additionalFields);
                    break;
                case "Car":
                    ssRequest = CreateCarAvailabilityCrypticRequest(additionalFields);
                    break;
            }

            // if this is not empty we can issue the SS request using CoreHelper
            if (!string.IsNullOrEmpty(ssRequest))
            {   
                // Send the final SS availabity to host.
                CoreHelper.Instance.SendHostCommand(ssRequest, UIHelper.Instance.CurrentTEControl, true);
            }
        }  
        
        /// <summary>
        /// Determines if the current PCC is Service Bureau.
        /// </summary>
        public static bool IsServiceBureau()
        {
            string currentPcc = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentPcc;

            // Matching is exact and case-sensitive. StringSplitOptions.None keeps empty entries,
            // so an empty PCC can match an empty list entry.
            if (Settings.Default.ServiceBureau.Split(new[] { Settings.Default.ListSeparator }, StringSplitOptions.None).ToList().Any(x => x == currentPcc))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the work Area (OP) Response.
        /// </summary>
        /// <param name="connection">the connection.</param>
        internal static List<string> GetWorkAreaResponse(Connection connection)
        {
            List<string> workAreeaResponse = new List<string>();

            if (connection != null)
            {
                try
                {
                    // If the user is not signed on, the exception is swallowed and an empty list
                    // is returned.
                    workAreeaResponse = connection.SendEntry("OP/W*").ToList();
                }
                catch (Fenvato.TravelData.DesktopUserNotSignedOnException)
                {
                }
            }

            return workAreeaResponse.ToList();
        }

        /// <summary>
        /// Gets the host code.
        /// </summary>
        /// <returns>Returns the host code.</returns>
        internal static string GetHostCode()
        {   
            // The GDS is compared by its enum name. Galileo gives "1G", and every other GDS gives
            // "1V".
            if (UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds.ToString() == Fenvato.TravelData.Gds.Galileo.ToString())
            {
                return "1G";
            }

            return "1V";
        }

        /// <summary>
        /// Validate and Proccess the Air Request.
        /// </summary>
        /// <param name="additionalFields">The Received Ad Booking Data.</param>
        private static string ValidateAndProccessAirRequest(AdditionalFieldsViewModel additionalFields)
        {
            // A valid direct sell sells the outbound leg and, for a round trip, then sells the
            // inbound leg as a second command. Invalid data falls back to an availability request.
            string ssRequest;

            // Check if the received fields are valid Direct Sell fields.
            if (IsValidDirectSell(additionalFields))
            {
                // Create Direct Cell Request
                ssRequest = CreateAirDirectSellCrypticRequest(additionalFields);

                // Checks if the direct cell is a return flight.
                if (IsInbound(additionalFields))
                {
                    // Create Direct Cell Inbound Request
                    ssRequest = CreateAirDirectSellCrypticRequest(additionalFields, true);
                }
            }
            else
            {
                // Create Availability Cryptic Request.
                ssRequest = CreateAirAvailabilityCrypticRequest(additionalFields);
            }

            // This flag is set for every air request, direct sells included.
            AdControllerFactory.GetController().IsLandingPageAvailability = true;
            return ssRequest;   
        }

        /// <summary>
        /// Creates the Direct Sell Request.
        /// </summary>
        /// <param name="additionalFields">The Received Ad Booking Data.</param>
        /// <param name="isInbound">inbound flag</param>
        private static string CreateAirDirectSellCrypticRequest(AdditionalFieldsViewModel additionalFields, bool isInbound = false)
        {
            // Example: carrier BA, flight 123, class Y, 10MAR, LON to PAR, party 2 gives
            // "0BA123Y10MARLONPARNN2". With isInbound set, the end date is used and origin and
            // destination are swapped: "0BA123Y17MARPARLONNN2".
            StringBuilder ssRequest = new StringBuilder();

            // 0 indicates it is a direct cell
            ssRequest.Append("0");

            if (!string.IsNullOrEmpty(additionalFields.Carrier))
            {
                ssRequest.Append(additionalFields.Carrier);
            }

            if (!string.IsNullOrEmpty(additionalFields.FlightNumber))
            {
                ssRequest.Append(additionalFields.FlightNumber);
            }

            if (!string.IsNullOrEmpty(additionalFields.ClassOfService))
            {
                ssRequest.Append(additionalFields.ClassOfService);
            }

            // The inbound leg also needs StartDate to be non-empty before EndDate is written.
            if (!string.IsNullOrEmpty(additionalFields.StartDate))
            {
                ssRequest.Append(!isInbound ? additionalFields.StartDate : additionalFields.EndDate);
            }

            if (!string.IsNullOrEmpty(additionalFields.Origin))
            {
                ssRequest.Append(!isInbound ? additionalFields.Origin : additionalFields.Destination);
            }

            if (!string.IsNullOrEmpty(additionalFields.Destination))
            {
                ssRequest.Append(!isInbound ? additionalFields.Destination : additionalFields.Origin);
            }

            // NumberInParty is appended even if it is empty, in which case "NN" ends the command.
            ssRequest.Append("NN" + additionalFields.NumberInParty);

            // Send the final SS cell to host.
            CoreHelper.Instance.SendHostCommand(ssRequest.ToString(), UIHelper.Instance.CurrentTEControl, true);
            // The command is sent here, so callers always get an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Create the availability in cryptic request.
        /// </summary>
        /// <param name="additionalFields">The Received Ad Booking Data.</param>
        /// <param name="isInbound">inbound flag</param>
        private static string CreateAirAvailabilityCrypticRequest(AdditionalFieldsViewModel additionalFields, bool isInbound = false)
        {
            // Outbound starts with "A", and the inbound part is appended to it with "++". Example
            // on 1G: "A10MARLONPAR/BA++17MARPARLON/BA". On 1V the carrier is written as "+BA".
            StringBuilder ssRequest = new StringBuilder();

            ssRequest.Append(!isInbound ? "A" : "++");

            if (!string.IsNullOrEmpty(additionalFields.StartDate))
            {
                ssRequest.Append(!isInbound ? additionalFields.StartDate : additionalFields.EndDate);
            }
            else if (isInbound && !string.IsNullOrEmpty(additionalFields.EndDate))
            {
                ssRequest.Append(additionalFields.EndDate);
            }

            if (!string.IsNullOrEmpty(additionalFields.Origin))
            {
                ssRequest.Append(!isInbound ? additionalFields.Origin : additionalFields.Destination);
            }

            if (!string.IsNullOrEmpty(additionalFields.Destination))
            {
                ssRequest.Append(!isInbound ? additionalFields.Destination : additionalFields.Origin);
            }

            if (!string.IsNullOrEmpty(additionalFields.Carrier))
            {
                ssRequest.Append((_currentHost == "1V" ? "+" : "/") + additionalFields.Carrier);
            }

            // Recursion stops after one level because the inbound call passes isInbound = true.
            if (IsInbound(additionalFields) && !isInbound)
            {
                ssRequest.Append(CreateAirAvailabilityCrypticRequest(additionalFields, true));
            }

            return ssRequest.ToString();
        }

        /// <summary>
        /// Determines if the dates received from the ad's are form a roundtrip.
        /// </summary>
        /// <param name="additionalFields">The Received Ad Booking Data.</param>
        private static bool IsInbound(AdditionalFieldsViewModel additionalFields)
        {
            if (string.IsNullOrEmpty(additionalFields.EndDate))
            {
                return false;
            }

            // A date that fails to parse becomes DateTime.MinValue. So an unparseable start date
            // with a valid end date still counts as a round trip.
            DateTime.TryParse(additionalFields.StartDate, out DateTime startDate);
            if (startDate.Date < DateTime.Now.Date)
            {
                startDate = startDate.AddYears(1);
            }

            DateTime.TryParse(additionalFields.EndDate, out DateTime endDate);
            if (endDate.Date < DateTime.Now.Date)
            {
                endDate = endDate.AddYears(1);
            }

            if (endDate > startDate)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determine if the received fields are valid for creationg a Direct Sell request.
        /// </summary>
        /// <param name="additionalFields">The Received Ad Booking Data.</param>
        /// <param name="isInbound">inbound flag</param>
        private static bool IsValidDirectSell(AdditionalFieldsViewModel additionalFields, bool isInbound = false)
        {
            // A start date before today is taken as next year's. Example: with today 20 Mar, 05
            // Jan becomes 05 Jan of next year. An unparseable date stays far in the past and fails
            // the check.
            bool isValidCell = true;

            // Check Dates validity
            DateTime.TryParse(additionalFields.StartDate, out DateTime startDate);
            if (startDate.Date < DateTime.Now.Date)
            {
                startDate = startDate.AddYears(1);
            }

            // If this is not an inbound date
            if (!isInbound)
            {
                isValidCell = startDate.Date >= DateTime.Now.Date;
            }

            // Only runs when isInbound is true. The end date must then be after today and after
            // the start date.
            if (isInbound)
            {
                DateTime.TryParse(additionalFields.EndDate, out DateTime endDate);
                if (endDate.Date < DateTime.Now.Date)
                {
                    endDate = endDate.AddYears(1);
                }

                isValidCell = endDate.Date > DateTime.Now.Date && endDate > startDate;
            }

            // Check Flight Data Validity
            isValidCell &= !string.IsNullOrEmpty(additionalFields.Origin) && !string.IsNullOrEmpty(additionalFields.Destination);

            // Check Additional Data Validity
            isValidCell &= !string.IsNullOrEmpty(additionalFields.Carrier) &&
                !string.IsNullOrEmpty(additionalFields.ClassOfService) &&
                !string.IsNullOrEmpty(additionalFields.NumberInParty) &&
                !string.IsNullOrEmpty(additionalFields.FlightNumber);

            return isValidCell;
        }

        /// <summary>
        /// Validate and Proccess the Hotel Request.
        /// </summary>
        /// <param name="additionalFields">The Received Ad Booking Data.</param>
        private static string ValidateAndProccessHotelRequest(AdditionalFieldsViewModel additionalFields)
        {
            string ssRequest = string.Empty;

            // A property code selects a content request. Without one, an availability search is
            // made.
            if (!string.IsNullOrEmpty(additionalFields.PropertyCode))
            {
                ssRequest = CreateHotelContentCrypticRequest(additionalFields);
            }
            else
            {
                ssRequest = CreateHotelAvailabilityCrypticRequest(additionalFields);
            }

            return ssRequest;
        }

        /// <summary>
        /// Create the content cryptic request.
        /// </summary>
        /// <param name="additionalFields">The Received Ad Booking Data.</param>
        private static string CreateHotelContentCrypticRequest(AdditionalFieldsViewModel additionalFields)
        {
            // Example on 1G: 10MAR to 13MAR, property 12345, party 2 gives "HOC10MAR-3NT12345/2".
            // On 1V it gives "HOC10MAR-13MAR//12345/2".
            StringBuilder ssRequest = new StringBuilder();
            ssRequest.Append("HOC");

            // Each date before today is rolled forward one year, the same way as in direct-sell
            // validation.
            DateTime.TryParse(additionalFields.StartDate, out DateTime startDate);
            if (startDate.Date < DateTime.Now.Date)
            {
                startDate = startDate.AddYears(1);
            }

            ssRequest.Append(startDate.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpper());
            DateTime.TryParse(additionalFields.EndDate, out DateTime endDate);
            if (endDate.Date < DateTime.Now.Date)
            {
                endDate = endDate.AddYears(1);
            }

            // This means it is only one day of stay
            if (endDate.Date <= startDate.Date)
            {
                endDate = startDate.AddDays(1);

                // On 1V the end date goes in the 'ddMMM' format, otherwise 1NT is input.
                ssRequest.Append("-" + (_currentHost == "1V" ? endDate.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpper() : "1NT"));
            }
            else
            {
                // Calculate the time span of the stay.
                TimeSpan dateDifference = endDate.Date - startDate.Date;
                // Both dates are truncated to midnight, so TotalDays is a whole number and its
                // text parses cleanly. Example: 10MAR to 13MAR gives 3.
                int.TryParse(dateDifference.TotalDays.ToString(CultureInfo.InvariantCulture), out int totalDays);

                // On 1V the end date goes in the 'ddMMM' format, otherwise <Number of days of stay>NT is input.
                ssRequest.Append("-" + (_currentHost == "1V" ? endDate.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpper() : totalDays.ToString(CultureInfo.InvariantCulture) + "NT"));
            }

            if (!string.IsNullOrEmpty(additionalFields.PropertyCode))
            {
                // The Property Code separator depends on the host.
                if (int.TryParse(additionalFields.PropertyCode, out _))
                {
                    ssRequest.Append((_currentHost == "1V" ? "//" : string.Empty) + additionalFields.PropertyCode);
                }
                else
                {   
                    ssRequest.Append("//" + additionalFields.PropertyCode);
                }
            }

            // Add the number in party
            if (!string.IsNullOrEmpty(additionalFields.NumberInParty))
            {
                ssRequest.Append("/" + additionalFields.NumberInParty);
            }

            return ssRequest.ToString();
        }

        /// <summary>
        /// Create the availability cryptic request.
        /// </summary>
        /// <param name="additionalFields">The Received Ad Booking Data.</param>
        private static string CreateHotelAvailabilityCrypticRequest(AdditionalFieldsViewModel additionalFields)
        {
            // Example: 10MAR to 12MAR in PAR with chain XX gives "HOA10MAR-12MARPAR/XX". A stay of
            // no more than one date omits the end date.
            StringBuilder ssRequest = new StringBuilder();
            ssRequest.Append("HOA");

            DateTime.TryParse(additionalFields.StartDate, out DateTime startDate);
            if (startDate.Date < DateTime.Now.Date)
            {
                startDate = startDate.AddYears(1);
            }

            ssRequest.Append(startDate.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpper());
            DateTime.TryParse(additionalFields.EndDate, out DateTime endDate);
            if (endDate.Date < DateTime.Now.Date)
            {
                endDate = endDate.AddYears(1);
            }

            // The stay is longer than one day
            if (endDate.Date > startDate.Date)
            {
                ssRequest.Append("-" + endDate.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpper());
            }

            if (!string.IsNullOrEmpty(additionalFields.Destination))
            {
                ssRequest.Append(additionalFields.Destination);
            }

            if (!string.IsNullOrEmpty(additionalFields.PropertyCode))
            {
                ssRequest.Append(additionalFields.PropertyCode);
            }

            if (!string.IsNullOrEmpty(additionalFields.ChainCode))
            {
                // A whitespace-only chain code adds nothing.
                ssRequest.Append(additionalFields.ChainCode.Trim().Length != 0 ? "/" + additionalFields.ChainCode : string.Empty);
            }

            AdControllerFactory.GetController().IsLandingPageAvailability = true;
            return ssRequest.ToString();
        }

        /// <summary>
        /// Create the availability for car.
        /// </summary>
        /// <param name="additionalFields">The Received Ad Booking Data.</param>
        private static string CreateCarAvailabilityCrypticRequest(AdditionalFieldsViewModel additionalFields)
        {
            // Example: 10MAR to 12MAR at LHR with no times and vehicle ECMN gives
            // "CAL10MAR-12MARLHR/ARR-1200/DT-1200/ECMN".
            StringBuilder ssRequest = new StringBuilder();
            ssRequest.Append("CAL");

            DateTime.TryParse(additionalFields.StartDate, out DateTime startDate);
            if (startDate.Date < DateTime.Now.Date)
            {
                startDate = startDate.AddYears(1);
            }

            ssRequest.Append(startDate.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpper());
            // The pickup part is built here but written after the end date and location. A missing
            // pickup or drop time defaults to 1200.
            string pickTime = "/ARR-" + (string.IsNullOrEmpty(additionalFields.PickupTime) ? "1200" : additionalFields.PickupTime);

            DateTime.TryParse(additionalFields.EndDate, out DateTime endDate);
            if (endDate.Date < DateTime.Now.Date)
            {
                endDate = endDate.AddYears(1);
            }

            // The rental is longer than one day
            if (endDate.Date > startDate.Date)
            {
                ssRequest.Append("-" + endDate.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpper());
            }

            if (!string.IsNullOrEmpty(additionalFields.Destination))
            {
                ssRequest.Append(additionalFields.Destination);
            }

            ssRequest.Append(pickTime + "/DT-" + (string.IsNullOrEmpty(additionalFields.DropTime) ? "1200" : additionalFields.DropTime));

            if (!string.IsNullOrEmpty(additionalFields.VehicleCode))
            {
                // A vehicle code is prefixed "/" and a rate code "@". Whitespace-only values add
                // nothing.
                ssRequest.Append(additionalFields.VehicleCode.Trim().Length != 0 ? "/" + additionalFields.VehicleCode : string.Empty);
            }

            if (!string.IsNullOrEmpty(additionalFields.RateCode))
            {
                ssRequest.Append(additionalFields.RateCode.Trim().Length != 0 ? "@" + additionalFields.RateCode : string.Empty);
            }

            AdControllerFactory.GetController().IsLandingPageAvailability = true;
            return ssRequest.ToString();
        }
    }
}
