using System.Linq;
using Fenvato.Smartpoint.Enterprise.Utilities;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.SmartpointPro.Framework.Interfaces;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers
{
    /// <summary>
    /// Class responsible of the form fields validation
    /// </summary>
    public class ValidationManager : IValidationManager
    {
        /// <summary>
        /// Instance of the BookingFileService
        /// </summary>
        private IBookingFileService bookingFileService;

        public ValidationManager(IBookingFileService bookingFileService)
        {
            this.bookingFileService = bookingFileService;
        }

        /// <summary>
        /// Sets the value of the IsMandatory property in the controls depending on the config return value
        /// </summary>
        /// <param name="viewModel">The form view model reference</param>
        public void SetUpMandatories(DynamicFormViewModel viewModel)
        {
            foreach (var group in viewModel.GroupViewModels)
            {
                // When the group is mandatory, every control it validates here is mandatory too,
                // whatever the control's own setting says.
                bool isGroupMandatory = this.IsMandatory(group.Group.MandatoryWhen);
                group.IsMandatory = isGroupMandatory;

                // Controls with ValidateFromIdFky set are skipped, so their IsMandatory value is
                // left unchanged.
                foreach (var control in group.Controls.Where(c => !c.control.ValidateFromIdFky.HasValue))
                {
                    control.IsMandatory = isGroupMandatory || this.IsMandatory(control.control.MandatoryWhen);
                }
            }
        }

        /// <summary>
        /// Checks if the field is mandatory or not by checking the config
        /// </summary>
        /// <param name="mandatoryWhen">the mandatoryWhen config value</param>
        /// <returns>true or false depending on mandatoryWhen and bookingFileService conditions</returns>
        public bool IsMandatory(string mandatoryWhen)
        {
            // Codes are case sensitive; null or any unknown code counts as not mandatory, the same
            // as "NM".
            switch (mandatoryWhen)
            {
                case "NM":
                    {
                        return false;
                    }

                case "AM":
                    {
                        return true;
                    }

                case "IA":
                    {
                        return this.bookingFileService.AirSegments.Any();
                    }

                case "IH":
                    {
                        return this.bookingFileService.HotelSegments.Any();
                    }

                case "IC":
                    {
                        return this.bookingFileService.CarSegments.Any();
                    }

                case "IR":
                    {
                        // This checks the booking file's segments for a hold passenger name or
                        // ticketing time limit entry, not the typed segment lists used by the
                        // other cases.
                        return this.bookingFileService.CurrentBookingFile.Segments.Any(p => p.SegmentType == TravelData.SegmentType.HoldPassengerName || p.SegmentType == TravelData.SegmentType.TicketingTimeLimit);
                    }

                case "NA":
                    {
                        return !this.bookingFileService.AirSegments.Any();
                    }

                case "NH":
                    {
                        return !this.bookingFileService.HotelSegments.Any();
                    }

                default:
                    {
                        return false;
                    }
            }
        }
    }
}
