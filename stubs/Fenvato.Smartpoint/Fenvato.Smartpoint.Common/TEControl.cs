// Stand-in for the host's terminal control: a plain object naming the terminal window an entry came from,
// with the terminal's own storage and its host connection.
using System.Collections.Generic;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Common
{
    public class TEControl
    {
        private readonly Dictionary<string, object> storage = new Dictionary<string, object>();

        public HostConnection Connection { get; set; } = new HostConnection();

        public Gds Gds => Connection.ConnectionType.Gds;

        public ISmartpointWindow SmartTerminalWindow { get; set; }

        public bool IsApolloSpecialCharactersModeEnabled { get; set; }

        /// <summary>The second terminal window of a split display.</summary>
        public TEControl Sibling { get; set; }

        public void StoreValueInTerminalStorage(string key, object value) => storage[key] = value;

        public object GetObjectFromTerminalStorage(string key) => storage.TryGetValue(key, out object value) ? value : null;

        public bool KeyExistsInTerminalStorage(string key) => storage.ContainsKey(key);
    }
}
