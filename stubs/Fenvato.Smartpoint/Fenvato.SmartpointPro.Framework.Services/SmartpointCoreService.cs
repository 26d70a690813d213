// Stand-in for the host's Smartpoint core service: raises the host's terminal events and writes into the
// stand-in terminal.
using System;
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.SmartpointPro.Framework;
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

        public void SetMessageInCurrentTerminal(string message) => HostTerminal.Output.Add(message);

        public void RaiseTerminalPreSend(TerminalEventArgs args) => StandInHost.Raise(OnTerminalPreSend, this, args);

        public event EventHandler<CoreHelperEventArgs> OnUserEmulated;

        public event EventHandler<CoreHelperEventArgs> OnSmartpointReady;

        public event EventHandler<TerminalConnectionChangedArgs> OnTerminalConnectionChanged;

        public event EventHandler<CoreHelperEventArgs> OnWorkareaChanged;

        public event EventHandler<BookingFileDisplayedEventArgs> OnBookingFileDisplayed;

        public Connection CurrentConnection => CurrentTEControl.Connection;

        /// <summary>The terminal that has the focus: the host's one current terminal (UIHelper's).</summary>
        public TEControl CurrentTEControl
        {
            get => UIHelper.Instance.CurrentTEControl;
            set => UIHelper.Instance.CurrentTEControl = value;
        }

        public ISmartpointWindow CurrentSmartpointWindow => CurrentSmartTerminalWindow;

        public ISmartTerminalWindow CurrentSmartTerminalWindow { get; } = new SmartpointWindow { Name = "Terminal", IsActive = true, IsShown = true };

        public bool IsMultiWindowLayout { get; set; }

        public object PnrAssistMenu { get; } = "PnrAssist";

        /// <summary>Windows the plug-ins created, in order.</summary>
        public List<SmartpointWindow> Windows { get; } = new List<SmartpointWindow>();

        /// <summary>Messages shown in message boxes and busy indicators.</summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>Content placed in the terminal window (the host renders it there).</summary>
        public List<object> TerminalContent { get; } = new List<object>();

        /// <summary>Entries added to the terminal history.</summary>
        public List<string> History { get; } = new List<string>();

        public bool PnrAutoRefreshEnabled { get; private set; } = true;

        public bool BlockerForBlockedCommandsEnabled { get; private set; } = true;

        /// <summary>An entry sent as if the agent typed it: it passes the pre-send event, then goes to the host.</summary>
        public void SendCommandInCurrentTE(string entry, bool echo, bool addToHistory)
        {
            if (addToHistory) History.Add(entry);
            StandInHost.Enter(entry);
        }

        public void AddCommandToCurrentTeHistory(string entry, bool addToHistory)
        {
            if (addToHistory) History.Add(entry);
        }

        public void ClearCurrentTEControl() => HostTerminal.Output.Clear();

        public void SetContentInCurrentTeControl(object content) => TerminalContent.Add(content);

        public void ShowMessageBox(string message, object buttons) => Messages.Add(message);

        public void ShowBusy(string message) => Messages.Add(message);

        public void HideBusy()
        {
        }

        public void DisablePnrAutoRefresh() => PnrAutoRefreshEnabled = false;

        public void EnablePnrAutoRefresh() => PnrAutoRefreshEnabled = true;

        public void DisableBlockerForBlockedCommands() => BlockerForBlockedCommandsEnabled = false;

        public void EnableBlockerForBlockedCommands() => BlockerForBlockedCommandsEnabled = true;

        public ISmartpointWindow CreateMinimizableWindow(ISmartpointWindowCreationOptions options)
        {
            var window = new SmartpointWindow { Name = options.Name, Title = options.Title, Content = options.Content };
            Windows.Add(window);
            options.AdditionalSetup?.Invoke(window);
            return window;
        }

        public void CreateAndShowWindow(object content, string name, string title, bool modal, ISmartpointWindow owner, object resizeMode = null, bool minimizable = false, bool topmost = false) =>
            Windows.Add(new SmartpointWindow { Name = name, Title = title, Content = content, IsShown = true, IsActive = true });

        public void ShowWindow(bool modal, bool activate, ISmartpointWindow window)
        {
            ((SmartpointWindow)window).IsShown = true;
            ((SmartpointWindow)window).IsActive = activate;
        }

        public ISmartpointWindow GetWindowByName(string name) => Windows.LastOrDefault(w => w.Name == name && !w.IsClosed);

        public void CloseWindowByWindowID(string name) => GetWindowByName(name)?.Close();

        public Dictionary<string, object> InvokePluginCommand(string command, Dictionary<string, object> parameters) =>
            CoreHelper.Instance.InvokePluginCommand(command, parameters);

        public void RaiseTerminalConnectionChanged() => StandInHost.Raise(OnTerminalConnectionChanged, this, new TerminalConnectionChangedArgs());

        public void RaiseBookingFileDisplayed(BookingFile bookingFile) =>
            StandInHost.Raise(OnBookingFileDisplayed, this, new BookingFileDisplayedEventArgs { BookingFile = bookingFile });

        public void RaiseSmartpointReady() => StandInHost.Raise(OnSmartpointReady, this, new CoreHelperEventArgs());

        public void RaiseEntriesBlockerStatusChanged(bool isEnabled) =>
            StandInHost.Raise(OnEntriesBlockerStatusChanged, this, new EntriesBlockerStatusChangedEventArgs { IsEnabled = isEnabled });
    }
}
