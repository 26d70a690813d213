// Stand-in for the host's window contracts: the main Smartpoint window, its dialog windows and ad pop-ups, and
// the terminal-connection-changed event arguments.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Fenvato.Smartpoint.Common
{
    public class TerminalConnectionChangedArgs : EventArgs
    {
    }

    /// <summary>The host's main window (a WPF window in the host).</summary>
    public interface ISmartpointWindow
    {
        event KeyEventHandler PreviewKeyDown;

        Dispatcher Dispatcher { get; }
    }

    /// <summary>A dialog window the host makes for a plug-in (a WPF window in the host).</summary>
    public interface ISmartDialogWindow
    {
        string SmartWindowID { get; set; }
        string Title { get; set; }
        string Name { get; set; }
        object Content { get; set; }
        Window Owner { get; set; }
        WindowStyle WindowStyle { get; set; }
        WindowState WindowState { get; set; }
        ResizeMode ResizeMode { get; set; }
        SizeToContent SizeToContent { get; set; }
        WindowStartupLocation WindowStartupLocation { get; set; }
        double MinWidth { get; set; }
        double MinHeight { get; set; }
        double MaxHeight { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        double Top { get; set; }
        double Left { get; set; }
        double ActualWidth { get; }
        Dispatcher Dispatcher { get; }
        event EventHandler Closed;
        event System.ComponentModel.CancelEventHandler Closing;
        event KeyEventHandler KeyDown;
        event SizeChangedEventHandler SizeChanged;
        event RoutedEventHandler Loaded;
        System.Windows.Media.ImageSource Icon { get; set; }
        bool? DialogResult { get; set; }
        object TryFindResource(object resourceKey);
        bool ShowInTaskbar { get; set; }
        bool MoveFocus(TraversalRequest request);
        bool? ShowDialog();
        void Show();
        void Hide();
        void Close();
        bool Focus();
        bool Activate();
    }

    /// <summary>An ad / notice pop-up of the host.</summary>
    public interface ISmartAdsPopup
    {
        TimeSpan Duration { get; set; }
        object Content { get; set; }
        event System.ComponentModel.CancelEventHandler Closing;
        void Show();
        void ClosePopUp();
    }
}
