using System;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{    
    /// <summary>
    /// Interaction logic for DecodeSection.xaml
    /// </summary>
    public partial class DecodeSection
    {
        /// <summary>
        /// Air Segment
        /// </summary>
        private AirSegment airSegment;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="showOrigin">flag to decide whther to show origin</param>
        /// <param name="showDestination">flag to decide whther to show destination</param>
        /// <param name="showAirline">flag to decide whther to show showAirline</param>
        /// <param name="showFlightDetails">flag to decide whther to show showFlightDetails</param>
        /// <param name="showAircraft">flag to decide whther to show showAircraft</param>
        /// <param name="showOperatedBy">flag to decide whther to show showOperatedBy</param>
        public DecodeSection(bool showOrigin, bool showDestination, bool showAirline, bool showFlightDetails, bool showAircraft, bool showOperatedBy)
        {
            InitializeComponent();
            // The Runs in the XAML bind to this object's properties.
            DataContext = this;

            if (!showOrigin)
            {
                // Each named Span holds its own LineBreak, so removing a section leaves no blank
                // line behind.
                Inlines.Remove(this.OriginAirport);
            }

            if (!showDestination)
            {
                Inlines.Remove(this.DestinationAirport);
            }

            if (!showAirline)
            {
                Inlines.Remove(this.Airline);
            }

            if (!showFlightDetails)
            {
                // This Span holds both the terminal info and the flying time, so hiding it removes
                // both.
                Inlines.Remove(this.FlightDetails);
            }

            if (!showAircraft)
            {
                Inlines.Remove(this.Equipment);
            }

            if (!showOperatedBy)
            {
                Inlines.Remove(this.OperatingAirline);
            }
        }

        /// <summary>
        /// Air Segment
        /// </summary>
        public AirSegment Segment
        {
            set
            {
                // No change notification is raised, so a binding that has already read a value
                // does not refresh when this is set.
                this.airSegment = value;
            }
        }

        /// <summary>
        /// Origin
        /// </summary>
        public string Origin
        {
            get
            {
                return this.airSegment.Origin.Name.ToUpper() + ", " + this.airSegment.Origin.CityName.ToUpper();
            }
        }

        /// <summary>
        /// Destination
        /// </summary>
        public string Destination
        {
            get
            {
                return this.airSegment.Destination.Name.ToUpper() + ", " + this.airSegment.Destination.CityName.ToUpper();
            }
        }

        /// <summary>
        /// Vendor
        /// </summary>
        public string Vendor
        {
            get
            {
                return this.airSegment.Carrier.Name.ToUpper();
                
            }
        }

        /// <summary>
        /// Operated by
        /// </summary>
        public string OperatedBy
        {
            get
            {
                return this.airSegment.OperatedBy.Name.ToUpper();
            }
        }

        /// <summary>
        /// Access the terminal information
        /// </summary>
        public string TerminalInfo
        {
            get
            {
                string terminalInfo = string.Empty;
                if (!string.IsNullOrEmpty(this.airSegment.OriginTerminal))
                {
                    terminalInfo += "DEPARTS " + this.airSegment.Origin.Code + " TERMINAL " + this.airSegment.OriginTerminal;
                    // The separator is added only when both terminals are known. Terminals "1" and
                    // "2" give "DEPARTS … TERMINAL 1 - ARRIVES … TERMINAL 2"; with neither, the
                    // result is empty.
                    terminalInfo += !string.IsNullOrEmpty(this.airSegment.DestinationTerminal) ? " - " : string.Empty;
                }

                if (!string.IsNullOrEmpty(this.airSegment.DestinationTerminal))
                {
                    terminalInfo += "ARRIVES " + this.airSegment.Destination.Code + " TERMINAL " + this.airSegment.DestinationTerminal;
                }
                
                return terminalInfo.ToUpper();
            }
        }

        /// <summary>
        /// Get the final flying time
        /// </summary>
        public string FlyingTime
        {
            get
            {
                // Minutes are zero-padded, so 2 h 5 min shows as "2:05". Hours is the total hour
                // count, so whole days in the duration are included.
                return ((int)this.airSegment.Duration.TotalHours).ToString() + ":" + this.airSegment.Duration.Minutes.ToString("00");
            }
        }

        /// <summary>
        /// Get the aircraft detail
        /// </summary>
        public string Aircraft
        {
            get
            {
                 // Only a null name shows UNKNOWN; an empty name displays as empty.
                 if (this.airSegment.EquipmentType.Name == null)
                    return "UNKNOWN";
                else
                    return airSegment.EquipmentType.Name.ToUpper();
            }
        }
    }
}
