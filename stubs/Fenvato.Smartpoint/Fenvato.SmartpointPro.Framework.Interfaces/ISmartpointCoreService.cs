// Stand-in for the host's Smartpoint core service contract.
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.SmartpointPro.Framework;
using Fenvato.SmartpointPro.Utils;
using Fenvato.SmartpointPro.Utils.Events;

namespace Fenvato.SmartpointPro.Framework.Interfaces
{
    public interface ISmartpointCoreService
    {
        event EventHandler<TerminalEventArgs> OnTerminalPreSend;

        event EventHandler<EntriesBlockerStatusChangedEventArgs> OnEntriesBlockerStatusChanged;

        void SetMessageInCurrentTerminal(string message);

        // PnrAssist (part 008). WPF values (window content, buttons, resize mode) pass as object so that the
        // host's contract loads where WPF does not run.
        event EventHandler<CoreHelperEventArgs> OnUserEmulated;

        event EventHandler<CoreHelperEventArgs> OnSmartpointReady;

        // Client Profile Manager (part 017).
        event EventHandler<TerminalConnectionChangedArgs> OnTerminalConnectionChanged;

        event EventHandler<CoreHelperEventArgs> OnWorkareaChanged;

        event EventHandler<BookingFileDisplayedEventArgs> OnBookingFileDisplayed;

        Dictionary<string, object> InvokePluginCommand(string command, Dictionary<string, object> parameters);

        Connection CurrentConnection { get; }

        TEControl CurrentTEControl { get; }

        ISmartpointWindow CurrentSmartpointWindow { get; }

        ISmartTerminalWindow CurrentSmartTerminalWindow { get; }

        bool IsMultiWindowLayout { get; }

        object PnrAssistMenu { get; }

        void SendCommandInCurrentTE(string entry, bool echo, bool addToHistory);

        void AddCommandToCurrentTeHistory(string entry, bool addToHistory);

        void ClearCurrentTEControl();

        void SetContentInCurrentTeControl(object content);

        void ShowMessageBox(string message, object buttons);

        void ShowBusy(string message);

        void HideBusy();

        void DisablePnrAutoRefresh();

        void EnablePnrAutoRefresh();

        void DisableBlockerForBlockedCommands();

        void EnableBlockerForBlockedCommands();

        ISmartpointWindow CreateMinimizableWindow(ISmartpointWindowCreationOptions options);

        void CreateAndShowWindow(object content, string name, string title, bool modal, ISmartpointWindow owner, object resizeMode = null, bool minimizable = false, bool topmost = false);

        void ShowWindow(bool modal, bool activate, ISmartpointWindow window);

        ISmartpointWindow GetWindowByName(string name);

        void CloseWindowByWindowID(string name);
    }
}
