// Stand-in for the host's UI helper: the current terminal, the terminal windows and their events. The plain
// host has no windows, so the window and menu members find none.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public class UIHelperArgs : EventArgs
    {
    }

    public class TerminalConnectionChangedArgs : EventArgs
    {
    }

    public class UIHelper
    {
        public static UIHelper Instance { get; internal set; } = new UIHelper();

        public event EventHandler<TerminalConnectionChangedArgs> OnTerminalConnectionChanged;

        public event EventHandler OnCreateSmartpointWindow;

        public event EventHandler<UIHelperArgs> OnGridViewOpen;

        public event EventHandler<UIHelperArgs> OnGridViewClosed;

        public TEControl CurrentTEControl { get; set; } = new TEControl();

        public List<ISmartTerminalWindow> TerminalWindows { get; } = new List<ISmartTerminalWindow>();

        public MenuItem GetSearchMenu(SmartpointUserControl smartpointUserControl) => null;

        public MenuItem GetSearchGridViewMenu(SmartpointUserControl smartpointUserControl) => null;

        public void SetTerminalContent(TEControl teControl, FlowDocument document, bool clear)
        {
        }

        public ISmartBrowserWindow CreateNewSmartBrowserWindow(string name) => null;

        public Window GetOwnerWindow(ISmartTerminalWindow smartTerminalWindow) => null;
    }
}
