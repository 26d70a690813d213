// Stand-in for the host's UI helper: the terminal-window-activated event, raised by the host.
using System;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public class UIHelper
    {
        public static UIHelper Instance { get; } = new UIHelper();

        public event EventHandler OnTerminalWindowActivated;

        public void RaiseTerminalWindowActivated() => OnTerminalWindowActivated?.Invoke(this, EventArgs.Empty);
    }
}
