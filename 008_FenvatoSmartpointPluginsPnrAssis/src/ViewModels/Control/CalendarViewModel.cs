/*
 * Keeps a date control's state in two linked forms, a nullable DateTime and a text Value, and
 * setting either one updates the other. Text is parsed first with the control's DateFormat,
 * through an en-US clone whose short date pattern is that format. If that fails, it tries "MMyy",
 * then "M/d/yyyy", then a general conversion. Validate checks only that a mandatory field is not
 * empty.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.Smartpoint.Enterprise.Model;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control
{
    public class CalendarViewModel : ControlViewModelBase
    {
        /// <summary>
        /// Copied from the control's DateFormat. When it is null, CultureWithFormattedPeriod falls
        /// back to the current culture.
        /// </summary>
        internal string displayPattern;
        private DateTime? selectedTime;

        private readonly CultureInfo specificCulture;

        public CalendarViewModel(Enterprise.Model.Control control)
            : base(control)
        {
            this.displayPattern = control.DateFormat;
            this.specificCulture = CultureInfo.CreateSpecificCulture("en-US");
        }

        /// <summary>
        /// A new clone is built on every read, so callers can never change the stored en-US
        /// instance.
        /// </summary>
        public CultureInfo CultureWithFormattedPeriod
        {
            get
            {
                CultureInfo ci = CultureInfo.CurrentCulture;

                if (this.displayPattern != null)
                {
                    //clone the culture so we don't modify the application culture
                    ci = (CultureInfo)this.specificCulture.Clone();

                    //set the date format on the cloned culture
                    ci.DateTimeFormat.ShortDatePattern = this.displayPattern;
                }

                return ci;
            }
        }

        public DateTime? SelectedTime
        {
            get
            {
                return selectedTime;
            }

            set
            {
                // This guard ends the round trip. The setter writes Value, which parses the text
                // and assigns SelectedTime again. Because a date is already selected, that pass
                // keeps the same year, arrives at the same date and stops here.
                if (selectedTime != value)
                {
                    selectedTime = value;
                    this.Value = selectedTime == null ? string.Empty : selectedTime.Value.ToString(displayPattern, CultureWithFormattedPeriod);
                    OnPropertyChanged("SelectedTime");
                }
            }
        }

        public override string NoFormatAppliedValue
        {
            // Returns the date's default string for the current culture when a date is set, or the
            // raw stored text otherwise.
            get { return SelectedTime != null && SelectedTime > DateTime.MinValue ? SelectedTime.Value.ToString() : value; }
        }

        public override string Value
        {
            get
            {
                // The getter formats with the invariant culture, while the setter parses with the
                // en-US clone.
                return this.SelectedTime != null && this.SelectedTime > DateTime.MinValue 
                    ? ((DateTime)this.SelectedTime).ToString(this.displayPattern, CultureInfo.InvariantCulture) 
                    : this.value;
            }

            set
            {
                // Skipping identical text avoids parsing again and raising a second notification.
                if (this.value == value)
                {
                    return;
                }

                this.value = value;
                if (!string.IsNullOrEmpty(value))
                {
                    DateTime temp;
                    if (DateTime.TryParseExact(value, displayPattern, CultureWithFormattedPeriod, DateTimeStyles.None, out temp))
                    {
                        // A pattern without a year parses into the current year. A result more
                        // than two days before today is moved to next year; for example, a day a
                        // week ago becomes that day next year.
                        int yearCorrection = temp < DateTime.Today.AddDays(-2) ? temp.Year + 1 : temp.Year;

                        if (this.selectedTime.HasValue)
                        {
                            // An existing selection's year takes priority over that correction.
                            yearCorrection = this.selectedTime.Value.Year;
                        }

                        this.SelectedTime = new DateTime(yearCorrection, temp.Month, temp.Day);
                    }
                    else if (DateTime.TryParseExact(value, "MMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out temp))
                    {
                        // Month-and-year text gives the first day of that month.
                        this.SelectedTime = temp;
                    }
                    else if (DateTime.TryParseExact(value, "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out temp))
                    {
                        this.SelectedTime = temp;
                    }
                    else
                    {
                        // Convert.ToDateTime uses the current culture and throws FormatException
                        // for text it cannot read.
                        this.SelectedTime = Convert.ToDateTime(value);
                    }
                }
                else
                {
                    // Empty or null text clears the date.
                    this.SelectedTime = null;
                }

                OnPropertyChanged("Value");
            }
        }

        public override ValidationResult Validate()
        {
            HasError = false;
            // Only an empty mandatory value fails; badly formatted text is not checked here.
            if (IsMandatory && string.IsNullOrEmpty(Value))
            {
                this.ToolTip = this.ToolTip = Resources.MandatoryValidationRule_The_field_is_mandatory;
                HasError = true;
            }

            return new ValidationResult(!HasError, HasError ? ToolTip : string.Empty);
        }
    }
}
