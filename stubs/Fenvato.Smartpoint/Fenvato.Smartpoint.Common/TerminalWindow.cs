// Stand-in for the host's terminal modes and terminal window.

namespace Fenvato.Smartpoint.Common
{
    public enum TerminalMode
    {
        Cryptic,
        AA,
        HoteOne,
        CarOne
    }

    /// <summary>The window that holds a terminal: its busy/ready state.</summary>
    public class SmartTerminalWindow
    {
        public bool IsProcessing { get; private set; }

        public void ShowProcessing() => IsProcessing = true;

        public void ShowReady() => IsProcessing = false;
    }
}
