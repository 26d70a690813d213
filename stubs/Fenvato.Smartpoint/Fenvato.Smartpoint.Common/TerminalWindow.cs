// Stand-in for the host's terminal modes and terminal window.
using System.Windows;

namespace Fenvato.Smartpoint.Common
{
    public enum TerminalMode
    {
        Cryptic,
        AA,
        HoteOne,
        CarOne
    }

    /// <summary>The window that holds a terminal: its busy/ready state, window state and toolbars.</summary>
    public class SmartTerminalWindow : SmartpointWindow
    {
        public System.Windows.Threading.Dispatcher Dispatcher => System.Windows.Threading.Dispatcher.CurrentDispatcher;

        private int windowState;

        public bool IsProcessing { get; private set; }

        /// <summary>WPF's window state, held as a number so that the window loads without WPF.</summary>
        public WindowState WindowState
        {
            get => (WindowState)windowState;
            set => windowState = (int)value;
        }

        public void ShowProcessing() => IsProcessing = true;

        public void ShowReady() => IsProcessing = false;
    }
}
