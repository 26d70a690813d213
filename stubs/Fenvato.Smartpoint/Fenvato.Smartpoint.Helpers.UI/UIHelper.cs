// Stand-in for the host's UI helper: the current terminal (and its split-display sibling), terminal content, the host's dialogs and the terminal-window-activated event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Controls.MultiWindow;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public class TerminalConnectionChangedArgs : EventArgs
    {
    }

    public class UIHelper
    {
        public static UIHelper Instance { get; internal set; } = new UIHelper();

        /// <summary>The terminal that has the focus.</summary>
        public TEControl CurrentTEControl { get; set; } = new TEControl();

        public event EventHandler<TerminalConnectionChangedArgs> OnTerminalConnectionChanged;

        public SmartpointUserControl CurrentSmartpointUserControl { get; set; } = new SmartpointUserControl();

        /// <summary>Raised by the host when its terminal window is activated.</summary>
        public event EventHandler OnTerminalWindowActivated;

        public void RaiseTerminalWindowActivated() => OnTerminalWindowActivated?.Invoke(this, EventArgs.Empty);

        public SmartTerminalWindow CurrentSmartTerminalWindow => CurrentTEControl.SmartTerminalWindow;

        public void AddMessageInTerminal(string message, TEControl teControl, bool newLine) => HostTerminal.Output.Add(message);

        /// <summary>The host's splash screen does not exist here.</summary>
        public void HideSplashScreen()
        {
        }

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

        public void AutoHighlight(FlowDocument document)
        {
        }

        public Window GetOwnerWindow(SmartTerminalWindow window) => Application.Current?.MainWindow;

        public void ShowExceptionDialog(Exception exception) => Tracing.LogError(exception, "exception dialog");
        public Window GetOwnerWindow(ISmartpointWindow window) => window as Window ?? Application.Current?.MainWindow;

        public ISmartpointWindow GetParentWindow(DependencyObject element) => Window.GetWindow(element) as ISmartpointWindow;

        /// <summary>The window id is kept in Tag: ids such as "LowCost Window" are no valid WPF element name.</summary>
        public ISmartDialogWindow CreateNewSmartDialogWindow(string name) => new SmartDialogWindow { Tag = name };

        public ISmartpointWindow CreateNewSmartpointWindow(string name) => CreateNewSmartDialogWindow(name);

        /// <summary>The open dialog with that window id, if any.</summary>
        public ISmartDialogWindow GetSmartDialogWindow(string name) =>
            Application.Current?.Windows.OfType<SmartDialogWindow>().FirstOrDefault(w => Equals(w.Tag, name));

        public Window GetActiveWindow() => Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);

        /// <summary>Whether the agent uses the multi-window (flexible) layout.</summary>
        public bool IsMultiWindowLayout { get; set; }

        /// <summary>A terminal window of the multi-window layout, by position.</summary>
        public ISmartTerminalWindow GetWindowFromMultiWindowControl(int index) =>
            CurrentSmartpointUserControl.MultiTerminalControl?.Windows.ElementAtOrDefault(index);

        /// <summary>The menu items of the multi-window layout's history button (WPF menu items, held as object).</summary>
        public List<object> HistoryMenuItems { get; } = new List<object>();

        public void AddItemToHistoryToolbarButtonInWindow(MenuItem item) => HistoryMenuItems.Add(item);

        public void RemoveItemToHistoryToolbarButtonInWindow(MenuItem item) => HistoryMenuItems.Remove(item);

        public void SetBusyState()
        {
        }

        public void ShowMessageInTerminal(string message, TEControl terminal, bool isError = false) => HostTerminal.Output.Add(message);

        public void EnsureTEControlIsVisible(TEControl terminal)
        {
        }

        /// <summary>The two terminals of a split display: the entry's own and its sibling (opened when missing).</summary>
        public void SetSiblingForTEControl(TEControl source, ref TEControl first, ref TEControl second)
        {
            first = source;
            second = source.Sibling ?? (source.Sibling = new TEControl { Connection = source.Connection });
        }
    }

    /// <summary>The host's screen area that holds the terminals.</summary>
    public class SmartpointUserControl
    {
        /// <summary>The multi-window layout's terminals (none in the single-window layout).</summary>
        public MultiTerminalControl MultiTerminalControl { get; set; }

        public bool IsInGridView { get; set; }
    }
}
