// Stand-in for the host's terminal control: the terminal window an entry came from, its connection and mode.
// A DependencyObject (WindowsBase) so that it loads without WPF's PresentationFramework.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint
{
    public class TEControl : DependencyObject
    {
        private object terminalRtb;

        private object contextMenu;

        /// <summary>Tells this terminal from the others.</summary>
        public Guid Guid { get; } = Guid.NewGuid();

        /// <summary>The last entry the terminal sent to the host.</summary>
        public string LastEntry => HostTerminal.SentEntries.LastOrDefault();

        /// <summary>What a plug-in keeps on the terminal.</summary>
        public object Tag { get; set; }

        /// <summary>The terminal's context menu (WPF; none here).</summary>
        public ContextMenu ContextMenu
        {
            get { return (ContextMenu)contextMenu; }
            set { contextMenu = value; }
        }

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
