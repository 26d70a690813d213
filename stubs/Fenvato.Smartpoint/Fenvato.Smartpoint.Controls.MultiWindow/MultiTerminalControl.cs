// Stand-in for the host's multi-window terminal area: its terminal windows.
using System.Collections.Generic;
using Fenvato.Smartpoint.Common;

namespace Fenvato.Smartpoint.Controls.MultiWindow
{
    public class MultiTerminalControl
    {
        public List<ISmartTerminalWindow> Windows { get; } = new List<ISmartTerminalWindow>();
    }
}
