// Stand-in for Technewlogic.WpfDialogManagement: message dialogs shown over a window's content.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Technewlogic.WpfDialogManagement.Contracts;

namespace Technewlogic.WpfDialogManagement.Contracts
{
    public enum DialogMode { None, Ok, Cancel, OkCancel, YesNo, YesNoCancel, Error }

    public enum DialogCloseBehavior { AutoCloseOnButtonClick, ExplicitClose, CloseWithCancel }

    public interface IMessageDialog
    {
        string Caption { get; set; }
        DialogCloseBehavior CloseBehavior { get; set; }
        event Action Ok;
        event Action Cancel;
        event Action Yes;
        event Action No;
        void Show();
        void Close();
    }

    public interface IDialogManager
    {
        IMessageDialog CreateMessageDialog(string message, DialogMode dialogMode);
    }
}

namespace Technewlogic.WpfDialogManagement
{
    public class DialogManager : IDialogManager
    {
        private readonly ContentControl parent;
        private readonly Dispatcher dispatcher;

        public DialogManager(ContentControl parent, Dispatcher dispatcher)
        {
            this.parent = parent;
            this.dispatcher = dispatcher;
        }

        public IMessageDialog CreateMessageDialog(string message, DialogMode dialogMode) => new MessageDialog(parent, message, dialogMode);

        /// <summary>Asks with a message box and raises the event of the answer.</summary>
        private class MessageDialog : IMessageDialog
        {
            private readonly ContentControl parent;
            private readonly string message;
            private readonly DialogMode mode;

            public MessageDialog(ContentControl parent, string message, DialogMode mode)
            {
                this.parent = parent;
                this.message = message;
                this.mode = mode;
            }

            public string Caption { get; set; }
            public DialogCloseBehavior CloseBehavior { get; set; }
            public event Action Ok;
            public event Action Cancel;
            public event Action Yes;
            public event Action No;

            /// <summary>
            /// Unlike the library, which shows the dialog over the parent's content, Show here
            /// blocks on a modal message box; the parent and dispatcher go unused.
            /// </summary>
            public void Show()
            {
                // Cancel, None and Error modes get a lone OK button, so their answer raises Ok.
                MessageBoxButton buttons = mode == DialogMode.YesNoCancel ? MessageBoxButton.YesNoCancel : mode == DialogMode.YesNo ? MessageBoxButton.YesNo
                    : mode == DialogMode.OkCancel ? MessageBoxButton.OKCancel : MessageBoxButton.OK;
                MessageBoxResult result = MessageBox.Show(message, Caption ?? string.Empty, buttons, mode == DialogMode.Error ? MessageBoxImage.Error : MessageBoxImage.None);
                switch (result)
                {
                    case MessageBoxResult.Yes: Yes?.Invoke(); break;
                    case MessageBoxResult.No: No?.Invoke(); break;
                    case MessageBoxResult.Cancel: Cancel?.Invoke(); break;
                    default: Ok?.Invoke(); break;
                }
            }

            /// <summary>
            /// Close does nothing here.
            /// </summary>
            public void Close()
            {
            }
        }
    }
}
