// Stand-in for the host's UI helper: the current terminal (and its split-display sibling), terminal content, the host's dialogs,
// the terminal-window-activated event, windows, toolbars, menus and folders (holding what the host and the plug-ins put in them).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Diagnostics;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Controls.MultiWindow;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public class TerminalConnectionChangedArgs : EventArgs
    {
    }

    /// <summary>Which side panel opened.</summary>
    public class UIHelperArgs : EventArgs
    {
        public Panels Panel { get; set; }
    }

    public enum SmartTileViewItemType { SmartTerminal, SmartPnrViewer }

    public class UIHelper
    {
        private DirectoryInfo localAppDataFolder;

        public static UIHelper Instance { get; internal set; } = new UIHelper();

        /// <summary>The screen the host's window is on.</summary>
        public static System.Windows.Forms.Screen CurrentScreen => System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);

        /// <summary>The host's open dialog windows (those it made for plug-ins).</summary>
        public List<ISmartDialogWindow> SmartpointWindows { get; } = new List<ISmartDialogWindow>();

        public PnrViewerControl CurrentPnrViewerControl => PnrHelper.Instance.CurrentPnrViewerControl;

        public WindowsManager CurrentWindowsManager { get; } = new WindowsManager();

        /// <summary>Terminal windows open in the host's flexible view, and how many it can hold.</summary>
        public int MultiWindowCount { get; set; } = 1;

        public int MaxMultiWindows { get; set; } = 4;

        /// <summary>The terminal that has the focus.</summary>
        public TEControl CurrentTEControl { get; set; } = new TEControl();

        public event EventHandler<TerminalConnectionChangedArgs> OnTerminalConnectionChanged;

        /// <summary>The terminal's connection changed (an agent signed on): the terminal's window is the sender.</summary>
        internal void RaiseTerminalConnectionChanged() =>
            StandInHost.Raise(OnTerminalConnectionChanged, CurrentSmartTerminalWindow, new TerminalConnectionChangedArgs());

        public SmartpointUserControl CurrentSmartpointUserControl { get; set; } = new SmartpointUserControl();

        public event EventHandler<UIHelperArgs> OnGridViewOpen;

        public event EventHandler<UIHelperArgs> OnGridViewClosed;

        /// <summary>Raised by the host when it opens a new Smartpoint window (the window is the sender).</summary>
        public event EventHandler OnCreateSmartpointWindow;

        /// <summary>The host has opened a new Smartpoint window: each handler is raised on its own.</summary>
        public void RaiseCreateSmartpointWindow(ISmartpointWindow window)
        {
            foreach (EventHandler handler in OnCreateSmartpointWindow?.GetInvocationList() ?? new Delegate[0])
            {
                StandInHost.Raise((EventHandler<EventArgs>)Delegate.CreateDelegate(typeof(EventHandler<EventArgs>), handler.Target, handler.Method), window, EventArgs.Empty);
            }
        }

        public List<ISmartTerminalWindow> SmartTerminalWindows { get; } = new List<ISmartTerminalWindow>();

        /// <summary>Buttons plug-ins added to the draggable toolbar, and menu items to the Tools menu.</summary>
        public List<object> DraggableToolbarButtons { get; } = new List<object>();

        public List<object> ToolsMenuItems { get; } = new List<object>();

        /// <summary>The host's folder under the user's local application data (a test may point it elsewhere).</summary>
        public DirectoryInfo LocalAppDataFolder
        {
            get => localAppDataFolder ?? (localAppDataFolder = Directory.CreateDirectory(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Fenvato", "Smartpoint")));
            set => localAppDataFolder = value;
        }

        /// <summary>Raised by the host when its terminal window is activated.</summary>
        public event EventHandler OnTerminalWindowActivated;

        public SmartTerminalWindow CurrentSmartTerminalWindow => CurrentTEControl.SmartTerminalWindow;

        public void AddMessageInTerminal(string message, TEControl teControl, bool newLine = false) => HostTerminal.Output.Add(message);

        public void ShowMessageInTerminal(string message, TEControl terminal, bool clearScreen, bool appendSom)
        {
            if (clearScreen) ClearContent(terminal);
            HostTerminal.Output.Add(message);
        }

        public void ShowHostResponseLinesInTEControl(ReadOnlyCollection<string> lines, TEControl terminal, bool clearScreen = true)
        {
            if (clearScreen) ClearContent(terminal);
            HostTerminal.Output.AddRange(lines);
        }

        /// <summary>The terminal's screen is cleared: what was shown so far is gone.</summary>
        public void ClearContent(TEControl terminal) => HostTerminal.Output.Clear();

        public string GetTextFromTerminal(FlowDocument document) => new TextRange(document.ContentStart, document.ContentEnd).Text;

        public void GoToLastSOM(TEControl control)
        {
        }

        public void SetFocusToTEControl(TEControl control)
        {
        }

        public void SetFocusToCurrentTEControl()
        {
        }

        public void SetFocusToTerminal(int number)
        {
        }

        public MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, object owner) =>
            owner is Window window ? MessageBox.Show(window, message, caption, buttons, image, defaultResult) : MessageBox.Show(message, caption, buttons, image, defaultResult);

        public MessageBoxResult ShowMessageBox(string caption, List<string> lines, MessageBoxImage image) =>
            MessageBox.Show(string.Join(Environment.NewLine, lines), caption, MessageBoxButton.OK, image);

        public ISmartDialogWindow CreateNewSignOnWindow(Connection connection, ISmartpointWindow owner) => CreateNewSmartDialogWindow("SignOnWindow");

        public ISmartpointWindow GetCurrentWindowFromMultiWindowControl() => CurrentSmartpointUserControl.IsInGridView ? null : null;

        /// <summary>Opens one more terminal window in the flexible view; false when it is full.</summary>
        public bool AddWindowToMultiWindowControl(SmartTileViewItemType type, int index)
        {
            if (MultiWindowCount >= MaxMultiWindows) return false;
            MultiWindowCount++;
            return true;
        }

        /// <summary>The host's splash screen does not exist here.</summary>
        public void HideSplashScreen()
        {
        }

        /// <summary>The cryptic language of the terminal's host: "1V" for Apollo, "1G" otherwise.</summary>
        public string GetPrimaryCrypticLanguage(TEControl control) => control?.Gds == Gds.Apollo ? "1V" : "1G";

        public void LaunchWebBrowser(Uri uri, bool external, string title = null, string windowName = null) => HostTerminal.Output.Add($"browser: {uri}");

        public MessageBoxResult ShowMessageBox(string message, MessageBoxImage image) => MessageBox.Show(message, string.Empty, MessageBoxButton.OK, image);

        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons) => MessageBox.Show(message, string.Empty, buttons);

        public MessageBoxResult ShowMessageBox(string message) => MessageBox.Show(message);

        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage image) => MessageBox.Show(message, string.Empty, buttons, image);

        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult) =>
            MessageBox.Show(message, string.Empty, buttons, image, defaultResult);

        public MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult = MessageBoxResult.None) =>
            MessageBox.Show(message, title, buttons, image, defaultResult);

        /// <summary>A short message over the terminal for the given milliseconds.</summary>
        public void ShowPopup(string message, int time) => HostTerminal.Output.Add(message);

        /// <summary>Raised when a side panel of the terminal window opens.</summary>
        public event EventHandler<UIHelperArgs> OnPanelOpened;

        public void UpdateHistoryAndClearContent(TEControl control, bool clear)
        {
        }

        public void ClearTextAfterActiveSOM(TEControl control)
        {
        }

        public void SetTerminalContent(TEControl control, Paragraph content, bool append) => HostTerminal.Output.Add(TextOf(content.Inlines));

        /// <summary>The text of a paragraph's inlines as the terminal shows it: runs, the runs of spans, a new line per break.</summary>
        private static string TextOf(InlineCollection inlines)
        {
            var text = new System.Text.StringBuilder();
            foreach (Inline inline in inlines)
            {
                text.Append(inline is Run run ? run.Text : inline is Span span ? TextOf(span.Inlines) : inline is LineBreak ? Environment.NewLine : string.Empty);
            }
            return text.ToString();
        }

        public void SetTerminalContent(TEControl control, FlowDocument document, bool clear) =>
            HostTerminal.Output.Add(new TextRange(document.ContentStart, document.ContentEnd).Text);
        public void SetTerminalContent(TEControl control, FlowDocument content) => SetTerminalContent(control, content, false);

        /// <summary>A terminal screen of the given lines, closed by a link back with the given text.</summary>
        public FlowDocument CreateFlowDocumentWithContent(TEControl control, System.Collections.Generic.IEnumerable<string> lines, string backLinkText)
        {
            var paragraph = new Paragraph();
            foreach (string line in lines)
            {
                paragraph.Inlines.Add(new Run(line));
                paragraph.Inlines.Add(new LineBreak());
            }
            paragraph.Inlines.Add(new SmartRunBackLink { Text = backLinkText });
            return new FlowDocument(paragraph);
        }

        public void AutoHighlight(FlowDocument document)
        {
        }

        /// <summary>The lines the terminal shows.</summary>
        public ReadOnlyCollection<string> GetLinesFromTerminal(TEControl control)
        {
            // A loop, not a lambda: this class's lambdas share one cached-delegate class, which also names WPF windows.
            var lines = new List<string>();
            foreach (string text in HostTerminal.Output)
            {
                lines.AddRange(text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None));
            }
            return lines.AsReadOnly();
        }

        public RichTextBox GetTerminalRTB(TEControl control) => control.TerminalRTB;

        public Window GetOwnerWindow(SmartTerminalWindow window) => Application.Current?.MainWindow;

        public void AddButtonToDraggableToolbar(ISmartTerminalWindow window, SmartCustomToolbarButton button, bool isSeparatorNeeded) =>
            DraggableToolbarButtons.Add(button);

        public void SetMenuItemInToolsMenu(SmartMenuItem menuItem, SmartpointUserControl smartpointUserControl) => ToolsMenuItems.Add(menuItem);

        public void ShowExceptionDialog(Exception exception) => Tracing.LogError(exception, "exception dialog");
        public Window GetOwnerWindow(ISmartpointWindow window) => window as Window ?? Application.Current?.MainWindow;

        public ISmartpointWindow GetParentWindow(DependencyObject element) => Window.GetWindow(element) as ISmartpointWindow;

        /// <summary>The window id is kept in Tag: ids such as "LowCost Window" are no valid WPF element name.</summary>
        public ISmartDialogWindow CreateNewSmartDialogWindow(string name)
        {
            var window = new SmartDialogWindow { Tag = name };
            SmartpointWindows.Add(window);
            window.Closed += (s, e) => SmartpointWindows.Remove(window);
            return window;
        }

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

        public ISmartBrowserWindow CreateNewSmartBrowserWindow(string name) => null;

        public MenuItem GetSearchMenu(SmartpointUserControl smartpointUserControl) => null;

        public MenuItem GetSearchGridViewMenu(SmartpointUserControl smartpointUserControl) => null;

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

    /// <summary>The host's screen area that holds the terminals, with the WPF key events of the control (held as objects,
    /// so that the control loads without WPF).</summary>
    public class SmartpointUserControl
    {
        /// <summary>The multi-window layout's terminals (none in the single-window layout).</summary>
        public MultiTerminalControl MultiTerminalControl { get; set; }

        private object previewKeyDown, previewKeyUp, keyDown;

        public bool IsInGridView { get; set; }

        public TEControl CurrentTEControl { get; set; }

        public event KeyEventHandler PreviewKeyDown
        {
            add => previewKeyDown = Delegate.Combine((Delegate)previewKeyDown, value);
            remove => previewKeyDown = Delegate.Remove((Delegate)previewKeyDown, value);
        }

        public event KeyEventHandler PreviewKeyUp
        {
            add => previewKeyUp = Delegate.Combine((Delegate)previewKeyUp, value);
            remove => previewKeyUp = Delegate.Remove((Delegate)previewKeyUp, value);
        }

        public event KeyEventHandler KeyDown
        {
            add => keyDown = Delegate.Combine((Delegate)keyDown, value);
            remove => keyDown = Delegate.Remove((Delegate)keyDown, value);
        }

        public SidePanel LeftPanel { get; } = new SidePanel();
    }

    /// <summary>A side panel of the terminal window and what it shows.</summary>
    public class SidePanel
    {
        public object Content { get; set; }
    }
}
