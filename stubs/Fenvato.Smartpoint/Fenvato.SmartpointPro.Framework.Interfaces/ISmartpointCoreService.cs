// Stand-in for the host's Smartpoint core service contract. WPF values (window content, buttons, resize mode) pass
// as object so that the host's contract loads where WPF does not run.
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.SmartpointPro.Utils;
using Fenvato.SmartpointPro.Utils.Events;

namespace Fenvato.SmartpointPro.Framework.Interfaces
{
    public interface ISmartpointCoreService
    {
        event EventHandler<TerminalEventArgs> OnTerminalPreSend;

        event EventHandler<EntriesBlockerStatusChangedEventArgs> OnEntriesBlockerStatusChanged;

        event EventHandler<TerminalConnectionChangedArgs> OnTerminalConnectionChanged;

        event EventHandler<CoreHelperEventArgs> OnWorkareaChanged;

        event EventHandler<CoreHelperEventArgs> OnUserEmulated;

        event EventHandler<BookingFileDisplayedEventArgs> OnBookingFileDisplayed;

        bool IsMultiWindowLayout { get; }

        ISmartpointWindow CurrentSmartpointWindow { get; }

        void SetMessageInCurrentTerminal(string message);

        void SendCommandInCurrentTE(string entry, bool echo, bool addToHistory);

        void ShowMessageBox(string message, object buttons);

        Dictionary<string, object> InvokePluginCommand(string command, Dictionary<string, object> parameters);

        void CreateAndShowWindow(object content, string title, string name, bool modal, ISmartpointWindow owner, object resizeMode = null, bool minimizable = false, bool topmost = false);

        void CloseWindowByWindowID(string name);
    }
}
