/*
 * Renders one availability line for a flight. Its booking classes become clickable
 * BookingClassItem spans, and padding aligns the text that follows them.
 */
namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    using System;
    using System.Linq;
    using System.Windows.Documents;
    using Fenvato.Smartpoint.CommonLibrary.ExtensionMethods;

    /// <summary>
    /// Interaction logic for LccInterceptorAvailabilityLine.xaml
    /// </summary>
    public partial class LccInterceptorAvailabilityLine : Span
    {
        public LccInterceptorAvailabilityLine(LccInterceptorFlight flight)
        {
            this.InitializeComponent();
            this.DataContext = this;
            this.Flight = flight;

            this.LoadBookingClasses();
        }

        public LccInterceptorFlight Flight { get; set; }

        /// <summary>
        /// Empty for a flight connecting from another one, so only the first flight of a connection
        /// shows its origin.
        /// </summary>
        public string OriginCode
        {
            get
            {
                string origin = string.Empty;
                if (this.Flight.ConnectingFromFlight == null)
                {
                    origin = this.Flight.OriginCode;
                }

                return origin;
            }
        }

        public string BookingClassesPadding
        {
            get
            {
                // Counts each class as two characters plus one space between classes, then pads to
                // 30 columns. Five classes with no extra text take 14 columns, giving 16 spaces; a
                // longer list is clamped to no padding.
                int padding = 30 - (this.Flight.MoreBookingClasses.Length + (Flight.BookingClasses.Length * 2) + (this.Flight.BookingClasses.Length - 1));
                padding = padding < 0 ? 0 : padding;
                return string.Empty.PadLeft(padding);
            }
        }

        private void LoadBookingClasses()
        {
            this.Flight.BookingClasses.ToList()
                                      .ForEach(bookingClass => this.BookingClassesSpan.Inlines.Add(new BookingClassItem(bookingClass, this.Flight)));
        }
    }
}
