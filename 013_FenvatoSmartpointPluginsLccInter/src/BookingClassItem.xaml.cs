/*
 * Renders one clickable booking class of a flight and, on click, sells one seat in it through the
 * current terminal. The click builds a long sell command, shows the terminal's reply as the
 * current terminal content and sets LccInterceptor.IsApisNeeded when the reply holds a >ZAPIS/
 * line. It then refreshes the booking file.
 */
namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.TravelData.Factory;
    using Fenvato.Smartpoint.Helpers.PNR;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Interaction logic for BookingClassItem.xaml
    /// </summary>
    public partial class BookingClassItem : Span
    {
        public BookingClassItem(string bookingClass, LccInterceptorFlight flight)
        {
            this.InitializeComponent();
            this.BookingClass = bookingClass;
            this.Flight = flight;
            this.DataContext = this;
        }

        public string BookingClass { get; set; }

        public LccInterceptorFlight Flight { get; set; }

        private void Hyperlink_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the first character of the trimmed class is sold, so "Y9" sells class Y; a
            // blank class would make Substring throw.
            string longSellCommand = Helper.BuildLongSellCommand(this.Flight, this.BookingClass.Trim().Substring(0, 1), 1);
            CommunicationFactory terminalEmulator = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory as CommunicationFactory;
            ReadOnlyCollection<string> outputLines = terminalEmulator.SendTerminalCommand(longSellCommand, "MD", string.Empty, ")>", string.Empty, true);
            TerminalOutputScreen paragraph = new TerminalOutputScreen(outputLines);
            UIHelper.Instance.SetTerminalContent(UIHelper.Instance.CurrentTEControl, paragraph, true);

            if (Helper.CheckThereIsApisMessage(outputLines.ToList().AsReadOnly()))
            {
                LccInterceptor.IsApisNeeded = true;
            }

            Helper.RefreshPNR();
        }
    }
}
