// Stand-in for the host's UI helper: its windows, the current terminal control, the terminal screen and message
// boxes. Terminal text goes to the stand-in terminal; windows are made only when asked for (they need WPF).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Controls.Pnr;
using Fenvato.Smartpoint.StandIn;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public enum SmartTileViewItemType { SmartTerminal, SmartPnrViewer }

    public class UIHelper
    {
        private object windowsManager;

        public static UIHelper Instance { get; internal set; } = new UIHelper();

        /// <summary>The screen the host's window is on.</summary>
        public static System.Windows.Forms.Screen CurrentScreen => System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);

        public event EventHandler<EventArgs> OnCreateSmartpointWindow;

        public event EventHandler<TerminalConnectionChangedArgs> OnTerminalConnectionChanged;

        public TEControl CurrentTEControl { get; set; } = new TEControl();

        /// <summary>The host's main terminal window (a WPF window; none here unless the host made one).</summary>
        public ISmartpointWindow CurrentSmartTerminalWindow { get; set; }

        public PnrViewerControl CurrentPnrViewerControl { get; set; }

        /// <summary>The host's open dialog windows.</summary>
        public List<ISmartDialogWindow> SmartpointWindows { get; } = new List<ISmartDialogWindow>();

        public WindowsManager CurrentWindowsManager => (WindowsManager)(windowsManager ?? (windowsManager = new WindowsManager()));

        /// <summary>Messages shown to the agent, as the host logs them.</summary>
        public List<string> ShownMessages { get; } = new List<string>();

        public void RaiseCreateSmartpointWindow(object window) => StandInHost.Raise(OnCreateSmartpointWindow, window, EventArgs.Empty);

        public void RaiseTerminalConnectionChanged(object window) => StandInHost.Raise(OnTerminalConnectionChanged, window, new TerminalConnectionChangedArgs());

        public ReadOnlyCollection<string> GetLinesFromTerminal(TEControl teControl) => new ReadOnlyCollection<string>((teControl ?? CurrentTEControl).ScreenLines.ToList());

        public string GetTextFromTerminal(FlowDocument document) => new TextRange(document.ContentStart, document.ContentEnd).Text;

        public void ClearContent(TEControl teControl) => teControl?.ScreenLines.Clear();

        /// <summary>Puts a line in the terminal.</summary>
        public void AddMessageInTerminal(string message, TEControl teControl, bool newLine = false)
        {
            (teControl ?? CurrentTEControl).ScreenLines.Add(message);
            HostTerminal.Output.Add(message);
        }

        public void ShowMessageInTerminal(string message, TEControl teControl, bool clearScreen = false, bool appendSom = false)
        {
            if (clearScreen) ClearContent(teControl ?? CurrentTEControl);
            AddMessageInTerminal(message, teControl);
        }

        public void ShowHostResponseLinesInTEControl(ReadOnlyCollection<string> lines, TEControl teControl, bool clearScreen = true)
        {
            if (clearScreen) ClearContent(teControl ?? CurrentTEControl);
            foreach (string line in lines) AddMessageInTerminal(line, teControl);
        }

        public void SetTerminalContent(TEControl teControl, FlowDocument document, bool appendSom) =>
            ShowHostResponseLinesInTEControl(new ReadOnlyCollection<string>(GetTextFromTerminal(document).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)), teControl);

        /// <summary>Removes what the agent typed after the last start-of-message mark.</summary>
        public void ClearTextAfterActiveSOM(TEControl teControl)
        {
        }

        public void GoToLastSOM(TEControl teControl)
        {
        }

        public void AutoHighlight(FlowDocument document)
        {
        }

        public void SetFocusToTEControl(TEControl teControl)
        {
        }

        public void SetFocusToCurrentTEControl()
        {
        }

        public void SetFocusToTerminal(int number)
        {
        }

        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None) =>
            Shown(message, button);

        public MessageBoxResult ShowMessageBox(string message, MessageBoxImage image) => Shown(message, MessageBoxButton.OK);

        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult) => Shown(message, button);

        public MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult = MessageBoxResult.None, Window owner = null) =>
            Shown(caption + ": " + message, button);

        public MessageBoxResult ShowMessageBox(string caption, List<string> lines, MessageBoxImage image) => Shown(caption + ": " + string.Join(" ", lines), MessageBoxButton.OK);

        public MessageBoxResult ShowMessageBox(string caption, List<string> lines, MessageBoxButton button, MessageBoxImage image) => Shown(caption + ": " + string.Join(" ", lines), button);

        public void ShowExceptionDialog(Exception exception) => ShownMessages.Add(exception.ToString());

        /// <summary>Nobody answers here: a question gets the host's default answer (No / Cancel / OK).</summary>
        private MessageBoxResult Shown(string text, MessageBoxButton button)
        {
            ShownMessages.Add(text);
            return button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel ? MessageBoxResult.No
                : button == MessageBoxButton.OKCancel ? MessageBoxResult.Cancel : MessageBoxResult.OK;
        }

        public ISmartDialogWindow CreateNewSmartDialogWindow(string windowId)
        {
            var window = new SmartDialogWindow { SmartWindowID = windowId };
            SmartpointWindows.Add(window);
            window.Closed += (s, e) => SmartpointWindows.Remove(window);
            return window;
        }

        public ISmartDialogWindow GetSmartDialogWindow(string windowId) => SmartpointWindows.FirstOrDefault(w => w.SmartWindowID == windowId);

        public Window GetOwnerWindow(object window) => window as Window ?? Application.Current?.MainWindow;

        public ISmartDialogWindow CreateNewSignOnWindow(TerminalConnection connection, ISmartpointWindow owner) => CreateNewSmartDialogWindow("SignOnWindow");

        public ISmartpointWindow GetCurrentWindowFromMultiWindowControl() => CurrentSmartTerminalWindow;

        /// <summary>Terminal windows open in the host's flexible view, and how many it can hold.</summary>
        public int MultiWindowCount { get; set; } = 1;

        public int MaxMultiWindows { get; set; } = 4;

        public bool AddWindowToMultiWindowControl(SmartTileViewItemType type, int index)
        {
            if (MultiWindowCount >= MaxMultiWindows) return false;
            MultiWindowCount++;
            return true;
        }
    }
}
