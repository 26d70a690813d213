namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    #region Name Space References

    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.XPath;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Fenvato.TravelData;
    using Fenvato.Smartpoint.Helpers.UI;
    
    #endregion

    /// <summary>
    /// This Class sends the entries configured in the config file to the terminal
    /// </summary>
    internal class CustomEntriesHelper
    {
        #region Fields

        /// <summary>
        /// Name of the config file
        /// </summary>
        private const string _fileName = "0090.00.LccInterceptor_DI.xml"; 

        #endregion

        #region Methods
        /// <summary>
        /// Adds the configured entries, filled with the booking values.
        /// </summary>
        /// <param name="totalScreenLines">Total Screen Lines</param>
        /// <param name="bookingFile">Booking File object</param>
        internal static void AddEntries(ReadOnlyCollection<string> totalScreenLines, BookingFile bookingFile)
        {
            // Get the entries from the config
            List<string> entries = GetEntries();

            // Proceed further only if entries are present
            if (entries.Count > 0)
            {
                // Initialize variables
                string carrierCode, airlineLocator, totalAmount, destinationCode, currencyCode, taxAmount;

                // This reads AirSegments[0] without a check, so the booking must have at least one
                // air segment. It is reached only when the config yields entries.
                LoadSellVariables(totalScreenLines, bookingFile, out carrierCode, out airlineLocator, out totalAmount, out destinationCode, out currencyCode, out taxAmount);

                // Replace variables with actual values
                ReplaceVariablesIntoEntries(ref entries, carrierCode, airlineLocator, totalAmount, destinationCode, currencyCode, taxAmount);

                // Send the Entries
                SendEntries(entries);
            }            
        }        

        /// <summary>
        /// Sends the entries
        /// </summary>
        /// <param name="entries">entries to be sent to the PNR</param>
        private static void SendEntries(List<string> entries)
        {
            // CommunicationFactory using TE Instance
            var CommuncationFactory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;

            // Send individual entries
            entries.ForEach(entry => { CommuncationFactory.SendTerminalCommand(entry); });
        }

        /// <summary>
        /// Loads the sell variables from the booking file and the screen lines
        /// </summary>
        /// <param name="totalScreenLines">screen lines</param>
        /// <param name="bookingFile">booking file</param>
        /// <param name="carrierCode">carrier code</param>
        /// <param name="airlineLocator">airline locator</param>
        /// <param name="totalAmount">total amount</param>
        /// <param name="destinationCode">destination code</param>
        /// <param name="currencyCode">currency code</param>
        /// <param name="taxAmount">tax amount</param>
        private static void LoadSellVariables(ReadOnlyCollection<string> totalScreenLines, BookingFile bookingFile, out string carrierCode, out string airlineLocator, out string totalAmount, out string destinationCode, out string currencyCode, out string taxAmount)
        {
            // Initialize variables
            carrierCode = airlineLocator = totalAmount = destinationCode = currencyCode = taxAmount = string.Empty;

            // Get Carrier Code
            carrierCode = bookingFile.AirSegments[0].Carrier.Code;

            // Get Destination Code
            destinationCode = bookingFile.AirSegments[0].Destination.Code;

            // Get Airline Locator if present
            if (bookingFile.VendorLocators.Count > 0)
            {
                // Only the first vendor locator is used. With none, %AIRLINELOC% is replaced with
                // an empty string.
                airlineLocator = bookingFile.VendorLocators[0].RecordLocator;
            }

            // Regex
            foreach (string screenLine in totalScreenLines)
            {
                // Get Total Amount
                if (screenLine.Contains("TOTAL AMOUNT"))
                {
                    // Group 4 is the first two-decimal amount after the label, with letters and
                    // spaces allowed between them. "TOTAL AMOUNT EUR 99.50" gives "99.50". If
                    // several lines match, the last one wins.
                    var regexTotal = new Regex(@"^(.*)(TOTAL AMOUNT)([a-zA-Z\s]*)([0-9]+\.[0-9]{2})(.*)");
                    Match match = regexTotal.Match(screenLine);
                    if (match.Success)
                    {
                        totalAmount = match.Groups[4].Value;
                    }
                }

                // Get Currency Code
                if (screenLine.Contains("CURRENCY"))
                {
                    // Group 4 is the first three letters after the label. "CURRENCY EUR" gives
                    // "EUR", while "CURRENCY: EUR" does not match, so the value stays empty.
                    var regexCurrency = new Regex(@"^(.*)(CURRENCY)(\s)*([a-zA-Z]{3})(.*)");
                    Match match = regexCurrency.Match(screenLine);
                    if (match.Success)
                    {
                        currencyCode = match.Groups[4].Value;
                    }
                }

                // Get tax amount
                if (screenLine.Contains("TOTAL FEES"))
                {
                    // This pattern is not tied to the label. It takes the first two-decimal number
                    // on the line, so "TOTAL FEES 12.30" gives "12.30".
                    var regexTax = new Regex(@"(([·>\sa-zA-Z])*([0-9]+\.[0-9]{2}))");
                    Match match = regexTax.Match(screenLine);
                    if (match.Success)
                    {
                        taxAmount = match.Groups[3].Value;
                    }
                }
            }
        }

        /// <summary>
        /// Get entries from the xml file
        /// </summary>
        /// <returns></returns>
        private static List<string> GetEntries()
        {
            List<string> _entries = new List<string>();
            // The name is relative, so it resolves against the current working directory. If the
            // file is missing, the list is empty and nothing is sent.
            if (File.Exists(_fileName))
            {
                // Load the file using XmlFileHelper
                XmlDocument _xmlDoc = XmlFileHelper.LoadXmlFile(_fileName);

                // Return if no file or empty file
                if (_xmlDoc == null)
                {
                    return _entries;                   
                }

                // Iterate through entry attributes
                foreach (XPathNavigator entry in _xmlDoc.CreateNavigator().Select("//@entry"))
                {
                    // Entries come from every attribute named entry at any depth, in document
                    // order, which is also the order they are sent.
                    string _reference = entry.Value;
                    _entries.Add(_reference);
                }
            }

            return _entries;
        }

        /// <summary>
        /// Replace variables with actual values
        /// </summary>
        /// <param name="entries">entries to be modified</param>
        /// <param name="carrierCode">Carrier Code</param>
        /// <param name="airlineLocator">Airline Locator</param>
        /// <param name="totalAmount">total amount</param>
        /// <param name="destinationCode">destination code</param>
        /// <param name="currencyCode">currency code</param>
        /// <param name="taxAmount">tax amount</param>
        private static void ReplaceVariablesIntoEntries(ref List<string> entries, string carrierCode, string airlineLocator, string totalAmount, string destinationCode, string currencyCode, string taxAmount)
        {
            List<string> _entries = new List<string>();

            // Replace variables 1 by 1
            // Iterate through the entry attributes
            foreach (string entry in entries)
            {
                string _entry = entry;
                // Replacement is case-sensitive. Placeholders with empty values disappear, and
                // unknown placeholders are sent unchanged.
                _entry = _entry.Replace("%CARRIERCODE%", carrierCode);
                _entry = _entry.Replace("%AIRLINELOC%", airlineLocator);
                _entry = _entry.Replace("%TOTAL%", totalAmount);
                _entry = _entry.Replace("%DEST%", destinationCode);
                _entry = _entry.Replace("%CUR%", currencyCode);
                _entry = _entry.Replace("%TAX%", taxAmount);
                _entries.Add(_entry);
            }
            // Because the list is passed by ref, the caller sees the filled copy rather than the
            // raw config entries.
            entries = _entries;
        }

        #endregion
    }
}
