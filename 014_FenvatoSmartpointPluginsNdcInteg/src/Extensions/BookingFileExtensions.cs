/*
 * Classifies a booking file as NDC or GDS and works out its NDC ticketing state from header lines,
 * air segments, vendor locators and remarks. IsValidNdcBooking is the central test: the NDC banner
 * in a header line, at least one segment rated Found or above by IsNdcSegment, an NDC carrier
 * among the segments, and vendor-locator or divided-booking data. The ticketing and mixed-segment
 * checks build on it, and the fare-quote check compares segment status codes named in a terminal
 * entry. The core checks time themselves and log the elapsed milliseconds in a finally block, so
 * the time is logged whether they return or throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Enums;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions
{
    internal static class BookingFileExtensions
    {
        internal static bool IsNdcBooking(this BookingFile bookingFile)
        {
            var stopWatch = Stopwatch.StartNew();
            try
            {
                // Each header line is upper-cased before the banner search, and a null file or a
                // file without data returns false before any header is read.
                return bookingFile != null
                && !bookingFile.BookingFileContainsNoData
                && bookingFile.HeaderLines != null
                && bookingFile.HeaderLines.Any(a => a.ToUpper().Contains(UnlocalizableResources.NdcBannerText));
            }
            finally
            {
                stopWatch.Stop();
                Tracing.LogInformation($"NDC: IsNdcBooking Time Taken: {stopWatch.ElapsedMilliseconds} ms");
            }
        }

        /// <summary>
        /// Returns the best segment rating when all four conditions hold, and NotFound otherwise. A
        /// null file fails the banner check, so it gives NotFound rather than an exception.
        /// </summary>
        internal static NdcSegmentStatus IsValidNdcBooking(this BookingFile bookingFile)
        {
            var stopWatch = Stopwatch.StartNew();
            try
            {
                if (bookingFile.IsNdcBooking())
                {
                    var ndcSegmentStatus = bookingFile.GetNdcSegmentStatus();
                    // Comparing the integer values counts every rating ranked at or above Found,
                    // not just Found itself.
                    if (((int)ndcSegmentStatus >= (int)NdcSegmentStatus.Found) && bookingFile.AnyNdcCarrier() 
                        && (bookingFile.IsVendorLocatorDataExists || bookingFile.IsDividedBookingsExist))
                    {
                        return ndcSegmentStatus;
                    }
                }

                return NdcSegmentStatus.NotFound;
            }
            finally
            {
                stopWatch.Stop();
                Tracing.LogInformation($"NDC: IsValidNdcBooking Time Taken: {stopWatch.ElapsedMilliseconds} ms");
            }
        }

        /// <summary>
        /// Rates each air segment, sorts the ratings highest first and returns the first one that
        /// is at least Found. With no segments, or none qualifying, FirstOrDefault gives the enum's
        /// zero value, which the caller compares against Found again. Each rating call logs its own
        /// timing.
        /// </summary>
        private static NdcSegmentStatus GetNdcSegmentStatus(this BookingFile bookingFile)
        {
            var stopWatch = Stopwatch.StartNew();
            try
            {
                return bookingFile.AirSegments
                    .Select(IsNdcSegment)
                    .OrderByDescending(s => s)
                    .FirstOrDefault(s => s >= NdcSegmentStatus.Found);
            }
            finally
            {
                stopWatch.Stop();
                Tracing.LogInformation($"NDC: GetNdcSegmentStatus Time Taken: {stopWatch.ElapsedMilliseconds} ms");
            }
        }

        /// <summary>
        /// Passes the carrier code of every air segment, duplicates included, to NdcCarrierHelper,
        /// which decides whether any of them is an NDC carrier.
        /// </summary>
        private static bool AnyNdcCarrier(this BookingFile bookingFile)
        {
            var stopWatch = Stopwatch.StartNew();
            try
            {
                return NdcCarrierHelper.AnyNdcCarrier(bookingFile.AirSegments.Select(segments => segments.Carrier.Code).ToList());
            }
            finally
            {
                stopWatch.Stop();
                Tracing.LogInformation($"NDC: AnyNdcCarrier Time Taken: {stopWatch.ElapsedMilliseconds} ms");
            }
        }

        /// <summary>
        /// A segment with the air NDC indicator rates Found when confirmed, and
        /// FoundWithScheduleChange when confirmed-to-change or unable-to-sell; any other status on
        /// such a segment rates NotFound. A segment without the indicator rates Found only when its
        /// status is open-for-sale.
        /// </summary>
        private static NdcSegmentStatus IsNdcSegment(AirSegment s)
        {
            var stopWatch = Stopwatch.StartNew();
            try
            {
                if (s.HasAirNdcIndicator())
                {
                    if (s.SegmentStatusCode.IsSameAs(Fenvato.TravelData.SegmentStatusCode.Confirmed))
                    {
                        return NdcSegmentStatus.Found;
                    }
                    else if (s.SegmentStatusCode.IsSameAs(Fenvato.TravelData.SegmentStatusCode.ConfirmedtoChange) 
                        || s.SegmentStatusCode.IsSameAs(Fenvato.TravelData.SegmentStatusCode.UnableToSell))
                    {
                        return NdcSegmentStatus.FoundWithScheduleChange;
                    }
                }
                else if (s.SegmentStatusCode.IsSameAs(SegmentStatusCode.OpenForSale))
                {
                    return NdcSegmentStatus.Found;
                }

                return NdcSegmentStatus.NotFound;
            }
            finally
            {
                stopWatch.Stop();
                Tracing.LogInformation($"NDC: IsNdcSegment Time Taken: {stopWatch.ElapsedMilliseconds} ms");
            }
        }

        /// <summary>
        /// Detects an NDC booking whose air segments have all been flown, using vendor locators
        /// with an NDC vendor code in place of live segments. The file is dereferenced at once, so
        /// callers must pass a non-null file. Here the banner match is made on the raw header text,
        /// without upper-casing.
        /// </summary>
        internal static bool IsNdcBookingNoSegments(this BookingFile bookingFile)
        {
            return !bookingFile.BookingFileContainsNoData
                && !bookingFile.AirSegments.Any(a => !a.FlightHaveBeenFlown)
                && bookingFile.HeaderLines != null
                && bookingFile.IsVendorLocatorDataExists
                && NdcCarrierHelper.AnyNdcCarrier(bookingFile.VendorLocators.Select(locators => locators.Vendor.Code).ToList())
                && bookingFile.HeaderLines.Any(a => a.Contains(UnlocalizableResources.NdcBannerText));
        }

        /// <summary>
        /// Returns ScheduleChange when the last ticket remark is numbered after the last
        /// itinerary-modified remark. It returns Ticketed when ticket remarks exist and no
        /// itinerary-modified remark does, and NotTicketed in every other case, including a null
        /// file. For example, ticket remark 7 after itinerary-modified remark 4 gives
        /// ScheduleChange, while ticket remark 3 before remark 5 gives NotTicketed.
        /// </summary>
        internal static NdcBookingStatus IsNdcBookingTicketed(this BookingFile bookingFile)
        {
            var isNdcBookingTicketed = false;
            
            // Ticketing information located in the booking file in the "invoice remarks" if the “Authorization Number” and “DCS MIRROR INFO ADDED” exist.
            // To determine the ticketed booking, the ticket date must be compared with the itinerary modified date in the “invoice remarks” if both dates exist.
            // A booking is ticketed, if the ticket date is greater than the itinerary modified date.
            if (bookingFile != null)
            {
                bool isNdcBooking = bookingFile.IsValidNdcBooking() >= NdcSegmentStatus.Found;

                // Ticket evidence needs a valid NDC booking, a general remark with the ticket-note
                // text, and an invoice remark with the ticket-remark text. A single invoice remark
                // with the cancelled text makes the evidence false whatever else is present.
                bool authorizationNumberExist = isNdcBooking &&
                        bookingFile.Remarks != null &&
                        bookingFile.Remarks.Any(a => a != null && a.Text != null && a.Text.Contains(UnlocalizableResources.NdcTicketNoteCheck)) &&
                        bookingFile.InvoiceRemarks != null &&
                        bookingFile.InvoiceRemarks.Any(a => a != null && a.Text != null && a.Text.Contains(UnlocalizableResources.NdcTicketRemarkCheck)) &&
                        !bookingFile.InvoiceRemarks.Any(a => a != null && a.Text != null && a.Text.Contains(UnlocalizableResources.NdcTicketCancelledRemarkCheck));

                //changed from first to last to avoid the CTRX cases.
                var latestItineraryModifiedLocation = bookingFile?.InvoiceRemarks?.LastOrDefault(a => a != null && a.Text != null && a.Text.Contains(UnlocalizableResources.ItineraryModified))?.Number;
                // Both positions are the Number of the last matching invoice remark, so later
                // remarks win. Each is null when no remark matches or InvoiceRemarks is null.
                var latestTktLocation = bookingFile?.InvoiceRemarks?.LastOrDefault(a => a != null && a.Text != null && a.Text.Contains(UnlocalizableResources.NdcTicketRemarkCheck))?.Number;

                // A null InvoiceRemarks list is treated as having no itinerary-modified remark.
                if (bookingFile.InvoiceRemarks != null && bookingFile.InvoiceRemarks.Any(a => a != null && a.Text != null && a.Text.Contains(UnlocalizableResources.ItineraryModified)))
                {
                    // This is true only when both positions exist and the ticket remark comes
                    // later, so a ticket remark that comes before the itinerary change leaves the
                    // booking untreated as ticketed.
                    isNdcBookingTicketed = authorizationNumberExist && latestTktLocation.HasValue && latestItineraryModifiedLocation.HasValue
                        && latestTktLocation.GetValueOrDefault() > latestItineraryModifiedLocation.GetValueOrDefault();
                }
                else
                {
                    isNdcBookingTicketed = authorizationNumberExist;
                }

                //Tracing log
                Tracing.LogInformation(
                    $"{UnlocalizableResources.isValidNdcBooking}{isNdcBooking} \n " +
                    $"{UnlocalizableResources.isTicketed}{authorizationNumberExist} \n" +
                    $"{UnlocalizableResources.tktLocation}{latestTktLocation} \n" +
                    $"{UnlocalizableResources.itineraryModifiedLocation}{latestItineraryModifiedLocation} " +
                    $"{UnlocalizableResources.isNdcBookingTicketed}{isNdcBookingTicketed}");

                // This repeats the ticketed condition of the itinerary-modified branch, so that
                // case is reported as ScheduleChange rather than Ticketed.
                if (bookingFile.InvoiceRemarks != null && bookingFile.InvoiceRemarks.Any(a => a != null && a.Text != null && a.Text.Contains(UnlocalizableResources.ItineraryModified)) && authorizationNumberExist && latestTktLocation.HasValue && latestItineraryModifiedLocation.HasValue
                && (latestTktLocation.GetValueOrDefault() > latestItineraryModifiedLocation.GetValueOrDefault()))
                {
                    return NdcBookingStatus.ScheduleChange;
                }
            }

            if (isNdcBookingTicketed)
            {
                return NdcBookingStatus.Ticketed;
            }

            return NdcBookingStatus.NotTicketed;
        }

        /// <summary>
        /// True for a valid NDC booking in which at least one air segment rates NotFound, that is,
        /// NDC and non-NDC segments are mixed.
        /// </summary>
        internal static bool IsNdcBookingWithMixedSegments(this BookingFile bookingFile)
        {
            return bookingFile.IsValidNdcBooking() >= NdcSegmentStatus.Found && bookingFile.AirSegments.Any(a => IsNdcSegment(a) == NdcSegmentStatus.NotFound);
        }

        /// <summary>
        /// Decides from a fare-quote terminal entry whether the segments it names all share one
        /// status code. A range form such as S1-3 and a dotted form such as S2.4 collect the status
        /// codes of the segments they name.
        /// </summary>
        internal static bool IsNdcFareQuoteWithoutMixedSegments(this BookingFile bookingFile, Gds gds, string terminalEntry)
        {
            var defaultFarequotePattern = @"^?[S][0-9]?";
            var farequoteByHyphenPattern = @"^?[S][0-9]{1}?\p{Pd}[0-9]";
            var farequoteWithoutHyphenPattern = @"^?[S][0-9]{1}?\.[0-9]";

            var segmentStatusCodes = new List<string>();

            // An entry that matches the plain pattern but neither the range nor the dotted form
            // names no segment list, so it passes without looking at the booking.
            if (Regex.IsMatch(terminalEntry, defaultFarequotePattern) && !Regex.IsMatch(terminalEntry, farequoteByHyphenPattern) && !Regex.IsMatch(terminalEntry, farequoteWithoutHyphenPattern))
            {
                return true;
            }

            if (Regex.IsMatch(terminalEntry, farequoteByHyphenPattern))
            {
                // Only the first match is parsed. A requested segment number missing from the
                // booking gives a null segment, which is skipped.
                var segmentNumbers = Regex.Match(terminalEntry, farequoteByHyphenPattern).Value.Replace("S", string.Empty).Split('-').Select(int.Parse).ToList();
                if (segmentNumbers.Any())
                {
                    // Expands the two ends into every number between them: S1-3 splits to [1, 3]
                    // and then becomes 1, 2, 3. A reversed range such as S3-1 gives a negative
                    // count, which Enumerable.Range rejects with an ArgumentOutOfRangeException.
                    segmentNumbers = Enumerable.Range(segmentNumbers.First(), segmentNumbers.Last() - segmentNumbers.First() + 1).ToList();
                    foreach (var segmentNumberItem in segmentNumbers)
                    {
                        var segment = bookingFile.AirSegments.FirstOrDefault(airSegments => airSegments.SegmentNumber == segmentNumberItem);
                        if (segment != null)
                            segmentStatusCodes.Add(segment.SegmentStatusCode);
                    }
                }
            }
            else if (Regex.IsMatch(terminalEntry, farequoteWithoutHyphenPattern))
            {
                // A dotted entry such as S2.4 names single segments, so only 2 and 4 are checked
                // and no range is built.
                var segmentNumbers = Regex.Match(terminalEntry, farequoteWithoutHyphenPattern).Value.Replace("S", string.Empty).Split('.').Select(int.Parse).ToList();
                if (segmentNumbers.Any())
                {
                    foreach (var segmentNumberItem in segmentNumbers)
                    {
                        var segment = bookingFile.AirSegments.FirstOrDefault(airSegments => airSegments.SegmentNumber == segmentNumberItem);
                        if (segment != null)
                            segmentStatusCodes.Add(segment.SegmentStatusCode);
                    }
                }
            }

            // True only when exactly one distinct code was collected. An entry with no matching
            // segments gives an empty list and false, and so do two segments sharing a code plus a
            // third segment with another code.
            if (segmentStatusCodes.Distinct().ToList().Count == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false when the entry is longer than three characters and its fourth character is
        /// a digit from 1 to 9, for example ABC2, without checking the booking. Otherwise it
        /// returns whether the booking is a valid NDC booking with mixed segments.
        /// </summary>
        internal static bool IsNdcTicketingWithMixedSegments(this BookingFile bookingFile, string terminalEntry)
        {
            var ticketformatRegexPattern = new Regex("^[1-9]*$");
            if (terminalEntry.Length > 3)
            {
                if (ticketformatRegexPattern.IsMatch(terminalEntry.Substring(3, 1)))
                {
                    return false;
                }

                if (bookingFile.IsNdcBookingWithMixedSegments())
                {
                    return true;
                }
            }
            else if (bookingFile.IsNdcBookingWithMixedSegments())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A GDS booking is a non-null, end-transacted file with data and at least one air segment,
        /// and without the NDC banner. The comparison with true treats a null segment list as
        /// having no segments.
        /// </summary>
        internal static bool IsGdsBooking(this BookingFile bookingFile)
        {
            return bookingFile != null && !bookingFile.IsNdcBooking() && bookingFile.HasBeenEndTransacted && !bookingFile.BookingFileContainsNoData && bookingFile.AirSegments?.Any() == true;
        }
    }
}
