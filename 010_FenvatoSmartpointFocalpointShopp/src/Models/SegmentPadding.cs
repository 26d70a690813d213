/*
 * Holds the character widths of the columns in a flight segment line and raises a change
 * notification whenever one is set, so views bound to these values relayout. The constructor sets
 * the default widths. When policy is enabled it narrows each column by one and the equipment type
 * column by two. That shrinks the total from 36 to 27 characters.
 */
using Fenvato.Smartpoint.Enterprise.Models;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models
{
    public class SegmentPadding : BasePropertyChangedModel
    {
        private int lineNumberPad;

        private int carrierSymbolPad;

        private int flightNumberPad;

        private int startDatePad;

        private int startTimePad;

        private int endTimePad;

        private int dateChangeIndicatorPad;

        private int equipmentTypePad;

        /// <summary>
        /// Values are assigned through the setters, so each default raises its own change
        /// notification.
        /// </summary>
        public SegmentPadding(bool isPolicyEnabled)
        {
            this.LineNumberPad = 2;
            this.CarrierSymbolPad = 2;
            this.FlightNumberPad = 6;
            this.StartDatePad = 7;
            this.StartTimePad = 6;
            this.EndTimePad = 5;
            this.DateChangeIndicatorPad = 2;
            this.EquipmentTypePad = 6;

            // Tracing the defaults under policy: line number becomes 1, carrier 1, flight 5, start
            // date 6, start time 5, end time 4, date change 1 and equipment 4.
            if (isPolicyEnabled)
            {
                this.LineNumberPad -= 1;
                this.CarrierSymbolPad -= 1;
                this.FlightNumberPad -= 1;
                this.StartDatePad -= 1;
                this.StartTimePad -= 1;
                this.EndTimePad -= 1;
                this.DateChangeIndicatorPad -= 1;
                this.EquipmentTypePad -= 2;
            }
        }

        /// <summary>
        /// Every setter raises the notification even when the new value equals the old one.
        /// </summary>
        public int LineNumberPad
        {
            get
            {
                return this.lineNumberPad;
            }

            set
            {
                this.lineNumberPad = value;
                this.OnPropertyChanged(nameof(this.LineNumberPad));
            }
        }

        public int CarrierSymbolPad
        {
            get
            {
                return this.carrierSymbolPad;
            }

            set
            {
                this.carrierSymbolPad = value;
                this.OnPropertyChanged(nameof(this.CarrierSymbolPad));
            }
        }

        public int FlightNumberPad
        {
            get
            {
                return this.flightNumberPad;
            }

            set
            {
                this.flightNumberPad = value;
                this.OnPropertyChanged(nameof(this.FlightNumberPad));
            }
        }

        public int StartDatePad
        {
            get
            {
                return this.startDatePad;
            }

            set
            {
                this.startDatePad = value;
                this.OnPropertyChanged(nameof(this.StartDatePad));
            }
        }

        public int StartTimePad
        {
            get
            {
                return this.startTimePad;
            }

            set
            {
                this.startTimePad = value;
                this.OnPropertyChanged(nameof(this.StartTimePad));
            }
        }

        public int EndTimePad
        {
            get
            {
                return this.endTimePad;
            }

            set
            {
                this.endTimePad = value;
                this.OnPropertyChanged(nameof(this.EndTimePad));
            }
        }

        public int DateChangeIndicatorPad
        {
            get
            {
                return this.dateChangeIndicatorPad;
            }

            set
            {
                this.dateChangeIndicatorPad = value;
                this.OnPropertyChanged(nameof(this.DateChangeIndicatorPad));
            }
        }

        public int EquipmentTypePad
        {
            get
            {
                return this.equipmentTypePad;
            }

            set
            {
                this.equipmentTypePad = value;
                this.OnPropertyChanged(nameof(this.EquipmentTypePad));
            }
        }
    }
}
