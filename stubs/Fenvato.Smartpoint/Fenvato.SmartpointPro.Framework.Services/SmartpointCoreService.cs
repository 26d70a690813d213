// Stand-in for the host's Smartpoint core service: raises the host's terminal events, writes into the stand-in
// terminal and records the windows and messages it shows.
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Utils;
using Fenvato.SmartpointPro.Utils.Events;
using Fenvato.TravelData;

namespace Fenvato.SmartpointPro.Framework.Services
{
    public class SmartpointCoreService : ISmartpointCoreService
    {
        public event EventHandler<TerminalEventArgs> OnTerminalPreSend;

        public event EventHandler<EntriesBlockerStatusChangedEventArgs> OnEntriesBlockerStatusChanged;

        public event EventHandler<TerminalConnectionChangedArgs> OnTerminalConnectionChanged;

        public event EventHandler<CoreHelperEventArgs> OnWorkareaChanged;

        public event EventHandler<CoreHelperEventArgs> OnUserEmulated;

        public event EventHandler<BookingFileDisplayedEventArgs> OnBookingFileDisplayed;

        public bool IsMultiWindowLayout { get; set; }

        /// <summary>The host's main window (WPF; none here unless the example or a test sets one).</summary>
        public ISmartpointWindow CurrentSmartpointWindow { get; set; }

        /// <summary>Messages shown in message boxes.</summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>Windows shown (name, content) and closed, in order.</summary>
        public List<(string Name, object Content)> ShownWindows { get; } = new List<(string, object)>();

        public List<string> ClosedWindows { get; } = new List<string>();

        public void SetMessageInCurrentTerminal(string message) => HostTerminal.Output.Add(message);

        /// <summary>An entry sent as if the agent typed it: it passes the pre-send event, then goes to the host.</summary>
        public void SendCommandInCurrentTE(string entry, bool echo, bool addToHistory) => StandInHost.Enter(entry);

        public void ShowMessageBox(string message, object buttons) => Messages.Add(message);

        public Dictionary<string, object> InvokePluginCommand(string command, Dictionary<string, object> parameters) =>
            CoreHelper.Instance.InvokePluginCommand(command, parameters);

        public void CreateAndShowWindow(object content, string title, string name, bool modal, ISmartpointWindow owner, object resizeMode = null, bool minimizable = false, bool topmost = false) =>
            ShownWindows.Add((name, content));

        public void CloseWindowByWindowID(string name) => ClosedWindows.Add(name);

        public void RaiseTerminalPreSend(TerminalEventArgs args) => StandInHost.Raise(OnTerminalPreSend, this, args);

        public void RaiseEntriesBlockerStatusChanged(bool isEnabled) =>
            StandInHost.Raise(OnEntriesBlockerStatusChanged, this, new EntriesBlockerStatusChangedEventArgs { IsEnabled = isEnabled });

        public void RaiseTerminalConnectionChanged() => StandInHost.Raise(OnTerminalConnectionChanged, this, new TerminalConnectionChangedArgs());

        public void RaiseWorkareaChanged() => StandInHost.Raise(OnWorkareaChanged, this, new CoreHelperEventArgs());

        public void RaiseUserEmulated() => StandInHost.Raise(OnUserEmulated, this, new CoreHelperEventArgs());

        public void RaiseBookingFileDisplayed(BookingFile bookingFile) =>
            StandInHost.Raise(OnBookingFileDisplayed, this, new BookingFileDisplayedEventArgs { BookingFile = bookingFile });
    }
}
