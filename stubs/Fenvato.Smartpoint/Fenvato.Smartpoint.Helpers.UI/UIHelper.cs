// Stand-in for the host's UI helper: the current terminal, what plug-ins put in it, and the host's windows and message boxes.
using System.Windows;
using System.Windows.Documents;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.StandIn;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public class UIHelper
    {
        public static UIHelper Instance { get; internal set; } = new UIHelper();

        /// <summary>The terminal window the agent types in.</summary>
        public TEControl CurrentTEControl { get; set; } = new TEControl();

        public void SetBusyState()
        {
        }

        public void ShowMessageInTerminal(string message, TEControl terminal, bool isError = false) => HostTerminal.Output.Add(message);

        /// <summary>Shows a document in the terminal; the stand-in terminal records its text.</summary>
        public void SetTerminalContent(TEControl terminal, Block content, bool clear) =>
            HostTerminal.Output.Add(new TextRange(content.ContentStart, content.ContentEnd).Text);

        public void EnsureTEControlIsVisible(TEControl terminal)
        {
        }

        /// <summary>The two terminals of a split display: the entry's own and its sibling (opened when missing).</summary>
        public void SetSiblingForTEControl(TEControl source, ref TEControl first, ref TEControl second)
        {
            first = source;
            second = source.Sibling ?? (source.Sibling = new TEControl { Connection = source.Connection });
        }

        public void ShowMessageBox(string message, MessageBoxImage image) => MessageBox.Show(message, string.Empty, MessageBoxButton.OK, image);

        public ISmartDialogWindow CreateNewSmartDialogWindow(string title) => new SmartDialogWindow { Title = title };

        public Window GetOwnerWindow(ISmartpointWindow window) => window as Window ?? Application.Current?.MainWindow;

        public ISmartpointWindow GetParentWindow(DependencyObject element) => Window.GetWindow(element) as ISmartpointWindow;
    }
}
