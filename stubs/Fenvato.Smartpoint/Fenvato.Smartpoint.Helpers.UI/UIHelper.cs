// Stand-in for the host's UI helper: the current terminal, terminal content and the host's dialogs.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public class UIHelper
    {
        public static UIHelper Instance { get; internal set; } = new UIHelper();

        /// <summary>The terminal that has the focus.</summary>
        public TEControl CurrentTEControl { get; set; } = new TEControl();

        public SmartpointUserControl CurrentSmartpointUserControl { get; set; } = new SmartpointUserControl();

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

        public ISmartDialogWindow CreateNewSmartDialogWindow(string name) => new SmartDialogWindow { Name = name };

        public void ShowExceptionDialog(Exception exception) => Tracing.LogError(exception, "exception dialog");
    }

    /// <summary>The host's screen area that holds the terminals.</summary>
    public class SmartpointUserControl
    {
        public bool IsInGridView { get; set; }
    }
}
