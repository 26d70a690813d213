// Stand-in for the host's UI helper: the current terminal, terminal content, the host's dialogs, the terminal
// windows and their events. The plain host has no windows, so the window and menu members find none.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;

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
        private object currentSmartpointUserControl;

        public static UIHelper Instance { get; internal set; } = new UIHelper();

        public event EventHandler<TerminalConnectionChangedArgs> OnTerminalConnectionChanged;

        public event EventHandler OnCreateSmartpointWindow;

        public event EventHandler<UIHelperArgs> OnGridViewOpen;

        public event EventHandler<UIHelperArgs> OnGridViewClosed;

        /// <summary>The terminal that has the focus.</summary>
        public TEControl CurrentTEControl { get; set; } = new TEControl();

        /// <summary>The host's screen area that holds the terminals (a WPF control, made when first asked for).</summary>
        public SmartpointUserControl CurrentSmartpointUserControl
        {
            get { return (SmartpointUserControl)(currentSmartpointUserControl ?? (currentSmartpointUserControl = new SmartpointUserControl())); }
            set { currentSmartpointUserControl = value; }
        }

        /// <summary>The host's terminal windows (none in the plain host).</summary>
        public List<ISmartTerminalWindow> TerminalWindows { get; } = new List<ISmartTerminalWindow>();

        /// <summary>The cryptic language of the terminal's host: "1V" for Apollo, "1G" otherwise.</summary>
        public string GetPrimaryCrypticLanguage(TEControl control) => control?.Gds == Gds.Apollo ? "1V" : "1G";

        public void LaunchWebBrowser(Uri uri, bool external, string title = null, string windowName = null) => HostTerminal.Output.Add($"browser: {uri}");

        public MessageBoxResult ShowMessageBox(string message, MessageBoxImage image) => MessageBox.Show(message, string.Empty, MessageBoxButton.OK, image);

        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons) => MessageBox.Show(message, string.Empty, buttons);

        public void UpdateHistoryAndClearContent(TEControl control, bool clear)
        {
        }

        public void ClearTextAfterActiveSOM(TEControl control)
        {
        }

        public void SetTerminalContent(TEControl control, Paragraph content, bool append) =>
            HostTerminal.Output.Add(new TextRange(content.ContentStart, content.ContentEnd).Text);

        public void SetTerminalContent(TEControl control, FlowDocument document, bool clear) =>
            HostTerminal.Output.Add(new TextRange(document.ContentStart, document.ContentEnd).Text);

        public void AutoHighlight(FlowDocument document)
        {
        }

        public Window GetOwnerWindow(SmartTerminalWindow window) => Application.Current?.MainWindow;

        public ISmartDialogWindow CreateNewSmartDialogWindow(string name) => new SmartDialogWindow { Name = name };

        public ISmartBrowserWindow CreateNewSmartBrowserWindow(string name) => null;

        public MenuItem GetSearchMenu(SmartpointUserControl smartpointUserControl) => null;

        public MenuItem GetSearchGridViewMenu(SmartpointUserControl smartpointUserControl) => null;
    }
}
