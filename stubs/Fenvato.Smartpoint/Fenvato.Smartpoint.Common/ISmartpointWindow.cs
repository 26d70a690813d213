// Stand-in for the host's window contracts: any Smartpoint window, and a browser window. Members of WPF types
// (visibility, window style, owner, resize mode, sizing, start location) are typed dynamic, so that a plain window implements them without WPF.
using System;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartpointWindow
    {
        string Name { get; }
        string Title { get; set; }
        object Content { get; set; }
        bool IsActive { get; }
        dynamic Visibility { get; }
        dynamic WindowStyle { get; set; }
        dynamic Owner { get; set; }
        dynamic ResizeMode { get; set; }
        dynamic SizeToContent { get; set; }
        dynamic WindowStartupLocation { get; set; }
        event EventHandler ContentRendered;
        event EventHandler Loaded;
        bool Activate();
        bool Focus();
        void Show();
        bool? ShowDialog();
        void Close();
        event System.Windows.Input.KeyEventHandler PreviewKeyDown;
    }

    public interface ISmartBrowserWindow
    {
    }
}
