// Stand-in for the host's terminal entry event arguments.
using System;

namespace Fenvato.Smartpoint.Common
{
    public class TerminalEventArgs : EventArgs
    {
        public string TerminalEntry { get; set; }

        public bool Handled { get; set; }

        public TEControl TEControl { get; set; }
    }
}
