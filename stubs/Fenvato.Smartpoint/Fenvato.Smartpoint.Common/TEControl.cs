// Stand-in for the host's terminal control: a plain object naming the terminal window an entry came from.
namespace Fenvato.Smartpoint.Common
{
    public class TEControl
    {
        /// <summary>The terminal's host connection; null while the terminal is not connected.</summary>
        public HostConnection Connection { get; set; }

        public TerminalRichTextBox TerminalRTB { get; } = new TerminalRichTextBox();
    }
}
