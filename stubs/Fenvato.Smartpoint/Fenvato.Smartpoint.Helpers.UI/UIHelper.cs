// Stand-in for the host's UI helper: the current terminal and windows, and messages put in the terminal.
using System;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.StandIn;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public class TerminalConnectionChangedArgs : EventArgs
    {
    }

    public class UIHelper
    {
        private object smartTerminalWindow;

        public static UIHelper Instance { get; internal set; } = new UIHelper();

        public event EventHandler<TerminalConnectionChangedArgs> OnTerminalConnectionChanged;

        public TEControl CurrentTEControl { get; set; } = new TEControl();

        /// <summary>The host's terminal window (a WPF window); held as an object so that this helper loads without WPF.</summary>
        public SmartTerminalWindow CurrentSmartTerminalWindow
        {
            get => (SmartTerminalWindow)smartTerminalWindow;
            set => smartTerminalWindow = value;
        }

        /// <summary>The host's main view; plug-ins read it by reflection only.</summary>
        public object CurrentSmartpointUserControl { get; set; }

        public void AddMessageInTerminal(string message, TEControl teControl, bool newLine) => HostTerminal.Output.Add(message);

        /// <summary>The host's splash screen does not exist here.</summary>
        public void HideSplashScreen()
        {
        }
    }
}
