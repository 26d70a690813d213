// Stand-in for the host's terminal control: the terminal window an entry came from, its connection and mode.
// A DependencyObject (WindowsBase) so that it loads without WPF's PresentationFramework.
using System.Windows;
using System.Windows.Controls;
using Fenvato.Smartpoint.Common;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint
{
    public class TEControl : DependencyObject
    {
        private object terminalRtb;

        public Connection Connection { get; set; } = new Connection();

        public Gds Gds => Connection.ConnectionType.Gds;

        public TerminalMode TerminalMode { get; set; }

        public SmartTerminalWindow SmartTerminalWindow { get; set; } = new SmartTerminalWindow();

        /// <summary>The terminal's rich text box (WPF; none here).</summary>
        public RichTextBox TerminalRTB
        {
            get { return (RichTextBox)terminalRtb; }
            set { terminalRtb = value; }
        }
    }
}
