// Stand-in for the host's plug-in command event arguments.
using System;
using System.Collections.Generic;

namespace Fenvato.Smartpoint.Helpers.Core
{
    public class InvokePluginCommandEventArgs : EventArgs
    {
        public Dictionary<string, object> Parameters { get; set; }
    }
}
