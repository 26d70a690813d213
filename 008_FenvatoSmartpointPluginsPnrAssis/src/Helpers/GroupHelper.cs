/*
 * Maps a designer group to the data it shows and to the view model that renders it. Three services
 * are resolved once from the plugin container into static fields, and both methods read from them.
 * GetGroupContext hands back the current booking's segment list for the five segment group types
 * and null for every other type. GetGroupViewModel picks a view model per group type and passes it
 * the booking-file data, GDS flag or ticket info it needs.
 */
using Autofac;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;
using Fenvato.SmartpointPro.Container;
using Fenvato.SmartpointPro.Framework.Interfaces;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers
{
    public class GroupHelper
    {
        /// <summary>
        /// Static initializers run when the class is first used, so the container must already be
        /// able to resolve these services by then.
        /// </summary>
        private static IBookingFileService bookingFileService = PnrAssistContainer.Instance.Resolve<IBookingFileService>();
        private static ITraveldataService travelDataService = PnrAssistContainer.Instance.Resolve<ITraveldataService>();
        private static ITicketService ticketService = PnrAssistContainer.Instance.Resolve<ITicketService>();

        public static object GetGroupContext(AccountActivityGroup group)
        {
            switch (group.Type)
            {
                case eGroupType.AirSegments:
                    // The collection is returned as the service holds it, so the caller reads the
                    // current booking's segments directly.
                    return bookingFileService.AirSegments;
                case eGroupType.HotelSegments:
                    return bookingFileService.HotelSegments;
                case eGroupType.CarSegments:
                    return bookingFileService.CarSegments;
                    case eGroupType.SurSegments:
                    return bookingFileService.SurSegments;
                case eGroupType.TurSegments:
                    return bookingFileService.TurSegments;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unlike GetGroupContext, any type without a case here throws, and that includes the
        /// segment group types.
        /// </summary>
        public static ControlsGroupViewModel GetGroupViewModel(AccountActivityGroup group)
        {
            switch (group.Type)
            {
                case eGroupType.Unknown:
                case eGroupType.Controls:
                case eGroupType.Remarks:
                case eGroupType.Accounting:
                    // These four group types share the generic controls view model.
                    return new ControlsGroupViewModel(group);
                case eGroupType.FiledFare:
                    return new FiledFareGroupViewModel(group, bookingFileService.CurrentBookingFile.FiledFares);
                case eGroupType.Pax:
                    return new PassengerGroupViewModel(group, bookingFileService);
                case eGroupType.FormOfPayment:
                    // The last argument is true only when the current GDS is Apollo.
                    return new FormOfPaymentGroupViewModel(group, bookingFileService.CurrentBookingFile.FormOfPayment, travelDataService.CurrentGds == TravelData.Gds.Apollo);
                case eGroupType.Ticketing:
                    // Ticket info is fetched once, when the view model is created.
                    return new TicketGroupViewModel(group, ticketService.GetCurrentPnrTicketInfo());
                case eGroupType.Snapshot:
                    return new SnapshotViewModel(group, travelDataService, bookingFileService);
                default:
                    throw new System.ArgumentException("Group type not supported");
            }
        }
    }
}
