/*
 * Turns placeholder tokens such as %RecordLocator% or %ListOfAirSegments(...)% into text taken
 * from the current booking file and the terminal connection. GetGdsData is the entry point: plain
 * tokens are answered by an exact-match switch, and list tokens carry an inner template that
 * GetFilteredList can narrow to the first or last item. GetElementWithDataBasedOnTemplate then
 * fills that template once per item from one of the GdsItemTemplate arrays defined here, where
 * each entry pairs a placeholder Id with a function that reads a value from the item. Multi-value
 * results are joined with ";", and unknown or failing tokens give an empty string.
 */
using SmartButtons.Models;
using SmartButtons.Models.GdsVariablesTemplate;
using SmartButtons.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Stateless apart from IsScriptRunning; every member is static, so all callers share the one
    /// flag.
    /// </summary>
    public static class GdsVariables
    {
        /// <summary>
        /// Returns the text for one token, or an empty string when the token is unknown or the
        /// booking file holds no data. pnrInfo is passed by ref so the booking file fetched here on
        /// a null argument goes back to the caller, which can reuse it for the next token and avoid
        /// another retrieval.
        /// </summary>
        internal static string GetGdsData(string gdsVariable, ref BookingFile pnrInfo)
        {
            string result = string.Empty;
            // Answered before the booking file is touched, so this token works even when no
            // booking file is loaded.
            if (gdsVariable.Equals("%CurrentPcc%"))
            {
                result = GetCurrentPcc();
                return result;
            }

            // Fetches the booking file from the current terminal connection only when the caller
            // passed none; the cast assumes the connection's communication factory is a
            // GalileoFactory and throws if it is not.
            if (pnrInfo == null)
            {
                pnrInfo = ((GalileoFactory)UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory).RetrieveCurrentBookingFile();
            }
                
            double totalAmountForAllPax = 0;
            ReadOnlyCollection<AirFiledFare> airFiledFares = null;
            // Any token reaching this point on an empty booking file returns the empty string,
            // including list tokens.
            if (pnrInfo.BookingFileContainsNoData) return result;
            // airFiledFares stays null unless fare data exists, so every "SingleFare" case below
            // checks it and yields an empty string when it is null.
            if (pnrInfo.FareDataExistsInd)
            {
                var filedFares = pnrInfo.FiledFares
                    .Select(a => a.Fares)
                    .ToArray();

                // Only a booking file with exactly one filed-fare quote, and that quote valid,
                // feeds the SingleFare tokens; with two or more quotes they all return empty
                // because no single quote can be chosen.
                if (filedFares.Length == 1 && !pnrInfo.FiledFares.First().FareIsInvalid)
                {
                    // Wraps the single quote's fare list; each element is one fare line that may
                    // cover several passengers.
                    airFiledFares = new ReadOnlyCollection<AirFiledFare>(filedFares[0]);
                }
            }

            // Cases compare the whole token, so a token such as %PassengersList(...)% matches none
            // of them and leaves result empty for the prefix checks that follow the switch.
            switch (gdsVariable)
            {
                case "%RecordLocator%":
                    result = pnrInfo.RecordLocator;

                    break;
                case "%TotalAmountSingleFare%":
                    if (airFiledFares != null)
                    {
                        // Multiplies each fare's per-passenger total by the number of passengers
                        // on that fare and adds the products; for example fares of 500 for 2
                        // passengers and 300 for 1 passenger give 1300.
                        airFiledFares.Select(a => new TotalAmontPerPax()
                        {
                            PassangersList = a.Passengers,
                            TotalAmountPerPax = a.TotalAmount
                        }).ToList()
                        .ForEach(c => totalAmountForAllPax += c.TotalAmountPerPax * c.PassangersList.Count);

                        // Formatted with the en-GB culture so the decimal separator is a dot,
                        // whatever the machine's culture.
                        result = totalAmountForAllPax.ToString(CultureInfo.GetCultureInfo("en-GB"));
                    }
                    else
                    {
                        result = string.Empty;
                    }

                    break;
                case "%ListOfPaxAmountTypeSingleFare%":
                    if (airFiledFares != null)
                    {
                        // Reads the same fare list that airFiledFares wraps and emits one "type
                        // amount currency" entry per fare, for example two fares give "ADT 500
                        // GBP;CHD 300 GBP"; Aggregate needs at least one element, which the Count
                        // check guarantees.
                        result = pnrInfo.FiledFares.First().Fares.Count > 0 ?
                            pnrInfo.FiledFares.First().Fares.Select(a => a.SpecificPassengerTypeCode + " " + a.TotalAmount.ToString(CultureInfo.GetCultureInfo("en-GB")) + " " + a.TotalAmountCurrency).Aggregate((i, j) => i + ";" + j) : string.Empty;
                    }
                    else
                    {
                        result = string.Empty;
                    }

                    break;
                case "%ListOfTotalAmountSingleFare%":
                    if (airFiledFares != null)
                    {
                        // One per-passenger total per fare, in fare order, without multiplying by
                        // passenger count as the single-total case does.
                        result = airFiledFares.Any() ?
                            airFiledFares.Select(a => (a.TotalAmount).ToString(CultureInfo.GetCultureInfo("en-GB"))).Aggregate((i, j) => i + ";" + j) : string.Empty;
                    }
                    else
                    {
                        result = string.Empty;
                    }

                    break;
                case "%ListOfPassengerTypeSingleFare%":
                    if (airFiledFares != null)
                    {
                        // Uses the enum name of each fare's PassengerType, so an unrecognised type
                        // prints as that enum member's name rather than the specific code.
                        result = (airFiledFares.Any() ?
                            airFiledFares.Select(a => a.PassengerType.ToString()).Aggregate((i, j) => i + ";" + j) : string.Empty);
                    }
                    else
                    {
                        result = string.Empty;
                    }

                    break;
                case "%TotalAmountCurrencySingleFare%":
                    if (airFiledFares != null)
                    {

                        // Only the first fare's currency is returned; fares in other currencies
                        // are not reported.
                        result = airFiledFares.Any() ?
                            airFiledFares.Select(a => a.TotalAmountCurrency).First() : string.Empty;
                    }
                    else
                    {
                        result = string.Empty;
                    }

                    break;
                case "%LastDateToTicketSingleFare%":
                    // Breaking here leaves result at its initial empty string, which matches the
                    // else branches of the other SingleFare cases.
                    if (airFiledFares == null) break;
                    // The first fare's last ticketing date is written as day/month/four-digit year
                    // with the invariant culture, so the separator is always "/".
                    result = airFiledFares.Any() ?
                        airFiledFares.Select(a => a.TrueLastDateToTicket.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)).First() : string.Empty;

                    break;
                case "%PaxAmountTypeForMelsavel%":
                    if (airFiledFares != null)
                    {
                        // Hands the whole fare list of the first quote to
                        // ForMelsavel.GetVariableForMelsavel, which builds the string; an empty
                        // list skips the call.
                        result = pnrInfo.FiledFares.First().Fares.Count > 0 ?
                            ForMelsavel.GetVariableForMelsavel(pnrInfo.FiledFares.First().Fares.AsReadOnly()) : string.Empty;
                    }
                    else
                    {
                        result = string.Empty;
                    }

                    break;
                case "%PnrOwner%":
                    // Any exception while reading the creator sign-on is swallowed and the token
                    // becomes empty.
                    string signOn = string.Empty;
                    try
                    {
                        signOn = pnrInfo.CreatorSignOn;
                    }
                    catch (Exception)
                    {
                    }
                    result = signOn;
                    break;
                case "%OriginPcc%":
                    // Returned as stored, so a null owning agency value passes through as null
                    // rather than an empty string.
                    result = pnrInfo.OwningAgencyPcc;
                    break;
                case "%EmailsList%":
                    // Each of the list tokens below joins one field per element with ";" and
                    // returns empty for an empty collection, since Aggregate on an empty sequence
                    // would throw.
                    result = pnrInfo.EmailAddresses.Count > 0 ?
                           pnrInfo.EmailAddresses.Select(a => a.Address).Aggregate((i, j) => i + ";" + j) : string.Empty;
                    break;
                case "%PassengersList%":
                    result = pnrInfo.Passengers.Count > 0 ?
                           pnrInfo.Passengers.Select(a => a.LastName + " " + a.FirstName).Aggregate((i, j) => i + ";" + j) : string.Empty;
                    break;
                case "%PassengersCount%":
                    // Always a number, "0" when the booking file has no passengers.
                    result = pnrInfo.Passengers.Count.ToString();
                    break;
                case "%PhoneNumbersList%":
                    result = pnrInfo.PhoneNumbers.Count > 0 ?
                           pnrInfo.PhoneNumbers.Select(a => a.PhoneNumber).Aggregate((i, j) => i + ";" + j) : string.Empty;
                    break;
                case "%RemarksList%":
                    result = pnrInfo.Remarks.Count > 0 ?
                           pnrInfo.Remarks.Select(a => a.Text).Aggregate((i, j) => i + ";" + j) : string.Empty;
                    break;
                case "%ItineraryRemarksList%":
                    result = pnrInfo.ItineraryRemarks.Count > 0 ?
                           pnrInfo.ItineraryRemarks.Select(a => a.Text).Aggregate((i, j) => i + ";" + j) : string.Empty;
                    break;
                case "%Ticket%":
                    // Both flags must hold; a ticket section that exists but reports no issued
                    // ticket still yields empty.
                    if (pnrInfo.PnrbfTicketExists && pnrInfo.TicketIssue.TicketHaveBeenIssued)
                    {
                        result = pnrInfo.TicketIssue.Text;
                    }
                    else
                    {
                        result = string.Empty;
                    }

                    break;
                case "%ListOfAirSegments%":
                    if (pnrInfo.AnyNonFlownAirSegments())
                    {
                        // Uses each segment's own ToString; segments already flown are excluded by
                        // NonFlownAirSegments.
                        result = string.Join(";", pnrInfo.NonFlownAirSegments().Select(a => a.ToString()));
                    }
                    else
                    {
                        result = string.Empty;
                    }
                    break;
            }

            // The prefix blocks run after the switch and overwrite result only on success; the
            // booking-file check in each condition means an empty collection leaves the token
            // empty.
            if (gdsVariable.StartsWith("%ListOfAirSegments(") && pnrInfo.AnyNonFlownAirSegments())
            {
                try
                {
                    // Strips the wrapper so only the inner template remains, for example
                    // "%ListOfAirSegments(first - {CarrierCode}{FlightNumber})%" becomes "first -
                    // {CarrierCode}{FlightNumber}"; Replace removes every ")%" occurrence,
                    // including any inside the template.
                    var itemVariable = gdsVariable.Replace("%ListOfAirSegments(", string.Empty).Replace(")%", string.Empty);
                    // temp receives the template with any "first -" or "last -" selector removed,
                    // and the returned list holds either all segments or just the chosen one.
                    var airSegments = GetFilteredList(pnrInfo.NonFlownAirSegments(), itemVariable, out string temp);

                    // Each segment fills its own copy of the template, and the copies are joined
                    // with ";".
                    result = string.Join(";", airSegments.Select(a => GetElementWithDataBasedOnTemplate(temp, AirSegmentVariables, a)));
                }
                catch (Exception ex)
                {
                    // A parse or lookup failure, such as a bad culture name or a cast that yields
                    // null in an item function, is shown as a warning and the token keeps the
                    // value set before this block.
                    UIHelper.Instance.ShowMessageBox("Smart Buttons plugin", new List<string>()
                    {
                        "SB plugin parsing of 'ListOfAirSegments' GDS variable failed: " + ex.Message
                    }, MessageBoxImage.Warning);
                }
            }

            // Car segments are not filtered by flown status, unlike air segments, and use the car
            // template set.
            if (gdsVariable.StartsWith("%ListOfCarSegments(") && pnrInfo.CarRentalSegments.Any())
            {
                try
                {
                    var itemVariable = gdsVariable.Replace("%ListOfCarSegments(", string.Empty).Replace(")%", string.Empty);
                    var carSegments = GetFilteredList(pnrInfo.CarRentalSegments, itemVariable, out string temp);

                    result = string.Join(";", carSegments.Select(a => GetElementWithDataBasedOnTemplate(temp, CarSegmentVariables, a)));
                }
                catch (Exception ex)
                {
                    UIHelper.Instance.ShowMessageBox("Smart Buttons plugin", new List<string>()
                    {
                        "SB plugin parsing of 'ListOfCarSegments' GDS variable failed: " + ex.Message
                    }, MessageBoxImage.Warning);
                }
            }

            // Same flow as the air and car blocks, filling hotel placeholders from
            // HotelSegmentVariables.
            if (gdsVariable.StartsWith("%ListOfHotelSegments(") && pnrInfo.HotelSegments.Any())
            {
                try
                {
                    var itemVariable = gdsVariable.Replace("%ListOfHotelSegments(", string.Empty).Replace(")%", string.Empty);
                    var hotelSegments = GetFilteredList(pnrInfo.HotelSegments, itemVariable, out string temp);

                    result = string.Join(";", hotelSegments.Select(a => GetElementWithDataBasedOnTemplate(temp, HotelSegmentVariables, a)));
                }
                catch (Exception ex)
                {
                    UIHelper.Instance.ShowMessageBox("Smart Buttons plugin", new List<string>()
                    {
                        "SB plugin parsing of 'ListOfHotelSegments' GDS variable failed: " + ex.Message
                    }, MessageBoxImage.Warning);
                }
            }

            // Each item here is a whole filed-fare quote, so FiledFareVariables sums across that
            // quote's fares.
            if (gdsVariable.StartsWith("%ListOfFiledFares(") && pnrInfo.FiledFares.Any())
            {
                try
                {
                    var itemVariable = gdsVariable.Replace("%ListOfFiledFares(", string.Empty).Replace(")%", string.Empty);
                    var filedFares = GetFilteredList(pnrInfo.FiledFares, itemVariable, out string temp);

                    result = string.Join(";", filedFares.Select(a => GetElementWithDataBasedOnTemplate(temp, FiledFareVariables, a)));
                }
                catch (Exception ex)
                {
                    UIHelper.Instance.ShowMessageBox("Smart Buttons plugin", new List<string>()
                    {
                        "SB plugin parsing of 'ListOfFiledFares' GDS variable failed: " + ex.Message
                    }, MessageBoxImage.Warning);
                }
            }

            // This prefix form differs from the plain %PassengersList% case, which ignores
            // templates and always writes surname and first name.
            if (gdsVariable.StartsWith("%PassengersList(") && pnrInfo.Passengers.Any())
            {
                try
                {
                    var itemVariable = gdsVariable.Replace("%PassengersList(", string.Empty).Replace(")%", string.Empty);
                    // AsReadOnly adapts the passenger list to the ReadOnlyCollection that
                    // GetFilteredList requires.
                    var passengers = GetFilteredList(pnrInfo.Passengers.AsReadOnly(), itemVariable, out string temp);

                    result = string.Join(";", passengers.Select(a => GetElementWithDataBasedOnTemplate(temp, PassengerVariables, a)));
                }
                catch (Exception ex)
                {
                    UIHelper.Instance.ShowMessageBox("Smart Buttons plugin", new List<string>()
                    {
                        "SB plugin parsing of 'PassengersList' GDS variable failed: " + ex.Message
                    }, MessageBoxImage.Warning);
                }
            }

            if (gdsVariable.StartsWith("%ListOfInvoiceRemarks(") && pnrInfo.InvoiceRemarks.Any())
            {
                try
                {
                    var itemVariable = gdsVariable.Replace("%ListOfInvoiceRemarks(", string.Empty).Replace(")%", string.Empty);
                    // Invoice remarks use InvoiceRemarkVariables, whose Text value has "@"
                    // replaced with ".".
                    var remarks = GetFilteredList(pnrInfo.InvoiceRemarks.AsReadOnly(), itemVariable, out string temp);

                    result = string.Join(";", remarks.Select(a => GetElementWithDataBasedOnTemplate(temp, InvoiceRemarkVariables, a)));
                }
                catch (Exception ex)
                {
                    UIHelper.Instance.ShowMessageBox("Smart Buttons plugin", new List<string>()
                    {
                        "SB plugin parsing of 'ListOfInvoiceRemarks' GDS variable failed: " + ex.Message
                    }, MessageBoxImage.Warning);
                }
            }

            // Empty string for any token that matched neither the switch nor a prefix block.
            return result;
        }

        /// <summary>
        /// Splits an optional "first -" or "last -" selector off the front of an inner template and
        /// returns the matching slice of inputList, while temp receives the template to fill. For
        /// "last - {LastName}" the text before the dash is "last ", which trims to "last", so temp
        /// becomes "{LastName}" and the result holds only the last item. For
        /// "{LastName}-{FirstName}" the text before the dash is "{LastName}", not a selector, so
        /// temp is the whole string and the full list is returned.
        /// </summary>
        internal static ReadOnlyCollection<T> GetFilteredList<T>(ReadOnlyCollection<T> inputList, string gdsVariable, out string temp)
        {
            bool isFirst = false;
            bool isLast = false;

            if (gdsVariable.Contains("-"))
            {
                // Only the first dash is examined, so a dash inside a date format such as "dd-MM"
                // never counts as a selector unless the text before it is exactly first or last.
                var idx = gdsVariable.IndexOf('-');

                var type = gdsVariable.Substring(0, idx);

                // The comparison ignores case and surrounding spaces, so "First", " LAST " and
                // "first" are all accepted.
                if (!string.IsNullOrWhiteSpace(type))
                {
                    isFirst = type.Trim().Equals("first", StringComparison.OrdinalIgnoreCase);
                    isLast = type.Trim().Equals("last", StringComparison.OrdinalIgnoreCase);
                }


                if (isFirst || isLast)
                {
                    // Drops the dash and any spaces after it, so "first -  {X}" yields "{X}".
                    temp = gdsVariable.Substring(idx+1).TrimStart(' ');
                }
                else
                {
                    // Without a selector the template is kept unchanged, dash included.
                    temp = gdsVariable;
                }
            }
            else
            {
                temp = gdsVariable;
            }


            // On an empty input these return a one-item collection holding the default value (null
            // for reference types); the callers in GetGdsData avoid this by checking Any() first.
            if (isFirst) return new ReadOnlyCollection<T>(new T[] { inputList.FirstOrDefault() });
            if (isLast) return new ReadOnlyCollection<T>(new T[] { inputList.LastOrDefault() });

            return inputList;
        }

        /// <summary>
        /// Установите значение True если какой-либо сценарий уже запущен, и отклоните любые последующие вызовы
        /// запуска SmartButtons-macro.
        /// </summary>
        public static bool IsScriptRunning { get; set; }
        /// <summary>
        /// Reads the pseudo city code of the signed-on user; when the desktop user is not signed
        /// on, it opens the sign-on dialog and then asks the communication factory instead.
        /// </summary>
        internal static string GetCurrentPcc()
        {
            try
            {
                // Only DesktopUserNotSignedOnException is handled here; any other exception from
                // this read goes to the caller.
                return UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentPcc;
            }
            catch (Fenvato.TravelData.DesktopUserNotSignedOnException)
            {
                // ShowDialog blocks until the sign-on window closes, so the retry below runs after
                // the user has had the chance to sign on.
                UIHelper.Instance.CreateNewSignOnWindow(UIHelper.Instance.CurrentTEControl.Connection, (Fenvato.Smartpoint.Common.ISmartpointWindow)UIHelper.Instance.CurrentSmartTerminalWindow).ShowDialog();
                try
                {
                    // Casts through GalileoFactory to CommunicationFactory to reach GetCurrentPcc
                    // on the base type.
                    return ((Fenvato.TravelData.Factory.CommunicationFactory)((GalileoFactory)UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory)).GetCurrentPcc();
                }
                catch (Exception)
                {
                    // If the user cancelled the sign-on or the retry fails for any reason, the PCC
                    // is reported as empty.
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Each access builds a fresh array, so changes made to the returned templates are not kept
        /// between calls. Each Id is the placeholder name used as {Id} in a ListOfAirSegments
        /// template, and every function casts its argument with "as", so it must be given an
        /// AirSegment.
        /// </summary>
        public static GdsItemTemplate[] AirSegmentVariables => new GdsItemTemplate[]
        {
            new GdsItemTemplate()
            {
                // Entries marked IsDateTime return a DateTime, which can be written with a custom
                // format through the {Id(format, culture)} form; plain {Id} uses the value's
                // default ToString.
                DisplayName = "Carrier 2 letter code",
                Id = "CarrierCode",
                CustomInsertFunc = (s) => (s as AirSegment).Carrier.Code
            },
            new GdsItemTemplate()
            {
                DisplayName = "Carrier name",
                Id = "CarrierName",
                CustomInsertFunc = (s) => (s as AirSegment).Carrier.Name
            },
            new GdsItemTemplate()
            {
                DisplayName = "Flight number",
                Id = "FlightNumber",
                CustomInsertFunc = (s) => (s as AirSegment).FlightNumber
            },
            new GdsItemTemplate()
            {
                DisplayName = "Origin city code",
                Id = "OriginCityCode",
                CustomInsertFunc = (s) => (s as AirSegment).Origin.CityCode
            },
            new GdsItemTemplate()
            {
                DisplayName = "Origin city name",
                Id = "OriginCityName",
                CustomInsertFunc = (s) => (s as AirSegment).Origin.CityName
            },
            new GdsItemTemplate()
            {
                DisplayName = "Origin country code",
                Id = "OriginCountryCode",
                CustomInsertFunc = (s) => (s as AirSegment).Origin.CountryCode
            },
            new GdsItemTemplate()
            {
                DisplayName = "Origin airport code",
                Id = "OriginAirportCode",
                CustomInsertFunc = (s) => (s as AirSegment).Origin.Code
            },
            new GdsItemTemplate()
            {
                DisplayName = "Origin airport name",
                Id = "OriginAirportName",
                CustomInsertFunc = (s) => (s as AirSegment).Origin.Name
            },
            new GdsItemTemplate()
            {
                DisplayName = "Departure date-time",
                Id = "DepartureDateTime",
                CustomInsertFunc = (s) => (s as AirSegment).StartDateTime,
                IsDateTime = true
            },
            new GdsItemTemplate()
            {
                DisplayName = "Destination city code",
                Id = "DestinationCityCode",
                CustomInsertFunc = (s) => (s as AirSegment).Destination.CityCode
            },
            new GdsItemTemplate()
            {
                DisplayName = "Destination city name",
                Id = "DestinationCityName",
                CustomInsertFunc = (s) => (s as AirSegment).Destination.CityName
            },
            new GdsItemTemplate()
            {
                DisplayName = "Destination country code",
                Id = "DestinationCountryCode",
                CustomInsertFunc = (s) => (s as AirSegment).Destination.CountryCode
            },
            new GdsItemTemplate()
            {
                DisplayName = "Destination airport code",
                Id = "DestinationAirportCode",
                CustomInsertFunc = (s) => (s as AirSegment).Destination.Code
            },
            new GdsItemTemplate()
            {
                DisplayName = "Destination airport name",
                Id = "DestinationAirportName",
                CustomInsertFunc = (s) => (s as AirSegment).Destination.Name
            },
            new GdsItemTemplate()
            {
                DisplayName = "Arrival date-time",
                Id = "ArrivalDateTime",
                CustomInsertFunc = (s) => (s as AirSegment).EndDateTime,
                IsDateTime = true
            },
            new GdsItemTemplate()
            {
                DisplayName = "Segment number",
                Id = "SegmentNumber",
                CustomInsertFunc = (s) => (s as AirSegment).SegmentNumber
            },
            new GdsItemTemplate()
            {
                DisplayName = "Booking class",
                Id = "BookingClass",
                CustomInsertFunc = (s) => (s as AirSegment).BookingClass
            },
            new GdsItemTemplate()
            {
                DisplayName = "Segment status code",
                Id = "SegmentStatusCode",
                CustomInsertFunc = (s) => (s as AirSegment).SegmentStatusCode
            },
            new GdsItemTemplate()
            {
                DisplayName = "Number of seats",
                Id = "NumberOfSeats",
                CustomInsertFunc = (s) => (s as AirSegment).NumberOfSeats
            },
        };

        /// <summary>
        /// Car rental placeholders; most string fields fall back to an empty string through null
        /// checks, and several values come from the segment's optional data entries, looked up by
        /// two- or three-letter code through GetOptionDataValue.
        /// </summary>
        public static GdsItemTemplate[] CarSegmentVariables => new GdsItemTemplate[]
        {
            new GdsItemTemplate
            {
                // The "?." and "?? string.Empty" pair makes a missing pickup location print as
                // nothing instead of failing.
                DisplayName = "Actual PickUp Location Code",
                Id = "ActualPickUpLocationCode",
                CustomInsertFunc = (s) => (s as CarRentalSegment).ActualPickUpLocation?.Code ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Actual PickUp Location Name",
                Id = "ActualPickUpLocationName",
                CustomInsertFunc = (s) => (s as CarRentalSegment).ActualPickUpLocation?.Name ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Approximate Total Amount",
                Id = "ApproximateTotalAmount",
                CustomInsertFunc = (s) => (s as CarRentalSegment).ApproximateTotalAmount
            },
            new GdsItemTemplate
            {
                DisplayName = "Arrival Air Vendor Code",
                Id = "ArrivalAirVendorCode",
                CustomInsertFunc = (s) => (s as CarRentalSegment).ArrivalAirVendor?.Code ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Arrival Air Vendor Name",
                Id = "ArrivalAirVendorName",
                CustomInsertFunc = (s) => (s as CarRentalSegment).ArrivalAirVendor?.Name ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Arrival Flight Number",
                Id = "ArrivalFlightNumber",
                CustomInsertFunc = (s) => (s as CarRentalSegment).ArrivalFlightNumber
            },
            new GdsItemTemplate
            {
                DisplayName = "Billing Number",
                Id = "BillingNumber",
                CustomInsertFunc = (s) => GetOptionDataValue(s, "BN")
            },
            new GdsItemTemplate
            {
                DisplayName = "Billing Reference",
                Id = "BillingReference",
                CustomInsertFunc = c => GetOptionDataValue(c, "BR")
            },
            new GdsItemTemplate
            {
                DisplayName = "Booking Source",
                Id = "BookingSource",
                CustomInsertFunc = (s) => GetOptionDataValue(s, "BS")
            },
            new GdsItemTemplate
            {
                DisplayName = "Car Type",
                Id = "CarType",
                CustomInsertFunc = (s) => ((s as CarRentalSegment).CarType as object)?.ToString() ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Confirmation Number",
                Id = "ConfirmationNumber",
                CustomInsertFunc = (s) => (s as CarRentalSegment).ConfirmationNumber ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Corporate Discount",
                Id = "CorporateDiscount",
                CustomInsertFunc = c => GetOptionDataValue(c, "CD")
            },
            new GdsItemTemplate
            {
                DisplayName = "Currency Code",
                Id = "CurrencyCode",
                CustomInsertFunc = (s) => (s as CarRentalSegment).RateTotal?.Currency?.Code ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Drivers License Number",
                Id = "DriversLicenseNumber",
                CustomInsertFunc = (s) => (s as CarRentalSegment).DriversLicenseNumber ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Drop Charge",
                Id = "DropCharge",
                CustomInsertFunc = (s) => (s as CarRentalSegment).DropCharge
            },
            new GdsItemTemplate
            {
                DisplayName = "Drop Location Code",
                Id = "DropLocationCode",
                CustomInsertFunc = (s) => GetOptionDataValue(s, "DO")
            },
            new GdsItemTemplate
            {
                DisplayName = "Drop Location Name",
                Id = "DropLocationName",
                CustomInsertFunc = (s) => (s as CarRentalSegment).DropLocation?.Name ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "End Date Time",
                Id = "EndDateTime",
                CustomInsertFunc = (s) => (s as CarRentalSegment).EndDateTime,
                IsDateTime = true
            },
            new GdsItemTemplate
            {
                DisplayName = "E-Voucher Value",
                Id = "EVoucherValue",
                CustomInsertFunc = (s) => GetOptionDataValue(s, "EVV")
            },
            new GdsItemTemplate
            {
                DisplayName = "Flight Reward Program",
                Id = "FlightRewardProgram",
                CustomInsertFunc = (s) => GetOptionDataValue(s, "FT")
            },
            new GdsItemTemplate
            {
                DisplayName = "Frequent Renter Number",
                Id = "FrequentRenterNumber",
                CustomInsertFunc = (s) => GetOptionDataValue(s, "ID")
            },
            new GdsItemTemplate
            {
                DisplayName = "Rate Is Guaranteed",
                Id = "RateIsGuaranteed",
                CustomInsertFunc = (s) => (s as CarRentalSegment).RateIsGuaranteed
            },
            new GdsItemTemplate
            {
                DisplayName = "Unit Rate Total Amount",
                Id = "UnitRateTotalAmount",
                CustomInsertFunc = (s) => (s as CarRentalSegment).RateTotal?.UnitRateAmount
            },
            new GdsItemTemplate
            {
                DisplayName = "Rate Type",
                Id = "RateType",
                CustomInsertFunc = (s) => (s as CarRentalSegment).RateTotal?.RateType.ToString()
            },
            new GdsItemTemplate
            {
                DisplayName = "Segment Number",
                Id = "SegmentNumber",
                CustomInsertFunc = (s) => (s as CarRentalSegment).SegmentNumber
            },
            new GdsItemTemplate
            {
                DisplayName = "Number Of Cars",
                Id = "NumberOfCars",
                CustomInsertFunc = (s) => (s as CarRentalSegment).SegmentNumberOfCars
            },
            new GdsItemTemplate
            {
                DisplayName = "Segment Status",
                Id = "SegmentStatus",
                CustomInsertFunc = (s) => (s as CarRentalSegment).SegmentStatus ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Special Equipment",
                Id = "SpecialEquipment",
                CustomInsertFunc = c => GetOptionDataValue(c, "SQ")
            },
            new GdsItemTemplate
            {
                DisplayName = "Special Service",
                Id = "SpecialService",
                CustomInsertFunc = c => GetOptionDataValue(c, "SI")
            },
            new GdsItemTemplate
            {
                DisplayName = "Start DateTime",
                Id = "StartDateTime",
                CustomInsertFunc = (s) => (s as CarRentalSegment).StartDateTime,
                IsDateTime = true
            },
            new GdsItemTemplate
            {
                DisplayName = "Tour Number",
                Id = "TourNumber",
                CustomInsertFunc = (s) => (s as CarRentalSegment).TourNumber ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Unit Rate Amount",
                Id = "UnitRateAmount",
                CustomInsertFunc = (s) => (s as CarRentalSegment).RateTotal?.UnitRateAmount
            },
            new GdsItemTemplate
            {
                DisplayName = "Vendor Code",
                Id = "VendorCode",
                CustomInsertFunc = (s) => (s as CarRentalSegment).Vendor?.Code ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Vendor Name",
                Id = "VendorName",
                CustomInsertFunc = (s) => (s as CarRentalSegment).Vendor?.Name ?? string.Empty
            }
        };

        /// <summary>
        /// Hotel placeholders, built anew on each access like the other sets; option-data codes
        /// such as "BS", "CD" and "SI" use the same lookup as the car set.
        /// </summary>
        public static GdsItemTemplate[] HotelSegmentVariables => new GdsItemTemplate[]
        {
            new GdsItemTemplate
            {
                // Each associate remark becomes "Category:Text" and the remarks are joined with "
                // - ", for example two remarks give "A:Late arrival - B:Quiet room"; after the ??
                // the sequence is never null, so the pattern always binds it.
                DisplayName = "Associate Remarks List (Category:Text)",
                Id = "AssociateRemarks",
                CustomInsertFunc = (s) => ((s as HotelSegment).AssociateRemarks?.Select(a => a.Category + ":" + a.Text) ?? Enumerable.Empty<string>()) is IEnumerable<string> items ? string.Join(" - ", items) : string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Booking Source",
                Id = "BookingSource",
                CustomInsertFunc = (s) => GetOptionDataValue(s, "BS")
            },
            new GdsItemTemplate
            {
                DisplayName = "Confirmation Number",
                Id = "ConfirmationNumber",
                CustomInsertFunc = (s) => (s as HotelSegment).ConfirmationNumber ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Corporate Discount",
                Id = "CorporateDiscount",
                CustomInsertFunc = c => GetOptionDataValue(c, "CD")
            },
            new GdsItemTemplate
            {
                DisplayName = "Data Source",
                Id = "DataSource",
                CustomInsertFunc = (s) => (s as HotelSegment).DataSource ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "EndDateTime",
                Id = "EndDateTime",
                CustomInsertFunc = (s) => (s as HotelSegment).EndDateTime,
                IsDateTime = true
            },
            new GdsItemTemplate
            {
                DisplayName = "Frequent Guest Number",
                Id = "FrequentGuestNumber",
                CustomInsertFunc = (s) => GetOptionDataValue(s, "FG")
            },
            new GdsItemTemplate
            {
                DisplayName = "Frequent Flyer Number",
                Id = "FrequentFlyerNumber",
                CustomInsertFunc = (s) => GetOptionDataValue(s, "FT")
            },
            new GdsItemTemplate
            {
                DisplayName = "Multi Level Rate Code",
                Id = "MultiLevelRateCode",
                CustomInsertFunc = (s) => (s as HotelSegment).MultiLevelRateCode ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Number Of Nights",
                Id = "NumberOfNights",
                CustomInsertFunc = (s) => (s as HotelSegment).NumberOfNights
            },
            new GdsItemTemplate
            {
                DisplayName = "Number Of Persons",
                Id = "NumberOfPersons",
                CustomInsertFunc = (s) => (s as HotelSegment).NumberOfPersons
            },
            new GdsItemTemplate
            {
                DisplayName = "Number Of Rooms",
                Id = "NumberOfRooms",
                CustomInsertFunc = (s) => (s as HotelSegment).NumberOfRooms
            },
            new GdsItemTemplate
            {
                DisplayName = "Property Location Code",
                Id = "PropertyLocationCode",
                CustomInsertFunc = (s) => (s as HotelSegment).PropertyLocation?.Code ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Property Location Name",
                Id = "PropertyLocationName",
                CustomInsertFunc = (s) => (s as HotelSegment).PropertyLocation?.Name ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Property Name",
                Id = "PropertyName",
                CustomInsertFunc = (s) => (s as HotelSegment).PropertyName ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Property Number",
                Id = "PropertyNumber",
                CustomInsertFunc = (s) => (s as HotelSegment).PropertyNumber ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Rate Amount",
                Id = "RateAmount",
                CustomInsertFunc = (s) => (s as HotelSegment).RateAmount
            },
            new GdsItemTemplate
            {
                DisplayName = "RateAmount Currency",
                Id = "RateAmountCurrency",
                CustomInsertFunc = (s) => (s as HotelSegment).RateAmountCurrency ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Rate Code",
                Id = "RateCode",
                CustomInsertFunc = (s) => (s as HotelSegment).RateCode ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Rate Is Entered By Agent",
                Id = "RateIsEnteredByAgent",
                CustomInsertFunc = (s) => (s as HotelSegment).RateIsEnteredByAgent
            },
            new GdsItemTemplate
            {
                DisplayName = "Rate Is Guaranteed",
                Id = "RateIsGuaranteed",
                CustomInsertFunc = (s) => (s as HotelSegment).RateIsGuaranteed
            },
            new GdsItemTemplate
            {
                DisplayName = "Segment Number",
                Id = "SegmentNumber",
                CustomInsertFunc = (s) => (s as HotelSegment).SegmentNumber
            },
            new GdsItemTemplate
            {
                DisplayName = "StartDateTime",
                Id = "StartDateTime",
                CustomInsertFunc = (s) => (s as HotelSegment).StartDateTime,
                IsDateTime = true
            },
            new GdsItemTemplate
            {
                DisplayName = "SegmentStatus",
                Id = "StatusCode",
                CustomInsertFunc = (s) => (s as HotelSegment).StatusCode ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Special Information",
                Id = "SpecialInformation",
                CustomInsertFunc = (s) => GetOptionDataValue(s, "SI")
            },
            new GdsItemTemplate
            {
                DisplayName = "Vendor Code",
                Id = "VendorCode",
                CustomInsertFunc =(s) => (s as HotelSegment).Vendor?.Code ?? string.Empty
            },
            new GdsItemTemplate
            {
                DisplayName = "Vendor Name",
                Id = "VendorName",
                CustomInsertFunc = (s) => (s as HotelSegment).Vendor?.Name ?? string.Empty
            },
        };

        /// <summary>
        /// Passenger placeholders for the %PassengersList(...)% form; each function expects a
        /// Person.
        /// </summary>
        public static GdsItemTemplate[] PassengerVariables => new GdsItemTemplate[]
        {
            new GdsItemTemplate()
            {
                // Ignores its argument and reads the booking file shown in the PNR viewer, so
                // every passenger line gets the same total; IsHidden is set on this entry, and any
                // error or empty booking file gives "0".
                DisplayName = "Total passenger number",
                Id = "PassengersCount",
                IsHidden = true,
                CustomInsertFunc = (s) => { try { var pnrInfo = PnrHelper.Instance.CurrentPnrViewerControl.BookingFile; return pnrInfo != null && !pnrInfo.IsEmpty && !pnrInfo.BookingFileContainsNoData ? pnrInfo.Passengers.Count.ToString() : "0"; } catch { return "0"; } }
            },
            new GdsItemTemplate()
            {
                DisplayName = "Passenger Type",
                Id = "PassengerType",
                CustomInsertFunc = (s) => (s as Person).PassengerType != PassengerType.Unknown? (s as Person).PassengerType.ToString() : (s as Person).SpecificPassengerTypeCode
            },
            new GdsItemTemplate()
            {
                DisplayName = "Last name",
                Id = "LastName",
                CustomInsertFunc = (s) => (s as Person).LastName
            },
            new GdsItemTemplate()
            {
                DisplayName = "First name",
                Id = "FirstName",
                CustomInsertFunc = (s) => (s as Person).FirstName
            },
            new GdsItemTemplate()
            {
                DisplayName = "Passenger number",
                Id = "PassengerNumber",
                CustomInsertFunc = (s) => (s as Person).PassengerNumber
            },
        };

        /// <summary>
        /// Invoice remark placeholders; each function expects a BookingFileRemark.
        /// </summary>
        public static GdsItemTemplate[] InvoiceRemarkVariables => new GdsItemTemplate[]
        {
            new GdsItemTemplate()
            {
                // Category is passed through as stored; Number is turned into text, and Text has
                // every "@" replaced with ".".
                DisplayName = "Category",
                Id = "Category",
                CustomInsertFunc = (s) => (s as BookingFileRemark).Category
            },
            new GdsItemTemplate()
            {
                DisplayName = "Number",
                Id = "Number",
                CustomInsertFunc = (s) => (s as BookingFileRemark).Number.ToString()
            },
            new GdsItemTemplate()
            {
                DisplayName = "Text",
                Id = "Text",
                CustomInsertFunc = (s) => (s as BookingFileRemark).Text.Replace("@", ".")
            }
        };

        /// <summary>
        /// Placeholders for one filed-fare quote, used by %ListOfFiledFares(...)%. Amount entries
        /// multiply each fare's per-passenger amount by its passenger count and add the results; a
        /// term with a null fare or passenger list is null and Sum skips it. For example base
        /// amounts of 200 for 2 passengers and 150 for 1 give 550. When the argument is not an
        /// AirFiledFareQuote, each entry returns a fixed literal instead.
        /// </summary>
        internal static GdsItemTemplate[] FiledFareVariables
        => new GdsItemTemplate[]
        {
            new GdsItemTemplate()
            {
                DisplayName = "Quote Number",
                Id = "QuoteNumber",
                CustomInsertFunc = (q) => (q as AirFiledFareQuote)?.Number ?? 1
            },
            new GdsItemTemplate()
            {
                DisplayName = "Plating Carrier Code",
                Id = "PlatingCarrierCode",
                CustomInsertFunc = (q) => (q as AirFiledFareQuote)?.PlatingCarrier?.Code ?? "BA"
            },
            new GdsItemTemplate()
            {
                DisplayName = "Fare Amount",
                Id = "FareAmount",
                CustomInsertFunc = (q) => (q as AirFiledFareQuote)?.Fares?.Sum(s=> s?.BaseAmount * s?.Passengers?.Count)??100
            },
            new GdsItemTemplate()
            {
                DisplayName = "Fare Equivalent Amount",
                Id = "FareEquivalentAmount",
                CustomInsertFunc = (q) =>
                {
                    // Uses the equivalent amounts first, in the same per-passenger-count form as
                    // FareAmount.
                    var feeAmount = (q as AirFiledFareQuote)?.Fares?.Sum(s=> s?.EquivalentAmount*s?.Passengers?.Count) ?? 100;
                    // A zero sum is treated as "no equivalent amount" and replaced by the
                    // base-amount sum; for example equivalents of 0 with base 200 for 2 passengers
                    // give 400, and a quote with no fares stays 0.
                    if (feeAmount == 0)
                    {
                        feeAmount = (q as AirFiledFareQuote)?.Fares?.Sum(s =>s.BaseAmount * s.Passengers?.Count) ?? 100;

                    }
                    // Returned boxed, so the template writes it with the default ToString of its
                    // numeric type.
                    return feeAmount;
                }
            },
            new GdsItemTemplate()
            {
                DisplayName = "Fare Currency",
                Id = "FareCurrency",
                CustomInsertFunc = (q) =>(q as AirFiledFareQuote)?.Fares?.FirstOrDefault()?.BaseAmountCurrency??"GBP"
            },
            new GdsItemTemplate()
            {
                DisplayName = "Fare Equivalent Currency",
                Id = "FareEquivalentCurrency",
                CustomInsertFunc = (q) =>
                {
                    // The first fare's equivalent currency stands for the whole quote.
                    var cur = (q as AirFiledFareQuote)?.Fares?.FirstOrDefault()?.EquivalentAmountCurrency;
                    // A null or empty equivalent currency falls back to the first fare's base
                    // currency, so the currency stays paired with the amount chosen in
                    // FareEquivalentAmount.
                    if (string.IsNullOrEmpty(cur)) cur = (q as AirFiledFareQuote)?.Fares?.FirstOrDefault()?.BaseAmountCurrency??"GBP";
                    return cur;
                }
            },
            new GdsItemTemplate()
            {
                DisplayName = "Total Amount",
                Id = "TotalAmount",
                CustomInsertFunc = (q) => (q as AirFiledFareQuote)?.Fares?.Sum(s=> s?.TotalAmount * s?.Passengers?.Count) ?? 199
            },
            new GdsItemTemplate()
            {
                DisplayName = "Total Amount Currency",
                Id = "TotalAmountCurrency",
                CustomInsertFunc = (q) =>(q as AirFiledFareQuote)?.Fares?.FirstOrDefault()?.TotalAmountCurrency??"USD"
            },
            new GdsItemTemplate()
            {
                DisplayName = "Tax Amount",
                Id = "TaxAmount",
                CustomInsertFunc = (q) => (q as AirFiledFareQuote)?.Fares?.Sum(s=> s?.TaxAmount * s?.Passengers?.Count) ?? 99
            },
            new GdsItemTemplate()
            {
                DisplayName = "Last Date To Ticket",
                Id = "LastDateToTicket ",
                CustomInsertFunc = (q) => (q as AirFiledFareQuote)?.Fares?.Min(f=> f?.TrueLastDateToTicket) ?? DateTime.UtcNow.AddDays(1).Date,
                IsDateTime = true
            },
            new GdsItemTemplate()
            {
                DisplayName = "Commission",
                Id = "Commission",
                CustomInsertFunc = (q) => q is AirFiledFareQuote quote ? quote.CommissionPercentage ?? 0 : 2.5
            },
            new GdsItemTemplate()
            {
                DisplayName = "Endorsement Text",
                Id = "EndorsementText",
                CustomInsertFunc =q=> q == null? "ENDORSEMENT SAMPLE TEXT" :  (q as AirFiledFareQuote).EndorsementLine1 +   (string.IsNullOrEmpty((q as AirFiledFareQuote).EndorsementLine2) ? string.Empty : " " + (q as AirFiledFareQuote).EndorsementLine2) + (string.IsNullOrEmpty((q as AirFiledFareQuote).EndorsementLine3) ? string.Empty : " " + (q as AirFiledFareQuote).EndorsementLine3) 
            },
        };

        /// <summary>
        /// Fills every {Id} or {Id(parameters)} placeholder in template with values that the
        /// matching entry of variables reads from obj, and returns the filled copy. Placeholders
        /// with no matching Id are left in the text unchanged, so a misspelt name shows up
        /// literally in the output. Exceptions from item functions or culture lookups are not
        /// caught here and reach the caller.
        /// </summary>
        public static string GetElementWithDataBasedOnTemplate(string template, GdsItemTemplate[] variables, object obj)
        {
            // Matches are taken from the original template, while the replacements below edit the
            // template variable, so later matches still see their own text because each
            // replacement only touches placeholder text.
            foreach (Match match in new Regex(@"\{([^\}]*)\}").Matches(template))
            {
                if (match.Groups.Count > 1)
                {
                    // Splits "Name(params)" into name and parameter text, for example
                    // "DepartureDateTime(dd MMM yyyy, en-GB)" gives "DepartureDateTime" and "dd
                    // MMM yyyy, en-GB".
                    var additionalParametersRegex = Regex.Match(match.Groups[1].Value, @"(.*)\(([^\)]*)\)");

                    if(additionalParametersRegex.Success)
                    {
                        // Parameterized element

                        var itemVariableFuncData = variables.FirstOrDefault(a => a.Id.StartsWith(additionalParametersRegex.Groups[1].Value));

                        if (itemVariableFuncData != null)
                        {
                            // Parameters are split on commas and semicolons and trimmed, so a date
                            // format that itself contains a comma or semicolon splits into extra
                            // parts.
                            string[] parameters = additionalParametersRegex.Groups[2].Value.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).ToArray();

                            var replaceValue = itemVariableFuncData.CustomInsertFunc(obj);

                            // Only date entries use parameters; a parameterized placeholder on any
                            // other entry, or with other than exactly two parameters, is left
                            // unreplaced.
                            if(itemVariableFuncData.IsDateTime)
                            {
                                if(parameters.Length == 2 && replaceValue is DateTime )
                                {
                                    string format = parameters[0];
                                    // An unknown culture name throws CultureNotFoundException
                                    // here, which GetGdsData shows as a warning.
                                    var culture = CultureInfo.GetCultureInfo(parameters[1]);

                                    var value = (DateTime)itemVariableFuncData.CustomInsertFunc(obj);

                                    // Formatted in the requested culture and then upper-cased, so
                                    // a month name such as "Mar" becomes "MAR".
                                    string a = value.ToString(format, culture).ToUpper();
                                    template = template.Replace(match.Value, a);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Plain placeholders need an exact, case-sensitive Id match.
                        var itemVariableFuncData = variables.FirstOrDefault(a => a.Id == match.Groups[1].Value);

                        if(itemVariableFuncData != null)
                        {
                            // Replaces every occurrence of this placeholder at once, so a repeated
                            // placeholder is filled on its first match and later matches find
                            // nothing left to change; a null value becomes an empty string.
                            template = template.Replace("{" + itemVariableFuncData.Id + "}", itemVariableFuncData.CustomInsertFunc(obj)?.ToString() ?? string.Empty);
                        }
                    }
                }
            }
            return template;
        }
        
        /// <summary>
        /// Looks up the optional-data entry with the given code, ignoring case, on a car or hotel
        /// segment and returns its description; the first matching entry wins, and no match, no
        /// optional data or any other object type gives an empty string.
        /// </summary>
        private static string GetOptionDataValue(object segment, string code)
        {
            if(segment is CarRentalSegment carRentalSegment)
                return carRentalSegment.OptionalData?.FirstOrDefault(o => string.Equals(o.Code, code, StringComparison.OrdinalIgnoreCase))?.Description ?? string.Empty;

            if(segment is HotelSegment hotelSegment)
                return hotelSegment.OptionalData?.FirstOrDefault(o => string.Equals(o.Code, code, StringComparison.OrdinalIgnoreCase))?.Description ?? string.Empty;

            return string.Empty;
        }
    }
}
