/*
 * Static helpers for the shopping module that work through UIHelper.Instance.CurrentTEControl and
 * CoreHelper's general storage. They marshal popups onto the terminal control's dispatcher, format
 * times to the host's 12 or 24 hour setting, build fare id strings from an airfare's PTC and
 * passenger counts, compress segment numbers into dot-separated ranges, read or clear stored
 * flight pass data under NonLocalizableResources.PREPAYKEY, ask yes/no questions, map PTC codes to
 * passenger types, and check whether a shop option matches a fare already filed in a booking file
 * by total amount and air segments.
 */
using System;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common;
using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Extensions;
using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Properties;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.TravelData;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.TravelData.ContentBroker.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Helpers
{
    public class UI
    {
        /// <summary>
        /// Shows a popup with the given message on the current terminal control
        /// </summary>
        /// <param name="message">The message to display</param>
        /// <param name="time">How long the popup is shown</param>
        public static void ShowPopup(string message, int time)
        {
            // BeginInvoke queues the delegate on the terminal control's dispatcher and returns at
            // once, so callers on background threads can use this, but the popup appears later,
            // not before the method returns.
            UIHelper.Instance.CurrentTEControl.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                UIHelper.Instance.ShowPopup(message, time);
            }));
        }

        /// <summary>
        /// Returns the 12 or 24 hour time format depending on the software settings.
        /// </summary>
        /// <param name="dateTime">The parameter to be formatted in the Time string.</param>
        /// <returns>Time string of 12 or 24 hour format.</returns>
        public static string ToTimeString(DateTime dateTime)
        {
            string result = string.Empty;

            // Any exception falls back to the 24 hour format.
            try
            {
                ////MQHost12HrClk modifier will hold the structure of the timeformat
                //     '  =  12hour time format  by pad left 5 zeros
                //     '& =  24hour time format
                if (UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.IsTwelveHoursTimeSetting.HasValue)
                {
                    // An explicit host setting wins over the Apollo default below; a null or
                    // missing step in this chain throws and lands in the catch block.
                    if (UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.IsTwelveHoursTimeSetting.Value)
                    {
                        result = GetTwelveHourTime(dateTime);
                    }
                    else
                    {
                        result = GetTwentyFourHourTime(dateTime);
                    }
                }
                ////Apollo does not support this settting so the time will default to twelve 
                else if (UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds == TravelData.Gds.Apollo)
                {
                    result = GetTwelveHourTime(dateTime);
                }
                else
                {
                    result = GetTwentyFourHourTime(dateTime);
                }
            }
            catch (Exception)
            {
                // The host settings may not be available yet, so use the default format.
                result = GetTwentyFourHourTime(dateTime);
            }

            return result;
        }

        private static string GetTwentyFourHourTime(DateTime dateTime)
        {
            // Hours and minutes are zero-padded to two digits each, then padded right to five
            // characters so the result is as wide as the twelve hour form; 9:05 gives "0905 " and
            // 17:40 gives "1740 ".
            return (dateTime.Hour.ToString().PadLeft(2, '0') + dateTime.Minute.ToString().PadLeft(2, '0')).PadRight(5, ' ');
        }

        private static string GetTwelveHourTime(DateTime dateTime)
        {
            string result = string.Empty;
            int intHour = dateTime.Hour;
            string strAmPm = "A";

            // Hours from 12 to 23 get "P", and every hour except 12 itself drops by 12, so 12:15
            // stays "1215P" while 14:30 becomes "230P".
            if (dateTime.Hour >= 12)
            {
                if (intHour != 12)
                {
                    intHour -= 12;
                }

                strAmPm = "P";
            }

            // The hour is not padded, so the width varies; 14:30 builds "230P", which becomes "
            // 230P" after the left pad, while 10:05 is already "1005A" and gets no padding.
            result = intHour.ToString() + dateTime.Minute.ToString().PadLeft(2, '0') + strAmPm;
            return result.PadLeft(5, ' ');
        }

        /// <summary>
        /// Gets the fareId from an airfare with a complete details.
        /// </summary>
        /// <param name="fare">The airfare.</param>
        /// <returns>The rail fareId.</returns>
        public static string GetRailFareId(Airfare fare, Collection<Person> lstPassengers)
        {
            // DeterminePtc takes the fare's specific passenger type code if it is not blank,
            // otherwise the simple form of its passenger type, upper-cased in both cases.
            var ptcCode = fare.DeterminePtc();
            // The quantity is the number of passengers on the fare, not the size of lstPassengers,
            // which RailHelper receives separately.
            var fareQuantity = fare.Passengers.Count().ToString();
            return RailHelper.Instance.CreateFareIdString(ptcCode, fareQuantity, lstPassengers);
        }

        /// <summary>
        /// Gets the fareId from an airfare with a complete details.
        /// </summary>
        /// <param name="fare">The airfare.</param>
        /// <returns>The fareId.</returns>
        public static string GetFareId(Airfare fare, Collection<Person> lstPassengers)
        {
            string fareId = string.Empty;

            string ptcCode = fare.DeterminePtc();
            // Only the first passenger's age is used, and only when it has a value; an empty list
            // leaves the PTC unchanged.
            if (lstPassengers.Count > 0)
            {
                if (lstPassengers[0].Age.HasValue)
                {
                    // The nullable age prints as its number and is padded to at least two digits,
                    // so an age of 8 gives "08" and an age of 12 stays "12".
                    var age = lstPassengers[0].Age.ToString().PadLeft(2, '0');
                    ptcCode = ptcCode + age;
                }
            }

            // For PTC "CNN", age 8 and two passengers on the fare, this builds "/CNN08/2/", which
            // the next line wraps as "#/CNN08/2/#".
            fareId = fareId + "/" + ptcCode + "/" + fare.Passengers.Count() + "/";
            fareId = "#" + fareId + "#";

            return fareId;
        }

        /// <summary>
        /// Runs are detected in input order and the list is never sorted, so 3, 2 gives "3.2" and a
        /// duplicate such as 2, 2 gives "2.2".
        /// </summary>
        public static string GetGalileoFormatFromListOfNumbers(List<int> listNumbers)
        {
            var manualQItems = string.Empty;
            ////Group the numbers. i.e. 1, 2, 3, 5, 7, 8, 9
            ////This should result in 1-3.5.7-9
            // First, create a list for each consecutive number
            // e.g {{1, 2, 3}, {5}, {7, 8, 9}}
            // This can easily be formatted into a command
            var segments = new List<List<int>>();
            var currentSegment = new List<int>();
            segments.Add(currentSegment);

            // With an empty list the seed value 1 is added to the first segment, so the method
            // returns "1" rather than an empty string.
            int lastItem = 1;
            if (listNumbers.Count > 0)
            {
                // Seeding with the first number makes it match on the first loop pass, so it joins
                // the segment already in the list instead of leaving that segment empty.
                lastItem = listNumbers[0];
            }
            else
            {
                currentSegment.Add(lastItem);
            }

            foreach (int j in listNumbers)
            {
                // lastItem always holds the value that would continue the current run; 1, 2, 3, 5
                // extends to 3, then 5 differs from the expected 4 and opens a new segment.
                if (lastItem == j)
                {
                    currentSegment.Add(j);
                    lastItem = lastItem + 1;
                }
                else
                {
                    currentSegment = new List<int>();
                    segments.Add(currentSegment);
                    currentSegment.Add(j);
                    lastItem = j + 1;
                }
            }

            ////Now format them
            ////Separate segments by a '.'
            foreach (var segment in segments)
            {
                ////If the first and last segement ids are the same,
                ////then just enter one segment. i.e. 1
                if (segment.First().Equals(segment.Last()))
                {
                    manualQItems = manualQItems + segment.First();
                }
                else
                {
                    ////If the first and last segment ids are different,
                    ////make it a range. i.e. 7-8
                    manualQItems = manualQItems + segment.First() + "-" + segment.Last();
                }

                // Every segment gets a trailing dot, and the last one is stripped below; segments
                // is never empty, so the string always ends with a dot at that point.
                manualQItems += ".";
            }

            ////Take off the last '.'
            if (manualQItems.EndsWith("."))
            {
                manualQItems = manualQItems.Substring(0, manualQItems.Length - 1);
            }

            return manualQItems;
        }

        public static Dictionary<TEControl, List<PrePayModel>> GetFlightPassInfo()
        {
            Dictionary<TEControl, List<PrePayModel>> fPasses = null;
            try
            {
                // Any exception from the lookup or the cast is swallowed, so callers get null in
                // that case and must check for it.
                fPasses = (Dictionary<TEControl, List<PrePayModel>>)CoreHelper.Instance.GetObjectFromGeneralStorage(NonLocalizableResources.PREPAYKEY);
            }
            catch (Exception)
            {
                // ignore
            }

            return fPasses;
        }

        public static bool UseFlightPassInSearch(string flightPassName)
        {
            var continueSearch = false;
            var currentWindow = UIHelper.Instance.CurrentSmartTerminalWindow;
            var result = UIHelper.Instance.ShowMessageBox("Do you want to use the FlightPass selected for '" + flightPassName + "'?", "Flight Pass.",
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);

            // Answering anything other than Yes removes the flight pass entry under the same key
            // that GetFlightPassInfo reads.
            if (result == MessageBoxResult.Yes)
                continueSearch = true;
            else
                CoreHelper.Instance.RemoveGeneralStorageFor(NonLocalizableResources.PREPAYKEY);

            return continueSearch;
        }

        public static bool ConfirmMultipleFareFiling()
        {
            // The two prompt resources are separated by a blank line.
            var message = Resources.PROMPT_FOR_MULTI_PTC_FARE_FILING_1 + Environment.NewLine + Environment.NewLine + Resources.PROMPT_FOR_MULTI_PTC_FARE_FILING_2;

            var result = UIHelper.Instance.ShowMessageBox(message, MessageBoxButton.YesNo, MessageBoxImage.Question);
            return result == MessageBoxResult.Yes;
        }

        public static PassengerType GetPassengerType(string ptcCode)
        {
            var passengerType = PassengerType.AdultPassengerType;

            // Matching is exact and case-sensitive; any code not listed, including lowercase
            // variants and null, falls to the default adult type.
            switch (ptcCode)
            {
                case "APC":
                case "CCA":
                case "CHR":
                case "CNN":
                case "CSB":
                case "DNN":
                case "ECH":
                case "ENN":
                case "FBC":
                case "FGC":
                case "FHC":
                case "FNN":
                case "GNN":
                case "INN":
                case "JNN":
                case "LNN":
                case "MDP":
                case "MIC":
                case "MNN":
                case "PNN":
                case "SAC":
                case "SUC":
                case "TNN":
                case "UNN":
                case "UNR":
                case "VNN":
                case "WNN":
                case "XNN":
                case "YNN":
                case "ZCO":
                case "ZCU":
                case "ZEC":
                case "ZNN":
                    passengerType = PassengerType.ChildPassengerType;
                    break;
                case "API":
                case "APS":
                case "ENF":
                case "FBI":
                case "FGI":
                case "FNF":
                case "GIF":
                case "GIS":
                case "INF":
                case "INR":
                case "INS":
                case "INX":
                case "INY":
                case "ISR":
                case "ITF":
                case "ITS":
                case "JNF":
                case "JNS":
                case "LIF":
                case "MIF":
                case "MNF":
                case "MNS":
                case "MSS":
                case "SNF":
                case "SNS":
                case "TNF":
                case "WBI":
                case "WBS":
                case "ZEI":
                case "ZUI":
                    passengerType = PassengerType.InfantPassengerType;
                    break;
                default:
                    passengerType = PassengerType.AdultPassengerType;
                    break;
            }

            return passengerType;
        }
        public static bool IsChildOrInfantPassengerType(Person passenger)
        {
            // An adult passenger type returns false without checking the specific code; only other
            // non-child, non-infant types fall through to the translator check on
            // SpecificPassengerTypeCode.
            if (passenger.PassengerType == PassengerType.AdultPassengerType)
            {
                return false;
            }
            else if (passenger.PassengerType == PassengerType.ChildPassengerType || passenger.PassengerType == PassengerType.InfantPassengerType)
            {
                return true;
            }
            else if (new TravelCodeTranslator().IsChildOrInfantPassengerType(passenger.SpecificPassengerTypeCode))
            {
                return true;
            }

            return false;
        }
		
		public static bool CheckSameFiledFares(BookingFile bookingFile, FlightShopOption shopOption)
		{
			bool areSameFares = false;
			// A null booking file or shop option, or a file with no filed fares, gives false.
			if ((bookingFile != null) && (shopOption != null))
			{
				if ((bookingFile.FiledFares != null) && (bookingFile.FiledFares.Count > 0))
				{
					areSameFares = bookingFile.FiledFares.Any(x => AreTheSameFareQuote(x, shopOption.FareQuote));
				}
			}

			return areSameFares;
		}

		private static bool AreTheSameFareQuote(AirFiledFareQuote airFiledFareQuote, AirfareQuote airfareQuote)
		{
			// A filed quote matches when any one of its fares has a total equal to the quote's
			// total fare amount and the segments match; the segment check does not depend on the
			// fare, so it runs again for each fare whose amount matches.
			return airFiledFareQuote.Fares.Any(f => f.TotalAmount == airfareQuote.TotalFareAmount
										   && AreTheSameOriginDestinations(airFiledFareQuote.Segments, airfareQuote.OriginDestinations));
		}
		private static bool AreTheSameOriginDestinations(ReadOnlyCollection<Segment> segmentsAifFilleFareQuote, ReadOnlyCollection<AirOriginDestination> originDestinationAirFareQuote)
		{
			bool compareResults = false;
			if ((segmentsAifFilleFareQuote != null) && (originDestinationAirFareQuote != null))
			{
				// Only the first origin-destination and its first solution are compared, so a
				// multi-leg quote is matched against its first leg's segments only.
				var originDestination = originDestinationAirFareQuote.FirstOrDefault();
				if (originDestination != null)
				{
					var solutions = originDestination.Solutions.FirstOrDefault();
					if (solutions != null)
					{
						if (segmentsAifFilleFareQuote.Count == solutions.Segments.Count)
						{
							bool sameSegments = true;
							// The loop stops at the first pair that differs, and segment order
							// must be the same in both lists.
							for (int i = 0; (i < segmentsAifFilleFareQuote.Count) && (sameSegments); i++)
							{
								sameSegments = AreSegmentsEquals(segmentsAifFilleFareQuote[i], solutions.Segments[i]);
							}
							compareResults = sameSegments;
						}
					}
				}
			}
			return compareResults;
		}

		private static bool AreSegmentsEquals(Segment segment, AirSegment airSegment)
		{
			bool compareResult = false;
			// A filed segment that is not an AirSegment never matches; two air segments match when
			// their ToString text and booking class are both equal.
			if (segment is AirSegment)
			{
				AirSegment currentAirSegment = segment as AirSegment;
				compareResult = currentAirSegment.ToString().Equals(airSegment.ToString()) && currentAirSegment.BookingClass == airSegment.BookingClass;
			}
			return compareResult;
		}
	}
}
