/*
 * Adds line padding for the highlighting plugin on top of the standard booking class group, so the
 * line's columns still line up when policy indicators, a brand column and journey time take space.
 * Both constructors call the base first and then SetPolicyIndent. SetPolicyIndent reads
 * BookingClasses, so it must run after the base has filled them in.
 */
using System;
using System.Collections.ObjectModel;
using Fenvato.TravelData;
using Fenvato.Smartpoint.AirAvailability.Module.Std.Models;
using Fenvato.Smartpoint.AirAvailability.Module.Std.ViewModels;
using static Fenvato.Smartpoint.AirAvailability.Module.Std.Helpers.DisplayFormat;
using Fenvato.Smartpoint.AirAvailability.Module.Std.Helpers;

namespace Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.Helpers
{
    public class BookingClassGroup : Fenvato.Smartpoint.AirAvailability.Module.Std.Helpers.BookingClassGroup
    {
        /// <summary>
        /// Form for groups with no brand column: it passes false for brandable and second group, so
        /// only the policy indent applies.
        /// </summary>
        public BookingClassGroup(int groupMax, bool isJourneyTimeRequested, int numberCalculateBookingClassGroup,
            ProcessBookingClassGroup bookingClassGroup, ReadOnlyCollection<AirBookingClass> bookingClassAvailability,bool isPolicyEnabled) :
            base(groupMax, isJourneyTimeRequested, numberCalculateBookingClassGroup, bookingClassGroup, bookingClassAvailability)
        {
            SetPolicyIndent(isPolicyEnabled,false,false);
        }

        /// <summary>
        /// Brand-aware form: passing isSecondGroup as true reserves one column, plus six more when
        /// the carrier is brandable.
        /// </summary>
        public BookingClassGroup(int groupMax, bool isJourneyTimeRequested, int numberCalculateBookingClassGroup,
            ProcessBookingClassGroup bookingClassGroup, ReadOnlyCollection<AirBookingClass> bookingClassAvailability,
            bool carrierIsBrandable, bool isSponsoredFlight, bool isPolicyEnabled) : base(groupMax, isJourneyTimeRequested, numberCalculateBookingClassGroup, bookingClassGroup, bookingClassAvailability,
            carrierIsBrandable, isSponsoredFlight)
        {
            SetPolicyIndent(isPolicyEnabled,carrierIsBrandable,true);
        }


        /// <summary>
        /// Sets LineIndent and NumberPadChars from a 58-column budget that loses 3 columns per
        /// booking class, 9 when policies are shown, the brand indent, and 6 more for journey time.
        /// </summary>
        private void SetPolicyIndent(bool isPolicyEnabled, bool carrierIsBrandable, bool isSecondGroup)
        {
            if (BookingClasses != null)
            {
                int brandIndent = 0;
                int policyIndicatorsIndent = isPolicyEnabled ? 9 : 0;
                if (isSecondGroup)
                {
                    brandIndent = 1;
                    if (carrierIsBrandable)
                    {
                        brandIndent += 6;
                    }
                }
                // Example: 5 classes, policy enabled, brandable second group gives 58 - 15 - 9 - 7
                // = 27, which drops to 21 with journey time, so LineIndent is 22 spaces.
                int indent = 58 - BookingClasses.Count * 3 - policyIndicatorsIndent - brandIndent;
                if (IsJourneyTimeRequested)
                    indent -= 6;
                LineIndent = string.Empty.PadLeft(indent + 1, ' ');
                if (BookingClasses.Count < MaximumNumberOfBookingClasses && LineNumber == 1)
                {
                    var nc = (MaximumNumberOfBookingClasses - BookingClasses.Count) * 3;
                    NumberPadChars = string.Empty.PadLeft(nc, ' ');
                }
                else if (BookingClasses.Count < 0)
                {
                    NumberPadChars = string.Empty.PadLeft(30, ' ');
                }
            }
            else if (isPolicyEnabled)
            {
                NumberPadChars = string.Empty.PadLeft(21, ' ');
            }
        }

    }
}
