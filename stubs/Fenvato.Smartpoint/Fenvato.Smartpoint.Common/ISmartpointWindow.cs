// Stand-in for the host's contract of any Smartpoint window, and of the terminal window with its toolbars.
using System.Collections.ObjectModel;
using System.Windows;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartpointWindow
    {
        ResizeMode ResizeMode { get; set; }
        string Title { get; set; }
        object Content { get; set; }
        SizeToContent SizeToContent { get; set; }
        Window Owner { get; set; }
        WindowStartupLocation WindowStartupLocation { get; set; }
        bool? ShowDialog();
        void Close();
    }

    /// <summary>The toolbars hold the host's WPF toolbar buttons (as object, so that the window loads without WPF).</summary>
    public interface ISmartTerminalWindow
    {
        ObservableCollection<object> Toolbar { get; }
        ObservableCollection<object> LeftToolbar { get; }
        ObservableCollection<object> PnrCustomToolbar { get; }
    }
}
