// Stand-in for the host's window contracts: a host window, a terminal window and a browser window.
using System.Windows;
using System.Windows.Threading;
using Fenvato.Smartpoint.Controls;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartpointWindow
    {
        Visibility Visibility { get; set; }

        WindowStyle WindowStyle { get; set; }

        string Title { get; set; }

        object Content { get; set; }

        Window Owner { get; set; }

        event RoutedEventHandler Loaded;

        bool Focus();

        void Show();

        void Close();
    }

    public interface ISmartTerminalWindow
    {
        SmartpointUserControl SmartpointUserControl { get; }

        Dispatcher Dispatcher { get; }
    }

    public interface ISmartBrowserWindow
    {
    }
}
