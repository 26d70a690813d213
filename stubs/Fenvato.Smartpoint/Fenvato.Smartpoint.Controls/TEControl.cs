// Stand-in for the host's terminal control: the terminal window an entry came from, its host connection,
// its last entry and its rich text box.
using System.Windows.Controls;
using Fenvato.Smartpoint.Common;

namespace Fenvato.Smartpoint.Controls
{
    public class TEControl
    {
        // Held as object so that the control's plain members work where WPF does not run.
        private object terminalRtb;

        public Connection Connection { get; set; } = new Connection();

        public string LastEntry { get; set; }

        public RichTextBox TerminalRTB => (RichTextBox)(terminalRtb ?? (terminalRtb = new RichTextBox()));
    }
}
