/*
 * Shared helpers for the low-cost carrier plugin: carrier checks against the LowCostConfig.xml
 * carrier list, long sell command building, APIS detection in terminal output and booking refresh.
 * Each configuration lookup reloads the XML through LoadLowCostConfigXmlFile. For the Nipponia
 * system that loader returns an empty document, so the carrier checks return false and no class
 * override applies. Both BuildLongSellCommand overloads pass the class through GetLccBookingClass,
 * so a configured override replaces the requested class.
 */
namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml;
    using System.Xml.XPath;
    using Fenvato.Smartpoint.CommonLibrary.ExtensionMethods;
    using Fenvato.Smartpoint.Helpers.PNR;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.TravelData;

    internal static class Helper
    {
        internal static bool CheckCarrier(string carrier)
        {
            XmlDocument xmlDoc = Helper.LoadLowCostConfigXmlFile();

            foreach (XPathNavigator xmlNode in xmlDoc.CreateNavigator().Select("LowCostCarriers/LowCostCarrier/@Code"))
            {
                if (carrier == xmlNode.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Like CheckCarrier, but only carriers whose VisualSellEnabled attribute is exactly the
        /// string True count; "true" does not match.
        /// </summary>
        internal static bool CheckCarrierVisualSell(string carrier)
        {
            XmlDocument xmlDoc = Helper.LoadLowCostConfigXmlFile();

            foreach (XPathNavigator xmlNode in xmlDoc.CreateNavigator().Select("LowCostCarriers/LowCostCarrier[@VisualSellEnabled='True']/@Code"))
            {
                if (carrier == xmlNode.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A command starting with A (any case) counts when it contains an asterisk followed by a
        /// configured code anywhere, matched case-sensitively. With XY configured, "ALHRBCN*XY" is
        /// low cost and "ALHRBCN*xy" is not.
        /// </summary>
        internal static bool IsLowCostEntry(string command)
        {
            if (command.StartsWith("A", StringComparison.OrdinalIgnoreCase))
            {
                XmlDocument xmlDoc = Helper.LoadLowCostConfigXmlFile();

                foreach (XPathNavigator xmlNode in xmlDoc.CreateNavigator().Select("LowCostCarriers/LowCostCarrier/@Code"))
                {
                    if (command.Contains("*" + xmlNode.Value))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal static string BuildLongSellCommand(LccInterceptorFlight flight, string classToSell, int numberOfSeats)
        {
            string command = string.Empty;
            // Returns an empty string instead of a command when the flight is null, no class is
            // given or the departure date is unset.
            if (flight != null && !string.IsNullOrEmpty(classToSell) && flight.DepartureDate != System.DateTime.MinValue)
            {
                string Flight = "0";
                string CarrierCode = flight.CarrierCode;
                string flightNumber = flight.FlightNumber;
                string BookingClass = GetLccBookingClass(flight.CarrierCode, classToSell);
                string DepartureDate = flight.DepartureDate.ToDDMMMFormatString();
                string from = flight.OriginCode;
                string to = flight.DestinationCode;
                string parameters = "NN" + numberOfSeats;

                // Fields are concatenated with no separators. For example, carrier XY, flight 123,
                // class Y, origin LHR, destination BCN and one seat give 0XY123Y, then the date
                // text, then LHRBCNNN1.
                command = string.Format(
                    "{0}{1}{2}{3}{4}{5}{6}{7}",
                    Flight,
                    CarrierCode,
                    flightNumber,
                    BookingClass,
                    DepartureDate,
                    from,
                    to,
                    parameters);
            }

            return command;
        }

        /// <summary>
        /// Same layout as the flight overload but with no guards; the segment and its carrier,
        /// origin and destination must be non-null.
        /// </summary>
        internal static string BuildLongSellCommand(AirSegment segment, int numberOfSeats)
        {
            string command = string.Empty;
            string Flight = "0";
            string CarrierCode = segment.Carrier.Code;
            string flightNumber = segment.FlightNumber.ToString();
            string BookingClass = GetLccBookingClass(segment.Carrier.Code, segment.BookingClass);
            string DepartureDate = segment.StartDateTime.ToDDMMMFormatString();
            string from = segment.Origin.Code;
            string to = segment.Destination.Code;
            string parameters = "NN" + numberOfSeats;

            command = string.Format(
                "{0}{1}{2}{3}{4}{5}{6}{7}",
                Flight,
                CarrierCode,
                flightNumber,
                BookingClass,
                DepartureDate,
                from,
                to,
                parameters);

            return command;
        }

        /// <summary>
        /// Returns null when the carrier has no ClassOverrideForSell; if several nodes match, the
        /// last one wins.
        /// </summary>
        internal static string GetCarrierSpecificBookingClass(string carrierCode)
        {
            string classOverrideForSell = null;
            XmlDocument xmlDoc = LoadLowCostConfigXmlFile();
            foreach (XPathNavigator xmlNode in xmlDoc.CreateNavigator().Select("LowCostCarriers/LowCostCarrier[@Code=\"" + carrierCode + "\"]/ClassOverrideForSell"))
            {
                classOverrideForSell = xmlNode.Value;
            }

            return classOverrideForSell;
        }

        internal static bool CheckThereIsApisMessage(ReadOnlyCollection<string> terminalLines)
        {
            // FirstOrDefault yields null when no line holds >ZAPIS/, and IsNullOrEmpty turns that
            // into false.
            return !string.IsNullOrEmpty(terminalLines.FirstOrDefault(line => line.Contains(">ZAPIS/")));
        }

        internal static void RefreshPNR()
        {
            PnrHelper.Instance.RefreshCurrentBookingFile();
        }

        /// <summary>
        /// The carrier's configured override, when present, takes precedence over the class asked
        /// for.
        /// </summary>
        private static string GetLccBookingClass(string carrierCode, string originalBookingClass)
        {
            string classByCarrier = GetCarrierSpecificBookingClass(carrierCode);

            if (string.IsNullOrEmpty(classByCarrier))
            {
                classByCarrier = originalBookingClass;
            }

            return classByCarrier;
        }

        private static XmlDocument LoadLowCostConfigXmlFile()
        {
            if (UIHelper.Instance.CurrentTEControl.Gds == Gds.Nipponia)
            {
                return new XmlDocument();
            }

            return XmlFileHelper.LoadXmlFile("LowCostConfig.xml");
        }
    }
}
