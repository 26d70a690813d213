/*
 * Helpers on AccountActivityGroup that decide whether a group is tied to booking segments, fetch
 * those segments from the booking file service, and build the matching group view model. Air,
 * Hotel, Car, Sur and Tur groups are contextual, and each of them gets its segment list.
 * Form-building group types get their own view model classes, fed from the current booking file,
 * the travel data service or the ticket service.
 */
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Extensions
{
	public static class AccountActivityGroupExtensions
	{
        /// <summary>
        /// A null group is not contextual. Only the five segment-backed types return true.
        /// </summary>
        public static bool IsContextualGroup(this AccountActivityGroup activityGroup)
        {
            if (activityGroup == null)
            {
                return false;
            }

            return (activityGroup.Type == eGroupType.Air || activityGroup.Type == eGroupType.Hotel || activityGroup.Type == eGroupType.Car
                || activityGroup.Type == eGroupType.Sur || activityGroup.Type == eGroupType.Tur);
        }

        /// <summary>
        /// Uses the same five types as IsContextualGroup and returns the service's own segment
        /// collection for them. Any other type gets a new empty list. A null group throws on
        /// reading Type.
        /// </summary>
        public static IEnumerable<Segment> GetGroupContext(this AccountActivityGroup activityGroup, IBookingFileService bookingFileService)
        {
            switch (activityGroup.Type)
            {
                case eGroupType.Air:
                    return bookingFileService.AirSegments;
                case eGroupType.Hotel:
                    return bookingFileService.HotelSegments;
                case eGroupType.Car:
                    return bookingFileService.CarSegments;
                case eGroupType.Sur:
                    return bookingFileService.SurSegments;
                case eGroupType.Tur:
                    return bookingFileService.TurSegments;
            }
            return new List<Segment>();
        }

        /// <summary>
        /// The three create/select group types all share the generic ControlsGroupViewModel.
        /// FormOfPayment is also told whether the current GDS is Amadeus. Every type not listed,
        /// including the five contextual segment types, throws ArgumentException.
        /// </summary>
        public static ControlsGroupViewModel GetGroupViewModel(this AccountActivityGroup activityGroup, IBookingFileService bookingFileService, ITraveldataService travelDataService, ITicketService ticketService)
        {
            switch (activityGroup.Type)
            {
                case eGroupType.CreateGroup:
                case eGroupType.SelectGroup:
                case eGroupType.SambaSelectGroup:
                    return new ControlsGroupViewModel(activityGroup);
                case eGroupType.FiledFare:
                    return new FiledFareGroupViewModel(activityGroup, bookingFileService.CurrentBookingFile.FiledFares);
                case eGroupType.Passenger:
                    return new PassengerGroupViewModel(activityGroup, bookingFileService);
                case eGroupType.FormOfPayment:
                    return new FormOfPaymentGroupViewModel(activityGroup, bookingFileService.CurrentBookingFile.FormOfPayment, travelDataService.CurrentGds == Gds.Amadeus);
                case eGroupType.Ticket:
                    return new TicketGroupViewModel(activityGroup, ticketService.GetCurrentPnrTicketInfo());
                case eGroupType.Snapshot:
                    return new SnapshotViewModel(activityGroup, travelDataService, bookingFileService);
                default:
                    throw new ArgumentException("Group type not supported");
            }
        }
	}
}
