// Stand-in for the host's terminal control: the terminal window an entry came from, its connection and the
// lines on its screen. The WPF parts (rich text box, window) are made only when asked for, so that code
// that needs no WPF runs without them.
using System.Collections.Generic;
using System.Windows.Threading;

namespace Fenvato.Smartpoint.Common
{
    public class TEControl
    {
        private object terminalRtb;

        public TerminalConnection Connection { get; set; } = new TerminalConnection();

        public Fenvato.TravelData.Gds Gds { get; set; } = Fenvato.TravelData.Gds.Galileo;

        /// <summary>The lines shown on this terminal's screen.</summary>
        public List<string> ScreenLines { get; } = new List<string>();

        /// <summary>Entries the agent can recall, newest last.</summary>
        public List<string> CommandHistory { get; } = new List<string>();

        public object SmartTerminalWindow { get; set; }

        public Dispatcher Dispatcher => Dispatcher.CurrentDispatcher;

        public Fenvato.Smartpoint.Controls.SmartRichTextBox TerminalRTB =>
            (Fenvato.Smartpoint.Controls.SmartRichTextBox)(terminalRtb ?? (terminalRtb = new Fenvato.Smartpoint.Controls.SmartRichTextBox(this)));

        public void AddToCommandHistory(string command, bool addAtEnd = true)
        {
            if (addAtEnd) CommandHistory.Add(command);
            else CommandHistory.Insert(0, command);
        }

        public void FormatTEControl()
        {
        }
    }
}
