// Stand-in for the host's terminal control: the terminal window an entry came from, its connection, mode and storage.
// A DependencyObject (WindowsBase) so that it loads without WPF's PresentationFramework.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Fenvato.Smartpoint.Common;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint
{
    public class TEControl : DependencyObject
    {
        private readonly Dictionary<string, object> storage = new Dictionary<string, object>();

        private object terminalRtb;

        private object contextMenu;

        /// <summary>Tells this terminal from the others.</summary>
        public Guid Guid { get; } = Guid.NewGuid();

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

        public string LastEntry { get; set; }

        public SmartTerminalWindow SmartTerminalWindow { get; set; } = new SmartTerminalWindow();

        public bool IsApolloSpecialCharactersModeEnabled { get; set; }

        /// <summary>The second terminal window of a split display.</summary>
        public TEControl Sibling { get; set; }

        /// <summary>The terminal's rich text box (WPF; none here).</summary>
        public RichTextBox TerminalRTB
        {
            get { return (RichTextBox)terminalRtb; }
            set { terminalRtb = value; }
        }

        public void StoreValueInTerminalStorage(string key, object value) => storage[key] = value;

        public object GetObjectFromTerminalStorage(string key) => storage.TryGetValue(key, out object value) ? value : null;

        public bool KeyExistsInTerminalStorage(string key) => storage.ContainsKey(key);
    }
}
