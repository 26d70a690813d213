// Stand-in for the host's terminal entry event arguments.
using System;
using System.Collections.ObjectModel;

namespace Fenvato.Smartpoint.Common
{
    public class TerminalEventArgs : EventArgs
    {
        public string TerminalEntry { get; set; }

        public bool Handled { get; set; }

        public TEControl TEControl { get; set; }

        /// <summary>The host's reply lines (in the response event).</summary>
        public ReadOnlyCollection<string> TerminalResponse { get; set; }
    }
}
